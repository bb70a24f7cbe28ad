using System;
using PDFDiet.Filter;

namespace PDFDiet.Source
{
	/// <summary>
	/// ソースファイルを扱うインターフェイス
	/// </summary>
	public interface ISource : ICloneable
	{
		/// <summary>
		/// ソース名
		/// </summary>
		string Name { get; }

		/// <summary>
		/// ソースが使用できるかどうか
		/// </summary>
		bool Enable { get; }

		/// <summary>
		/// 最大ページ数
		/// </summary>
		int MaxPages { get; }

		/// <summary>
		/// ソースファイル名
		/// </summary>
		string Source { get; set; }

		/// <summary>
		/// ファイルが開いているかどうか
		/// </summary>
		bool IsOpen { get; }

		/// <summary>
		/// フィルターリスト
		/// </summary>
		FilterList Filter { get; set; }

		/// <summary>
		/// 処理時間
		/// </summary>
		long Elapsed { get; }

		/// <summary>
		/// 取得した画像がJPEG2000かどうか
		/// </summary>
		bool IsJPEG2k { get; }

		/// <summary>
		/// ソースファイルをダイアログ等を使用して設定
		/// </summary>
		bool GetSourceByUI();

		/// <summary>
		/// ソースファイルを開く
		/// </summary>
		bool Open();

		/// <summary>
		/// 指定したページの画像を取得
		/// </summary>
		/// <param name="pagenumber">ページ番号(内部的に0から始まる)</param>
		BitmapContainer GetImage(int pagenumber);

		/// <summary>
		/// ソースファイルを閉じる
		/// </summary>
		bool Close();

		/// <summary>
		/// 指定したページの名前の取得
		/// </summary>
		/// <param name="pagenumber">ページ番号(内部的に0から始まる)</param>
		string GetName(int pagenumber);
	}
}
