/*
 * Page layout is handled in two passes over FilterParam lists. AreaCheckFilter measures each page
 * image and appends a PageInfo, holding a tree of RectImage areas, to the BookInfo.Pages of the
 * page's ChainParam. CompressFilter later reads the PageInfo at the page's Index position to crop
 * or rebuild the image, and records where the content sits as percentages. AreaCheckFilter must
 * therefore run first; a page with no stored PageInfo is handled with a fresh one that is never
 * kept. Both filters record their run time in Elapsed, and AreaCheckFilterParam carries the
 * settings handed to the measuring step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using XmlMaker;
using System.Windows.Forms;

namespace PDFDiet.Filter
{
	/// <summary>
	/// InAreaBasedImageCheckFilterParam のフィルタパラメータ
	/// </summary>
	[Serializable]
	public class AreaCheckFilterParam : IFilterParam , ICloneable
	{

	    /// <summary>
	    /// フィルタの動作可否
	    /// </summary>
	    public bool Enable { get; set; }

	    /// <summary>
		/// compress direction
		/// </summary>
		public CompressDirection Direction = CompressDirection.OnlyCompressY;

	    /// <summary>
		/// x方向の圧縮回数のしきい値
		/// </summary>
		public int CompressXCountMax = 20;

	    /// <summary>
		/// 圧縮ステップ
		/// </summary>
		public int CompressXStep = 1;

	    /// <summary>
		/// y方向圧縮回数のしきい値
		/// </summary>
		public int CompressYCountMax = 20;
	    /// <summary>
		/// 圧縮ステップ
		/// </summary>
		public int CompressYStep = 1;

		public bool nonmax = true;
		
		public int threshold = 30;

	    /// <summary>
		/// コンストラクタ
		/// object.Enableをtrueで初期化する
		/// </summary>
		public AreaCheckFilterParam()
		{
			this.Enable = true;
		}

	    /// <summary>
	    /// Builds a new instance field by field; every field is a value type, so the copy shares
	    /// nothing with the source.
	    /// </summary>
	    public object Clone()
	    {
	        return new AreaCheckFilterParam()
	                   {
                           CompressXCountMax = this.CompressXCountMax, 
                           CompressXStep = this.CompressXStep, 
                           CompressYCountMax = this.CompressYCountMax, 
                           CompressYStep = this.CompressYStep,
                           Direction = this.Direction,
                           Enable = this.Enable,
                           nonmax = this.nonmax, 
						   threshold = this.threshold
	                   };
	    }
	}

	/// <summary>
	/// 余白フィルタ
	/// </summary>
	public class CompressFilter : BitmapFilterBase
	{
        public override string Name => "Compress";

        /// <summary>
		/// コンストラクタ
		/// </summary>
		public CompressFilter()
		{
			this.Param = new CompressFilterParam();
		}

        public override object Clone()
        {
            var inst = (CompressFilter)this.MemberwiseClone();
            // MemberwiseClone leaves both filters pointing at one Param, so the copy gets its own
            // cloned parameter to keep later setting changes apart.
            inst.Param = (CompressFilterParam)this.Param.Clone();
            return inst;
        }
        /// <summary>
        /// フィルタ処理を実行する。Paramがnullの場合はこの処理は実行されない
        /// </summary>
        public override void GetImage(List<FilterParam> srcImages)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                // パラメータを取得
                var param = (CompressFilterParam)this.Param;

                // すべてのページに対して順不同で（並行にやることを意図している。圧縮＋ヘッダなどの埋め込みくらいなら大丈夫）
                foreach (var f in srcImages)
                {
                    // Entries without an image or chain parameter are skipped and left unchanged.
                    if( f != null && f.Image != null && f.ChainParam != null )
                    {
                        Bitmap image = f.Image;
                    var chainparam = f.ChainParam;

                    // The lookup is by list position, so it matches the page only when pages were
                    // appended in index order. Past the end of the list, a default PageInfo is
                    // used and is not stored.
                    var info = chainparam.BookInfo.Pages.Count <= f.Index ? new PageInfo() : chainparam.BookInfo.Pages[f.Index];

                    var root = info.RootRect;
                    var searchRect = root.Bounds;
                    Bitmap resultBitmap = null;

                    // 面積比を求める
                    float ratio = GetAreaRatio(image, searchRect);
                    // NoCompress is tested before the area ratio, so its full-image copy keeps
                    // searchRect at the root bounds for the centre figures below.
                    if (param.CompressType == CompressType.NoCompress)
                    {    // 圧縮しない
                        resultBitmap = Imaging.GetRectImage(image, new Rectangle(0, 0, image.Width, image.Height));
                    }
                    else if (ratio < 0.01f || ratio > 0.9f)
                    {
                        // Example: a 1000x1000 image with a 500x400 root area gives a ratio of 0.2
                        // and goes on to the later branches. Under 0.01 or over 0.9, the whole
                        // image is kept, and searchRect is widened to it, so the centre below
                        // comes out at 50 percent on each axis.
                        searchRect = new Rectangle(0, 0, image.Width, image.Height);
                        resultBitmap = Imaging.GetRectImage(image, searchRect);
                    }
                    else if (param.CompressType == CompressType.RemoveWhiteSpace)
                    {    // 余白を取る
                        // RemoveWhiteSpace only crops to the root bounds; no margins are added.
                        resultBitmap = Imaging.GetRectImage(image, root.Bounds);
                    }
                    else if (!info.IsValidPage)
                    {   // ページの内容がまったく拾えなかったのでマージンを無視してしまう
                        // A page whose content was not detected is cropped the same way instead of
                        // being rebuilt with margins.
                        resultBitmap = Imaging.GetRectImage(image, root.Bounds);
                    }
                    else
                    {    // 圧縮する
                        // Only a valid page with a ratio between 0.01 and 0.9, and a compress type
                        // other than the two above, reaches the margin-based rebuild.
                        resultBitmap = MakeCompressImage(image, param, root);
                    }

                    // 理想センターを求める
                    float xx = searchRect.X + (searchRect.Right - searchRect.X) / 2.0f;
                    // Centre and top-left corner are stored as percentages of the image size.
                    // Example: width 1000 with searchRect X 100 and Right 700 gives xx 400, pp 10,
                    // cx 40 and x 10.
                    float pp = image.Width / 100.0f;   // 画像全体の 1% の幅を求める 2012.01.27 add
                    float cx = xx / pp;                // 上記を基準にしたときの横方向での現在の百分率位置

                    float yy = searchRect.Y + (searchRect.Bottom - searchRect.Y) / 2.0f;
                    float qq = image.Height / 100.0f;  // 画像全体の高さの 1% をもとめる 2012.01.27 add
                    float cy = yy / qq;                // 同様に高さについて百分率を求める

                    float x = searchRect.X / pp;       // 画像左上から見た、ページ外接矩形左上位置迄の横百分率を求める　2012.01.27 add
                    float y = searchRect.Y / qq;       // 同様に高さについて百分率を求める

                        // 情報を記録する
                        info.CenterXPer = cx;
                        // The values land in the PageInfo taken from BookInfo, so later steps can
                        // read them; on a default PageInfo they are discarded.
                        info.CenterYPer = cy;
                        info.XPer = x;
                        info.YPer = y;

                        // 配置
                        f.Image = resultBitmap;

                        // メモリ開放
                        image.Dispose();
                        image = null;
                        // The replaced bitmap is disposed only after f.Image points at the result,
                        // and a forced collection then releases its memory before the next page.
                        System.GC.Collect();
                    }
                }
            }
            finally
            {
                sw.Stop();
                // Set in finally, so the time is recorded even when a page throws.
                this.Elapsed = sw.ElapsedMilliseconds;
            }
        }

	    /// <summary>
		/// 圧縮する
		/// </summary>
		public static Bitmap MakeCompressImage(Bitmap srcImage, CompressFilterParam param, RectImage root)
		{
			// 圧縮
			// 元矩形ベースで幅を求める
			int marginX = param.MarginXPixel;
			// Margins are in pixels and are used twice: to size the output rectangle and to place
			// the drawing inside it.
			int marginY = param.MarginYPixel;

			// 圧縮矩形情報を求める
			Rectangle rect = root.ChildRectangle(marginX, marginY);

			// 出力スキャンサイズを求める
			int width = rect.Width;
			int height = rect.Height;

            // The output takes the size of the rectangle derived from the root area and the
            // margins.
            Bitmap resultBitmap = new Bitmap(width, height);
            using (var g = Graphics.FromImage(resultBitmap))
            {

                // Drawing is delegated to the root RectImage, which receives the source and target
                // bitmaps, the rectangle's origin, a destination origin of (0,0), the margin size
                // and the background settings. The Graphics is disposed before the bitmap is
                // returned.
                root.DrawImage(srcImage, resultBitmap, g, new Point(rect.X, rect.Y), new Point(0, 0), new Size(marginX, marginY),
                               param.MarginBackgroundForce, param.MarginBackgroundColor);
            }
			return resultBitmap;
		}

	    /// <summary>
		/// 背景に対するページ外接矩形の占める比率を求める
		/// </summary>
		public static float GetAreaRatio(Bitmap srcImage, Rectangle rect)
		{
			// Both areas are computed in float, so large pixel counts cannot overflow int.
			// Example: a 2000x3000 image with a 1000x1500 rectangle gives 1.5e6 / 6e6 = 0.25.
			var ba = (float)srcImage.Width * srcImage.Height;
			var ra = (float)rect.Width * rect.Height;
			return ra / ba;
		}

        public override void Reset()
        {
            base.Reset();
        }
	}

	/// <summary>
	/// 横方向の圧縮のテスト
	/// </summary>
	public class AreaCheckFilter : CompressFilter
	{
		//diet test
	    public bool enableFastDiet = true;

	    //調査用
        public override string Name => "AreaCheck";

	    /// <summary>
	    /// Passed unchanged to FastDietCompress.CompressRectImage for each page.
	    /// </summary>
	    public bool GetKeyPoint = false;

	    /// <summary>
		/// construct
		/// </summary>
		public AreaCheckFilter()
		{
			// The base constructor has already installed a CompressFilterParam; replacing it gives
			// the AreaCheckFilterParam that the casts in GetImage and GetImageDraw expect.
			this.Param = new AreaCheckFilterParam();
		}

	    public override object Clone()
	    {
	        var inst = (AreaCheckFilter)this.MemberwiseClone();
	        inst.Param = (AreaCheckFilterParam)this.Param.Clone();
	        return inst;
	    }

        public override void GetImage(List<FilterParam> srcImages)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                // パラメータを取得
                var param = (AreaCheckFilterParam)this.Param;

                // すべてのページに対して順不同で（並行にやることを意図している。圧縮＋ヘッダなどの埋め込みくらいなら大丈夫）
                foreach (var f in srcImages)
                {
                    if (f != null && f.Image != null && f.ChainParam != null)
                    {
                        Bitmap image = f.Image;
                        var chainparam = f.ChainParam;

                        // With NonCompress, no PageInfo is appended for this page, so the list
                        // positions CompressFilter reads shift for every later page.
                        if (param.Direction != CompressDirection.NonCompress)
                        {
                            // The flag is set just before the test, so this method takes the
                            // FastDietCompress path on every page, whatever value the field held
                            // before.
                            enableFastDiet = true;
                            var info = new PageInfo();

							if (enableFastDiet)
							{
								info = FastDietCompress.CompressRectImage(GetKeyPoint, image, param);
							}
							else
							{
								info = FitEllipseCompress.CompressRectImage(image, param);
							}

                            // The page index is stamped on the result before it is appended to the
                            // BookInfo shared through the chain parameter.
                            info.PageIndex = f.Index;
                            chainparam.BookInfo.Pages.Add(info);
                        }
                    }
                }
            }
            finally
            {
                sw.Stop();
                this.Elapsed = sw.ElapsedMilliseconds;
            }
        }
        /// <summary>
        /// フィルタ動作結果を図示する。
        /// ドキュメント確認用
        /// </summary>
        public override void GetImageDraw(List<FilterParam> srcImages)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                // Any exception from a page ends the loop and is discarded, so the remaining pages
                // are left undrawn, while Elapsed is still recorded.
                try
                {
                    // パラメータを取得
                    var param = (AreaCheckFilterParam) this.Param;

                    // すべてのページに対して順不同で（並行にやることを意図している。圧縮＋ヘッダなどの埋め込みくらいなら大丈夫）
                    foreach (var f in srcImages)
                    {
                        if (f != null && f.Image != null && f.ChainParam != null)
                        {
                            Bitmap image = f.Image;
                            var chainparam = f.ChainParam;

                            var info = new PageInfo();
                            // Set to false here, so drawing uses FitEllipseCompress: its
                            // rectangles are drawn, and keypoints stays null.
                            enableFastDiet = false;

							Rectangle[] rects = null;
                            OpenCvSharp.CPlusPlus.KeyPoint[] keypoints = null;

							if (enableFastDiet)
							{
								info = FastDietCompress.CompressRectImage(GetKeyPoint, image, param);
								keypoints = info.KeyPoint;
							}
							else
							{
								rects = FitEllipseCompress.GetRects( image );
								info = FitEllipseCompress.CompressRectImage(image, param);
							}

                            // Draws straight onto the page image, so the marks become part of the
                            // output: red for the ellipse rectangles and the root bounds, blue for
                            // the nested areas.
                            using (var g = Graphics.FromImage(f.Image))
                            {
                                var pen = new Pen(Color.Red, 3);

                                // fit ellipse
                                if (rects != null)
                                {
                                    foreach (var r in rects)
                                    {
                                        g.DrawRectangle(pen, r);
                                    }
                                }

								if ( keypoints != null )
								{
									foreach ( var kp in keypoints )
									{
										var s = kp.Size;
										// DrawEllipse takes the point as the top-left corner of an
										// s by s bounding box.
										g.DrawEllipse( pen, kp.Pt.X, kp.Pt.Y, s, s );
									}
								}

                                // Draw root
                                g.DrawRectangle(pen, info.RootRect.Bounds);
                                DrawRecursive(info.RootRect, g);
							}
                        }

                    }
                }
                catch
                {
                }
            }
            finally
            {
                sw.Stop();
                this.Elapsed = sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Walks the RectImage tree depth first, drawing each descendant's ActualBounds but not the
        /// area passed in.
        /// </summary>
        private void DrawRecursive(RectImage root, Graphics g)
        {
            foreach (var child in root.Child)
            {
                var pen = new Pen(Color.Blue, 2);
                g.DrawRectangle(pen, child.ActualBounds);

                DrawRecursive(child, g);
            }
        }

        public override void Reset()
        {
            base.Reset();
        }
	}
}
