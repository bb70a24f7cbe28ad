/*
 * Drives the batch conversion behind a small progress window that serves as its own data context.
 * StartCommand reads the command-line switches and hands the argument list to a BackgroundWorker,
 * which runs Start. Start picks a converter for each PDF and calls Convert, which asks for
 * Ghostscript settings once through a dialog on the UI thread and then extracts the images into a
 * folder beside the PDF. The progress, title and message properties are set from the worker thread
 * and raised on the dispatcher. Every progress callback returns the IsCancel flag that
 * CancelCommand sets, and processing ends by posting an application shutdown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PDFDiet;
using PDFDiet.Converter;
using PDFDiet.Ghostscript;
using PDFDietProcess.classes;
using SybeVo.ViewModel;

namespace PDF2Image
{
    /// <summary>
    /// MainWindow.xaml の対話ロジック
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event through Dispatcher.BeginInvoke so the setters below can be called from
        /// the worker thread; the notification runs later on the UI thread, and nothing is raised
        /// while there are no subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null && Dispatcher != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var e = new PropertyChangedEventArgs(propertyName);
                    handler(this, e);
                }));
            }
        }

        public int Maximum
        {
            get { return _Maximum; }
            set
            {
                _Maximum = value;
                OnPropertyChanged("Maximum");
            }
        }

        public int Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                OnPropertyChanged("Value");
            }
        }

        public string WindowTitle
        {
            get { return _WindowTitle; }
            set
            {
                _WindowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        public string WindowMessage
        {
            get { return _WindowMessage; }
            set
            {
                _WindowMessage = value;
                OnPropertyChanged("WindowMessage");
            }
        }

        /// <summary>
        /// Set by CancelCommand on the UI thread and read by the worker in Start and in every
        /// progress callback; nothing ever clears it.
        /// </summary>
        private Boolean IsCancel = false;
        private int _Value = 0;
        private int _Maximum = 100;
        private string _WindowTitle = "";
        private string _WindowMessage = "";

        /// <summary>
        /// DataContext is the window itself, so the XAML bindings to WindowTitle, Maximum, Value,
        /// WindowMessage and CancelCommand resolve against the properties of this class.
        /// </summary>
        public MainWindow()
        {
            DataContext = this;
            InitializeComponent();
        }

        // マウスドラッグ
        private void Window_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Touch drag adds the translation since the previous manipulation event to the window
            // position.
            Left = Left + e.DeltaManipulation.Translation.X;
            Top = Top + e.DeltaManipulation.Translation.Y;
        }

        private bool NowMouseDown = false;
        private Point startPoint;
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Records the press point relative to the window and captures the mouse, so move
            // events keep arriving while the pointer is outside the window.
            NowMouseDown = true;
            startPoint = e.GetPosition(this);
            Mouse.Capture(this);
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (NowMouseDown == false) return;
            Window window = sender as Window;
            Point nowP = e.GetPosition(window);
            // The window follows the pointer, so in window coordinates the pointer stays near
            // startPoint and each move applies only the newest offset; start (10,10) and now
            // (15,12) moves the window 5 right and 2 down.
            Left += nowP.X - startPoint.X;
            Top += nowP.Y - startPoint.Y;
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NowMouseDown = false;
            Mouse.Capture(null);
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the worker thread. Entries that don't end in .pdf (case-insensitive) or don't
        /// exist are skipped, which also passes over the program path that GetCommandLineArgs puts
        /// first. Cancel is checked only between files.
        /// </summary>
        private void Start(string[] args, Mode mode, Boolean multithread)
        {
            foreach (var filename in args)
            {
                if (IsCancel) break;

                if (!filename.ToLower().EndsWith(".pdf")) continue;
                if (!File.Exists(filename)) continue;

                switch (mode)
                {
                    case Mode.Automatic:
                        // Automatic mode sends the file to Ghostscript when CheckEmptyImageObjects
                        // returns false, otherwise to iTextSharp.
                        var isEmptyImageObject = iTextSharpConverter.CheckEmptyImageObjects(filename);
                        if (!isEmptyImageObject)
                        {
                            if (!GhostScriptConverter.Enable)
                            {
                                // Without a usable Ghostscript the download starts and the loop
                                // returns without calling Shutdown here; the downloader's Finished
                                // handler shuts down instead, so the remaining files are not
                                // processed.
                                DownloadGhostscript();
                                return;
                            }
                            Convert(new GhostScriptConverter { MultithreadExtraction = multithread }, filename);
                        }
                        else
                            Convert(new iTextSharpConverter { MultithreadExtraction = multithread }, filename);
                        break;

                    case Mode.Ghostscript:
                        if (!GhostScriptConverter.Enable)
                        {
                            DownloadGhostscript();
                            return;
                        }
                        Convert(new GhostScriptConverter { MultithreadExtraction = multithread }, filename);
                        break;

                    case Mode.iTextSharp:
                        Convert(new iTextSharpConverter { MultithreadExtraction = multithread }, filename);
                        break;
                }
            }

            // Reached after all files or after a cancel; the shutdown is posted to the UI thread.
            Shutdown();
        }

        /// <summary>
        /// wait and abort form a handshake between the worker thread and the settings dialog that
        /// runs on the UI thread.
        /// </summary>
        private bool wait = false;
        private bool abort = false;
        /// <summary>
        /// Starts as null only when -gs was given; otherwise StartCommand fills it with defaults
        /// and the dialog never opens. Once set, later Ghostscript converters reuse this same
        /// object, with thumbnails off and the Lib of their own converter.
        /// </summary>
        GhostscriptSharp.GhostscriptSettings gsSettings = null;
        private void Convert(IConverter converter, string filename)
        {
            // ゴーストスクリプトの設定を取得する(最初の一回)
            if ((gsSettings == null) && (converter is GhostScriptConverter))
            {
                // The dialog has to run on the UI thread, so it is posted there while the worker
                // spins below until the posted action clears wait; a rejected dialog sets abort
                // and this file is skipped.
                wait = true;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var result = OpenGhostscriptConverterDialog(converter as GhostScriptConverter);
                    abort = result == false;
                    if (!abort) gsSettings = (converter as GhostScriptConverter).Settings;
                    wait = false;
                }));
                while (wait) { Thread.Sleep(1); }
                if (abort) return;
            }
            else if ((gsSettings != null) && (converter is GhostScriptConverter))
            {
                (converter as GhostScriptConverter).MakeThumbnail = false;
                (converter as GhostScriptConverter).Settings = gsSettings;
                (converter as GhostScriptConverter).Settings.Lib = (converter as GhostScriptConverter).Lib;
            }
            try
            {
                // 出力フォルダ決定
                string outputDir = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + "-images");
                // A file named report.pdf gets a sibling folder named report-images; an existing
                // folder is reused.
                if (!Directory.Exists(outputDir)) Directory.CreateDirectory(outputDir);

                // 変換前処理
                converter.Progress += (s, args) =>
                {
                    Maximum = args.MaxPage;
                    // The page shows as one-based and capped at the page count: CurrentPage 0 of
                    // 10 shows 1, CurrentPage 9 shows 10, and CurrentPage 10 also shows 10.
                    Value = args.CurrentPage >= args.MaxPage ? args.MaxPage : args.CurrentPage + 1;
                    WindowTitle = args.Title;
                    // args.Text is a format string; {0} receives the one-based page and {1} the
                    // page count.
                    WindowMessage = Path.GetFileName(args.Filename) + "\n\n" + string.Format(args.Text, args.CurrentPage + 1, args.MaxPage);
                    // Passes the cancel flag back to whoever raises the event on each callback.
                    return IsCancel;
                };
                // Set after the handler is attached and before Extract, so the window shows a
                // title and message until the first callback arrives.
                WindowTitle = PDF2Image.Properties.Resources.Title;
                WindowMessage = PDF2Image.Properties.Resources.Message;

                // 変換実行
                converter.Extract(filename, outputDir);
            }
            catch (Exception ex)
            {
                // Any failure, including creating the folder, is shown in a message box, and then
                // a shutdown is posted.
                MessageBox.Show(String.Format(PDF2Image.Properties.Resources.ExceptionMessage, ex.Message));
                Shutdown();
            }
        }

        private void Shutdown()
        {
            // Posted through the dispatcher because it is called from the worker thread;
            // Application.Current is null-checked before use.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Application.Current != null)
                    Application.Current.Shutdown();
            }));
        }

        /// <summary>
        /// Runs on the UI thread. The dialog gets this window's Dispatcher so its notifications can
        /// be raised, and a null dialog result counts as false. When the user accepts, the
        /// converter takes the dialog's settings with thumbnails off and keeps its own Lib.
        /// </summary>
        public Boolean OpenGhostscriptConverterDialog(GhostScriptConverter converter)
        {
            var dialog = new GhostscriptParameterWindow();
            dialog.Dispatcher = Dispatcher;
            var result = dialog.ShowDialog() ?? false;

            if (result)
            {
                converter.MakeThumbnail = false;
                converter.Settings = dialog.GetSetting();
                converter.Settings.Lib = converter.Lib;
            }

            return result;
        }

        GhostscriptDownloader gsloader;
        private void DownloadGhostscript()
        {
            // A new downloader is made on each call. FireFinishedMessage is set to false, and the
            // Finished handler below shows its own message only when GhostScriptConverter.Enable
            // is true afterwards, then shuts down in either case.
            gsloader = new GhostscriptDownloader();
            gsloader.FireFinishedMessage = false;
            gsloader.Started += (s, args) =>
            {
                WindowTitle = PDF2Image.Properties.Resources.GSDLStartedWindowTitle;
                WindowMessage = PDF2Image.Properties.Resources.GSDLStartedWindowMessage;
            };
            gsloader.Progress += (s, args) =>
            {
                Maximum = args.MaxPage;
                // Unlike page conversion, download progress is not shifted by one; it is only
                // capped at MaxPage.
                Value = args.CurrentPage >= args.MaxPage ? args.MaxPage : args.CurrentPage;
                WindowTitle = args.Title;
                WindowMessage = string.Format(args.Text, args.CurrentPage, args.MaxPage);
                return IsCancel;
            };
            gsloader.Finished += (s, args) =>
            {
                if (GhostScriptConverter.Enable) MessageBox.Show(PDF2Image.Properties.Resources.GSDLFinishedMessage);
                Shutdown();
            };
            gsloader.CheckGhostscript(true);
        }

        private ICommand _StartCommand;
        public ICommand StartCommand
        {
            get
            {
                // The command is created on first access and then cached.
                return _StartCommand
                    ?? (_StartCommand = new RelayCommand<object>(
                        parameter =>
                        {
                            string[] args = Environment.GetCommandLineArgs();

                            CommandLineParser clp = CommandLineParser.Parse(args);
                            // A null parse result counts as invalid arguments and throws an
                            // ArgumentException.
                            if (clp == null) throw new ArgumentException(PDF2Image.Properties.Resources.InvalidCommandLineParameter);

                            var mode = Mode.Automatic;
                            // -g takes priority over -i when both are given; with neither,
                            // Automatic mode is used.
                            if (clp.Dic.ContainsKey("-g"))
                                mode = Mode.Ghostscript;
                            else if (clp.Dic.ContainsKey("-i"))
                                mode = Mode.iTextSharp;

                            var multithread = false;
                            if (clp.Dic.ContainsKey("-m"))
                                multithread = true;

                            // Without -gs the default Ghostscript settings are stored now, so
                            // Convert never opens the settings dialog; with -gs the dialog appears
                            // for the first file that goes to Ghostscript.
                            if (!clp.Dic.ContainsKey("-gs"))
                                gsSettings = GhostScriptConverter.GetDefaultSetting();

                            if (args.Length < 1) return;

                            // Conversion runs on a BackgroundWorker so the UI thread stays free to
                            // show progress, run the settings dialog and accept Cancel.
                            var worker = new BackgroundWorker();

                            worker.DoWork += (s, e) =>
                            {
                                Start(args, mode, multithread);
                            };
                            worker.RunWorkerAsync();
                        },
                        parameter => true));
            }
        }

        private ICommand _OKCommand;
        public ICommand OKCommand
        {
            get
            {
                return _OKCommand
                    ?? (_OKCommand = new RelayCommand<String>(
                        parameter =>
                        {
                            DialogResult = true;
                            Close();
                        },
                        parameter => true));
            }
        }

        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return _CancelCommand
                    ?? (_CancelCommand = new RelayCommand<object>(
                        parameter =>
                        {
                            // Only raises the flag: the worker sees it before the next file and
                            // passes it back from each progress callback.
                            IsCancel = true;
                        },
                        parameter => true));
            }
        }

    }
}
