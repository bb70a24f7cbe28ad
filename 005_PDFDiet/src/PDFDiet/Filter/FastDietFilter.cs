/*
 * Crops each page bitmap to the area covered by detected keypoints plus a margin. GetImage asks
 * FastDietCompress.GetPoints for the keypoints of each image. GetDietArea turns them into an inner
 * rectangle, and GetInflateArea widens and clamps it into an outer rectangle. Diet then copies the
 * outer area into a new bitmap that replaces the FilterParam image. FastDietParam carries all
 * tuning values; FastDiet keeps it in Param and deep-copies it on Clone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using OpenCvSharp.CPlusPlus;

namespace PDFDiet.Filter
{
	/// <summary>
	/// Tuning values for FastDiet; the Ex and Inflate values are fractions of the page width (left,
	/// right) or height (top, bottom), not pixels.
	/// </summary>
	public class FastDietParam : IFilterParam, ICloneable
	{
		public bool Enable { get; set; }
		public bool DrawCorner = false;

		/// <summary>
		/// Fraction cut from each edge to form the exclusion rectangle in GetDietArea; keypoints
		/// whose square lies fully inside it count as inner points.
		/// </summary>
		public float LeftEx = 1;
		public float TopEx = 1;
		public float RightEx = 1;
		public float BottomEx = 1;

		/// <summary>
		/// Margin added around the detected area in GetInflateArea; at these defaults a 1000x2000
		/// page gets 25 px left and right and 60 px top and bottom.
		/// </summary>
		public float LeftInflate = 0.025f;
		public float TopInflate = 0.03f;
		public float RightInflate = 0.025f;
		public float BottomInflate = 0.03f;

		/// <summary>
		/// Divisor of the page area: if the inflated crop covers less than area / this value, the
		/// whole page is kept; 0 turns the check off.
		/// </summary>
		public int TooSmallImageRatio = 10;

		/// <summary>
		/// Minimum share of keypoints that must be inner points for GetDietArea to use the inner
		/// bounds instead of the bounds of all points.
		/// </summary>
		public float PointRatio = 0.8F;

		public bool GotOriginal = true;

		/// <summary>
		/// Passed unchanged, together with nonmax, to FastDietCompress.GetPoints.
		/// </summary>
		public int threshold = 30;

		public bool nonmax = true;

		public FastDietParam()
			: base()
		{
			Enable = false;
		}

		#region ICloneable メンバ

		/// <summary>
		/// Builds a new instance field by field, so a clone can be changed without touching this
		/// one.
		/// </summary>
		public object Clone()
		{
			return new FastDietParam() {
				DrawCorner = this.DrawCorner,
				Enable = this.Enable,
				LeftEx = this.LeftEx,
				TopEx = this.TopEx,
				RightEx = this.RightEx,
				BottomEx = this.BottomEx,
				LeftInflate = this.LeftInflate,
				TopInflate = this.TopInflate,
				RightInflate = this.RightInflate,
				BottomInflate = this.BottomInflate,
				TooSmallImageRatio = this.TooSmallImageRatio,
				PointRatio = this.PointRatio,
				GotOriginal = this.GotOriginal,
				threshold = threshold,
				nonmax = nonmax,
			};
		}

		#endregion
	}

	public class FastDiet : BitmapFilterBase
	{
		public override string Name {
			get { return "FastDiet"; }
		}

		public FastDiet()
			: base()
		{
			Param = new FastDietParam();
		}

		#region ICloneable メンバ

		/// <summary>
		/// MemberwiseClone alone would leave both filters sharing one parameter object, so Param is
		/// cloned as well.
		/// </summary>
		public override object Clone()
		{
			object retval;
			retval = this.MemberwiseClone();
			(retval as FastDiet).Param = (FastDietParam) this.Param.Clone();

			return retval;
		}

		#endregion

		/// <summary>
		/// Works on the list in place: entries with no image or no ChainParam are skipped, and an
		/// image is replaced only when the computed crop differs in size from the page.
		/// </summary>
		public override void GetImage(List<FilterParam> srcImages)
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();
			try {
				FastDietParam param = (FastDietParam) Param;

				foreach (FilterParam filterparam in srcImages)
				{
					if (filterparam == null || filterparam.Image == null || filterparam.ChainParam == null)
						continue;

					Bitmap srcImage = filterparam.Image;

					var keypoints = FastDietCompress.GetPoints(srcImage, param.threshold, param.nonmax);

					// ラッパーから得てきた点をもとに
					// 最終的な切り出し矩形をもとめる。
					Rectangle innerRect = GetDietArea(srcImage, keypoints, param);
					Rectangle outerRect = GetInflateArea(srcImage, param, innerRect);

					// 小さいイメージのためのコンパチ処理
					if (param.TooSmallImageRatio != 0) {
						var a = srcImage.Width * srcImage.Height;
						var b = outerRect.Width * outerRect.Height;
						var aa = a / param.TooSmallImageRatio;
						if ((aa) > b) {
							outerRect = new Rectangle(0, 0, srcImage.Width, srcImage.Height);
						}
					}

					// 矩形ページの作成
					if (srcImage.Width != outerRect.Width || srcImage.Height != outerRect.Height) {
						Bitmap dstImage = Diet(srcImage, keypoints, innerRect, outerRect);
						filterparam.Image = dstImage;

						// Dispose
						srcImage.Dispose();
						srcImage = null;
						System.GC.Collect();
					}
				}
			} finally {
				// Runs in finally, so Elapsed holds the time spent even when processing throws.
				sw.Stop();
				Elapsed = sw.ElapsedMilliseconds;
			}
		}

		#region 切り出し矩形作成用メソッド郡

		/// <summary>
		/// オプションのロジックに従って切り出し矩形を作成する。
		/// </summary>
		/// <param name="srcImage"></param>
		/// <param name="keypoints"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		private Rectangle GetDietArea(Bitmap srcImage, KeyPoint[] keypoints, FastDietParam args)
		{
			// 独自オプションの読み込み
			int marginLeftExclusion = (int) (srcImage.Width * args.LeftEx);
			// Pixels removed from each side; the exclusion rectangle is the page shrunk by these
			// amounts, e.g. LeftEx 0.1 on a 1000 px wide page starts it at x 100.
			int marginRightExclusion = (int) (srcImage.Width * args.RightEx);
			int marginTopExclusion = (int) (srcImage.Height * args.TopEx);
			int marginBottomExclusion = (int) (srcImage.Height * args.BottomEx);
			// 独自オプションに基づいて使用する矩形
			var exclusionRect = new Rectangle(
			marginLeftExclusion, marginTopExclusion,
			srcImage.Width - marginLeftExclusion - marginRightExclusion,
			srcImage.Height - marginTopExclusion - marginBottomExclusion);

			// ページ全体の点を囲む矩形。最初は不可能な値を入れておく。
			float baseDistortLeft = float.MaxValue;
			// Min trackers start at float.MaxValue and max trackers at 0, so the first keypoint
			// sets them.
			float baseDistortTop = float.MaxValue;
			float baseDistortRight = 0;
			float baseDistortBottom = 0;
			// オプションの矩形内の点を囲む矩形。これも同じく
			float innerDistortLeft = float.MaxValue;
			float innerDistortTop = float.MaxValue;
			float innerDistortRight = 0;
			float innerDistortBottom = 0;
			// subpoints計算のために
			int innerPointsCount = 0;

			// With no keypoints the inner bounds become the whole page; rate below is then 0/0,
			// which is NaN, so the comparison with PointRatio is false and this whole-page
			// rectangle is returned.
			if (keypoints.Length == 0) {
				// 点がない場合はページ全体
				innerDistortLeft = 0;
				innerDistortTop = 0;
				innerDistortRight = srcImage.Width;
				innerDistortBottom = srcImage.Height;
			} else {
				// Each keypoint is treated as a square whose top-left corner is Pt and whose side
				// is Size, so its right and bottom edges are Pt plus Size.
				foreach (var keypoint in keypoints) {
					var point = keypoint;

					// ページ全体の矩形を計算
					baseDistortLeft = baseDistortLeft > point.Pt.X ? point.Pt.X : baseDistortLeft;
					baseDistortTop = baseDistortTop > point.Pt.Y ? point.Pt.Y : baseDistortTop;
					baseDistortRight = point.Pt.X + point.Size > baseDistortRight ? point.Pt.X + point.Size : baseDistortRight;
					baseDistortBottom = point.Pt.Y + point.Size > baseDistortBottom ? point.Pt.Y + point.Size : baseDistortBottom;

					// 相対オプションにもとづいて矩形を作成し、その矩形内に含まれるなら
					// 相対オプションの矩形を計算
					if (exclusionRect.Contains(
						new Rectangle((int) point.Pt.X, (int) point.Pt.Y, (int) point.Size, (int) point.Size))) {
						// Only points whose whole square fits inside the exclusion rectangle widen
						// the inner bounds and count toward the ratio.
						innerDistortLeft = innerDistortLeft > point.Pt.X ? point.Pt.X : innerDistortLeft;
						innerDistortTop = innerDistortTop > point.Pt.Y ? point.Pt.Y : innerDistortTop;
						innerDistortRight = point.Pt.X + point.Size > innerDistortRight ? point.Pt.X + point.Size : innerDistortRight;
						innerDistortBottom = point.Pt.Y + point.Size > innerDistortBottom ? point.Pt.Y + point.Size : innerDistortBottom;

						//要素数の増加
						innerPointsCount++;
					}
				}
			}

			// オプションの矩形のなかにはいっている点の数をトータルの座標の数で割って
			float rate = (float) innerPointsCount / keypoints.Length;
			Rectangle retRectangle;
			// Example: 100 keypoints with 85 inner give rate 0.85, not below the default 0.8, so
			// the inner bounds are used; with 70 inner the bounds of all points are used.
			if (rate < args.PointRatio) {
				retRectangle = new Rectangle(
				   (int) baseDistortLeft,
				   (int) baseDistortTop,
				   (int) (baseDistortRight - baseDistortLeft),
				   (int) (baseDistortBottom - baseDistortTop));
			} else {
				retRectangle = new Rectangle(
				   (int) innerDistortLeft,
				   (int) innerDistortTop,
					(int) (innerDistortRight - innerDistortLeft),
			( int) (innerDistortBottom - innerDistortTop));
			}
			return retRectangle;
		}

		/// <summary>
		/// 切り出し範囲をオプションに基づいて拡張する。（ミリマージン的）
		/// </summary>
		/// <param name="srcImage"></param>
		/// <param name="args"></param>
		/// <param name="dietRect"></param>
		/// <returns></returns>
		private Rectangle GetInflateArea(Bitmap srcImage, FastDietParam args, Rectangle dietRect)
		{
			// Margins are taken from the page size, not from the size of the detected area.
			var marginLeftExclusion = (int) (srcImage.Width * args.LeftInflate);
			var marginRightExclusion = (int) (srcImage.Width * args.RightInflate);
			var marginTopExclusion = (int) (srcImage.Height * args.TopInflate);
			var marginBottomExclusion = (int) (srcImage.Height * args.BottomInflate);

			Rectangle retRect = new Rectangle(
			dietRect.Left - marginLeftExclusion,
			dietRect.Top - marginTopExclusion,
			dietRect.Width + marginLeftExclusion + marginRightExclusion,
			dietRect.Height + marginTopExclusion + marginBottomExclusion
			);

			// ページからはみ出てしまった場合には、ページの端（０またはページのサイズ）に
			// 再調整する。

			if (retRect.Left < 0 || retRect.Left > srcImage.Width) {
				// An edge outside the page moves to 0 without changing Width; X and Y are reset
				// before the Right and Bottom checks, so those checks read the moved edges.
				retRect.X = 0;
			}
			if (retRect.Top < 0 || retRect.Top > srcImage.Height) {
				retRect.Y = 0;
			}
			if (retRect.Right > srcImage.Width || retRect.Right < 0) {
				// Width is recomputed so the right edge lands on the page edge, e.g. page width
				// 1000 with Left 900 and Right 1050 gives Width 100.
				retRect.Width = srcImage.Width - retRect.Left;
			}
			if (retRect.Bottom > srcImage.Height || retRect.Bottom < 0) {
				retRect.Height = srcImage.Height - retRect.Top;
			}
			return retRect;
		}
		#endregion
		/// <summary>
		/// Returns a new bitmap holding the outer area, and marks the source itself: a dotted
		/// translucent blue frame for the inner rectangle, a red frame for the outer one, and
		/// translucent silver over everything outside both.
		/// </summary>
		private Bitmap Diet(Bitmap srcImage, KeyPoint[] keypoints, Rectangle innerRect, Rectangle outerRect)
		{
			Bitmap dstImage = null;
			dstImage = new Bitmap(outerRect.Width, outerRect.Height, srcImage.PixelFormat);
			// Resolution is copied only when both values are positive; otherwise the new bitmap
			// keeps its default resolution.
			if (srcImage.HorizontalResolution > 0 && srcImage.VerticalResolution > 0) {
				dstImage.SetResolution(srcImage.HorizontalResolution, srcImage.VerticalResolution);
			}

			var rec = new Rectangle(0, 0, dstImage.Width, dstImage.Height);
			using (Graphics g = Graphics.FromImage(dstImage)) {
				// Maps outerRect of the source one-to-one onto the whole destination, so no
				// scaling takes place.
				g.DrawImage(srcImage, rec, outerRect, GraphicsUnit.Pixel);
			}

			using (Pen draw_pen = new Pen(Color.Red, 10))
			using (Pen draw_pen2 = new Pen(Color.FromArgb(128, Color.Blue), 6))
			using (Brush brush = new SolidBrush(Color.FromArgb(128, Color.Silver)))
			using (Graphics g2 = Graphics.FromImage(srcImage)) {
				draw_pen2.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				g2.DrawRectangle(draw_pen2, innerRect);
				g2.DrawRectangle(draw_pen, outerRect);

				var region = new Region(new Rectangle(0, 0, srcImage.Width, srcImage.Height));
				region.Exclude(innerRect);
				region.Exclude(outerRect);
				g2.FillRegion(brush, region);
			}

			return dstImage;
		}
	}
}
