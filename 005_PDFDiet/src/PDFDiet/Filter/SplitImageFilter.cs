/*
 * Splits each page image in the chain into two overlapping halves, across its width or its height,
 * and puts them in the list where the page was, in the chosen reading order. The settings'
 * Direction also serves as the on/off switch, because Enable is derived from it. GetImage rewrites
 * the caller's list in place and disposes each split source Bitmap, so the caller must not keep
 * using the old images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PDFDiet.Filter
{
    /// <summary>
    /// 画像分割フィルタのパラメータ
    /// </summary>
    public class SplitImageFilterParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// 分割方向が None 以外なら有効
        /// </summary>
        public bool Enable
        {
            get { return Direction != SplitDirection.None; }
            // Assignments are ignored; the only way to turn the filter off is to set Direction to
            // None.
            set { }
        }

        /// <summary>
        /// 分割方向 (Horizontal: 左右に、Vertical: 上下に)
        /// </summary>
        public SplitDirection Direction;

        /// <summary>
        /// 分割したページの順序 (L2R: 左/上が先、R2L: 右/下が先)
        /// </summary>
        public SplitPageOrder Order;

        /// <summary>
        /// 各半分が中央線を越えて含む幅 (分割方向の全長に対する%)
        /// </summary>
        public float Margin;

        public SplitImageFilterParam()
        {
            this.Direction = SplitDirection.None;
            this.Order = SplitPageOrder.L2R;
            // With the default of 1%, each half reaches 1% of the split length past the centre.
            this.Margin = 1.0f;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// 見開き画像を２ページに分割するフィルタ (ScaleImage のページ結合の逆)
    /// </summary>
    public class SplitImageFilter : BitmapFilterBase
    {
        public override string Name { get { return "SplitImage"; } }

        public SplitImageFilter()
        {
            this.Param = new SplitImageFilterParam();
        }

        public override object Clone()
        {
            SplitImageFilter clone = (SplitImageFilter)this.MemberwiseClone();
            clone.Param = (SplitImageFilterParam)this.Param.Clone();
            return clone;
        }

        /// <summary>
        /// 各ページを読む順の２枚に置き換える。Index と ChainParam は両方に引き継ぐ
        /// </summary>
        public override void GetImage(List<FilterParam> srcImages)
        {
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {
                var param = (SplitImageFilterParam)this.Param;
                // When disabled, the list and its images are left untouched, but finally still
                // sets Elapsed.
                if (!param.Enable)
                {
                    return;
                }
                var result = new List<FilterParam>();
                foreach (var f in srcImages)
                {
                    // Null entries and entries without an image are passed through unsplit and
                    // keep their position.
                    if (f == null || f.Image == null)
                    {
                        result.Add(f);
                        continue;
                    }
                    Bitmap src = f.Image;
                    bool horizontal = param.Direction == SplitDirection.Horizontal;
                    int length = horizontal ? src.Width : src.Height;
                    // Example: a width of 1001 with Margin 1 gives half 500 and extra (int)10.01 =
                    // 10. firstEnd is then 510 and secondStart is 490, so the halves cover x
                    // 0..509 and 490..1000. Max makes a negative Margin act as 0, and Min/Max keep
                    // both rectangles inside the image when Margin is 50 or more.
                    int half = length / 2;
                    int extra = Math.Max(0, (int)(length * param.Margin / 100f));
                    int firstEnd = Math.Min(length, half + extra);
                    int secondStart = Math.Max(0, half - extra);
                    Rectangle first = horizontal
                        ? new Rectangle(0, 0, firstEnd, src.Height)
                        : new Rectangle(0, 0, src.Width, firstEnd);
                    Rectangle second = horizontal
                        ? new Rectangle(secondStart, 0, src.Width - secondStart, src.Height)
                        : new Rectangle(0, secondStart, src.Width, src.Height - secondStart);
                    // R2L swaps the rectangles, so the right or bottom half becomes the first
                    // page.
                    if (param.Order == SplitPageOrder.R2L)
                    {
                        Rectangle t = first;
                        first = second;
                        second = t;
                    }
                    result.Add(new FilterParam { Index = f.Index, ChainParam = f.ChainParam, Image = Crop(src, first) });
                    result.Add(new FilterParam { Index = f.Index, ChainParam = f.ChainParam, Image = Crop(src, second) });
                    // The source is disposed only after both crops have been drawn. Clearing
                    // f.Image leaves the old entry without a reference to the disposed Bitmap.
                    src.Dispose();
                    f.Image = null;
                }
                // The same list object is refilled, so a caller holding it sees the new pages;
                // each split page adds one entry.
                srcImages.Clear();
                srcImages.AddRange(result);
                GC.Collect();
            }
            finally
            {
                sw.Stop();
                this.Elapsed = sw.ElapsedMilliseconds;
            }
        }

        private static Bitmap Crop(Bitmap src, Rectangle rect)
        {
            // A new blank bitmap of the crop's size. The source's DPI is copied only when it
            // reports a positive horizontal resolution.
            Bitmap dst = new Bitmap(rect.Width, rect.Height);
            if (src.HorizontalResolution > 0)
            {
                dst.SetResolution(src.HorizontalResolution, src.VerticalResolution);
            }
            using (Graphics g = Graphics.FromImage(dst))
            {
                // Source and destination rectangles are the same size, so pixels are copied
                // without scaling.
                g.DrawImage(src, new Rectangle(0, 0, rect.Width, rect.Height), rect, GraphicsUnit.Pixel);
            }
            return dst;
        }
    }
}
