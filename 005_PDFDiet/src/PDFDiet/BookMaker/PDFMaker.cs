/*
 * Builds one PDF from the .jpg, .jpeg, .png and .jp2 files in FolderPath, one page per image in
 * name order, each page sized to its image at that image's resolution. The TOC entries for each
 * page become chapters and sections, which give bookmarks whose headings are written in an
 * invisible font. Start is raised before the files are read, Progress after each page, and
 * Finished after the file is closed.
 */
using System;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFDietLibrary.Properties;

namespace PDFDiet.BookMaker
{
	/// <summary>
	/// PDF生成クラス
	/// フォルダの画像を名前順に1枚1ページとしてPDFにする
	/// </summary>
	public class PDFMaker : BookMakerBase
	{
		#region IBookMaker メンバ

		public override event EventHandler Start;
		public override event ProgressEventHandler Progress;
		public override event EventHandler Finished;

		/// <summary>
		/// 解像度を持つ画像が1枚もないときに使う解像度(dpi)
		/// </summary>
		public const float DefaultResolution = 300f;

		/// <summary>
		/// コンバージョン処理を開始する
		/// </summary>
		public override void Convert(TOC toc)
		{
			if (!Directory.Exists(FolderPath)) throw new ApplicationException(Resources.FolderNotFound);

			if (Start != null) Start(this, EventArgs.Empty);
			string[] exts = { ".jpg", ".jpeg", ".png", ".jp2" };
			// Extensions are compared in lower case, so .JPG counts too. Other files in the folder
			// are skipped, and the default string sort sets the page order.
			string[] files = Directory.GetFiles(FolderPath).Where(f => exts.Contains(Path.GetExtension(f).ToLowerInvariant())).ToArray();
			Array.Sort(files);

			// 解像度を持たない画像(monoの保存したJPEGなど)は、本の他のページの解像度で大きさを決める
			float bookDpi = files.Select(f => (float)Image.GetInstance(File.ReadAllBytes(f)).DpiX).FirstOrDefault(d => d > 0);
			if (bookDpi <= 0) bookDpi = DefaultResolution;

			Document doc = new Document();
			using (FileStream fs = new FileStream(OutputPath, FileMode.Create))
			{
				PdfWriter.GetInstance(doc, fs);
				doc.AddTitle(Title ?? "");
				doc.AddAuthor(Author ?? "");
				doc.AddSubject(Subject ?? "");
				doc.AddKeywords(Keywords ?? "");
				doc.AddCreator(Param.Creator ?? "");
				doc.AddProducer(Param.Producer ?? "");
				doc.Open();
				doc.SetMargins(0, 0, 0, 0);

				Chapter currentChapter = null;
				Section currentSection = null;
				// しおりの見出しは本文にも書かれるので見えない大きさにする
				Font font = new Font(Font.HELVETICA, 0.0001f);
				// With VisibleBookmarkTitleNumber on, chapters show one number level, depth-1
				// sections two and deeper sections three. With it off, every NumberDepth is 0.
				int numberDepth = Param.VisibleBookmarkTitleNumber ? 1 : 0;

				for (int i = 0; i < files.Length; i++)
				{
					// JPEG 2000もiTextSharpがそのまま読んで埋め込む
					Image image = Image.GetInstance(File.ReadAllBytes(files[i]));
					float dpi = image.DpiX > 0 ? image.DpiX : bookDpi;
					// Example: a 2480×3508 pixel page at 300 dpi becomes 595.2×841.92 points. A
					// page without its own resolution uses bookDpi.
					image.ScaleAbsolute(image.Width * 72f / dpi, image.Height * 72f / dpi);
					image.SetAbsolutePosition(0, 0);
					image.Alignment = Image.UNDERLYING;
					// ページサイズは次のページから有効になるのでNewPageの前に設定する
					doc.SetPageSize(new Rectangle(image.ScaledWidth, image.ScaledHeight));
					doc.NewPage();

					// PDFに目次を入れる
					TOC[] vals = toc == null ? new TOC[0] : toc.GetTOC(i + 1);
					foreach (TOC val in vals)
					{
						if (val.IsEmpty) continue;
						Paragraph title = new Paragraph(val.Title, font);
						if (val.Depth == 0)
						{
							currentChapter = new Chapter(title, val.Index + 1);
							currentChapter.NumberDepth = numberDepth;
							// 同じページの前の見出しの後でも改ページしない
							currentChapter.TriggerNewPage = false;
							currentChapter.BookmarkOpen = true;
							doc.Add(currentChapter);
						}
						else if (val.Depth == 1)
						{
							// A depth-1 entry is added under the latest chapter, so a depth-0
							// entry must come before it on this page or an earlier one.
							currentSection = currentChapter.AddSection(title, val.Index + 1);
							currentSection.NumberDepth = numberDepth * (val.Depth + 1);
							doc.Add(currentSection);
						}
						else
						{
							// Every deeper entry goes under the latest depth-1 section, so a
							// depth-3 entry ends up beside depth-2 entries rather than below them.
							Section section = currentSection.AddSection(title, val.Index + 1);
							section.NumberDepth = numberDepth * (val.Depth + 1);
							doc.Add(section);
						}
					}
					// PDFにページを入れる
					doc.Add(image);

					if (Progress != null)
					{
						var e = new ProgressEventArgs(i, files.Length, Resources.PDFMakerProgressEventArgsText, Resources.PDFMakerProgressEventArgsTitle);
						e.Filename = OutputPath;
						// A handler that returns true stops the loop after this page. The pages
						// made so far are still closed into the file, and Finished is still
						// raised.
						if (Progress(this, e)) break;
					}
				}
				doc.Close();
			}
			if (Finished != null) Finished(this, EventArgs.Empty);
		}
		#endregion
	}
}
