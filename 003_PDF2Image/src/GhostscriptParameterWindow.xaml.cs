/*
 * A dialog that lets the user pick a Ghostscript output device and a square resolution, with the
 * window itself as data context. The device list is built from the GhostscriptSharp device enum
 * before the bindings are created, and GetSetting turns the current choice into settings based on
 * the converter defaults. The caller must assign the public Dispatcher field before showing the
 * dialog, because property notifications are sent only through that field. OK and Cancel set the
 * DialogResult that ShowDialog returns.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PDF2Image;
using PDFDiet.Converter;
using GhostscriptSharp;
using System.Windows.Threading;
using SybeVo.ViewModel;

namespace PDF2Image
{
    /// <summary>
    /// GhostscriptParameterWindow.xaml の対話ロジック
    /// </summary>
    public partial class GhostscriptParameterWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// A public field that hides the inherited Dispatcher property; it stays null until the
        /// caller sets it, and until then OnPropertyChanged raises nothing.
        /// </summary>
        public Dispatcher Dispatcher;

        public ObservableCollection<string> OutputFormarts { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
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

        public string SelectedOutputFormats
        {
            get { return _SelectedOutputFormats; }
            set
            {
                _SelectedOutputFormats = value;
                OnPropertyChanged("SelectedOutputFormats");
            }
        }

        public int Resolution
        {
            get { return _Resolution; }
            set
            {
                _Resolution = value;
                OnPropertyChanged("Resolution");
            }
        }

        private string _SelectedOutputFormats = "";
        /// <summary>
        /// Default of 300, applied to both axes by GetSetting.
        /// </summary>
        private int _Resolution = 300;

        public GhostscriptParameterWindow()
        {
            // The list and its first selection are filled before DataContext and
            // InitializeComponent, so the bindings read them when they are created, even though no
            // notification is sent while Dispatcher is null.
            SetOutputFormats();
            DataContext = this;
            InitializeComponent();
        }
        
        private void SetOutputFormats()
        {
            OutputFormarts = new ObservableCollection<string>();
            var devices = Enum.GetNames(typeof(GhostscriptSharp.Settings.GhostscriptDevices));
            // Enum names are sorted with the default string comparison.
            Array.Sort(devices);
            foreach (var device in devices)
            {
                OutputFormarts.Add(device);
            }
            // Inserting pdfimage8 and then pdfimage24 at index 0 puts pdfimage24 first and
            // pdfimage8 second, ahead of the sorted names, where both also appear; pdfimage24
            // becomes the default selection.
            OutputFormarts.Insert(0, GhostscriptSharp.Settings.GhostscriptDevices.pdfimage8.ToString());
            OutputFormarts.Insert(0, GhostscriptSharp.Settings.GhostscriptDevices.pdfimage24.ToString());
            SelectedOutputFormats = OutputFormarts[0];
        }

        public GhostscriptSharp.GhostscriptSettings GetSetting()
        {
            var format = SelectedOutputFormats;
            var reso = Resolution;

            // Starts from the converter defaults, so only the device and the resolution differ;
            // the selected name is parsed back to the enum, and a Resolution of 300 gives
            // Size(300, 300).
            var settings = GhostScriptConverter.GetDefaultSetting();
            settings.Device = (GhostscriptSharp.Settings.GhostscriptDevices)Enum.Parse(typeof(GhostscriptSharp.Settings.GhostscriptDevices), format);
            settings.Resolution = new System.Drawing.Size(reso, reso);

            return settings;
        }

        // マウスドラッグ
        private void Window_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            Left = Left + e.DeltaManipulation.Translation.X;
            Top = Top + e.DeltaManipulation.Translation.Y;
        }

        private bool NowMouseDown = false;
        private Point startPoint;
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike the main window, no mouse capture is taken, so a drag ends on MouseUp or when
            // the pointer leaves the window.
            NowMouseDown = true;
            startPoint = e.GetPosition(this);
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (NowMouseDown == false) return;
            Window window = sender as Window;
            Point nowP = e.GetPosition(window);
            Left += nowP.X - startPoint.X;
            Top += nowP.Y - startPoint.Y;
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NowMouseDown = false;
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            NowMouseDown = false;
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
                            // ShowDialog returns true to OpenGhostscriptConverterDialog, which
                            // then reads GetSetting.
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
                           // ShowDialog returns false, and Convert then sets abort and skips the
                           // current file.
                           DialogResult = false;
                           Close();
                       },
                       parameter => true));
            }
        }
    }
}
