/*
 * Marks top and bottom blocks of a page as Nombre when a page two positions away has a block at
 * nearly the same place, and sets IsNotOutput, the flag RectImage uses to skip blocks. SetIsNombre
 * walks the pages and compares each eligible page with its partners two before and two after. It
 * then calls UpdateBounds on every RootRect so bounds are rebuilt without the excluded blocks.
 * Positions are compared as page percentages from RectImage.
 */
using System;
using System.Linq;

namespace PDFDiet.Filter
{
	public class NombreRemover
	{
		/// <summary>
		/// Tolerance in percentage points: two blocks count as the same position when their edge,
		/// top, width and height each differ by less than 3.
		/// </summary>
		private static int PointOffset = 3;

		/// <summary>
		/// 柱のパーセンテージ座標を元に 柱 or ノンブルを判定する。
		/// </summary>
		/// <param name="book"></param>
		/// <param name="iscompressx"></param>
		public static void SetIsNombre(BookInfo book, bool iscompressx)
		{
			// Page i is compared with page i + 2 only while i + 2 is below Count - 1, and with
			// page i - 2 only when i is above 2; e.g. with 10 pages, page 7 has no forward partner
			// and page 2 has no backward one.
			for (int i = 0; i < book.Pages.Count; i++) {
				var topPage = book.Pages[i];
				if (IsEnableNombre(topPage)) {
					if (i + 2 < book.Pages.Count - 1) {
						var bottom = book.Pages[i + 2];
						if (IsEnableNombre(bottom)) {
							CompareNombre(topPage, bottom);
						}
					}
					if (i > 2) {
						var bottom = book.Pages[i - 2];
						if (IsEnableNombre(bottom)) {
							CompareNombre(topPage, bottom);
						}
					}
				}
			}
			// Runs after all flags are set, so each page's bounds come only from blocks that are
			// still output.
			foreach (PageInfo item in book.Pages) {
				item.RootRect.UpdateBounds(iscompressx);
			}
		}

		/// <summary>
		/// ノンブル候補条件
		/// </summary>
		/// <param name="a"></param>
		/// <returns></returns>
		public static bool IsNombreCandidate(RectImage a)
		{
			// A block is a candidate when its height is above 0 and below 15 percent of the page
			// height.
			return a.heightPer > 0 && a.heightPer < 15;
		}

		/// <summary>
		/// Eligible pages have a RootRect with at least two children.
		/// </summary>
		private static bool IsEnableNombre(PageInfo a)
		{
			if (a.RootRect == null) {
				return false;
			}
			if (a.RootRect.Child == null) {
				return false;
			}
			if (a.RootRect.Child.Count < 2) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// ２つのページのノンブル判定を行い、両方の値がノンブル正しければ IsNombre と IsNotOutput をトゥルーにする。
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		private static void CompareNombre(PageInfo a, PageInfo b)
		{
			if (!IsEnableNombre(a)) {
				return;
			}
			if (!IsEnableNombre(b)) {
				return;
			}
			// A flag already set by an earlier comparison is kept; otherwise this comparison
			// decides both IsNombre and IsNotOutput.
			if (!a.TopRect.IsNotOutput) {
				a.TopRect.IsNombre = CompareNombre(true, a.TopRect, b.TopRect);
				a.TopRect.IsNotOutput = a.TopRect.IsNombre;
			}
			if (!a.BottomRect.IsNotOutput) {
				a.BottomRect.IsNombre = CompareNombre(false, a.BottomRect, b.BottomRect);
				a.BottomRect.IsNotOutput = a.BottomRect.IsNombre;
			}
		}

		/// <summary>
		/// ノンブルを推測するロジック（天地は15パーセント以内、ノンブルの上下左右は3パーセント以内であれば同じ位置にあるとして処理）
		/// </summary>
		/// <param name="compareTop">判定する場所。先頭の位置の場合にはTrue</param>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		private static bool CompareNombre(bool compareTop, RectImage a, RectImage b)
		{
			// Only a is tested as a candidate; b must just match its position.
			if (!IsNombreCandidate(a)) {
				return false;
			}

			// page height 15パーセントのなかに含まれている。
			if (compareTop) {
				// Top blocks must end above 15 percent of the page height on both pages; bottom
				// blocks must start below 85 percent.
				if (!(a.bPer < 15) || !(b.bPer < 15)) {
					return false;
				}
			} else {
				if (!(a.yPer > 85) || !(b.yPer > 85)) {
					return false;
				}
			}

			// 座標を比較して、同じ座標かをチェックする。
			if (compareTop) {
				// Blocks starting in the left half are matched by left edge, others by right edge,
				// together with top, width and height; e.g. rPer 93 against 95 passes, 93 against
				// 96 fails.
				if (a.xPer < 50) {
					if (Math.Abs(a.xPer - b.xPer) < PointOffset &&
						Math.Abs(a.yPer - b.yPer) < PointOffset &&
						Math.Abs(a.widthPer - b.widthPer) < PointOffset &&
						Math.Abs(a.heightPer - b.heightPer) < PointOffset) {
						return true;
					}
				}
				else {
					if (Math.Abs(a.rPer - b.rPer) < PointOffset &&
						Math.Abs(a.yPer - b.yPer) < PointOffset &&
						Math.Abs(a.widthPer - b.widthPer) < PointOffset &&
						Math.Abs(a.heightPer - b.heightPer) < PointOffset) {
						return true;
					}
				}
			} else {
				if (a.xPer < 50) {
					if (Math.Abs(a.xPer - b.xPer) < PointOffset &&
						Math.Abs(a.yPer - b.yPer) < PointOffset &&
						Math.Abs(a.widthPer - b.widthPer) < PointOffset &&
						Math.Abs(a.heightPer - b.heightPer) < PointOffset) {
						return true;
					}
				}
				else {
					if (Math.Abs(a.rPer - b.rPer) < PointOffset &&
						Math.Abs(a.yPer - b.yPer) < PointOffset &&
						Math.Abs(a.widthPer - b.widthPer) < PointOffset &&
						Math.Abs(a.heightPer - b.heightPer) < PointOffset) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
