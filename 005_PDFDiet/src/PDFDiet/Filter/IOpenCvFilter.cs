using OpenCvSharp;
using OpenCvSharp.CPlusPlus;

namespace PDFDiet.Filter
{
	/// <summary>
	/// 画像フィルターインターフェイス
	/// </summary>
	public interface IOpenCVFilter : IFilter
	{
		/// <summary>
		/// 返り値が必要とするかどうか
		/// </summary>
		bool GetReturnImage { get; }

		/// <summary>
		/// 画像の変更
		/// </summary>
		/// <param name="srcImage">変換する前の画像</param>
		/// <param name="dstImage">変換後の画像</param>
		/// <returns>変換後の画像</returns>
		IplImage GetImage(IplImage srcImage, IplImage dstImage);
	}
}
