/*
 * Converts folders of images into PDFs on a background worker while this borderless window shows
 * progress through properties its own bindings read. StartCommand reads the command-line switches,
 * filters the arguments down to non-empty folders with GetFolders, and hands them to Start on a
 * BackgroundWorker. Start builds one PDFMaker per folder and feeds the maker's Progress callback
 * into Maximum, Value, WindowTitle and WindowMessage. Every property change is raised through the
 * Dispatcher, so the worker thread may set them freely. CancelCommand only sets IsCancel, which
 * Start reads between folders and the Progress handler hands back to the maker; after the loop,
 * Shutdown ends the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using PDFDiet;
using PDFDiet.BookMaker;
using PDFDiet.Source;
using PDFDietProcess.classes;
using SybeVo.ViewModel;
using System.Windows.Markup;

namespace Image2PDF
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        //ボタン押下時の処理
        bool IsCancel = false;

        //主な進捗情報
        private int _Maximum = 100;
        private int _Value = 0;
        private string _WindowTitle = "";
        private string _WindowMessage = "";

        #region INotifyPropertyChanged メンバー

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Posts the notification with BeginInvoke instead of raising it directly, so setters
        /// called from the worker thread return at once and the bound controls are updated on the
        /// UI thread.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            //コールバック通知
            PropertyChangedEventHandler handler = this.PropertyChanged;
            // The handler is captured before queueing; with no subscribers or no Dispatcher the
            // change is simply not reported.
            if (handler != null && this.Dispatcher != null)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                        handler(this, e);
                    }));
            }
        }
        #endregion

        #region 変数定義

        /// <summary>
        /// 進捗度100%
        /// </summary>
        public int Maximum
        {
            get
            {
                return _Maximum;
            }
            set
            {
                _Maximum = value;
                OnPropertyChanged("Maximum");
            }
        }

        /// <summary>
        /// 進捗度の現在値
        /// </summary>
        public int Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
                OnPropertyChanged("Value");
            }
        }
        /// <summary>
        /// 現在のファイル名とインデックス
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return _WindowTitle;
            }
            set
            {
                _WindowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }
        /// <summary>
        /// 現在のページ/トータルページ
        /// </summary>
        public string WindowMessage
        {
            get
            {
                return _WindowMessage;
            }
            set
            {
                _WindowMessage = value;
                OnPropertyChanged("WindowMessage");
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            // Set before InitializeComponent so the XAML bindings (WindowTitle, Maximum, Value,
            // WindowMessage, CancelCommand) resolve against this window's own properties.
            this.DataContext = this;

            //初期化
            InitializeComponent();
        }
        #endregion

        #region ウィンドウ移動
        private bool NowMouseDown = false;
        private Point startPoint;
        private void Window_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            Left += e.DeltaManipulation.Translation.X;
            Top += e.DeltaManipulation.Translation.Y;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NowMouseDown = true;
            // startPoint is the grab position relative to the window. Each move adds the offset
            // from it, so the grabbed point stays under the cursor: start (50,20), pointer at
            // (53,18) moves the window by +3 and -2, after which the pointer is again at (50,20)
            // relative.
            startPoint = e.GetPosition(this);
            // Capturing keeps MouseMove and MouseUp arriving even when a fast drag leaves the
            // window's area.
            Mouse.Capture(this);  // ここがポイント(2)
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (!NowMouseDown)
            {
                return;
            }

            Window window = sender as Window;
            Point pt = e.GetPosition(window);
            Left += pt.X - startPoint.X;
            Top += pt.Y - startPoint.Y;
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NowMouseDown = false;
            // Releasing capture lets other windows receive mouse input again once the drag ends.
            Mouse.Capture(null);  // ここがポイント(3)
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e) { }
        #endregion

        #region 変換処理
        /// <summary>
        /// 変換処理
        /// </summary>
        private void Start(string[] args, bool scansnap, bool multithread, bool visibletitlenumber)
        {

            // maxCount counts every folder handed in, and finishedCount the folders already
            // attempted; the message shows them as "(finished/total)", e.g. "(1/3)" while the
            // second of three folders converts.
            int maxCount = args.Length;
            int finishedCount = 0;
            for (int index = 0; index < args.Length; index++)
            {
                // Cancel is checked here only between folders; inside a folder, the Progress
                // handler passes the flag to the maker.
                if (IsCancel)
                {
                    break;
                }
                string folderPath = args[index].TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);

                //フォルダが渡された場合のみ処理する
                if (!System.IO.File.Exists(folderPath) && System.IO.Directory.Exists(folderPath))
                {
                    // Folders were already filtered by GetFolders, but an empty one is still
                    // reported and skipped without raising finishedCount.
                    string[] files = System.IO.Directory.GetFiles(folderPath);
                    if (files == null || files.Length < 1)
                    {
                        System.Windows.MessageBox.Show(String.Format(Properties.Resources.FileNotFound, folderPath));
                        continue;
                    }

                    //入力ファイルの準備
                    FolderSource source = new FolderSource();
                    source.Source = folderPath;
                    source.Open();
                    
                    //ISBNの取得
                    string isbn = PDFDietLibrary.Misc.ISBNDownloader.GetISBN(source);

                    //書籍情報の取得
                    PDFDietLibrary.Misc.ISBNData data = new PDFDietLibrary.Misc.ISBNData();
                    // The book-details lookup runs only when an ISBN was found; otherwise data
                    // keeps its default, and its IsEmpty later decides whether it is used.
                    if(!"".Equals(isbn)) {
                        data = PDFDietLibrary.Misc.ISBNDownloader.Start(isbn);
                    }

                    //PDF作成者
                    PDFMaker maker = new PDFMaker();
                    // May run on the worker thread; the property setters queue the UI update
                    // themselves. Returning IsCancel gives the maker the cancel flag on every
                    // progress report.
                    maker.Progress += delegate(object s, PDFDiet.ProgressEventArgs e) {
                        //変換中なので０オリジン　終了したら同じ値で止まらないように判定
                        Maximum = e.MaxPage;
                        // CurrentPage is zero-based while a page converts, so it is shown plus one
                        // and clamped: with MaxPage 10, page 0 shows 1, page 9 shows 10, and a
                        // final report of 10 stays 10.
                        Value = e.CurrentPage >= e.MaxPage ? e.MaxPage : e.CurrentPage + 1;
                        WindowTitle = e.Title;
                        // e.Text is a format string taking the one-based page and the page total
                        // as its two arguments.
                        WindowMessage = System.IO.Path.GetFileName(e.Filename) + " (" + finishedCount + "/" + maxCount + ")" + "\n\n" + String.Format(e.Text, e.CurrentPage + 1, e.MaxPage);

                        return IsCancel;
                    };

                    //パラメータ取得
                    PDFDiet.Parameter param = new PDFDiet.Parameter();
                    // With the -s switch, fixed Producer and Creator strings replace the
                    // parameter's defaults; without it the defaults are kept.
                    param.Producer = (scansnap) ? "PFU ScanSnap Organizer 4.1.14" : param.Producer;
                    param.Creator = (scansnap) ? "Adobe PDF Scan Library 3.2" : param.Creator;
                    param.VisibleBookmarkTitleNumber = visibletitlenumber;
                    maker.Param = param;

                    //作成者取得
                    maker.Author = ""; 

                    //PDF出力するフォルダを指定する
                    maker.FolderPath = folderPath;

                    maker.Keywords = "";
                    
                    //出力ファイル名はフォルダ名と同じにしておく
                    string outputPdfPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(folderPath), System.IO.Path.GetFileName(folderPath) + ".pdf");
                    // The PDF is written beside the folder and named after it: C:\scans\BookA
                    // becomes C:\scans\BookA.pdf.
                    maker.OutputPath = outputPdfPath;

                    //PDFファイルのタイトル
                    maker.Title = System.IO.Path.GetFileName(folderPath);

                    //アウトラインを分解するファイル
                    string tocPath = System.IO.Path.ChangeExtension(outputPdfPath, ".txt");
                    
                    //アウトライン情報取得
                    TOC toc = TOCReader.Read(tocPath, source.MaxPages, param);
                    // The table of contents comes from a text file named like the PDF, e.g.
                    // C:\scans\BookA.txt, read against the source's page count and then offset by
                    // the parameter settings.
                    TOCReader.OffsetPageNumber(toc, param);

                    //ISBNからの情報を入れ込む
                    if (!data.IsEmpty)
                    {
                        // Looked-up book details replace the folder-name title and the empty
                        // author set above.
                        maker.Title = data.Title;
                        maker.Subject = data.Subject;
                        maker.Author = data.Creator;
                    }

                    // A failed conversion is reported with its folder path, and the loop goes on
                    // to the next folder.
                    try
                    {
                        //実際の変換処理
                        maker.Convert(toc);
                    }
                    catch (Exception ee)
                    {
                        System.Windows.MessageBox.Show(String.Format("{0}\n\n{1}", ee.Message,folderPath));
                    }
                    // Counted whether or not the conversion succeeded.
                    finishedCount ++;
                }
            }

            // Reached after the loop ends normally or through cancel, so the application always
            // closes once work stops.
            Shutdown();
        }
        /// <summary>
        /// すべての処理が終わったら呼ぶ
        /// </summary>
        private void Shutdown()
        {
            // Start runs on the worker thread, so the shutdown is queued onto the UI dispatcher.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (System.Windows.Application.Current != null)
                    {
                        System.Windows.Application.Current.Shutdown();
                    }
                }));
        }
        #endregion

        #region Command
        /// <summary>
        /// 変換開始コマンド
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                // Created once and cached. Environment.GetCommandLineArgs includes the executable
                // path; GetFolders drops it later because it is a file.
                return _StartCommand ?? (_StartCommand = new RelayCommand<object>(
                    (parameter) =>
                    {
                        string[] commandlineArgs = Environment.GetCommandLineArgs();
                        CommandLineParser cli = CommandLineParser.Parse(commandlineArgs);

                        // A null result from the parser means the arguments could not be parsed,
                        // and the command throws instead of starting work.
                        if (cli == null)
                        {
                            throw new ArgumentException(Properties.Resources.InvalidCommandLineParameter);
                        }

                        // Switches count only by presence as keys in the parsed dictionary; their
                        // values are ignored.
                        bool multithread = false;
                        if (cli.Dic.ContainsKey("-m"))
                        {
                            multithread = true;
                        }
                        bool scansnap = false;
                        if (cli.Dic.ContainsKey("-s"))
                        {
                            scansnap = true;
                        }

                        bool visibletitlenumber = false;
                        if (cli.Dic.ContainsKey("-t"))
                        {
                            visibletitlenumber = true;
                        }

                        if (commandlineArgs.Length < 1)
                        {
                            return;
                        }
                        // The conversion runs on a BackgroundWorker so the UI thread stays free to
                        // draw progress and handle the cancel button. GetFolders is called inside
                        // DoWork, so its message boxes also come from the worker.
                        BackgroundWorker bw = new BackgroundWorker();
                        bw.DoWork += delegate(object s, DoWorkEventArgs args)
                        {
                            Start(GetFolders(commandlineArgs), scansnap, multithread, visibletitlenumber);
                        };
                        // A failure outside a folder's conversion ends the worker: it is shown and
                        // the application closes.
                        bw.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs args)
                        {
                            if (args.Error != null)
                            {
                                System.Windows.MessageBox.Show(args.Error.Message);
                                Shutdown();
                            }
                        };
                        bw.RunWorkerAsync();
                    },
                    (parameter) =>
                    {
                        return true;
                    }));
            }
        }
        /// <summary>
        /// Keeps arguments that do not start with "-", name an existing directory rather than a
        /// file, and contain at least one file directly inside; GetFiles does not search
        /// subfolders. Empty folders are reported and left out.
        /// </summary>
        public string[] GetFolders(string[] args)
        {
            List<string> folders = new List<string>();
            foreach (string folderPath in args)
            { 

                //コマンドラインオプションはスキップ
                if (folderPath.StartsWith("-"))
                {
                    continue;
                }

                //フォルダが渡された場合のみ対象にする
                if (!System.IO.File.Exists(folderPath) && System.IO.Directory.Exists(folderPath))
                {
                    string[] tempFiles = System.IO.Directory.GetFiles(folderPath);
                    if (tempFiles == null || tempFiles.Length < 1)
                    {
                        System.Windows.MessageBox.Show(String.Format(Properties.Resources.FileNotFound, folderPath));
                        continue;
                    }

                    folders.Add(folderPath);

                }
            }

            return folders.ToArray();
        }

        /// <summary>
        /// 選択するコマンド
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return _OKCommand ?? (_OKCommand = new RelayCommand<string>(
                    (parameter) =>
                    {
                        // Sets DialogResult to true, then closes the window.
                        DialogResult = true;
                        Close();
                    },
                    (parameter) =>
                    {
                        return true;
                    }));
            }
        }

        /// <summary>
        /// 選択をキャンセルコマンド
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return _CancelCommand ?? (_CancelCommand = new RelayCommand<object>(
                    (parameter) =>
                    {
                        // Only raises the flag; the window stays open until the running conversion
                        // notices it and Shutdown runs.
                        IsCancel = true;
                    },
                    (parameter) =>
                    {
                        return true;
                    }));
            }
        }
        private ICommand _StartCommand;

        private ICommand _OKCommand;
        private ICommand _CancelCommand;
        #endregion
    }
}
