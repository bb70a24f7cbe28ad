/*
 * Packs every file of FolderPath, in sorted order, into one zip archive with UTF-8 entry names and
 * writes it to OutputPath. It raises Start before the work, Progress after each file and Finished
 * after the save. When Prefix is set, each entry is renamed to the prefix plus a page number built
 * from the file's 1-based position and the file count.
 */
using System;
using System.IO;
using System.Text;
using Ionic.Zip;
using PDFDietLibrary.Properties;

namespace PDFDiet.BookMaker
{
	/// <summary>
	/// Zip生成クラス
	/// </summary>
	public class ZipMaker : BookMakerBase
	{
		#region IBookMaker メンバ

	    public override event EventHandler Start;
	    public override event ProgressEventHandler Progress;
	    public override event EventHandler Finished;

	    /// <summary>
		/// 接頭辞。入力ファイルに接頭辞を付けて出力する。
		/// </summary>
		public string Prefix = "";

	    /// <summary>
		/// コンバージョン処理を開始する
		/// </summary>
		public override void Convert(TOC toc)
		{
			if(!Directory.Exists(FolderPath)) throw new ApplicationException(Resources.FolderNotFound);
			
            if (Start != null) Start(this, EventArgs.Empty);
			string[] files = Directory.GetFiles(FolderPath);
			Array.Sort(files);
			using(ZipFile zip = new ZipFile(Encoding.UTF8))
			{
			    for(int i = 0; i < files.Length;i++)
			    {
			        string fname = files[i];
			        zip.AddFile(fname, "\\");
			        if(!"".Equals(Prefix))
			        {
			            // Example: with Prefix "p", the third of 12 files, "x.jpg", becomes "p",
			            // then the page number formatted for 3 of 12, then ".jpg".
			            string name = String.Format("{0}{1}{2}", Prefix, Imaging.GetFormattedPageNumber(files.Length, i + 1), Path.GetExtension(fname));
			            ZipEntry entry = zip[Path.GetFileName(fname)];
			            entry.FileName = name;
			        }

			        if(Progress != null)
			        {
			            var e = new ProgressEventArgs( i + 1, files.Length );
						e.Title = Resources.ZipMakerProgressEventArgsTitle;
						e.Text = Resources.ZipMakerProgressEventArgsText;
			            // A true return from a handler stops adding files, but the files added so
			            // far are still saved.
			            if(Progress(this, e)) break;
			        }
			    }
			    zip.Save(OutputPath);
			}
			// Not raised when Save or an earlier step throws.
			if (Finished != null) Finished(this, EventArgs.Empty);
		}
		#endregion
	}
}
