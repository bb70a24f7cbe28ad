using System.Windows;

namespace PDF2Image
{
    /// <summary>
    /// App.xaml の相互作用ロジック: MainWindow を開く (StartupUri)。
    /// </summary>
    public partial class App : Application
    {
    }
}
