/*
 * Runs the external PDF2ClearTextProcess.exe on SourcePath and turns each line of its standard
 * output into updates of the inherited progress, status, error and output-path properties. Start
 * launches the process and starts asynchronous line reading. From then on,
 * process_OutputDataReceived runs once per output line on a thread-pool thread and tries each line
 * format in a fixed order.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using PDFDiet;
using PDFDietEasy.Properties;

namespace PDFDietEasy.classes
{
    public class PDF2ClearTextProcess : BaseProcess
    {
        public PDF2ClearTextProcess()
            : base()
        {
            this.Status = ConvertStatus.Ready;
        }

		// デスストラクタ
		~PDF2ClearTextProcess()
		{
			// プロセス強制終了
			try { if (!process.HasExited) process.Kill(); }
			catch { }
		}

		// 起動
		public override void Start()
		{
			try {
                string execFile = "PDF2ClearTextProcess.exe";

				Enabled = true;
				Status = ConvertStatus.NowExteracting;
				psInfo = new ProcessStartInfo()
				{			
					FileName = execFile,
					CreateNoWindow = true,
					UseShellExecute = false,
					RedirectStandardOutput = true,
				};
				StringBuilder psArg = new StringBuilder();
                // The path is quoted so spaces survive, e.g. C:\My Books\a.pdf is passed as "C:\\My
                // Books\\a.pdf" followed by a space: backslashes are doubled, as CompressProcess
                // does, so that one ending a folder such as C:\ does not escape the closing quote.
                psArg.Append( String.Format("\"{0}\" ", SourcePath ) );
                
                // The -o option is added only when an output folder is set.
                if (!String.IsNullOrEmpty(this.OutputFolder))
                {
                    psArg.Append(String.Format("-o \"{0}\" ", this.OutputFolder));
                }
				psInfo.Arguments = psArg.ToString().Replace(@"\", @"\\");
				process = new Process();
				process.Exited += new EventHandler(process_Exited);
				process.ErrorDataReceived += new DataReceivedEventHandler(process_ErrorDataReceived);
				process.OutputDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
				process.StartInfo = psInfo;
				process.Start();

				// Reading has to begin after Start; without this call no OutputDataReceived events
				// are raised.
				process.BeginOutputReadLine();
			}
			catch (Exception e) {
				// A launch failure is reported through the status properties instead of being
				// thrown.
				Enabled = false;
				ErrorMessage = e.Message;
				Status = ConvertStatus.ErrorProcessEnd;
			}
		}


        // 標準出力
		public override void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
		{
			if (e == null || e.Data == null) return;

			string data = e.Data.Replace("\n", "").Replace("\r", "");

			// Progress lines have the form finished/pages:percent, e.g. "3/10:30" gives
			// FinishedCount 3, MaxPages 10 and Progress 30. A line where any part fails to parse
			// falls through to the checks below.
			if (data.Contains("/") && data.Contains(":"))
			{
				var d = data.Split(new char[] { '/', ':' }, 3);
				int finished = 0, pages = 0, progress = 0;
				if (Int32.TryParse(d[0], out finished)
					&& Int32.TryParse(d[1], out pages)
					&& Int32.TryParse(d[2], out progress))
				{
					MaxPages = pages;
					FinishedCount = finished;
					Progress = progress;
					return;
				}
			}

			ConvertStatus status = ConvertStatus.ConvertStart;
			// A line that is exactly a ConvertStatus name sets the status directly.
			if (Enum.TryParse(data, out status))
			{
				Status = status;
				return;
			}

			if (data.StartsWith(Resources.ConsoleErrorMessageHeader))
			{
				Enabled = false;
				Status = ConvertStatus.ErrorProcessEnd;
				ErrorMessage = data;
				return;
			}

			// A completion line may carry the output path after the first space.
			// "CompleteProcessEnd C:\out\a b.pdf" fails the enum parse above, lands here and sets
			// OutputPath to "C:\out\a b.pdf", keeping the inner space.
			if (data.StartsWith( ConvertStatus.CompleteProcessEnd.ToString()))
			{
				Status = ConvertStatus.CompleteProcessEnd;

                if (data.Contains(" ")){
                    var items = data.Split(new char[]{' '}, 2);
                    if (items.Length == 2)
                    {
                        OutputPath = items[1];
                    }
                }
				return;
			} 
		}

    }
}
