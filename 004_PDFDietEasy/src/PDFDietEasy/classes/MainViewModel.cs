/*
 * View model of MainWindow: the queue of worker jobs. The command line (App) or a drop on the list
 * adds one CompressProcess or PDF2ClearTextProcess per file; RunNextProcess starts waiting jobs up
 * to the selected profile's MaxProcess, and runs again whenever a job stops running. The queue
 * set up from the command line starts when the window has loaded (WindowLoadedAction). The
 * window's named controls are wired up when MainWindow is set.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PDFDiet;
using SybeVo.ViewModel;

namespace PDFDietEasy.classes
{
    public class MainViewModel : ViewModelBase
    {
        private readonly object queueLock = new object();
        private MainWindow _MainWindow;
        private string _MainWindowTitle = "PDFDietEasy";

        /// <summary>
        /// Output folder handed to each job added from now on ("" is beside the source).
        /// </summary>
        public string OutputPath { get; set; }

        public ObservableCollection<BaseProcess> Processes { get; private set; }

        public string MainWindowTitle
        {
            get { return _MainWindowTitle; }
            set { _MainWindowTitle = value; OnPropertyChanged("MainWindowTitle"); }
        }

        /// <summary>
        /// Parallel workers allowed: the selected profile's MaxProcess.
        /// </summary>
        public int MaxProcess
        {
            get { return App.ProfileManager.GetSelectedProfile.Parameter.MaxProcess; }
            set
            {
                App.ProfileManager.GetSelectedProfile.Parameter.MaxProcess = value;
                OnPropertyChanged("MaxProcess");
                RunNextProcess();
            }
        }

        public MainWindow MainWindow
        {
            get { return _MainWindow; }
            set
            {
                _MainWindow = value;
                if (value != null) Wire(value);
            }
        }

        public MainViewModel()
        {
            OutputPath = "";
            Processes = new ObservableCollection<BaseProcess>();
        }

        /// <summary>
        /// One CompressProcess per existing file or folder.
        /// </summary>
        public void AddCompressProcess(string[] files)
        {
            foreach (string file in files)
            {
                if (!File.Exists(file) && !Directory.Exists(file)) continue;
                Add(new CompressProcess { SourcePath = file });
            }
        }

        /// <summary>
        /// One PDF2ClearTextProcess per existing file; the -ocr switch is not one.
        /// </summary>
        public void AddPDF2TextProcess(string[] files)
        {
            foreach (string file in files)
            {
                if (!File.Exists(file)) continue;
                Add(new PDF2ClearTextProcess { SourcePath = file });
            }
        }

        private void Add(BaseProcess process)
        {
            process.OutputFolder = OutputPath;
            process.Profile = App.ProfileManager.GetSelectedProfile;
            process.PropertyChanged += Process_PropertyChanged;
            lock (queueLock)
            {
                Processes.Add(process);
            }
        }

        /// <summary>
        /// Starts waiting jobs while fewer than MaxProcess are running.
        /// </summary>
        public void RunNextProcess()
        {
            lock (queueLock)
            {
                int max = Math.Max(1, MaxProcess);
                foreach (BaseProcess p in Processes.ToList())
                {
                    if (Processes.Count(x => x.Enabled) >= max) break;
                    if (!p.Enabled && p.Status == ConvertStatus.Waiting)
                    {
                        p.Start();
                    }
                }
            }
        }

        private void Process_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BaseProcess p = sender as BaseProcess;
            if (p != null && e.PropertyName == "Enabled" && !p.Enabled)
            {
                RunNextProcess();
            }
        }

        /// <summary>
        /// Binds the window's named controls to this view model.
        /// </summary>
        private void Wire(MainWindow w)
        {
            w.SetBinding(Window.TitleProperty, new Binding("MainWindowTitle"));
            w.WindowLoadedAction.Command = new RelayCommand<object>(o => RunNextProcess(), null);

            w.Minimize_Button.Click += (s, e) => w.WindowState = WindowState.Minimized;
            w.Maximize_Button.Click += (s, e) => w.WindowState =
                w.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            w.Close_Button.Click += (s, e) => w.Close();

            w.listBox.ItemsSource = Processes;
            w.listBox.ItemTemplate = ProcessTemplate();

            w.MaxProcess_Slider.Minimum = 1;
            w.MaxProcess_Slider.Maximum = Math.Max(Environment.ProcessorCount, MaxProcess);
            w.MaxProcess_Slider.IsSnapToTickEnabled = true;
            w.MaxProcess_Slider.TickFrequency = 1;
            w.MaxProcess_Slider.SetBinding(Slider.ValueProperty,
                new Binding("MaxProcess") { Mode = BindingMode.TwoWay });
            w.MaxProcess_TextBlock.SetBinding(TextBlock.TextProperty, new Binding("MaxProcess")
            {
                StringFormat = PDFDietEasy.Properties.Resources.MainWindowMaxProcessLabel + " {0}"
            });

            w.Request_Button.Content = PDFDietEasy.Properties.Resources.Request_Title;
            w.Request_Button.Click += (s, e) =>
                System.Diagnostics.Process.Start(PDFDietEasy.Properties.Resources.Request_Url);
        }

        /// <summary>
        /// A queue entry: source name, status, page progress and error message.
        /// </summary>
        private static DataTemplate ProcessTemplate()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            AppendText(panel, "SourcePath", 0);
            AppendText(panel, "Status", 8);

            FrameworkElementFactory bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(FrameworkElement.WidthProperty, 100.0);
            bar.SetValue(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0));
            bar.SetBinding(ProgressBar.MaximumProperty, new Binding("MaxPages"));
            bar.SetBinding(ProgressBar.ValueProperty, new Binding("FinishedCount"));
            panel.AppendChild(bar);

            AppendText(panel, "ErrorMessage", 8);

            return new DataTemplate { VisualTree = panel };
        }

        /// <summary>
        /// A text bound to the job's property, the given space to its left.
        /// </summary>
        private static void AppendText(FrameworkElementFactory panel, string property, double left)
        {
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(FrameworkElement.MarginProperty, new Thickness(left, 0, 0, 0));
            text.SetBinding(TextBlock.TextProperty, new Binding(property));
            panel.AppendChild(text);
        }
    }
}
