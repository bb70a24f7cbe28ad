/*
 * Contract for an OCR engine. OCR turns an image file into a Page, and RemoveParagraph then prunes
 * paragraphs from that Page by a minimum area. Listeners follow the work through Progress,
 * FoundWord and Finished, and Finished uses the same handler type as Progress.
 */
using System;

namespace XmlMaker
{
	/// <summary>
	/// 関連する語が見つかった時のイベントハンドラ
	/// </summary>
	public delegate void FoundFriendEventHandler(object sender, FoundFriendEventArgs e);

	/// <summary>
	/// 語が見つかった時のイベントハンドラ
	/// </summary>
	public delegate void FoundWordEventHandler(object sender, FoundWordEventArgs e);

	/// <summary>
	/// OCRが進んだ時のイベントハンドラ
	/// </summary>
	public delegate void OCRProgressEventHandler(object sender, OCRProgressEventArgs e);

	/// <summary>
	/// 行の方向
	/// </summary>
	public enum LineDirection
	{
		None = 0,
		/// <summary>
		/// Alone is a value of its own, separate from None, so it is not the same as an unset
		/// direction.
		/// </summary>
		Alone = 1,
		Horizontal = 2,
		Vertical = 3,
		VERTICAL_DOWNWARD = Vertical,
	}

	/// <summary>
	/// OCRを行うインターフェイス
	/// </summary>
	public interface OCRInterface
	{
		/// <summary>
		/// 処理時間
		/// </summary>
		long Elapsed { get; }

		/// <summary>
		/// 処理が進んだ時のイベント
		/// </summary>
		event OCRProgressEventHandler Progress;

		/// <summary>
		/// 語が見つかった時のイベント
		/// </summary>
		event FoundWordEventHandler FoundWord;

		/// <summary>
		/// 処理が終わった時のイベント
		/// </summary>
		event OCRProgressEventHandler Finished;

		/// <summary>
		/// 画像のOCRを行う
		/// </summary>
		/// <param name="imagePath">画像のパス</param>
		/// <returns>認識結果のページ</returns>
		Page OCR(string imagePath);

		/// <summary>
		/// 段落を取り除く
		/// </summary>
		/// <param name="page">対象のページ</param>
		/// <param name="removeParagraphMinArea">取り除く段落の最小面積</param>
		void RemoveParagraph(Page page, float removeParagraphMinArea);
	}
}
