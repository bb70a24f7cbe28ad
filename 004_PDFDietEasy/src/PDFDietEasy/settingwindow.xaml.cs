/*
 * Code-behind for the settings window. It links the SettingViewModel declared in XAML back to the
 * window and its dispatcher, and moves the window by touch or by mouse drag. A double-click on the
 * title row toggles maximize, and a file dropped on the preview grid goes to the view model. The
 * mouse drag relies on MouseDown, MouseMove and MouseUp sharing startPoint and NowMouseDown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PDFDietEasy.Properties;

namespace PDFDietEasy
{
    public partial class SettingWindow : Window
    {
        /// <summary>
        /// Cursor position relative to the window when the drag began. Each move shifts the window
        /// by the cursor's offset from this point, which puts the cursor back at the same relative
        /// spot.
        /// </summary>
        private System.Windows.Point startPoint;
        private Boolean NowMouseDown=false;

        /// <summary>
        /// Localized title, read from the resources on every access.
        /// </summary>
        public String WindowTitle
        {
            get
            {
                return PDFDietEasy.Properties.Resources.SettingWindowTitle;
            }
        }
        
        public SettingWindow()
        {
            this.InitializeComponent();
            // The view model is the DataContext instance that InitializeComponent creates, so
            // these assignments must come after that call.
            this.SettingViewModel.MainWindow = this;
            this.SettingViewModel.Dispatcher = this.Dispatcher;
        }

        private void Window_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Move the Window with the manipulation
            this.Left += e.DeltaManipulation.Translation.X;
            this.Top += e.DeltaManipulation.Translation.Y;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image)
            {
                return; // 子要素画像の MouseDown 上でなら、ウィンドウ移動をしない
            }
            this.NowMouseDown = true;
            this.startPoint = e.GetPosition(this);
            // Capture keeps MouseMove and MouseUp arriving here even when a fast drag outruns the
            // window.
            Mouse.Capture(this);
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this.NowMouseDown) return;

            var window = sender as Window;
            var thisPoint = e.GetPosition(window);

            // Example: the drag starts at (10,10) and the cursor moves to (15,12), so the window
            // moves by (+5,+2) and the cursor is at (10,10) again.
            this.Left = this.Left + thisPoint.X - this.startPoint.X;
            this.Top = this.Top + thisPoint.Y - this.startPoint.Y;
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image)
            {
                return; // 子要素画像の MouseUp 上では、NowMouseDown を false にしない。
            }
            this.NowMouseDown = false;
            // Releasing capture lets other elements receive mouse input again.
            Mouse.Capture(null);
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Y is measured from the top of Title_Grid, so a value past its ActualHeight lies in
            // the rows below.
            if (e.GetPosition(Title_Grid).Y > Title_Grid.ActualHeight)
            {
                return; // 子要素サムネイルリスト上のダブルクリックならば最大化しない
            }
            this.WindowState = (this.WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
        }
        private void Preview_Grid_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Only file-drop data gets the Copy effect. Marking the event handled keeps the grid's
            // default drag-over handling from replacing it.
            if (e.Data.GetData(DataFormats.FileDrop) != null)
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }
        private void Preview_Grid_Drop(object sender, DragEventArgs e)
        {
            var fileList = e.Data.GetData(DataFormats.FileDrop) as string[];
            // Non-file data makes the as-cast give null, so nothing is loaded.
            if (fileList != null && fileList.Length > 0)
            {
                // fileListの最初のファイルを読み込む
                SettingViewModel.SetSource(fileList[0]);
            }

        }

        private void window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                // TryFindResource returns null instead of throwing when the storyboard is not
                // defined.
                var story = this.TryFindResource("OpenAdvancedGrid");
                if (story != null)
                {
                    (story as System.Windows.Media.Animation.Storyboard).Begin();
                }
            }
        }
    }
}
