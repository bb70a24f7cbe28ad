using System.Collections.Generic;
using OpenCvSharp.CPlusPlus;

namespace PDFDiet.Filter
{
	/// <summary>
	/// 画像のフィルタリングを行うクラスのインターフェース
	/// </summary>
	public interface IBitmapFilter : IFilter
	{
		/// <summary>
		/// オリジナル画像の上書きを強制するかどうか
		/// </summary>
		bool SrcImageOverwriteRequest { get; set; }

		/// <summary>
		/// ビットマップ画像を取得する
		/// </summary>
		/// <param name="srcImages">元画像</param>
		void GetImage(List<FilterParam> srcImages);

		/// <summary>
		/// ビットマップ画像を取得する(デバック用)
		/// </summary>
		/// <param name="srcImages">元画像</param>
		void GetImageDraw(List<FilterParam> srcImages);
	}
}
