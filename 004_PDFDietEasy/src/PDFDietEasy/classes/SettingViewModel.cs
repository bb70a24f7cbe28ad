/*
 * View model of SettingWindow. When MainWindow is set, the window's named controls are bound to
 * the selected profile's Parameter members and to the profile commands their names give
 * (Profile_ComboBox selects, MakeProfile_Image makes, DeleteProfile_Image deletes); the profile
 * is saved when another one is selected and when the window closes (WindowCloseAction).
 * SetSource opens a dropped book for the preview: its current page run through the selected
 * profile's filter chain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using PDFDiet;
using PDFDiet.Filter;
using PDFDiet.Source;
using PDFDietEasy.Properties;
using SybeVo.ViewModel;
using Xceed.Wpf.Toolkit;

namespace PDFDietEasy.classes
{
    public class SettingViewModel : ViewModelBase
    {
        /// <summary>
        /// The window being driven; assigning it through MainWindow wires its controls.
        /// </summary>
        private SettingWindow _MainWindow;
        /// <summary>
        /// The book opened by SetSource for the preview. It is null when no book is open or the
        /// last open failed, and ShowPreview does nothing while it is null.
        /// </summary>
        private ISource source;
        /// <summary>
        /// Kept 1-based and clamped to the open book's pages by the PageNumber setter.
        /// </summary>
        private int _PageNumber = 1;

        public SettingWindow MainWindow
        {
            get { return _MainWindow; }
            set
            {
                _MainWindow = value;
                // Wiring needs the window's named controls, so it waits until a window is
                // assigned.
                if (value != null) Wire(value);
            }
        }

        public Profile SelectedProfile
        {
            // Not stored here: the profile manager resolves the title kept in PDFDietEasyParameter
            // and falls back to the default profile.
            get { return App.ProfileManager.GetSelectedProfile; }
            set
            {
                // Null or the current profile is ignored, so a combo box echoing the current
                // selection does not cause a save and rebind.
                if (value == null || value == SelectedProfile) return;
                // Order matters: the outgoing profile is saved while the getter still returns it,
                // before the title change makes the getter return the new one.
                SelectedProfile.Save();
                PDFDietEasyParameter.Instance.SelectedProfileTitle = value.Title;
                OnPropertyChanged("SelectedProfile");
                // Moves every setting control onto the new profile's Parameter; the preview is
                // then redrawn with the new profile's filters.
                BindParameter();
                ShowPreview();
            }
        }

        /// <summary>
        /// Preview page, from 1.
        /// </summary>
        public int PageNumber
        {
            get { return _PageNumber; }
            set
            {
                // Clamp example: for a 12-page book, 15 becomes 12 and 0 becomes 1. With no book
                // open, every value becomes 1.
                int max = source == null ? 1 : Math.Max(1, source.MaxPages);
                _PageNumber = Math.Max(1, Math.Min(max, value));
                OnPropertyChanged("PageNumber");
                ShowPreview();
            }
        }

        /// <summary>
        /// Opens a book (PDF, ZIP or image folder) for the preview and shows its first page.
        /// </summary>
        public void SetSource(string path)
        {
            try
            {
                // The previous book is closed and forgotten first, so a failed open leaves no
                // preview source rather than the old one.
                if (source != null) source.Close();
                source = null;
                // Both this and a failed Open end in the catch below, which shows the path in a
                // message box.
                if (!File.Exists(path) && !Directory.Exists(path)) throw new FileNotFoundException(path);

                ISource s = SourceFactory.GetSource(path);
                if (!s.Open()) throw new IOException(path);
                source = s;
                // The up-down's upper limit follows the page count; a book reporting zero pages
                // still allows page 1.
                MainWindow.PageNumber_IntegerUpDown.Maximum = Math.Max(1, source.MaxPages);
                // The field is set directly so the page reset and the redraw each happen once, not
                // again through the PageNumber setter.
                _PageNumber = 1;
                OnPropertyChanged("PageNumber");
                ShowPreview();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(Resources.PreviewSourceCantOpen + "\n" + ex.Message, Resources.SettingWindowTitle);
            }
        }

        /// <summary>
        /// Runs the preview page through the area check and the profile's filter chain, as the
        /// worker does, and shows the first resulting image.
        /// </summary>
        private void ShowPreview()
        {
            // There is nothing to draw before a book is opened or before the window is assigned.
            if (source == null || MainWindow == null) return;
            try
            {
                Parameter param = SelectedProfile.Parameter;
                // PageNumber counts from 1 and GetImage from 0.
                BitmapContainer page = source.GetImage(PageNumber - 1);
                if (page == null || page.Image == null) return;

                FilterChainParam chain = new FilterChainParam();
                // The area check runs on a clone, which is disposed right after, so it never
                // touches the page image that goes through the filters.
                List<FilterParam> area = new List<FilterParam>
                {
                    new FilterParam { Index = 0, Image = (Bitmap)page.Image.Clone(), ChainParam = chain }
                };
                new AreaCheckFilter().GetImage(area);
                area[0].Dispose();
                // The same chain object is handed to the filter list below, so whatever the area
                // check and SetRecompress put into it reaches those filters.
                PageRectAverage.SetRecompress(chain);

                List<FilterParam> images = new List<FilterParam>
                {
                    new FilterParam { Index = 0, Image = page.Image, ChainParam = chain }
                };
                // The filter chain is built from the selected profile's parameters. Its result is
                // read back from the list, so the filters leave their output there.
                FilterFactory.GetInstance(param).GetImage(images);

                // Only the first resulting image is shown. ToBitmapImage copies it into PNG bytes,
                // so the bitmaps can be disposed on the next line.
                MainWindow.preview_Image.Source = ToBitmapImage(images[0].Image);
                foreach (FilterParam f in images) f.Dispose();
            }
            catch (Exception ex)
            {
                // A page or filter failure is reported the same way as a failed open, and the
                // previous preview image stays on screen.
                System.Windows.MessageBox.Show(Resources.PreviewSourceCantOpen + "\n" + ex.Message, Resources.SettingWindowTitle);
            }
        }

        private static BitmapImage ToBitmapImage(Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit decode the whole stream at once, so the image stays usable
                // after the using block disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
        }

        /// <summary>
        /// Makes a profile, with the selected one's settings, under a name the user gives.
        /// </summary>
        private void MakeProfile()
        {
            // InputBox returns an empty string on Cancel, which the length check below rejects
            // just like a blank name.
            string title = Microsoft.VisualBasic.Interaction.InputBox(
                Resources.MakeProfileCommandTitle, Resources.SettingWindowTitle, "").Trim();
            // The title goes into the profile's file name through Profile.GetPath, so characters
            // not allowed in file names are refused. An existing title is refused too; neither
            // case shows a message.
            if (title.Length == 0
                || title.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || App.ProfileManager.Profiles.Any(p => p.Title == title))
            {
                return;
            }

            string filename = Profile.GetPath(title);
            // The file is written from a clone before the profile is listed, so the new profile
            // starts with a copy of the current settings rather than sharing their object.
            SybeVo.Data.LocalSettings.Save<Parameter>(SelectedProfile.Parameter.Clone(), filename);
            Profile profile = new Profile { Title = title, Filename = filename, CanDelete = true };
            App.ProfileManager.Profiles.Add(profile);
            // Assigning through the setter saves the previous profile, selects the new one and
            // rebinds the controls to it.
            SelectedProfile = profile;
        }

        /// <summary>
        /// Deletes the selected profile after asking; the default one cannot be deleted.
        /// </summary>
        private void DeleteProfile()
        {
            Profile profile = SelectedProfile;
            // ProfileManager makes the default profile with CanDelete false.
            if (!profile.CanDelete) return;
            if (System.Windows.MessageBox.Show(
                    string.Format(Resources.DeleteProfileConfirm, profile.Title),
                    Resources.MessageBoxSelect, MessageBoxButton.YesNo, MessageBoxImage.Question)
                != MessageBoxResult.Yes)
            {
                return;
            }

            // The file is deleted first, then the entry leaves the list that the combo box shows.
            profile.Delete();
            App.ProfileManager.Profiles.Remove(profile);
            // After the removal, the getter already falls back to the default profile. Assigning
            // it through SelectedProfile's setter would stop at the equality check, so the title,
            // notification, rebinding and preview are done here instead.
            PDFDietEasyParameter.Instance.SelectedProfileTitle = ProfileManager.DefaultProfileTitle;
            OnPropertyChanged("SelectedProfile");
            BindParameter();
            ShowPreview();
        }

        /// <summary>
        /// Binds the window's named controls to this view model.
        /// </summary>
        private void Wire(SettingWindow w)
        {
            // The title binds to the window's own WindowTitle property, not to this view model.
            w.SetBinding(Window.TitleProperty, new Binding("WindowTitle") { Source = w });
            // Closing saves the selected profile, which keeps edits made since the last profile
            // switch.
            w.WindowCloseAction.Command = new RelayCommand<object>(o => SelectedProfile.Save(), null);
            // The border dims to 0.8 opacity while the window is inactive and returns to 1.0 when
            // it is activated.
            w.WindowDeactivatedAction.TargetObject = w.border;
            w.WindowDeactivatedAction.PropertyName = "Opacity";
            w.WindowDeactivatedAction.Value = 0.8;
            w.WindowActivatedAction.TargetObject = w.border;
            w.WindowActivatedAction.PropertyName = "Opacity";
            w.WindowActivatedAction.Value = 1.0;

            w.Minimize_Button.Click += (s, e) => w.WindowState = WindowState.Minimized;
            w.Maximize_Button.Click += (s, e) => w.WindowState =
                w.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            w.Close_Button.Click += (s, e) => w.Close();

            // The basic settings first; GoAdvanced_Button and GoBack_Button switch the pages.
            w.Advanced_Grid.Visibility = Visibility.Collapsed;
            w.GoAdvanced_Button.Content = Resources.AdvancedSettings_Title;
            // Only one of the two grids is visible at a time.
            w.GoAdvanced_Button.Click += (s, e) =>
            {
                w.Setting_Grid.Visibility = Visibility.Collapsed;
                w.Advanced_Grid.Visibility = Visibility.Visible;
            };
            w.GoBack_Button.Click += (s, e) =>
            {
                w.Advanced_Grid.Visibility = Visibility.Collapsed;
                w.Setting_Grid.Visibility = Visibility.Visible;
            };
            w.Request_Button.Content = Resources.Request_Title;
            w.Request_Button.Click += (s, e) => System.Diagnostics.Process.Start(Resources.Request_Url);
            w.FAQ_Button.Content = Resources.FAQ_Title;
            w.FAQ_Button.Click += (s, e) => System.Diagnostics.Process.Start(Resources.FAQ_URL);

            w.Profile_ComboBox.ItemsSource = App.ProfileManager.Profiles;
            // Two-way, so picking an item runs the SelectedProfile setter with its save and
            // rebind.
            w.Profile_ComboBox.SetBinding(Selector.SelectedItemProperty,
                new Binding("SelectedProfile") { Mode = BindingMode.TwoWay });
            w.MakeProfile_Image.MouseLeftButtonUp += (s, e) => MakeProfile();
            w.DeleteProfile_Image.MouseLeftButtonUp += (s, e) => DeleteProfile();

            w.listBox1.ItemsSource = App.ProfileManager.DocReaders;
            // Items show their Name and yield it as the selected value, matching the DocReaderName
            // string that BindParameter binds.
            w.listBox1.DisplayMemberPath = "Name";
            w.listBox1.SelectedValuePath = "Name";
            // A fixed list of output formats; the selected item is bound to the profile's
            // BookMakerType.
            w.listBox.ItemsSource = new[]
            {
                BookMakerType.PDF, BookMakerType.Zip, BookMakerType.ePub, BookMakerType.Mobi, BookMakerType.File
            };
            w.MaxProcess_TextBlock.Text = Resources.MaxProcess_Title;
            w.MaxProcess_Slider.Minimum = 1;
            // Example: with 4 processors and a stored MaxProcess of 6, the slider runs from 1 to
            // 6, so a stored value above the processor count still fits the range.
            w.MaxProcess_Slider.Maximum = Math.Max(Environment.ProcessorCount, SelectedProfile.Parameter.MaxProcess);
            w.MaxProcess_Slider.IsSnapToTickEnabled = true;
            w.MaxProcess_Slider.TickFrequency = 1;

            w.PageNumber_IntegerUpDown.Minimum = 1;
            // Two-way, so typed values go through the PageNumber setter's clamp and redraw.
            w.PageNumber_IntegerUpDown.SetBinding(IntegerUpDown.ValueProperty,
                new Binding("PageNumber") { Mode = BindingMode.TwoWay });
            // Prev and Next also go through the setter, so they stop at page 1 and at the last
            // page.
            w.Prev_Button.MouseLeftButtonUp += (s, e) => PageNumber--;
            w.Next_Button.MouseLeftButtonUp += (s, e) => PageNumber++;

            // This is the first binding of the setting controls; later bindings follow each
            // profile change or deletion.
            BindParameter();
        }

        /// <summary>
        /// Binds the setting controls to the selected profile's Parameter.
        /// </summary>
        private void BindParameter()
        {
            SettingWindow w = MainWindow;
            if (w == null) return;
            Parameter p = SelectedProfile.Parameter;
            // A Parameter without a device list is given the manager's list.
            if (p.DocReaders == null) p.DocReaders = App.ProfileManager.DocReaders;

            // SetBinding replaces any earlier binding on the same property, so calling this again
            // moves every control onto the newly selected profile's Parameter.
            Bind(w.listBox1, Selector.SelectedValueProperty, p, "DocReaderName");
            Bind(w.listBox, Selector.SelectedItemProperty, p, "BookMakerType");
            Bind(w.MaxProcess_Slider, RangeBase.ValueProperty, p, "MaxProcess");
            Bind(w.horizontalToggleSwitch, ToggleButton.IsCheckedProperty, p, "EnableMultiThread");

            Bind(w.OpenContents_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "OpenContents");
            Bind(w.OutputAnalyzeData_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "OutputAnalyzeData");
            Bind(w.FirstPageOnlyScaleFiltered_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "FirstPageOnlyScaleFiltered");
            Bind(w.VisibleBookmarkTitleNumber_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "VisibleBookmarkTitleNumber");

            Bind(w.SplitImageMargin_DoubleUpDown, DoubleUpDown.ValueProperty, p, "SplitImageMargin");

            Bind(w.RemoveNombre_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "RemoveNombre");
            Bind(w.MarginXPixel_IntegerUpDown, IntegerUpDown.ValueProperty, p, "MarginXPixel");
            Bind(w.MarginYPixel_IntegerUpDown, IntegerUpDown.ValueProperty, p, "MarginYPixel");
            Bind(w.RemoveWhitePage_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "RemoveWhitePage");
            // Some control names differ from their Parameter members: the ResizeMargin switch
            // drives EnableCompressFilter, and the Iteration switch drives EnableErodeFilter.
            Bind(w.ResizeMargin_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "EnableCompressFilter");
            Bind(w.ScaleMargin_IntegerUpDown, IntegerUpDown.ValueProperty, p, "ScaleMargin");

            Bind(w.EnableBinaryFilter_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "EnableBinaryFilter");
            Bind(w.GrayScale_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "Grayscale");
            Bind(w.Iteration_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "EnableErodeFilter");
            Bind(w.Iteration_IntegerUpDown, IntegerUpDown.ValueProperty, p, "Iteration");
            Bind(w.Gamma_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "EnableGammaCorrectionFilter");
            Bind(w.Gamma_DoubleUpDown, DoubleUpDown.ValueProperty, p, "Gamma");
            Bind(w.Unsharp_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "EnableUnsharpMaskFilter");
            Bind(w.UnsharpK_DoubleUpDown, DoubleUpDown.ValueProperty, p, "UnsharpK");
            Bind(w.AddUnderlineFilter_ToggleSwitch, ToggleButton.IsCheckedProperty, p, "EnableAddUnderlineFilter");

            Bind(w.PostSplitImageMargin_DoubleUpDown, DoubleUpDown.ValueProperty, p, "PostSplitImageMargin");
        }

        private static void Bind(FrameworkElement control, DependencyProperty property, Parameter source, string path)
        {
            // The explicit Source keeps these bindings independent of the window's DataContext.
            // Two-way binding writes control edits straight into the Parameter object.
            control.SetBinding(property, new Binding(path) { Source = source, Mode = BindingMode.TwoWay });
        }
    }
}
