using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Drawing.Imaging;
using OpenCvSharp;

namespace PDFDiet.Converter
{
	/// <summary>
	/// 変換元への変換インターフェイス
	/// </summary>
	public interface IConverter
	{
		/// <summary>
		/// 抽出を並列で行うかどうか指定するプロパティ
		/// </summary>
		bool MultithreadExtraction { get; set; }

		/// <summary>
		/// イメージの抽出
		/// </summary>
		/// <param name="filename">取り出すファイルの名前</param>
		/// <param name="outputPath">出力先のパス</param>
		void Extract(string filename, string outputPath);

		/// <summary>
		/// 抜き出す処理が始まったときに最初に実行するイベント
		/// </summary>
		event System.EventHandler Start;

		/// <summary>
		/// 抜き出す処理が進んだときに実行するイベント
		/// </summary>
		event ProgressEventHandler Progress;

		/// <summary>
		/// 抜き出す処理が終わったときに最後に実行するイベント
		/// </summary>
		event System.EventHandler Finished;
	}

	/// <summary>
	/// PDFのソース画像の種類
	/// </summary>
	public enum PDFSourceImageType
	{
		/// <summary>
		/// 未設定
		/// </summary>
		None = 0,
		/// <summary>
		/// Flate圧縮
		/// </summary>
		FlateDecode = 1,
		/// <summary>
		/// ランレングス圧縮
		/// </summary>
		RunLengthDecode = 2,
		/// <summary>
		/// JPEG2000
		/// </summary>
		JPXDecode = 3,
		/// <summary>
		/// CCITTファックス圧縮
		/// </summary>
		CCITTFaxDecode = 4,
		/// <summary>
		/// JPEG圧縮
		/// </summary>
		DCTDecode = 5
	}
}
