// Stand-in for ToggleSwitch (assembly ToggleSwitch): HorizontalToggleSwitch as a plain WPF toggle
// button (IsChecked, Checked, Unchecked), so that PDFDietEasy's settingwindow.xaml compiles.
using System.Windows.Controls.Primitives;

namespace ToggleSwitch
{
    public class HorizontalToggleSwitch : ToggleButton
    {
    }
}
