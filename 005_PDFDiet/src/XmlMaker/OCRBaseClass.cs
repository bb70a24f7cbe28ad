using System;

namespace XmlMaker
{


	/// <summary>
	/// 進捗を通知する
	/// </summary>
	public class OCRProgressEventArgs : EventArgs
	{
	    /// <summary>
		/// コンストラクタ
		/// </summary>
		public OCRProgressEventArgs()
		{
		}

        /// <summary>
		/// 文字列と進捗値を指定します
		/// </summary>
		/// <param name="text"></param>
		/// <param name="progress"></param>
		public OCRProgressEventArgs(string text, int progress)
		{
			this.Text = text;
			this.Progress = progress;
			this.Finished = false;
		}

	    /// <summary>
		/// 文字列と進捗値を指定します
		/// </summary>
		/// <param name="text"></param>
		/// <param name="progress"></param>
		public OCRProgressEventArgs(string text, int progress, bool finished)
		{
			this.Text = text;
			this.Progress = progress;
			this.Finished = finished;
		}
		/// <summary>
		/// テキスト
		/// </summary>
		public string Text;
		/// <summary>
		/// 進捗値
		/// </summary>
		public int Progress;
		/// <summary>
		/// 完了できるかどうか
		/// </summary>
		public bool Finished;
	}

	/// <summary>
	/// 文字を見つけたことを通知する
	/// </summary>
	public class FoundWordEventArgs : System.EventArgs
	{
		/// <summary>
		/// construct
		/// </summary>
		public FoundWordEventArgs()
		{
		}

		public FoundWordEventArgs( Word word )
		{
			this.Word = word;
		}

		public Word Word;
	}

	/// <summary>
    /// OCRクラスのベースクラス
	/// </summary>
	public abstract class OCRBaseClass : OCRInterface
	{
		/// <summary>
		/// OCR中に進捗を通知するためのイベント
		/// </summary>
		public abstract event OCRProgressEventHandler Progress;

		/// <summary>
		/// 文字を見つけたときに通知するためのイベント。
		/// </summary>
		public abstract event FoundWordEventHandler FoundWord;

	    public abstract event OCRProgressEventHandler Finished;

		/// <summary>
		/// 文字認識に必要な時間
		/// </summary>
        private long ElapsedValue;

        /// <summary>
        /// OCR処理
        /// </summary>
		public abstract Page OCR(string imagePath);

		public long Elapsed
		{
			get { return this.ElapsedValue; }
			protected set { this.ElapsedValue = value; }
		}

		public  void RemoveParagraph( Page page, float removeParagraphMinArea)
		{
			double ba = page.Bounds.Width * page.Bounds.Height;
			for ( int i = page.Paragraphs.Count - 1; i >= 0; i-- )
			{
				var p = page.Paragraphs[i];
				double a = p.Bounds.Width * p.Bounds.Height;
				if ( a < ba * removeParagraphMinArea )
				{
					page.Paragraphs.RemoveAt( i );
				}
			}
		}
	}
}
