/*
 * Base of the queued worker jobs (CompressProcess, PDF2ClearTextProcess). A subclass's Start
 * launches its worker exe through psInfo/process and parses the worker's output lines in
 * process_OutputDataReceived into the properties below; every setter raises PropertyChanged the
 * way the in-process Compressor does, so the queue's list and MainViewModel follow the job.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using PDFDiet;

namespace PDFDietEasy.classes
{
    public class BaseProcess : INotifyPropertyChanged
    {
        private ConvertStatus _Status;
        private bool _Enabled;
        private string _ErrorMessage;
        private string _OutputPath;
        private int _MaxPages;
        private int _FinishedCount;
        private int _Progress;
        private Process _process;

        /// <summary>
        /// Start information of the worker, filled in by the subclass's Start.
        /// </summary>
        protected ProcessStartInfo psInfo;

        /// <summary>
        /// The worker process. Exited is only raised for a process whose EnableRaisingEvents is
        /// set, so it is set here for every process a subclass assigns.
        /// </summary>
        protected Process process
        {
            get { return _process; }
            set
            {
                _process = value;
                if (value != null)
                {
                    value.EnableRaisingEvents = true;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string SourcePath { get; set; }

        public string OutputFolder { get; set; }

        public Profile Profile { get; set; }

        public ConvertStatus Status
        {
            get { return _Status; }
            set { _Status = value; OnPropertyChanged("Status"); }
        }

        /// <summary>
        /// True while the worker runs.
        /// </summary>
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; OnPropertyChanged("Enabled"); }
        }

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; OnPropertyChanged("ErrorMessage"); }
        }

        public string OutputPath
        {
            get { return _OutputPath; }
            set { _OutputPath = value; OnPropertyChanged("OutputPath"); }
        }

        public int MaxPages
        {
            get { return _MaxPages; }
            set { _MaxPages = value; OnPropertyChanged("MaxPages"); }
        }

        public int FinishedCount
        {
            get { return _FinishedCount; }
            set { _FinishedCount = value; OnPropertyChanged("FinishedCount"); }
        }

        public int Progress
        {
            get { return _Progress; }
            set { _Progress = value; OnPropertyChanged("Progress"); }
        }

        public BaseProcess()
        {
            SourcePath = "";
            OutputFolder = "";
            _ErrorMessage = "";
            _OutputPath = "";
        }

        /// <summary>
        /// Starts the worker; the subclass knows which one.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// One line of the worker's standard output; the subclass parses it.
        /// </summary>
        public virtual void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
        }

        public virtual void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e == null || e.Data == null) return;
            ErrorMessage = e.Data;
        }

        /// <summary>
        /// The worker has ended. The remaining output lines are read first (WaitForExit waits for
        /// the end of the redirected output), then the job stops running; a worker that ended
        /// without reaching its completed or error status ends in error.
        /// </summary>
        public virtual void process_Exited(object sender, EventArgs e)
        {
            try
            {
                Process p = sender as Process;
                if (p != null)
                {
                    p.WaitForExit();
                }
            }
            catch (Exception) { }

            if (Status != ConvertStatus.Finished && Status != ConvertStatus.Error)
            {
                Status = ConvertStatus.Error;
            }
            Enabled = false;
        }
    }
}
