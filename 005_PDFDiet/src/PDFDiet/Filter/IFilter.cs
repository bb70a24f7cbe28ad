using System;
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;

namespace PDFDiet.Filter
{
	/// <summary>
	/// 画像の加工を行うインターフェイス
	/// </summary>
	public interface IFilter : ICloneable
	{
		/// <summary>
		/// フィルターの名前
		/// </summary>
		string Name { get; }

		/// <summary>
		/// 処理時間
		/// </summary>
		long Elapsed { get; }

		/// <summary>
		/// フィルターのパラメータ
		/// </summary>
		IFilterParam Param { get; set; }

		/// <summary>
		/// 変換過程を画像として書き出すかどうか
		/// </summary>
		bool Verbose { get; set; }

		/// <summary>
		/// タイム管理を初期値に戻す
		/// </summary>
		void Reset();
	}

	/// <summary>
	/// フィルターのパラメータを示すインターフェイス
	/// </summary>
	public interface IFilterParam : ICloneable
	{
		/// <summary>
		/// フィルターを有効にするかどうか
		/// </summary>
		bool Enable { get; set; }
	}
}
