/*
 * Direction and page-order choices for the split and combine filters, plus the kind of
 * feature-point detector. None is 0 wherever it exists.
 */
namespace PDFDiet.Filter
{
	/// <summary>
	/// 結合の方向
	/// </summary>
	public enum CombineDirection
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
	}

	/// <summary>
	/// 結合するページの順序
	/// </summary>
	public enum CombinePageOrder
	{
		None = 0,
		L2R = 1,
		R2L = 2,
		First = L2R,
		Last = R2L,
	}

	/// <summary>
	/// 特徴点検出の種類
	/// </summary>
	public enum DetectorType
	{
		/// <summary>
		/// Harris is 0 and therefore the default detector.
		/// </summary>
		Harris = 0,
		EigenValue = 1,
		Fast = 2,
	}

	/// <summary>
	/// 分割の方向
	/// </summary>
	public enum SplitDirection
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
	}

	/// <summary>
	/// 分割したページの順序
	/// </summary>
	public enum SplitPageOrder
	{
		None = 0,
		L2R = 1,
		R2L = 2,
	}
}
