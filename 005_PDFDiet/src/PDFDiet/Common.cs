/*
 * Shared enumerations for book output, compression, device, image quality and conversion progress,
 * plus the progress callback type. Every member has an explicit value, so its number does not
 * depend on declaration order.
 */
namespace PDFDiet
{
	/// <summary>
	/// 製本の種類
	/// </summary>
	public enum BookMakerType
	{
		/// <summary>
		/// Each enum that has None gives it 0, so a field left unassigned reads as None.
		/// </summary>
		None = 0,
		Zip = 1,
		PDF = 2,
		ePub = 3,
		Mobi = 4,
		File = 5,
		PDFDietBook = Zip,
		PDFDietBook_EPub = ePub,
		PDFDietBook_Mobi = Mobi,
		HTML = File,
		Folder = File,
	}

	/// <summary>
	/// 圧縮の方向
	/// </summary>
	public enum CompressDirection
	{
		None = 0,
		OnlyCompressX = 1,
		OnlyCompressY = 2,
		CompressXY = 3,
		CompressYX = 4,
		NonCompress = None,
	}

	/// <summary>
	/// 圧縮の種類
	/// </summary>
	public enum CompressType
	{
		None = 0,
		Compress = 1,
		RemoveWhiteSpace = 2,
		NoCompress = None,
		CompressStream = Compress,
		SkipWhiteSpace = RemoveWhiteSpace,
	}

	/// <summary>
	/// 変換の状態
	/// </summary>
	public enum ConvertStatus
	{
		None = 0,
		Idle = 1,
		Waiting = 2,
		Opened = 3,
		GetTOC = 4,
		PageSplit = 5,
		Analyzing = 6,
		Compress = 7,
		Converting = 8,
		Closing = 9,
		Finished = 10,
		Error = 11,
		Stopped = 12,
		ReadTOC = GetTOC,
		ChainSettings = 13,
		AreaChecking = Analyzing,
		InternalCompresstion = Compress,
		FinalizingStart = Closing,
		ERROR = Error,
		COMPLETED = Finished,
		CONVERTING = Converting,
		POST_INITIALIZE = 14,
		PROCESSED = 15,
		CLEANING = 16,
		DONE = Finished,
		Processing = 17,
		FileCompleted = Finished,
		Ready = Waiting,
		NowExteracting = Processing,
		ErrorProcessEnd = Error,
		ConvertStart = Converting,
		CompleteProcessEnd = Finished,
	}

	/// <summary>
	/// 出力先の端末の種類
	/// </summary>
	public enum DeviceType
	{
		None = 0,
		iPhone = 1,
		iPad = 2,
		Kindle = 3,
		Android = 4,
		eReader = 5,
		GameMachine = 6,
		Screen = 7,
	}

	/// <summary>
	/// 内部画像の品質
	/// </summary>
	public enum InternalImageQuality
	{
		/// <summary>
		/// JPEG2000 is 0, so an unassigned InternalImageQuality is JPEG2000, not High_Default.
		/// </summary>
		JPEG2000 = 0,
		High_Default = 1,
		Medium = 2,
		Low = 3,
		Lossless = JPEG2000,
		High = High_Default,
		JPEG1Less = High_Default,
		JPEG2Less = Medium,
		PNGLess = Low,
	}

	/// <summary>
	/// 出力先の種類
	/// </summary>
	public enum OutputType
	{
		None = 0,
		Same = 1,
		UserSelect = 2,
		Fixed = 3,
	}

	/// <summary>
	/// 行の方向
	/// </summary>
	public enum PageLineDirection
	{
		None = 0,
		Vertical = 1,
		Horizontal = 2,
	}

	/// <summary>
	/// ページの進行方向
	/// </summary>
	public enum PageProgressionDirection
	{
		// Declared ahead of RTL so that ToString() of 0 stays "RTL" (the ePub and Mobi makers write it).
		RightToLeft = RTL,
		/// <summary>
		/// This enum has no None member, so RTL, being 0, is the default.
		/// </summary>
		RTL = 0,
		LTR = 1,
		LeftToRight = LTR,
	}

	/// <summary>
	/// 処理が進んだ時のイベントハンドラ
	/// </summary>
	public delegate bool ProgressEventHandler(object sender, ProgressEventArgs e);
}
