/*
 * Resizes, rotates or pairs page bitmaps and replaces each FilterParam's Image in place. GetImage
 * walks the incoming list. When a combine direction is set, the first page of a pair waits in
 * tmpImage/tmppageinfo until the next page arrives, which may be in a later GetImage call, and
 * CombineImage then draws both into one spread. Otherwise each page is sized through GetDstImage,
 * GetTargetSize and Resize. GetDrawImageRectangle fits a source into a target box by
 * PictureBoxSizeMode, DrawRectOffset shifts that box toward the page's recorded position, and
 * Reset disposes a half-finished pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace PDFDiet.Filter
{
    /// <summary>
    /// The unpaired page is kept on the instance between calls, so how pages are paired depends on
    /// the order in which they reach this object.
    /// </summary>
    public class ScaleImage : BitmapFilterBase
    {
        /// <summary>
        /// First page of a pending spread; while it is non-null, the next usable page is combined
        /// with it. After combining it is disposed and set to null, and Reset does the same.
        /// </summary>
        private Bitmap tmpImage = null;
        /// <summary>
        /// Page info for tmpImage, passed to CombineImage as prevpageinfo. It is not cleared when
        /// tmpImage is released.
        /// </summary>
        private PageInfo tmppageinfo = null;

        public override string Name
        {
            get {return "ScaleImage"; }
        }

        /// <summary>
        /// Lists every InterpolationMode value of the enum, read live from the enum each time.
        /// </summary>
        public InterpolationMode[] Modes
        {
            get
            {
                return (InterpolationMode[])Enum.GetValues(typeof(InterpolationMode));
            }
        }

        public ScaleImage()
            : base()
        {
            // Every method in this class casts Param to ScaleImageParam, so it must keep that
            // type.
            Param = new ScaleImageParam();
        }

        // Copy the Parameter of Image Scale.
        public override object Clone()
        {
            // MemberwiseClone copies field references, so Param is replaced with its own copy;
            // without that, changing one filter's settings would change the clone's too.
            ScaleImage clone = (ScaleImage)this.MemberwiseClone();
            clone.Param = (ScaleImageParam)this.Param.Clone();
            return clone;
        }

        public override void Reset()
        {
            // Dropping the pending page means the next page starts a new pair instead of joining a
            // stale one.
            if (this.tmpImage != null)
            {
                this.tmpImage.Dispose();
                this.tmpImage = null;
                GC.Collect();
            }
            base.Reset();
        }

        public override void GetImage(List<FilterParam> srcImages)
        {
            // Timed in a try/finally, so Elapsed is set even when processing throws.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {
                ScaleImageParam param = (ScaleImageParam)this.Param;

                // 各画像でリサイズ
                foreach (FilterParam tmpParam in srcImages)
                {
                    // Entries without an image or chain data are left untouched in the list.
                    if (tmpParam == null || tmpParam.Image == null || tmpParam.ChainParam == null) continue;
                    Bitmap srcImage = tmpParam.Image;
                    FilterChainParam chainparam = tmpParam.ChainParam;
                    PageInfo pageinfo = tmpParam.ChainParam.BookInfo.Pages[tmpParam.Index];

                    // 変更後のイメージを取得
                    Bitmap dstImage = null;

                    // Any direction other than None makes this a two-page spread; the else branch
                    // handles single pages.
                    if (param.CombineDirection != CombineDirection.None)
                    {
                        //見開き画像化
                        if (this.tmpImage == null && chainparam.IsOneImage == false)
                        {
                            // A copy is kept, so disposing tmpParam does not free the pending
                            // pixels; the entry's Image becomes null, so this page yields no
                            // output of its own.
                            this.tmpImage = new Bitmap(srcImage);
                            this.tmppageinfo = pageinfo;
                            tmpParam.Dispose();
                            tmpParam.Image = null;
                            GC.Collect();
                            continue;
                        }
                        // １枚だけ絵の場合は×２の画像を作る。
                        else if (this.tmpImage == null && chainparam.IsOneImage == true)
                        {
                            // In the one-image case the page itself becomes the "previous" half
                            // and a white bitmap of the same size becomes the current half, so the
                            // spread shows the page beside a blank. pageinfo is nulled so the
                            // blank is not shifted.
                            this.tmpImage = srcImage;
                            this.tmppageinfo = pageinfo;
                            pageinfo = null;
                            srcImage = new Bitmap(this.tmpImage.Width, this.tmpImage.Height);
                            using (Graphics g = Graphics.FromImage(srcImage))
                            {
                                g.Clear(Color.White);
                            }
                            // The blank gets the page's DPI, so both halves and the combined
                            // bitmap share one resolution.
                            if (srcImage.HorizontalResolution > 0.0)
                            {
                                // bmp to pdf の時に解像度が必要
                                srcImage.SetResolution(this.tmpImage.HorizontalResolution, this.tmpImage.VerticalResolution);
                            }
                        }
                        // The pending page is the previous image and this entry is the current
                        // one; CombineImage decides left/right from CombinePageOrder.
                        dstImage = CombineImage(param, this.tmpImage, this.tmppageinfo, srcImage, pageinfo);
                        if (this.tmpImage != null)
                        {
                            this.tmpImage.Dispose();
                            this.tmpImage = null;
                        }
                        GC.Collect();
                    }
                    else
                    {
                        // フィルター追加時に自動でリサイズの設定がされる。
                        // ユーザーが逆さにしたときは回転があっても処理

                        // 値が違って無い場合はしない
                        if (param.RotateFlipType == RotateFlipType.RotateNoneFlipNone &&
                            srcImage.Width == param.Size.Width && srcImage.Height == param.Size.Height)
                        {
                            // No rotation and already the target size: the entry keeps its
                            // original bitmap.
                            continue;
                        }
                        // targetSize.Width(high) > srcImage.Width(high) and like MinPage Image.
                        if (param.NotResize && param.RotateFlipType != RotateFlipType.RotateNoneFlipNone)
                        {
                            // NotResize with a rotation rotates the existing bitmap in place, and
                            // the entry keeps the same object.
                            srcImage.RotateFlip(param.RotateFlipType);
                            continue;
                        }

                        // With no second image, src2 sizes count as 0, so the destination size
                        // comes from this page or from param.Size alone.
                        dstImage = GetDstImage(srcImage, null, param);
                        SizeF targetSize;
                        Padding padding;
                        // With CombineDirection.None, targetSize is the full destination, and the
                        // padding result is not used here.
                        GetTargetSize(CombineDirection.None, dstImage, param, out targetSize, out padding);

                        // The white fill and the drawing both happen in unrotated coordinates;
                        // rotation is applied afterwards.
                        Resize(srcImage, dstImage, targetSize, param, pageinfo);
                        dstImage.RotateFlip(param.RotateFlipType);
                    }
                    // The new bitmap replaces the entry's image and the source is disposed. In the
                    // combine path srcImage is the current page or the white blank.
                    tmpParam.Image = dstImage;
                    srcImage.Dispose();
                    srcImage = null;
                    GC.Collect();
                }
            }
            finally
            {
                sw.Stop();
                this.Elapsed = sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// 出力先画像を取得します。
        /// </summary>
        /// <param name="srcImage"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private Bitmap GetDstImage(Bitmap srcImage, Bitmap srcImage2, ScaleImageParam param)
        {
            // Builds the empty output bitmap. Example, NotResize and Horizontal without rotation:
            // pages 600x800 and 500x900 give a width of max(600,500)*2 = 1200 and a height of
            // max(800,900) = 900.
            Bitmap dstImage = null;
            int src2Width = srcImage2 != null ? srcImage2.Width : 0;
            int src2Height = srcImage2 != null ? srcImage2.Height : 0;

            if (param.RotateFlipType == RotateFlipType.Rotate90FlipNone || param.RotateFlipType == RotateFlipType.Rotate270FlipNone)
            {
                // 90度回転している状態の場合は、高さと幅が反転しています。
                if (param.NotResize)
                {
                    int w = Math.Max(srcImage.Height, src2Height);
                    int h = Math.Max(srcImage.Width, src2Width);
                    w = w * ((param.CombineDirection == CombineDirection.Horizontal) ? 2 : 1);
                    h = h * ((param.CombineDirection == CombineDirection.Vertical) ? 2 : 1);
                    // For a 90/270 rotation the roles swap. Two 600x800 pages with Horizontal give
                    // Bitmap(600, 1600); CombineImage stacks them vertically, and the final
                    // 90-degree rotation turns that into 1600x600.
                    dstImage = new Bitmap(h, w);
                }
                else
                {
                    // Created as Size.Height x Size.Width, so the later 90/270 rotation yields
                    // exactly param.Size.
                    dstImage = new Bitmap(param.Size.Height, param.Size.Width, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                }
            }
            else
            {
                if (param.NotResize)
                {
                    int w = Math.Max(srcImage.Width, src2Width);
                    int h = Math.Max(srcImage.Height, src2Height);
                    w = w * ((param.CombineDirection == CombineDirection.Horizontal) ? 2 : 1);
                    h = h * ((param.CombineDirection == CombineDirection.Vertical) ? 2 : 1);
                    dstImage = new Bitmap(w, h);
                }
                else
                {
                    dstImage = new Bitmap(param.Size.Width, param.Size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                }
            }
            // The output keeps the source DPI only when both axes report a positive resolution.
            if(srcImage.HorizontalResolution>0 && srcImage.VerticalResolution>0) dstImage.SetResolution(srcImage.HorizontalResolution, srcImage.VerticalResolution);
            return dstImage;
        }

        /// <summary>
        /// 出力先のイメージのサイズを取得します。
        /// </summary>
        /// <param name="dstImage"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private void GetTargetSize(CombineDirection direction, Bitmap dstImage, ScaleImageParam param, out SizeF targetSize, out Padding padding)
        {
            // One cell of a spread: half the width for Horizontal, otherwise half the height. In
            // the combine case targetSize equals this cell, so every padding value comes out 0.
            float far_targetWidth = direction == CombineDirection.Horizontal ? dstImage.Width / 2f : dstImage.Width;
            float far_targetHeight = direction == CombineDirection.Horizontal ? dstImage.Height : dstImage.Height / 2f;

            if(direction == CombineDirection.None)
            {
                targetSize = new SizeF(dstImage.Width, dstImage.Height);
            }
            else
            {
                // 合成の場合、縦or横に分割
                targetSize = new SizeF(far_targetWidth, far_targetHeight);
            }
            // 端の余白を求める
            padding = new Padding((int)((far_targetWidth - targetSize.Width) / 2),
                (int)((far_targetHeight - targetSize.Height) / 2),
                (int)((far_targetWidth - targetSize.Width) / 2),
                (int)((far_targetHeight - targetSize.Height) / 2));
        }

        /// <summary>
        /// 見開き画像を作ります。
        /// </summary>
        /// <param name="prevImage"></param>
        /// <param name="currentImage"></param>
        /// <returns></returns>
        private Bitmap CombineImage(ScaleImageParam param, Bitmap prevImage, PageInfo prevpageinfo, Bitmap currentImage, PageInfo pageinfo)
        {
            // With L2R the pending page is drawn first (left or top) and the current page second;
            // any other order swaps them, along with their page info.
            Bitmap source1 = param.CombinePageOrder == CombinePageOrder.L2R ? prevImage : currentImage;
            Bitmap source2 = param.CombinePageOrder == CombinePageOrder.L2R ? currentImage : prevImage;
            PageInfo pi1 = param.CombinePageOrder == CombinePageOrder.L2R ? prevpageinfo : pageinfo;
            PageInfo pi2 = param.CombinePageOrder == CombinePageOrder.L2R ? pageinfo : prevpageinfo;

            CombineDirection direction = param.CombineDirection;

            // The bitmap is built unrotated and turned at the end, so a 90/270 rotation requires
            // the pages to be laid out along the other axis.
            if (param.RotateFlipType == RotateFlipType.Rotate90FlipNone || param.RotateFlipType == RotateFlipType.Rotate270FlipNone)
            {
                // 90度回転している状態の場合は、合成の向きを逆にして作りましょう
                direction = (direction == CombineDirection.Vertical) ? CombineDirection.Horizontal : CombineDirection.Vertical;
            }
            // The current page is passed first, so its DPI is the one copied to the spread.
            Bitmap dstImage = GetDstImage(currentImage, prevImage, param);

            // 片方ずつ描いてく場合の、出力先の見積もり
            SizeF targetSize;
            Padding padding;
            // targetSize is one cell; each page is fitted into a cell at the origin and the second
            // one is moved afterwards.
            GetTargetSize(direction, dstImage, param, out targetSize, out padding);

            RectangleF srcRect1 = new RectangleF();
            RectangleF dstRect1 = new RectangleF();
            if (source1 != null)
            {
                // Spread halves always use Zoom with the margin, whatever SizeMode is set, then
                // get shifted by their own page info.
                GetDrawImageRectangle(source1.Width, source1.Height, targetSize,
                    PictureBoxSizeMode.Zoom, 1, param.Margin,
                    out srcRect1, out dstRect1);
                dstRect1 = DrawRectOffset(pi1, targetSize, dstRect1, param.Margin);
            }

            RectangleF srcRect2 = new RectangleF();
            RectangleF dstRect2 = new RectangleF();
            if (source2 != null)
            {
                GetDrawImageRectangle(source2.Width, source2.Height, targetSize,
                    PictureBoxSizeMode.Zoom, 1, param.Margin,
                    out srcRect2, out dstRect2);
                dstRect2 = DrawRectOffset(pi2, targetSize, dstRect2, param.Margin);
            }

            // The padding is zero here because targetSize equals the cell size.
            dstRect1.X += padding.Left;
            dstRect1.Y += padding.Top;
            dstRect2.X += padding.Left;
            dstRect2.Y += padding.Top;

            // Moves the second page into the second cell: for example, with a 1200-wide spread its
            // X grows by 600.
            if (direction == CombineDirection.Horizontal)
            {
                dstRect2.X += targetSize.Width;
            }
            else if (direction == CombineDirection.Vertical)
            {
                dstRect2.Y += targetSize.Height;
            }

            using (Graphics g = Graphics.FromImage(dstImage))
            {
                g.InterpolationMode = param.Mode;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                if (source1 != null) g.DrawImage(source1, dstRect1, srcRect1, GraphicsUnit.Pixel);
                if (source2 != null) g.DrawImage(source2, dstRect2, srcRect2, GraphicsUnit.Pixel);

                // Everything outside the two drawn rectangles is cleared to white, so cell areas
                // not covered by a page do not stay transparent in the 32bpp output.
                Region invertRegion = new Region(new Rectangle(0, 0, dstImage.Width, dstImage.Height));
                invertRegion.Exclude(dstRect1);
                invertRegion.Exclude(dstRect2);
                g.Clip = invertRegion;
                g.Clear(Color.White);
            }
            // 右が表、左が裏。表紙が最新のページなのと同じく、最新の画像をイメージの左側（裏）に描いているので
            // めくったときに合わせて置くために逆さにしてします。
            dstImage.RotateFlip(param.RotateFlipType);
            // The caller owns the returned bitmap; the source bitmaps are disposed by GetImage.
            return dstImage;
        }

        /// <summary>
        ///  縮小サイズ変更を行います。
        /// </summary>
        /// <param name="srcImage"></param>
        /// <param name="dstImage"></param>
        /// <param name="param"></param>
        private void Resize(Bitmap srcImage, Bitmap dstImage, SizeF targetSize, ScaleImageParam param, PageInfo pageinfo)
        {
            // Draws one page into dstImage using the configured SizeMode, Percentage and Margin,
            // then moves it according to the page info.
            using (Graphics g = Graphics.FromImage(dstImage))
            {
                g.InterpolationMode = param.Mode;

                RectangleF srcRect;
                RectangleF dstRect;

                // 各種サイズモードによって矩形を変える
                GetDrawImageRectangle(srcImage.Width, srcImage.Height, targetSize,
                    param.SizeMode, param.Percentage, param.Margin,
                    out srcRect, out dstRect);

                // 外側が白くなるので上付き or 下付き
                dstRect = DrawRectOffset(pageinfo, new SizeF(dstImage.Width, dstImage.Height), dstRect, param.Margin);

                // The inclusion set (initially, every coordinate inside the rectangle is included in the set).
                Region invertRegion = new Region(new System.Drawing.RectangleF(0, 0, (float)dstImage.Width, (float)dstImage.Height));

                // The exclusion set (initially, empty).
                RectangleF inflateRect = new RectangleF(dstRect.X, dstRect.Y, dstRect.Width, dstRect.Height);
                // 縮小拡大丸め込み誤差対策
                inflateRect.Inflate(new Size(-1, -1));
                // The excluded box is 1 px smaller on each side, so the white fill overlaps the
                // image edge and rounding in scaling leaves no unpainted gap.
                invertRegion.Exclude(inflateRect);

                // ダイアログの白ナシブロックを白で埋める
                g.FillRegion(new SolidBrush(Color.White), invertRegion);
                // The image is drawn after the fill, so it covers the 1 px overlap.
                g.DrawImage(srcImage, dstRect, srcRect, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Moves an already fitted rectangle toward the page's recorded position. It needs page
        /// info with all four percentages above 0; otherwise dstRect is returned unchanged.
        /// </summary>
        private RectangleF DrawRectOffset(PageInfo pageinfo, SizeF targetSize, RectangleF dstRect, int margin)
        {
            // 45 - 55 は 真ん中付近「中央合わせ」
            // 上下左右はオフセットずらし
            if (pageinfo != null && pageinfo.CenterXPer > 0.0 && pageinfo.CenterYPer > 0.0 && 
                pageinfo.XPer > 0.0 && pageinfo.YPer > 0.0)
            {
                # region 「幅」に合わせてるよ
                // A center between 45 and 55 percent counts as centred, and X keeps its fitted
                // value.
                if (45 < pageinfo.CenterXPer && pageinfo.CenterXPer < 55)
                {
                }
                else
                {
                    // Example: a width of 1000 and XPer 20 give 200; a 700-wide rect fits (900 ≤
                    // 1000), so X = 200 - margin. With XPer 40 it would overflow (1100), so X =
                    // 300.
                    float yoseperunit = targetSize.Width / 100;
                    float yosesa = yoseperunit * pageinfo.XPer;
                    // 下付きよせ
                    if (yosesa + dstRect.Width > targetSize.Width)
                    {
                        // Past the far edge: the rect is placed flush against it, with no margin
                        // subtracted on this axis.
                        dstRect.X = targetSize.Width - dstRect.Width;
                    }
                    // 上付きよせ
                    else
                    {
                        dstRect.X = yosesa - margin;
                    }
                }
                # endregion
                # region 「高さ」に合わせてるよ
                // The same 45–55 percent band leaves Y at its fitted value.
                if (45 < pageinfo.CenterYPer && pageinfo.CenterYPer < 55)
                {
                }
                else
                {
                    float yoseperunit = targetSize.Height / 100;
                    float yosesa = yoseperunit * pageinfo.YPer;
                    // 下付きよせ
                    if (yosesa + dstRect.Height > targetSize.Height)
                    {
                        // Vertically, the margin is subtracted in the overflow case rather than in
                        // the offset case, as happens for X.
                        dstRect.Y = targetSize.Height - dstRect.Height - margin;
                    }
                    // 上付きよせ
                    else
                    {
                        // The Y offset is used as is, without subtracting the margin.
                        dstRect.Y = yosesa;
                    }
                }
                # endregion
            }
            return dstRect;
        }

        /// <summary>
        /// PictureBoxSizeModeに基づいて、出力矩形を計算します。
        /// </summary>
        /// <param name="srcWidth"></param>
        /// <param name="srcHeight"></param>
        /// <param name="targetSize"></param>
        /// <param name="sizeMode"></param>
        /// <param name="percentage"></param>
        /// <param name="srcRect"></param>
        /// <param name="dstRect"></param>
        /// <remarks>PictureBoxのSetPictureBoxStateを参照</remarks>
        public void GetDrawImageRectangle(float srcWidth, float srcHeight, SizeF targetSize, PictureBoxSizeMode sizeMode, float percentage, int margin, out RectangleF srcRect, out RectangleF dstRect)
        {
            // Starts as the source size at the origin; each mode then moves or resizes it. srcRect
            // is built from lfX/lfY at the end.
            dstRect = new RectangleF(0, 0, srcWidth, srcHeight);
            float lfX = 0;
            float lfY = 0;

            switch (sizeMode)
            {
                case PictureBoxSizeMode.CenterImage:

                    // Draws at 1:1. A smaller source is centred; a larger one gets a crop offset
                    // instead.
                    percentage = 1.0f;
                    if (targetSize.Width > srcWidth)
                    {
                        dstRect.X = (targetSize.Width - srcWidth) / 2;
                    }
                    else
                    {
                        // Example: a 1200-wide source in an 800-wide target gives lfX = 200, so
                        // drawing starts 200 px into the source.
                        lfX = (srcWidth - targetSize.Width) / 2; //The image has been cropped
                    }

                    if (targetSize.Height > srcHeight)
                    {
                        dstRect.Y = (targetSize.Height - srcHeight) / 2;
                    }
                    else
                    {
                        lfY = (srcHeight - targetSize.Height) / 2; //The image has been cropped
                    }

                    break;

                // Fills the whole target, ignoring the aspect ratio and the margin.
                case PictureBoxSizeMode.StretchImage:

                    percentage = 1.0f;
                    dstRect.X = 0;
                    dstRect.Y = 0;
                    dstRect.Width = targetSize.Width;
                    dstRect.Height = targetSize.Height;
                    break;

                case PictureBoxSizeMode.Zoom:

                    // マージンを差し引いた矩形に、原寸から縮小してはめ込みます。
                    float borderWidth = (float)(targetSize.Width - margin);
                    // Fits inside the target minus the margin, keeping the aspect ratio by using
                    // the smaller of the two scale ratios.
                    float borderHeight = (float)(targetSize.Height - margin);
                    float ratioWidth = (float)borderWidth / (float)srcWidth;
                    float ratioHeight = (float)borderHeight / (float)srcHeight;

                    float x = 0f, y = 0f;
                    // ワイドとハイトのどちらも対象サイズの同じ比率に縮小する
                    if (ratioWidth == ratioHeight)
                    {
                        // With equal ratios both offsets are centred here, but the else branch
                        // below still runs and recomputes x.
                        percentage = ratioHeight;
                        x = (borderWidth - srcWidth * percentage) / 2;
                        y = (borderHeight - srcHeight * percentage) / 2;
                    }

                    // ワイドのほうが比率が小さければワイドのほうを比率にする。
                    if (ratioWidth < ratioHeight)
                    {
                        // Width limits the scale; the leftover height is split above and below,
                        // rounded up.
                        percentage = ratioWidth;
                        y = (float)Math.Ceiling((borderHeight - ((float)(srcHeight - margin) * percentage)) / 2);
                    }
                    else // ハイトのほうが比率が小さければハイトのほうを比率にする。
                    {
                        // Example: target 1000x1000, margin 20, source 500x1000 gives ratioWidth
                        // 1.96 and ratioHeight 0.98, so percentage = 0.98 and x = ceil((980 -
                        // 480*0.98)/2) = 255.
                        percentage = ratioHeight;
                        x = (float)Math.Ceiling((borderWidth - ((float)(srcWidth - margin) * percentage)) / 2);
                    }

                    // 矩形は原寸はそのところ、比率で移動させて決めます
                    dstRect.X = x + (float)Math.Ceiling((float)margin / 2);
                    // Half the margin, rounded up, is added on both axes; continuing the example,
                    // X = 265, Y = 10, width 490, height 980.
                    dstRect.Y = y + (float)Math.Ceiling((float)margin / 2);
                    dstRect.Width = (float)Math.Ceiling(srcWidth * percentage);
                    dstRect.Height = (float)Math.Ceiling(srcHeight * percentage);

                    break;
                default:
                    // Other modes draw at source size, offset by the margin.
                    dstRect.X = margin;
                    dstRect.Y = margin;
                    break;
            }
            // The source rectangle starts at the crop offset (0 outside CenterImage) and keeps the
            // full source size.
            srcRect = new RectangleF(lfX, lfY, srcWidth, srcHeight);
        }
    }
}
