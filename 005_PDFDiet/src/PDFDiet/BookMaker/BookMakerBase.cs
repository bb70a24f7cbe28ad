/*
 * Base of the book makers. A caller sets the metadata, Param, FolderPath and OutputPath, then
 * calls Convert. Convert here only raises Start and then Finished.
 */
using System;

namespace PDFDiet.BookMaker
{
	/// <summary>
	/// 製本クラスの基底クラス
	/// そのまま使うと、フォルダの画像をそのまま出力とする
	/// </summary>
	public class BookMakerBase : IBookMaker
	{
		#region IBookMaker メンバ

		public string Author { get; set; }
		public string Keywords { get; set; }
		public string Subject { get; set; }
		public string Title { get; set; }

		public Parameter Param { get; set; }

		public string FolderPath { get; set; }

		public string OutputPath { get; set; }

		public virtual event EventHandler Start;
		public virtual event ProgressEventHandler Progress;
		public virtual event EventHandler Finished;

		/// <summary>
		/// コンバージョン処理を開始する
		/// </summary>
		public virtual void Convert(TOC toc)
		{
			// The TOC is not read and no file is written, so Finished follows Start at once.
			if (Start != null) Start(this, EventArgs.Empty);
			if (Finished != null) Finished(this, EventArgs.Empty);
		}
		#endregion
	}
}
