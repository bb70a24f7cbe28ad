/*
 * Batch-compresses a list of input files and reports progress on the console. Setup builds one
 * Compressor per path, giving each a source, a filter and a sink from the shared Parameter. Run
 * then opens every compressor, starts those whose Status is not ERROR, and prints the elapsed
 * time. Parameter and Files must be set before Setup, and Setup must run before Run, because Run
 * only walks the list that Setup fills. The PropertyChanged handler is attached in the first loop
 * and detached in the second.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PDFDietProcess.classes
{
    public class MainProcess
    {
        public PDFDiet.Parameter Parameter { get; set; }
        public string[] Files;

        /// <summary>
        /// Holds one Compressor per entry of Files, in the same order. Setup appends to it and Run
        /// reads it, so calling Setup twice queues each file twice.
        /// </summary>
        private List<PDFDietEasy.classes.Compressor> Processes;
        private int TotalProcess;
        /// <summary>
        /// Adds up MaxPages for each compressor whose Open returned true.
        /// </summary>
        private int TotalPages;

        public MainProcess()
        {
            Processes = new List<PDFDietEasy.classes.Compressor>();
        }

        #region Main Function
        public void Run()
        {
            DateTime t = System.DateTime.Now;

            TotalProcess = Processes.Count;
            foreach(var compress in Processes)
            {
                // Subscribed before Open, so any property change raised while opening is also
                // printed.
                compress.PropertyChanged += CompressProcess_PropertyChanged;
                if (compress.Open())
                {
                	TotalPages += compress.MaxPages;
                }
            }

            foreach(var compress in Processes)
            {
                // A compressor left in ERROR is not started, but its handler is still removed
                // below.
                if (compress.Status != PDFDiet.ConvertStatus.ERROR)
                {
                    compress.Start();
                }
                compress.PropertyChanged -= CompressProcess_PropertyChanged;
            }

            TimeSpan ts = System.DateTime.Now - t;
            Console.WriteLine(ts.TotalSeconds + " sec");
        }

        public void Setup(string outputPath)
        {
            PDFDiet.Parameter pp = this.Parameter;
            foreach(string path in Files)
            {
            	PDFDietEasy.classes.Compressor comp = new PDFDietEasy.classes.Compressor();
            	comp.Parameter = pp;
            	var source = PDFDiet.Source.SourceFactory.GetSource(path);
            	comp.Source = source;
            	comp.SourcePath = path;
            	// When the factory returns no source, the path is marked disabled rather than
            	// dropped, so it still gets a Compressor.
            	comp.Enabled = (comp.Source == null)?false:true;
            	comp.Filter = PDFDiet.Filter.FilterFactory.GetInstance(pp);
            	string outputFilenameTemp = GetOutputFilename(path, outputPath, pp.BookMakerType);
            	var sink = PDFDiet.Sink.SinkFactory.GetSink (pp.BookMakerType, pp);
            	sink.Source = path;
            	sink.Destination = outputFilenameTemp;
            	// The temporary folder is chosen from the sink's concrete type name and the input
            	// path.
            	sink.TemporaryFolder = PDFDiet.PDFDietEasyParameter.Instance.GetOutputTemporaryFolder(sink.GetType().Name, path);
            	comp.Sink = sink;
            	
            	Processes.Add(comp);
            }
        }
        #endregion

        #region Event Handlers
        private void CompressProcess_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) 
        {
            PDFDietEasy.classes.Compressor comp = sender as PDFDietEasy.classes.Compressor;
            if (e.PropertyName.Equals("FinishedCount"))
            {
                // For example, FinishedCount 3 with MaxPages 10 prints "3/10".
                var str = string.Format ("{0}/{1}", comp.FinishedCount, comp.MaxPages);
                Console.WriteLine (str);
            }
            else if (e.PropertyName.Equals ("Status")) 
            {
                // Only a completed run prints its OutputPath after the status text.
                if(comp.Status == PDFDiet.ConvertStatus.COMPLETED)
                {
                    Console.WriteLine(PDFDiet.ConvertStatusConverter.ToString(comp.Status) + " " + comp.OutputPath);
                }
                else
                {
                    Console.WriteLine(PDFDiet.ConvertStatusConverter.ToString(comp.Status));
                }
            }
        }
        #endregion

        #region Utilities
        private string GetOutputFilename(string name, string outputpath, PDFDiet.BookMakerType outputFormat)
        {
            string filename = Path.GetFileName (name);
            // For example, "/in/book.pdf" with suffix S becomes "bookS.pdf", and PDFDietBook then
            // turns it into "bookS.zip".
            filename = Path.GetFileNameWithoutExtension (filename) + PDFDiet.Parameter.OutputFileSuffix + Path.GetExtension (filename);
            switch (outputFormat) 
            {
                case PDFDiet.BookMakerType.PDFDietBook:
                     filename = Path.ChangeExtension (filename, ".zip");
                    break;
                case PDFDiet.BookMakerType.PDFDietBook_EPub:
                    filename = Path.ChangeExtension (filename, ".epub");
                    break;
                case PDFDiet.BookMakerType.PDFDietBook_Mobi:
                    filename = Path.ChangeExtension (filename, ".mobi");
                    break;
                case PDFDiet.BookMakerType.HTML:
                    // HTML output keeps no extension, so the result is a bare name such as
                    // "bookS".
                    filename = Path.GetFileNameWithoutExtension(filename);
                    break;
                default:
                     filename = Path.ChangeExtension (filename, ".pdf");
                    break;
            }
            string dstname;
            // Without an output folder, the file goes next to its input, such as "/in/bookS.zip".
            if (string.IsNullOrEmpty (outputpath)) 
            {
                dstname = Path.GetDirectoryName (name);
                filename = Path.Combine (dstname, filename);
            } 
            else 
            {
                filename = Path.Combine (outputpath, filename);
            }
            return filename;
        }
        #endregion
    }
}
