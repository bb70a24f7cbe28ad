/*
 * Runs PDFDietProcess.exe in a hidden window and tracks its progress by reading its standard
 * output asynchronously. Start builds the command line from the source path, an optional output
 * folder, the multithread flag and the profile's file name. Each output line then goes through
 * process_OutputDataReceived. A "finished/max" line updates the page counts, a FileCompleted line
 * records the output path, an Error line records the message, and a single word is mapped to a
 * status. The finalizer kills the child process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace PDFDietEasy.classes {
	/// <summary>
	/// 圧縮処理を行うダイエット処理です。
	/// </summary>
	public class CompressProcess : BaseProcess {

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public CompressProcess() {
			// The status stays Waiting until Start is called.
			Status = PDFDiet.ConvertStatus.Waiting;
		}

		/// <summary>
		/// デストラクタです。
		/// </summary>
		~CompressProcess() {
			// If Start never created a process, or the process is already gone, the resulting
			// exception is swallowed.
			try {
				if(process.HasExited == false) {
					process.Kill();
				}
			} catch(Exception) { }
		}

		/// <summary>
		/// 変換を開始します。
		/// </summary>
		public override void Start() {
			try {
				string exeName = "PDFDietProcess.exe";
				// These values are set before launch, and the catch block reverts them to Error if
				// starting fails.
				Enabled = true;
				Status = PDFDiet.ConvertStatus.Processing;
				psInfo = new ProcessStartInfo();
				psInfo.FileName = exeName;
				psInfo.CreateNoWindow = true;
				psInfo.UseShellExecute = false;
				psInfo.RedirectStandardOutput = true;
				StringBuilder sb = new StringBuilder();
				// A trailing space after each part separates it from the next option. A typical
				// result is: "C:\in\a.pdf" -o "C:\out" -m -s "p.xml".
				sb.Append(string.Format("\"{0}\" ", Path.GetFullPath(SourcePath)));

				//出力先を設定する場合
				if(string.IsNullOrEmpty(OutputFolder) == false) {
					sb.Append(string.Format("-o \"{0}\" ", Path.GetFullPath(OutputFolder)));
				}

				//マルチスレッドを使用する場合
				if(Profile.Parameter.EnableMultiThread) {
					sb.Append("-m ");
				}

				//圧縮レベル用の結果ファイルを指定する
				sb.Append("-s \"" + Path.GetFileName(Profile.Filename) + "\" ");

				// Every backslash in the finished line is doubled, so C:\in\a.pdf reaches the
				// child process as C:\\in\\a.pdf.
				psInfo.Arguments = sb.ToString().Replace(@"\", @"\\");

				process = new Process();
				process.Exited += new EventHandler(process_Exited);
				process.ErrorDataReceived += new DataReceivedEventHandler(process_ErrorDataReceived);
				process.OutputDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
				process.StartInfo = psInfo;
				process.Start();
				// After this call, each line the child writes raises process_OutputDataReceived on
				// a separate thread.
				process.BeginOutputReadLine();
			} catch(Exception ex) {
				// A launch failure, such as the executable not being found, marks the job as Error
				// and stores the exception text.
				Enabled = false;
				ErrorMessage = ex.Message;
				Status = PDFDiet.ConvertStatus.Error;
			}
		}

		/// <summary>
		/// ダイエットプロセスのコンソール側からの出力を受信した時に実行されます。
		/// </summary>
		/// <param name="sender">イベントを送信したオブジェクト</param>
		/// <param name="e">受信したデータに関する情報を格納した、DataReceivedEventArgsオブジェクト</param>
		public override void process_OutputDataReceived(object sender, DataReceivedEventArgs e) {
			// A null Data value marks the end of the output stream.
			if(e == null || e.Data == null) {
				return;
			}
			string newLine = e.Data.Replace("\n", "").Replace("\r", "");
			if(newLine.Contains("/")) {
				//FinishedCount/MaxPageを取得
				var nums = newLine.Split(new char[] { '/' }, 2);
				int finished = 0;
				int max = 0;
				if(int.TryParse(nums[0], out finished)) {
					if(int.TryParse(nums[1], out max)) {
						MaxPages = max;
						FinishedCount = finished;
						return;
					}
				}
			}

			//Status Outputを取得
			string outStr = "";
			string outParam = "";
			// The line splits at the first space into a keyword and a parameter, for example
			// "keyword C:\out\a.pdf".
			if(newLine.Contains(" ")) {
				string[] ary = newLine.Split(new char[] { ' ' }, 2);
				if(ary.Length == 2) {
					outStr = ary[0];
					outParam = ary[1];
				}
			}
			// FileCompleted is matched against the whole line, whereas Error is matched against
			// the first word only.
			if(newLine.StartsWith(PDFDiet.ConvertStatusConverter.ToString(PDFDiet.ConvertStatus.FileCompleted))) {
				Status = PDFDiet.ConvertStatus.FileCompleted;
				OutputPath = outParam;
			} else if(outStr.StartsWith(PDFDiet.ConvertStatusConverter.ToString(PDFDiet.ConvertStatus.Error))) {
				Enabled = false;
				Status = PDFDiet.ConvertStatus.Error;
				ErrorMessage = outParam;
			} else if(!"".Equals(outStr) && !"".Equals(outParam)) {
				return;
			} else {
				// Lines without a space are converted directly into a status.
				Status = PDFDiet.ConvertStatusConverter.ToStatus(newLine);
			}
		}
	}
}
