/*
 * Moves the window by touch manipulation or by mouse drag, and takes files dropped on the list
 * box. Dropped files are queued as text extraction or compression jobs depending on the
 * application mode, and then the next process is started. The constructor gives MainViewModel
 * static access to this window and its dispatcher.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using PDFDietEasy.classes;

namespace PDFDietEasy
{
    /// <summary>
    /// MainWindow.xamlのインターラクション ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set by MouseDown and cleared by MouseUp; MouseMove moves the window only while it is
        /// true.
        /// </summary>
        private bool NowMouseDown = false;
        private Point startPoint = new Point();

        public MainWindow()
        {
            InitializeComponent();
            MainViewModel.MainWindow = this;
            MainViewModel.Dispatcher = Dispatcher;
        }

        private void Window_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            Left += e.DeltaManipulation.Translation.X;
            Top += e.DeltaManipulation.Translation.Y;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NowMouseDown = true;
            startPoint = e.GetPosition(this);
            // Capturing the mouse keeps MouseMove and MouseUp coming to this window even if the
            // pointer leaves it during a fast drag.
            Mouse.Capture(this);
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (NowMouseDown == false)
            {
                return;
            }

            Window window = sender as Window;
            Point curPoint = e.GetPosition(window);
            // The position is relative to the window, so shifting by the offset from startPoint
            // puts the pointer back there; for example, start (10,10) and current (15,12) move the
            // window 5 right and 2 down.
            Left += curPoint.X - startPoint.X;
            Top += curPoint.Y - startPoint.Y;
        }
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NowMouseDown = false;
            Mouse.Capture(null);
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void listBox_PreviewDragOver(object sender, System.Windows.DragEventArgs e)
        {
            // ファイルがドラッグされている場合
            if (e.Data.GetData(DataFormats.FileDrop) != null)
            {
                // ファイルのドラッグを許可
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                // それ以外の場合はドラッグを許可しない
                e.Effects = DragDropEffects.None;
            }
            // Marking the event handled keeps the list box's default drag handling from replacing
            // the chosen effect.
            e.Handled = true;
        }

        void listBox_Drop(object sender, System.Windows.DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null && files.Length > 0)
            {
                // ドラッグされてきたファイルパスのリストから処理を登録する
                switch (PDFDietEasy.App.Mode)
                {
                    case RunningMode.PDF2ClearText:
                        MainViewModel.AddPDF2TextProcess(files);
                        break;
                    // Any mode other than PDF2ClearText queues compression.
                    default:
                        MainViewModel.AddCompressProcess(files);
                        break;
                }
                MainViewModel.RunNextProcess();
            }
        }

    }
}
