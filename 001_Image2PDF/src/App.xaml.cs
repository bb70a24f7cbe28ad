using System.Windows;

namespace Image2PDF
{
    /// <summary>
    /// App.xaml の相互作用ロジック: MainWindow を開く (StartupUri)。
    /// </summary>
    public partial class App : Application
    {
    }
}
