namespace PDFDietEasy.classes {
	/// <summary>
	/// ダイエットの実行モードです。
	/// </summary>
	public enum RunningMode {
		/// <summary>
		/// エラーです。
		/// </summary>
		None,
		/// <summary>
		/// 圧縮処理を行います。
		/// </summary>
		Compress,
		/// <summary>
		/// テキストに変換する処理を行います。
		/// </summary>
		PDF2ClearText
	};
}
