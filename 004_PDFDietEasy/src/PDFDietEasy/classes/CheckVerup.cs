/*
 * Downloads the version text at Url and compares it with the running assembly's version. The
 * download bypasses any proxy unless UseProxy is set. An exception from either step is stored in
 * Exception and reported as false.
 */
using System;
using System.Net;
using System.Reflection;
using System.Text;
using System.Linq;

namespace PDFDietEasy.classes {
	/// <summary>
	/// 新バージョンが存在するかどうかのチェックを行うクラスです。
	/// </summary>
	public class CheckVerup {
		/// <summary>
		/// 新バージョンが存在するかどうかを返します。
		/// </summary>
		public bool Check() {
			try {
				WebClient wc = new WebClient();
				if(!UseProxy) {
					// A null proxy makes WebClient connect directly.
					wc.Proxy = null;
				}
				return NewVersionAvailable(wc.DownloadData(Url));
			} catch(Exception ex) {
				Exception = ex;
				return false;
			}
		}

		public bool UseProxy = false;
		public string Url = "http://downloads.example/download/PDFDiet/version.txt";
		public Exception Exception;

		/// <summary>
		/// 新バージョンが存在するかどうかを返します。
		/// </summary>
		/// <param name="data">ダウンロードしたバージョンテキストファイルのバイト情報を格納した配列</param>
		public bool NewVersionAvailable(byte[] data) {
			try {
				if(data == null) {
					return false;
				}
				if(data.Count() < 1) {
					return false;
				}

				// Strips a byte-order mark, line breaks and spaces from both ends of the
				// downloaded text.
				string latestVersion = Encoding.UTF8.GetString(data).Trim('\uFEFF', '\r', '\n', ' ');
				if(string.IsNullOrEmpty(latestVersion)) {
					return false;
				}

				string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				if(string.IsNullOrEmpty(version)) {
					return false;
				}

				if(latestVersion.Equals(version) == false) {
					return true;
				} else {
					return false;
				}
			} catch(Exception ex) {
				Exception = ex;
				return false;
			}
		}
	}
}
