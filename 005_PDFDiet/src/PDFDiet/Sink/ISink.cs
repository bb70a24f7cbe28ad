using System;
using System.Collections.Generic;
using PDFDiet.BookMaker;

namespace PDFDiet.Sink
{
	/// <summary>
	/// シンクファイルを扱うインターフェイス
	/// </summary>
	public interface ISink
	{
		/// <summary>
		/// ソース画像ファイルのパス
		/// </summary>
		string Source { get; set; }

		/// <summary>
		/// 変更先
		/// </summary>
		string Destination { get; set; }

		/// <summary>
		/// 一時ファイルを作成するフォルダ
		/// </summary>
		string TemporaryFolder { get; set; }

		/// <summary>
		/// 製本ファイル
		/// </summary>
		IBookMaker Maker { get; set; }

		/// <summary>
		/// 変換パラメータ
		/// </summary>
		Parameter Param { get; set; }

		/// <summary>
		/// 目次
		/// </summary>
		TOC TOC { get; set; }

		/// <summary>
		/// 処理が始まる時に呼ばれるイベント
		/// </summary>
		event System.EventHandler Start;

		/// <summary>
		/// 処理が進んでいる時に呼ばれるイベント
		/// </summary>
		event ProgressEventHandler Progress;

		/// <summary>
		/// 処理が終了したときに呼ばれるイベント
		/// </summary>
		event System.EventHandler Finished;
		/// <summary>
		/// 初期化
		/// </summary>
		/// <returns></returns>
		bool Open();
		/// <summary>
		/// ファイルタイプに合わせて画像を出力する
		/// </summary>
		/// <param name="srcImages">出力する画像の詳細情報</param>
		/// <param name="name">出力する画像ファイル名</param>
		/// <param name="format">出力する画像タイプ</param>
		/// <param name="resolution">出力解像度</param>
		void Push(List<PDFDiet.Filter.FilterParam> srcImages, string name, System.Drawing.Imaging.ImageFormat format, int resolution);
		/// <summary>
		/// 掃除
		/// </summary>
		void Close();
	}
}
