/*
 * Runs one book conversion as a bindable job, reporting progress through Status, MaxPages,
 * FinishedCount and ErrorMessage change notifications. Call Open first so the page source is ready
 * and MaxPages is known; Start then runs the whole pipeline. Start may split double pages into a
 * temporary folder, and it loads or computes a per-page area analysis. It builds the table of
 * contents and opens the sink, filling in ISBN details. It then pushes every filtered page to the
 * sink, optionally recompresses the sink's temporary images, and closes sink and source. Any
 * exception disables the job and sets Status to Error, which also stops remaining page groups.
 */
using Microsoft.Win32;
using PDFDiet;
using PDFDiet.BookMaker;
using PDFDiet.Filter;
using PDFDiet.Sink;
using PDFDiet.Source;
using PDFDietLibrary.Misc;
using PDFDietProcess.Properties;
using SybeVo.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
namespace PDFDietEasy.classes
{
	public class Compressor : INotifyPropertyChanged
	{
		/// <summary>
		/// Sequential layout keeps the fields in the order the native call fills them; only
		/// dwNumberOfProcessors is read here.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SYSTEM_INFO
		{
			public uint dwOemId;
			public uint dwPageSize;
			public IntPtr lpMinimumApplicationAddress;
			public IntPtr lpMaximumApplicationAddress;
			public UIntPtr dwActiveProcessorMask;
			public uint dwNumberOfProcessors;
			public uint dwProcessorType;
			public uint dwAllocationGranularity;
			public uint dwProcessorLevel;
			public uint dwProcessorRevision;
		}
		private bool _Enabled;
		private ConvertStatus _Status;
		private int _MaxPages;
		private int _FinishedCount;
		private string _ErrorMessage;
		[DllImport("kernel32", EntryPoint = "GetSystemInfo")]
		private static extern void GetSystemInfo(ref Compressor.SYSTEM_INFO ptmpsi);
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copy to a local so a concurrent unsubscribe between the null check and the call
			// cannot null it out.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				propertyChanged(this, e);
			}
		}
		public string SourcePath
		{
			get;
			set;
		}
		public ISource Source
		{
			get;
			set;
		}
		public IBitmapFilter Filter
		{
			get;
			set;
		}
		public ISink Sink
		{
			get;
			set;
		}
		public string OutputPath
		{
			get
			{
				// An empty name rather than null keeps Title/SubTitle and Path calls working
				// before a sink is assigned.
				if (this.Sink == null)
				{
					return "";
				}
				return this.Sink.Destination;
			}
		}
		public PDFDiet.Parameter Parameter
		{
			get;
			set;
		}
		public bool Enabled
		{
			get
			{
				return this._Enabled;
			}
			set
			{
				this._Enabled = value;
				this.OnPropertyChanged("Enabled");
			}
		}
		public string Title
		{
			get
			{
				return Path.GetFileName(this.SourcePath);
			}
		}
		public string SubTitle
		{
			get
			{
				return Path.GetFileName(this.OutputPath);
			}
		}
		public ConvertStatus Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				this._Status = value;
				this.OnPropertyChanged("Status");
			}
		}
		public int MaxPages
		{
			get
			{
				return this._MaxPages;
			}
			set
			{
				// Setters for progress counters lock so parallel workers do not interleave writes,
				// but raise the event outside the lock.
				lock (this.syncObject)
				{
					this._MaxPages = value;
				}
				this.OnPropertyChanged("MaxPages");
			}
		}
		public int FinishedCount
		{
			get
			{
				return this._FinishedCount;
			}
			set
			{
				lock (this.syncObject)
				{
					this._FinishedCount = value;
				}
				this.OnPropertyChanged("FinishedCount");
			}
		}
		public string ErrorMessage
		{
			get
			{
				return this._ErrorMessage;
			}
			set
			{
				this._ErrorMessage = value;
				this.OnPropertyChanged("ErrorMessage");
			}
		}
		private object syncObject = new object();
		public Compressor()
		{
			this.Status = ConvertStatus.Stopped;
		}
		/// <summary>
		/// Returns false and sets Error when the source reports failure. Only an exception also
		/// clears Enabled and records the message.
		/// </summary>
		public bool Open()
		{
			try
			{
				bool result = this.Source.Open();
				// MaxPages is taken even when opening failed, so the UI shows whatever count the
				// source reports.
				this.MaxPages = this.Source.MaxPages;
				this.Status = (result ? ConvertStatus.Opened : ConvertStatus.Error);
				return result;
			}
			catch (Exception e)
			{
				this.Enabled = false;
				this.ErrorMessage = e.Message;
				this.Status = ConvertStatus.Error;
				Console.WriteLine(ConvertStatusConverter.ToString(ConvertStatus.Error) + " " + e.Message);
				return false;
			}
		}
		private ParallelOptions GetParallelOptions()
		{
			// Leaves one core free for the UI thread but never goes below one worker: 8 processors
			// give 7, and 1 processor gives 1.
			Compressor.SYSTEM_INFO systemInfo = default(Compressor.SYSTEM_INFO);
			Compressor.GetSystemInfo(ref systemInfo);
			return new ParallelOptions
			{
				MaxDegreeOfParallelism = Math.Max((int)systemInfo.dwNumberOfProcessors - 1, 1)
			};
		}
		/// <summary>
		/// Chooses the table of contents by precedence. A TOC file found next to the source wins,
		/// then bookmarks read from a PDF source, then entries derived from detected page numbers.
		/// The last is empty unless RemoveNombre is on.
		/// </summary>
		private TOC ReadTOC(List<PageInfo> srclist)
		{
			TOC pdfTOC = new TOC();
			if (this.Source is PDFSource)
			{
				this.Status = ConvertStatus.ReadTOC;
				PDFTOCReader pdfTOCReader = new PDFTOCReader();
				pdfTOC = pdfTOCReader.Parse(this.Source.Source);
			}
			TOC fileTOC = new TOC();
			string tocFilename = TOCReader.GetTOCFilename(this.Source.Source);
			if (File.Exists(tocFilename))
			{
				// int.MaxValue is passed as the page limit so no TOC entry is cut off by page
				// count.
				fileTOC = TOCReader.Read(tocFilename, int.MaxValue, this.Parameter);
			}
			TOC nombreTOC = new TOC();
			if (this.Parameter.RemoveNombre)
			{
				nombreTOC = TOCReader.PageInfo2TOC(srclist);
			}
			if (fileTOC.HasChild)
			{
				return fileTOC;
			}
			if (pdfTOC.HasChild)
			{
				return pdfTOC;
			}
			return nombreTOC;
		}
		public void Start()
		{
			try
			{
				this.Status = ConvertStatus.ChainSettings;
				ISource pageSource = null;
				// An empty string means no splitting happened, either because it is disabled or
				// because it failed, and the original source is used unchanged.
				string splitFolder = this.SplitSourceImage();
				if (!"".Equals(splitFolder))
				{
					// Split halves are read back through a folder source, so later steps see each
					// half as its own page.
					pageSource = new FolderSource();
					pageSource.Source = splitFolder;
					pageSource.Open();
					this.MaxPages = pageSource.MaxPages;
				}
				else
				{
					pageSource = this.Source;
				}
				// The page source gets a filter list holding only the pre-rotation step, separate
				// from the main Filter used in Compress.
				pageSource.Filter = new FilterList
				{
					Filters = new List<IBitmapFilter>
					{
						new RotateImage
						{
							Param = new RotateImageParam
							{
								RotateFlipType = this.Parameter.PreRotateFlipType
							}
						}
					}
				};
				this.Status = ConvertStatus.AreaChecking;
				FilterChainParam filterChainParam = null;
				// Analysis results are cached as XML beside the output and named after the source
				// actually read. With splitting this is the temporary split folder's name.
				string path = Path.Combine(Path.GetDirectoryName(this.OutputPath), Path.GetFileNameWithoutExtension(pageSource.Source) + ".xml");
				if (File.Exists(path))
				{
					filterChainParam = LocalSettings.Load<FilterChainParam>(path);
				}
				if (filterChainParam == null)
				{
					// Only computed when no readable cache exists; saving it is optional so later
					// runs can skip the area pass.
					filterChainParam = this.AreaCheck(pageSource);
					if (this.Parameter.OutputAnalyzeData)
					{
						LocalSettings.Save<FilterChainParam>(filterChainParam, path);
					}
				}
				List<PageInfo> srclist = new List<PageInfo>();
				if (this.Parameter.RemoveNombre)
				{
					// Page-number detection must run before ReadTOC, which builds the fallback TOC
					// from this list.
					srclist = NombreRemover2.SetIsNombre(filterChainParam.BookInfo, false, this.Parameter.NombreOffsetThresholdPer, this.Parameter.NombreRemoveThreshold);
				}
				PageRectAverage.SetRecompress(filterChainParam);
				TOC toc = this.ReadTOC(srclist);
				TOCReader.OffsetPageNumber(toc, this.Parameter);
				this.Sink.TOC = toc;
				// If the sink cannot open, Start returns quietly: no error is recorded and Status
				// stays at its last value.
				if (!this.Sink.Open())
				{
					return;
				}
				string isbn = ISBNDownloader.GetISBN(this.Source);
				ISBNData isbnData = new ISBNData();
				if (!"".Equals(isbn))
				{
					// Sink metadata is only overwritten when a non-empty ISBN was found and the
					// lookup returned data; creator and publisher are joined by a space into
					// Author.
					isbnData = ISBNDownloader.Start(isbn);
					if (!isbnData.IsEmpty)
					{
						this.Sink.Maker.Title = isbnData.Title;
						this.Sink.Maker.Subject = isbnData.SubTitle;
						this.Sink.Maker.Keywords = isbnData.Subject;
						this.Sink.Maker.Author = isbnData.Creator + " " + isbnData.Publisher;
					}
				}
				this.Status = ConvertStatus.Converting;
				this.Compress(pageSource, filterChainParam);
				if (this.Status == ConvertStatus.Error)
				{
					return;
				}
				this.Status = ConvertStatus.InternalCompresstion;
				// The recompression pass runs for every quality setting except JPEG1Less, over the
				// sink's temporary folder, before the sink is closed.
				if (this.Parameter.InternalImageQuality != InternalImageQuality.JPEG1Less)
				{
					this.QualityConvert(this.Sink.TemporaryFolder, this.Parameter.InternalImageQuality, this.Parameter.InternalImageQualityValue);
				}
				this.Status = ConvertStatus.FinalizingStart;
				this.Sink.Close();
				this.Source.Close();
				this.Status = ConvertStatus.Finished;
			}
			catch (Exception e)
			{
				this.Enabled = false;
				this.ErrorMessage = e.Message;
				this.Status = ConvertStatus.Error;
				Console.WriteLine(ConvertStatusConverter.ToString(ConvertStatus.Error) + " " + e.Message);
			}
		}
		/// <summary>
		/// Writes every source page through the split filter into a temporary folder, as JPEG at
		/// the page's horizontal resolution, and returns that folder. Any exception makes it return
		/// an empty string, and the caller then falls back to the unsplit source.
		/// </summary>
		private string SplitSourceImage()
		{
			if (!this.Parameter.EnableSplitImageFilter)
			{
				return "";
			}
			try
			{
				string outputTemporaryFolder = PDFDietEasyParameter.Instance.GetOutputTemporaryFolder("Splitter", this.Sink.Destination);
				if (!Directory.Exists(outputTemporaryFolder))
				{
					Directory.CreateDirectory(outputTemporaryFolder);
				}
				SplitImageFilter splitImageFilter = new SplitImageFilter();
				SplitImageFilterParam splitImageFilterParam = new SplitImageFilterParam();
				splitImageFilter.Param = splitImageFilterParam;
				splitImageFilterParam.Enable = true;
				splitImageFilterParam.Direction = this.Parameter.SplitImageDirection;
				splitImageFilterParam.Order = this.Parameter.SplitImagePageOrder;
				splitImageFilterParam.Margin = this.Parameter.SplitImageMargin;
				FileSink fileSink = new FileSink
				{
					Destination = outputTemporaryFolder,
					OpenContents = false
				};
				fileSink.Open();
				for (int i = 0; i < this.Source.MaxPages; i++)
				{
					BitmapContainer image = this.Source.GetImage(i);
					List<FilterParam> list = new List<FilterParam>
					{
						new FilterParam
						{
							Image = image.Image,
							ChainParam = new FilterChainParam()
						}
					};
					splitImageFilter.GetImage(list);
					string filename = Path.GetFileNameWithoutExtension(this.Source.GetName(i)) + ".jpg";
					fileSink.Push(list, filename, ImageFormat.Jpeg, (int)image.HorizonalResolution);
					// Split progress counts source pages against the MaxPages set by Open.
					this.FinishedCount++;
				}
				fileSink.Close();
				return outputTemporaryFolder;
			}
			catch (Exception)
			{
			}
			return "";
		}
		/// <summary>
		/// Runs the area-check filter over every page with one shared FilterChainParam, which
		/// gathers per-page data into BookInfo.
		/// </summary>
		private FilterChainParam AreaCheck(ISource source)
		{
			this.FinishedCount = 0;
			this.MaxPages = source.MaxPages;
			AreaCheckFilter filter = new AreaCheckFilter();
			FilterChainParam chainparam = new FilterChainParam();
			FastDietCompress.Verbose = false;
			if (this.Parameter.EnableMultiThread)
			{
				Parallel.For(0, source.MaxPages, this.GetParallelOptions(), delegate(int i)
				{
					BitmapContainer image = source.GetImage(i);
					FilterParam filterParam = new FilterParam
					{
						Index = i,
						Image = image.Image,
						ChainParam = chainparam
					};
					filter.GetImage(new List<FilterParam>
					{
						filterParam
					});
					// Each page's image is disposed right after analysis to keep memory low across
					// the whole book.
					filterParam.Dispose();
					this.FinishedCount++;
				});
			}
			else
			{
				for (int i = 0; i < source.MaxPages; i++)
				{
					BitmapContainer image = source.GetImage(i);
					FilterParam filterParam = new FilterParam
					{
						Index = i,
						Image = image.Image,
						ChainParam = chainparam
					};
					filter.GetImage(new List<FilterParam>
					{
						filterParam
					});
					filterParam.Dispose();
					this.FinishedCount++;
				}
			}
			// Sorting is needed because parallel workers add pages in completion order, not page
			// order.
			chainparam.BookInfo.SortByPageIndex();
			return chainparam;
		}
		/// <summary>
		/// Groups pages into work units, single pages or pairs when combining. It runs each unit
		/// through Run1stStep in parallel or in order, then collects garbage and resets the shared
		/// filter.
		/// </summary>
		private void Compress(ISource source, FilterChainParam chainparam)
		{
			try
			{
				this.FinishedCount = 0;
				this.MaxPages = source.MaxPages;
				List<List<int>> pagesList = Compressor.Get1stPagesList(this.Parameter.EnableCombinePage, this.MaxPages);
				if (this.Parameter.EnableMultiThread)
				{
					Parallel.ForEach(pagesList, this.GetParallelOptions(), delegate(List<int> pages)
					{
						this.Run1stStep(source, chainparam, pages);
					});
				}
				else
				{
					foreach (List<int> pages in pagesList)
					{
						this.Run1stStep(source, chainparam, pages);
					}
				}
				GC.Collect();
				this.Filter.Reset();
			}
			catch (Exception e)
			{
				this.Enabled = false;
				this.ErrorMessage = e.Message;
				this.Status = ConvertStatus.Error;
				Console.WriteLine(Resources.ConsoleErrorMessageHeader + e.Message);
			}
		}
		/// <summary>
		/// Re-encodes the images in the sink's temporary folder to the requested quality, replacing
		/// the originals. The first file in sorted name order is left as it is. Exceptions end the
		/// pass silently.
		/// </summary>
		private void QualityConvert(string foldername, InternalImageQuality quality, int qualityValue)
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			this.FinishedCount = 0;
			this.MaxPages = 0;
			try
			{
				string[] files = Directory.GetFiles(foldername);
				Array.Sort(files);
				if (files.Length > 0)
				{
					List<string> list = new List<string>(files);
					list.RemoveAt(0);
					files = list.ToArray();
				}
				this.MaxPages = files.Length;
				if (this.Parameter.EnableMultiThread)
				{
					Parallel.For(0, files.Length, delegate(int i)
					{
						this.Conv(files[i], quality, qualityValue);
					});
				}
				else
				{
					foreach (string f in files)
					{
						this.Conv(f, quality, qualityValue);
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				stopwatch.Stop();
			}
		}
		/// <summary>
		/// Lossless converts to JPEG 2000 and deletes the source only if conversion succeeded. The
		/// JPEG modes re-encode as 24-bit colour, and PNGLess reduces to a 4-bit gray palette. For
		/// example, p001.png under JPEG2Less becomes p001.jpg and p001.png is deleted, while
		/// p001.jpg is overwritten in place.
		/// </summary>
		private void Conv(string f, InternalImageQuality quality, int qualityValue)
		{
			if (quality == InternalImageQuality.Lossless)
			{
				if (PDFDiet.Imaging.ImageToJP2(f, Path.ChangeExtension(f, ".jp2")) && File.Exists(f))
				{
					File.Delete(f);
				}
				return;
			}
			BitmapImage bitmapImage = new BitmapImage();
			bitmapImage.BeginInit();
			bitmapImage.UriSource = new Uri(f, UriKind.Absolute);
			// OnLoad decodes the whole file at EndInit and releases it, so the same path can be
			// overwritten or deleted below.
			bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
			bitmapImage.EndInit();
			BitmapEncoder bitmapEncoder = null;
			FormatConvertedBitmap formatConvertedBitmap = null;
			string convertedPath = f;
			if (quality == InternalImageQuality.JPEG1Less || quality == InternalImageQuality.JPEG2Less)
			{
				bitmapEncoder = new JpegBitmapEncoder
				{
					QualityLevel = this.Parameter.InternalImageQualityValue
				};
				formatConvertedBitmap = new FormatConvertedBitmap(bitmapImage, System.Windows.Media.PixelFormats.Bgr24, null, 0.0);
				convertedPath = Path.ChangeExtension(convertedPath, ".jpg");
			}
			else if (quality == InternalImageQuality.PNGLess)
			{
				bitmapEncoder = new PngBitmapEncoder
				{
					Interlace = PngInterlaceOption.Off
				};
				formatConvertedBitmap = new FormatConvertedBitmap(bitmapImage, System.Windows.Media.PixelFormats.Indexed4, BitmapPalettes.Gray4, 0.0);
				convertedPath = Path.ChangeExtension(convertedPath, ".png");
			}
			using (FileStream fileStream = new FileStream(convertedPath, FileMode.Create))
			{
				bitmapEncoder.Frames.Add(BitmapFrame.Create(formatConvertedBitmap));
				bitmapEncoder.Save(fileStream);
			}
			try
			{
				// Only a changed extension leaves an old file to remove; failures to delete are
				// ignored.
				if (!f.Equals(convertedPath))
				{
					File.Delete(f);
				}
			}
			catch
			{
			}
			this.FinishedCount++;
		}
		/// <summary>
		/// With combining on, pages are paired. The last page of an odd count is stored negated to
		/// mark it as standing alone, so 5 pages give [0,1], [2,3], [-4]. A single page 0 gives
		/// [0], since -0 is 0, but its list then has one entry and is still treated as one image.
		/// </summary>
		private static List<List<int>> Get1stPagesList(bool enablecombinePage, int maxPages)
		{
			List<List<int>> list = new List<List<int>>();
			if (enablecombinePage)
			{
				for (int i = 0; i < maxPages; i += 2)
				{
					List<int> pages = new List<int>();
					pages.Add((i + 1 < maxPages) ? i : (i * -1));
					if (i + 1 < maxPages)
					{
						pages.Add(i + 1);
					}
					list.Add(pages);
				}
			}
			else
			{
				for (int i = 0; i < maxPages; i++)
				{
					List<int> pages = new List<int>();
					pages.Add(i);
					list.Add(pages);
				}
			}
			return list;
		}
		/// <summary>
		/// Processes one work unit: for each index it looks up its analysed PageInfo, filters the
		/// image and pushes it to the sink. Blank pages are skipped when RemoveWhitePage is on, and
		/// they do not advance FinishedCount.
		/// </summary>
		private void Run1stStep(ISource source, FilterChainParam chainparam, List<int> pages)
		{
			// Once any unit has failed, later units return immediately instead of producing more
			// output.
			if (this.Status == ConvertStatus.Error)
			{
				return;
			}
			// Each call clones the filter chain so parallel units never share filter state; the
			// ScaleImage found in the clone is the last one in the list.
			IBitmapFilter filter = (IBitmapFilter)((ICloneable)this.Filter).Clone();
			chainparam = (FilterChainParam)chainparam.Clone();
			IBitmapFilter scaleFilter = null;
			foreach (IBitmapFilter item in (filter as FilterList).Filters)
			{
				if (item is ScaleImage)
				{
					scaleFilter = item;
				}
			}
			foreach (int index in pages)
			{
				try
				{
					PageInfo pageInfo = chainparam.BookInfo.Pages[(index < 0) ? (index * -1) : index];
					// A negated index or a one-entry list tells the filters this page is not
					// combined with a partner.
					bool isOneImage = index < 0 || pages.Count == 1;
					int pageIndex = (index < 0) ? (index * -1) : index;
					if (!this.Parameter.RemoveWhitePage || !pageInfo.IsBlankPage)
					{
						BitmapContainer image = source.GetImage(pageIndex);
						if (image == null)
						{
							// A missing image ends this unit's remaining pages, not the whole
							// conversion.
							break;
						}
						chainparam.IsOneImage = isOneImage;
						List<FilterParam> filterParams = new List<FilterParam>
						{
							new FilterParam
							{
								Index = pageIndex,
								Image = image.Image,
								ChainParam = chainparam
							}
						};
						// With FirstPageOnlyScaleFiltered, the book's first page gets only scaling
						// instead of the full chain.
						if (this.Parameter.FirstPageOnlyScaleFiltered && pageInfo.PageIndex == 0)
						{
							scaleFilter.GetImage(filterParams);
						}
						else
						{
							filter.GetImage(filterParams);
						}
						string filename = Path.GetFileNameWithoutExtension(source.GetName(pageIndex)) + ".jpg";
						this.Sink.Push(filterParams, filename, ImageFormat.Jpeg, (int)image.HorizonalResolution);
						foreach (FilterParam filterParam in filterParams)
						{
							filterParam.Dispose();
						}
						GC.Collect();
						this.FinishedCount++;
					}
				}
				catch (Exception e)
				{
					// A page error is recorded and flips Status to Error; the loop continues, but
					// other units stop at their next entry check.
					this.Enabled = false;
					this.ErrorMessage = e.Message;
					this.Status = ConvertStatus.Error;
					Console.WriteLine(Resources.ConsoleErrorMessageHeader + e.Message);
				}
			}
		}
	}
}
