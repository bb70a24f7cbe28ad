/*
 * Runs the startup sequence and decides which window opens. Startup first loads the reader list
 * and exits if it is empty. It may then check for a newer version and offer to download it. After
 * that it builds the static ProfileManager that the other methods read. Command-line arguments
 * open MainWindow with queued jobs. The first argument picks text or compression mode, and the
 * selected profile supplies the output folder, either a fixed path or one from a folder dialog.
 * Without arguments, SettingWindow opens instead. On exit the settings are saved, and the
 * temporary folder is removed only if ProfileManager was created.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using PDFDietEasy.classes;
using PDFDiet;

namespace PDFDietEasy {
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : System.Windows.Application {
		/// <summary>
		/// 現在実行しているプロファイルマネージャを返します。
		/// </summary>
		public static ProfileManager ProfileManager { get; set; }

		/// <summary>
		/// 現在実行しているモードを返します。
		/// </summary>
		public static RunningMode Mode { get; set; }

		/// <summary>
		/// 最小化されている同名プログラムを復旧させます。
		/// </summary>
		[DllImport("USER32.DLL")]
		private static extern int ShowWindow(System.IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// 指定したウィンドウをアクティブにします。
		/// </summary>
		[DllImport("USER32.DLL")]
		private static extern bool SetForegroundWindow(System.IntPtr hWnd);

		/// <summary>
		/// 同名プログラムが実行中かどうか判断し、
		/// 実行中であれば最小化されているウィンドウを復旧させます。
		/// </summary>
		/// <returns>同名プログラムが存在すればtrueを、存在しなければfalseを返します。</returns>
		public static bool ShowPrevProcess() {
			int SW_RESTORE = 1;
			System.Diagnostics.Process curProcess =
				System.Diagnostics.Process.GetCurrentProcess();
			// The list includes the current process, so the loop skips curId. Only the first other
			// process found is restored and brought forward before returning true.
			System.Diagnostics.Process[] localByName =
				System.Diagnostics.Process.GetProcessesByName(curProcess.ProcessName);
			int curId = curProcess.Id;
			foreach(System.Diagnostics.Process p in localByName) {
				//現在のプロセス以外の時
				if(p.Id != curId) {
					//そのプロセスのウィンドウを最前面へ持ってくる
					ShowWindow(p.MainWindowHandle, SW_RESTORE);
					SetForegroundWindow(p.MainWindowHandle);

					return true;//見つけた
				}
			}
			return false;//見つからなかった
		}

		/// <summary>
		/// プロセススタートアップ時に実行されます。
		/// </summary>
		private void Application_Startup(object sender, StartupEventArgs e) {
			// An empty list ends the application before ProfileManager is assigned, so
			// Application_Exit then skips deleting the temporary folder.
			List<DocReader> readers = DocReaderList.LoadDeviceList();
			if(readers.Count == 0) {
				Shutdown();
				return;
			}

			// 最新のバージョンが存在するかをチェックする
			if(PDFDietEasyParameter.Instance.CheckNewVersion) {
				CheckVerup verup = new CheckVerup();
				verup.UseProxy = PDFDietEasyParameter.Instance.UseProxy;
				// Check swallows network and parse failures and returns false, so startup simply
				// continues when the version file cannot be read.
				if(verup.Check()) {
					if(System.Windows.MessageBox.Show(
						PDFDietEasy.Properties.Resources.NewVersionDownloadConfirm,
						PDFDietEasy.Properties.Resources.MessageBoxSelect,
						MessageBoxButton.YesNo,
						MessageBoxImage.Question) == MessageBoxResult.Yes) {

						// Accepting the prompt opens the download page and shuts down before
						// ProfileManager exists.
						System.Diagnostics.Process.Start(
							"http://downloads.example/software/PDFDietEasy/Download/");
						Shutdown();
						return;
					}
				}
			}

			// ProfileManager is assigned only after the early exits above. GetOutputPath and
			// Application_Exit both read it.
			ProfileManager = new ProfileManager();
			ProfileManager.DocReaders = readers;
			ProfileManager.Dispatcher = Dispatcher;
			ProfileManager.LoadProfiles();

			if(e.Args.Length > 0) {
				MainWindow window = new MainWindow();
				// Only the first argument is compared, after lower-casing. For example, "-OCR"
				// selects PDF2ClearText, while a file path or any other first argument selects
				// Compress.
				Mode = "-ocr".Equals(e.Args[0].ToLower())
					? RunningMode.PDF2ClearText
					: RunningMode.Compress;

				switch(Mode) {
					case RunningMode.PDF2ClearText:
						// Text mode clears the output path, and the whole argument array, switch
						// included, is passed to AddPDF2TextProcess.
						window.MainViewModel.OutputPath = "";
						window.MainViewModel.AddPDF2TextProcess(e.Args);
						window.MainViewModel.MainWindowTitle
							= PDFDietEasy.Properties.Resources.MainWindowTitle_PDF2ClearText;
						break;
					default:
						// Output types other than Fixed and UserSelect, such as Same, leave the
						// folder empty.
						string outputFolder = "";
						if(ProfileManager.GetSelectedProfile.Parameter.OutputType == OutputType.Fixed) {
							outputFolder = ProfileManager.GetSelectedProfile.Parameter.SelectedPath;
						} else if(ProfileManager.GetSelectedProfile.Parameter.OutputType == OutputType.UserSelect) {
							// Cancelling the dialog returns an empty string, which ends the
							// application here.
							outputFolder = GetOutputPath();
							// 出力先を選択せずにキャンセルを押した場合は終了する
							if(string.IsNullOrEmpty(outputFolder)) {
								Shutdown();
								return;
							}
						}

						window.MainViewModel.OutputPath = outputFolder;
						window.MainViewModel.AddCompressProcess(e.Args);
						window.MainViewModel.MainWindowTitle
							= PDFDietEasy.Properties.Resources.MainWindowTitle_Compress;
						break;
				}

				// If none of the arguments produced a queued job, an error box is shown and the
				// application shuts down.
				if(window.MainViewModel.Processes.Count < 1) {
					System.Windows.Forms.MessageBox.Show(
						PDFDietEasy.Properties.Resources.NoProcessErrorMessage,
						PDFDietEasy.Properties.Resources.NoProcessErrorTitle);

					Shutdown();
					return;
				}

				window.ShowActivated = true;
				window.Show();
			} else {
				SettingWindow window = new SettingWindow();
				window.Show();
			}
		}

		/// <summary>
		/// プロセス終了時に実行されます。
		/// </summary>
		private void Application_Exit(object sender, ExitEventArgs e) {
			// 設定情報を保存する
			PDFDietEasyParameter.Instance.Save();

			// TEMP用のディレクトリの削除する
			if(ProfileManager != null) {
				// Save runs on every exit, but deletion depends on ProfileManager having been set
				// during startup.
				PDFDietEasyParameter.Instance.DeleteTemporaryFolder();
			}
		}

		/// <summary>
		/// Opens a folder dialog preset to the selected profile's SelectedPath. If that path is the
		/// desktop, the dialog is instead rooted at the desktop with nothing preselected. Choosing
		/// OK returns the chosen path, and cancelling returns an empty string.
		/// </summary>
		public string GetOutputPath() {
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.Description = PDFDietEasy.Properties.Resources.FolderBrowserDialogDescription;
			Parameter curParam = ProfileManager.GetSelectedProfile.Parameter;
			if(curParam.SelectedPath != System.Environment.GetFolderPath(
				System.Environment.SpecialFolder.Desktop)) {

				folderBrowserDialog.SelectedPath = curParam.SelectedPath;
			} else {
				folderBrowserDialog.SelectedPath = "";
				folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
			}
			if(folderBrowserDialog.ShowDialog() == DialogResult.OK) {
				if(folderBrowserDialog.SelectedPath != System.Environment.GetFolderPath(
					System.Environment.SpecialFolder.Desktop)) {

					// A folder other than the desktop is written back into the profile. Choosing
					// the desktop returns it without changing SelectedPath.
					curParam.SelectedPath = folderBrowserDialog.SelectedPath;
				}
				return folderBrowserDialog.SelectedPath;
			} else {
				return "";
			}
		}
	}
}
