/*
 * Reads a PDF through iTextSharp and serves each page as a bitmap that has already passed through
 * the source's filter chain. A caller sets Source, either directly or through the file dialog,
 * then calls Open, then asks for pages by zero-based index with GetImage and GetName, and finally
 * calls Close. IsOpenValue is the one flag behind IsOpen, Enable and MaxPages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;
using PDFDiet.Converter;
using PDFDiet.Filter;

namespace PDFDiet.Source
{
	/// <summary>
	/// PDFソースファイル
	/// </summary>
	public class PDFSource : SourceBase
	{
		bool IsOpenValue = false; // 開いているかどうかのフラグ値
		/// <summary>
		/// 回転フィルター
		/// </summary>
		RotateImage RotateFilter = null;
		/// <summary>
		/// 読み込みハンドル
		/// </summary>
		PdfReader reader = null;
		/// <summary>
		/// 読み込みハンドル
		/// </summary>
		RandomAccessFileOrArray raf = null;

		#region ISource メンバ
		/// <summary>
		/// ソース名
		/// </summary>
		public override string Name
		{
			get
			{
				return "PDFSource";
			}
		}

		/// <summary>
		/// ソースが使用できるかどうか
		/// </summary>
		public override bool Enable
		{
			get
			{
				return IsOpen; // 上手く行くと多分出来ている
			}
		}

		/// <summary>
		/// 最大ページ数
		/// </summary>
		public override int MaxPages
		{
			get
			{
				if (IsOpen && reader != null)
				{
					return reader.NumberOfPages;
				}
				// Returns 0 while closed, so a loop bounded by MaxPages does nothing before Open.
				return 0;
			}
		}

		/// <summary>
		/// ファイルが開いているかどうか
		/// </summary>
		public override bool IsOpen
		{
			get
			{
				return IsOpenValue;
			}
		}

		#endregion
		
		/// <summary>
		/// インスタンスの初期化
		/// </summary>
		public PDFSource()
		{
			this.Filter = new FilterList();
			RotateFilter = new RotateImage();
		}

		#region ISource メンバ

		/// <summary>
		/// ソースファイルをダイアログ等を使用して設定
		/// </summary>
		/// <returns>実行結果(成
		/// 功ならTrue)</returns>
		public override bool GetSourceByUI()
		{
			System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
			ofd.Filter = PDFDietLibrary.Properties.Resources.PDFSourceDialogFilter;
			ofd.DefaultExt = PDFDietLibrary.Properties.Resources.PDFSourceDialogDefaultExt;
			ofd.FileName = PDFDietLibrary.Properties.Resources.PDFSourceDialogFilename;
			// Cancelling leaves Source unchanged and returns false.
			if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return false;
			}
			this.Source = ofd.FileName;
			return true;
		}

		/// <summary>
		/// ディープコピー
		/// </summary>
		/// <returns>コピーインスタンス</returns>
		public override object Clone()
		{
			// MemberwiseClone copies field references, so the copy shares reader, raf,
			// RotateFilter and the open flag with this instance; only Filter gets its own copy.
			PDFSource that = (PDFSource)this.MemberwiseClone(); // 浅いコピーを作成
			that.Filter = (FilterList)this.Filter.Clone();
			return that;
		}

		/// <summary>
		/// ソースファイルを開く
		/// </summary>
		/// <returns>実行結果(成
		/// 功ならTrue)</returns>
		public override bool Open()
		{
			// ファイルが存在するか確認し、なければ例外を投げる
			if (!File.Exists(this.Source))
			{
				// A missing path fails here, before any reader is created, with the localised
				// message followed by the path.
				throw new ArgumentException(PDFDietLibrary.Properties.Resources.FileNotFound + "\n\n" + this.Source);
			}

			// 読み込み
			reader = new PdfReader(this.Source);
			raf = new RandomAccessFileOrArray(this.Source);
			// The flag is set only after both handles are constructed, so if either constructor
			// throws, the source stays closed.
			IsOpenValue = true;

			return true;
		}

		/// <summary>
		/// 指定したページの画像を取得
		/// 取得時に実行されるフィルターも適用させる
		/// </summary>
		/// <remarks>
		/// 所持している画像は全て24bit(RGB)で取得する事を前提とし、
		/// 入っている他の値も24bit(RGB)で回すように作る事、また画像は作成して返す事
		/// </remarks>
		/// <param name="pagenumber">ページ番号(内部的に0から始まる)</param>
		/// <returns>取得した画像</returns>
		public override BitmapContainer GetImage(int pagenumber)
		{
			// 処理開始
			var sw = new Stopwatch();
			sw.Start();

			// 取得失敗等例外処理
			try
			{
				{
					// Needs Open to have run first, because it reads through reader. The result
					// carries the bitmap, its compression type and its resolutions. The reader is
					// shared by the clones and by Compressor's parallel loops, and is not thread-safe.
					PdfImageParam param;
					lock (reader) param = iTextSharpConverter.GetImage(pagenumber, reader);

					Bitmap res = param.Image;
					// Set on every call, so IsJPEG2k describes the page fetched most recently.
					this.IsJPEG2k = param.Type == PDFSourceImageType.JPXDecode;
					if (this.Filter != null)
					{
						List<FilterParam> filterParams = new List<FilterParam>()
						{	new FilterParam()
							{
								// The page goes into the chain as a one-element list, and the
								// chain may replace this Image entry with a new bitmap.
								Image = res,
								ChainParam = new FilterChainParam(){}
							}
						};
						this.Filter.GetImage(filterParams);
						// If the chain produced a new bitmap, the decoded original is disposed so
						// only the returned image stays alive. If the chain worked in place,
						// nothing is disposed.
						if (res != filterParams[0].Image) // フィルターで変わって居れば
						{
							res.Dispose();
							res = null;
							res = filterParams[0].Image;
						}
					}

					return new BitmapContainer
					{
						Image = res,
						HorizonalResolution = param.HorizontalResolution,
						VerticalResolution = param.VerticalResolution
					};
				}

			}
			catch (Exception ex)
			{
				// Any failure, including one in the filter chain, is rewrapped with the localised
				// read-error message, and the cause is kept as the inner exception.
				throw new ApplicationException(PDFDietLibrary.Properties.Resources.PDFSourceReadError, ex);
			}
			finally
			{
				// 処理時間の計測
				sw.Stop();
				// Runs in finally, so Elapsed is updated even when the read fails.
				this.Elapsed = sw.ElapsedMilliseconds;
			}
		}
		
		/// <summary>
		/// ソースファイルを閉じる
		/// </summary>
		/// <returns>実行結果(成
		/// 功ならTrue)</returns>
		public override bool Close()
		{
			// 読み込みファイルストリームを開放
			reader.Close();
			raf.Close();
			IsOpenValue = false;
			return true;
		}

		/// <summary>
		/// 指定したページの名前の取得
		/// </summary>
		/// <param name="pagenumber">ページ番号(内部的に0から始まる)</param>
		/// <returns>ページの名前</returns>
		public override string GetName(int pagenumber)
		{
			if (!this.Enable || this.MaxPages < pagenumber)
			{
				new ArgumentOutOfRangeException(PDFDietLibrary.Properties.Resources.PageNotFound + "\n\n" + pagenumber.ToString());
			}
			// For example, Source "C:\books\novel.pdf" with index 0 gives "novel-", then the
			// formatted number for page 1, then ".pdf". The index is shifted to one-based and
			// formatted against MaxPages.
			return String.Format("{0}-{1}{2}", Path.GetFileNameWithoutExtension(this.Source), Imaging.GetFormattedPageNumber(this.MaxPages, pagenumber + 1), Path.GetExtension(this.Source));
		}
		#endregion

		/// <summary>
		/// PDF情報を取得
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, string> GetPDFInfo()
		{
			try
			{
				if (!IsOpen)
				{
					// Both the closed case and a throwing read of Info yield an empty dictionary
					// rather than an exception.
					return new Dictionary<string, string>();
				}
				return new Dictionary<string, string>(reader.Info);
			}
			catch (Exception)
			{
				return new Dictionary<string, string>();
			}
		}
	}
}
