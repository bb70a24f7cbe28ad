/*
 * Applies GDI+ gamma correction to every usable bitmap in a filter chain and replaces each one in
 * its entry. For each entry that has an image and chain parameters, GetImage draws the source into
 * a new bitmap of the same size through ImageAttributes.SetGamma. It then puts the new bitmap into
 * the entry and disposes the old one. Elapsed receives the time taken even if an exception
 * escapes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;

namespace PDFDiet.Filter
{
    /// <summary>
    /// ガンマフィルターパラメータ
    /// </summary>
    public class GammaFilterParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// ガンマ値
        /// 1以上にすると明るくなる
        /// 1以下にすると暗くなる
        /// </summary>
        public float Gamma;

        /// <summary>
        /// 有効フラグ
        /// </summary>
        public bool Enable { get; set; }

        // コンストラクタ
        public GammaFilterParam()
            : base()
        {
            // Gamma is not set here, so it starts at 0; GetImage divides 1 by it, which in float
            // arithmetic gives infinity.
            this.Enable = false;
        }

        #region ICloneable メンバ

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }

    /// <summary>
    /// ガンマ補正フィルタ
    /// 1以上にすると明るくなる
    /// 1以下にすると暗くなる
    /// </summary>
    public class GammaFilter : BitmapFilterBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get
            {
                return "GammaFilter";
            }
        }

        // コンストラクタ
        public GammaFilter() : base()
        {
            Param = new GammaFilterParam();
        }

        #region ICloneable メンバ

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            var clone = (GammaFilter)this.MemberwiseClone();
            clone.Param = (GammaFilterParam)this.Param.Clone();
            return clone;
        }

        #endregion

        public override void GetImage(List<FilterParam> srcImages)
        {
            var sw = new Stopwatch();
            sw.Start();

            try
            {
                var param = (GammaFilterParam)this.Param;

                foreach (var x in srcImages)
                {
                    // Null entries, and entries lacking an image or chain parameters, are skipped
                    // and left unchanged.
                    if (x != null && x.Image != null && x.ChainParam != null)
                    {
                        var src = x.Image;

                        var chainParam = x.ChainParam;

                        var image = new System.Drawing.Bitmap(src.Width, src.Height);
                        // DPI is copied only when both values are positive; otherwise the new
                        // bitmap keeps its default resolution.
                        if (src.HorizontalResolution > 0 && src.VerticalResolution > 0)
                        {
                            image.SetResolution(src.HorizontalResolution, src.VerticalResolution);
                        }

                        using (var g = Graphics.FromImage(image))
                        {
                            var ia = new System.Drawing.Imaging.ImageAttributes();
                            // SetGamma receives the reciprocal so that a larger Gamma brightens.
                            // For example, Gamma 2 becomes 0.5, which lifts mid-tones.
                            var gamma = 1.0F / param.Gamma;
                            ia.SetGamma(gamma);
                            g.DrawImage(src, new Rectangle(0, 0, image.Width, image.Height), 0, 0, src.Width, src.Height, GraphicsUnit.Pixel, ia);
                        }

                        // The entry now owns the new bitmap and the old one is disposed, so any
                        // other reference to the previous image must not be used afterwards. A
                        // full garbage collection is then forced after each page.
                        x.Image = image;
                        src.Dispose();
                        src = null;

                        GC.Collect();
                    }
                }
            }
            finally
            {
                sw.Stop();
                Elapsed = sw.ElapsedMilliseconds;
            }
        }
    }
}
