/*
 * Holds state shared by the filters in a chain, chiefly the BookInfo whose Pages list filters fill
 * and read, and can write that page data out as CSV. Clone copies only the top level, so a clone
 * and its source share the same BookInfo.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace PDFDiet.Filter
{
	/// <summary>
	/// フィルタチェーンに渡すパラメータクラス（型が違うフィルタを渡せるようにするために必要）
	/// </summary>
	public class FilterChainParam
	{

	    /// <summary>
	    /// この値は、文書センクロイド位置解析に使用される
	    /// </summary>
	    public bool IsOneImage = false;

        /// <summary>
		/// 全ページの傾き平均角度。
		/// </summary>
		public double TiltAveDegree = 0.000000;

	    /// <summary>
		/// フィルタパラメータ
		/// </summary>
		public BookInfo BookInfo = new BookInfo();

	    /// <summary>
		/// コンストラクタ
		/// </summary>
		public FilterChainParam()
		{
		}

		/// <summary>
		/// クローンを作成する。浅いやつ
		/// </summary>
        public object Clone()
		{
			return this.MemberwiseClone();
		}

		public static void OutputCSV( FilterChainParam chainparam, string csvfilename )
		{
			// Overwrites any existing file and writes UTF-8.
			using ( var sw = new System.IO.StreamWriter( csvfilename, false, System.Text.Encoding.UTF8 ))
			{		
				var count = chainparam.BookInfo.Pages.Count;
				var info = chainparam.BookInfo;
				var ave = info.Pages.Average( i => i.PageTOCInfo.LineSpace );
				var v = info.Pages.Select( i => Math.Pow( ave - i.PageTOCInfo.LineSpace, 2 ) );
				var vall = v.Sum( ) / info.Pages.Count;
				
				
				// The header columns follow the order in which the row format below writes them;
				// the page number is 1-based.
				sw.WriteLine( "ページ番号,IsTOC,TOCPoint,TopNombreWidth,BottomNombreWidth,Size,LineSpace,X,Y,LineSpaceingAvePer");
				for ( int i = 0; i < count; i++ )
				{
					// {1:f} applies the fixed-point format to the 1 or 0 IsTOC value, so it is
					// written with decimal places, such as 1.00 where the culture uses two digits.
					sw.WriteLine( string.Format( "{0},{1:f},{2},{3},{4},{5},{6},{7},{8},{9}",
					                             (i+1).ToString(),		// ページ番号
					                             chainparam.BookInfo.Pages[i].IsTOC ? 1 : 0,
					                             chainparam.BookInfo.Pages[i].PageTOCInfo.TOCPoints,
					                             chainparam.BookInfo.Pages[i].PageTOCInfo.TopNombreWidth,
					                             chainparam.BookInfo.Pages[i].PageTOCInfo.BottomNombreWidth,
					                             chainparam.BookInfo.Pages[i].PageTOCInfo.Size,
					                             chainparam.BookInfo.Pages[i].PageTOCInfo.LineSpace,
					                             chainparam.BookInfo.Pages[i].PageTOCInfo.X,
					                             chainparam.BookInfo.Pages[i].PageTOCInfo.Y,
					                             chainparam.BookInfo.Pages[i].PageTOCInfo.LineSpaceingAvePer
					                             ));
				}
				// A blank line ends the file.
				sw.WriteLine( "");
			}
		}
	}
}
