/*
 * Draws a one-pixel black horizontal line along the top row and another along the bottom row of
 * each image in a batch. The lines go onto a copy, which then replaces the original in the batch.
 * Its parameter object carries only Enable, which defaults to false and is not read by GetImage.
 * Elapsed records the run time of the whole batch.
 */
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PDFDiet.Filter
{
    /// <summary>
    /// 下線を引くフィルタのパラメータ
    /// </summary>
    public class AddUnderlineFilterParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// 有効かどうか
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AddUnderlineFilterParam()
        {
            this.Enable = false;
        }

        #region ICloneable メンバー

        /// <summary>
        /// クローンを返します
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
    }

    /// <summary>
    /// 下線を引くフィルタ
    /// </summary>
    public class AddUnderlineFilter : BitmapFilterBase
    {
        /// <summary>
        /// 名前
        /// </summary>
        public override string Name { get { return "AddUnderlineFilter"; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AddUnderlineFilter()
        {
            this.Param = new AddUnderlineFilterParam();
        }

        #region ICloneable メンバー

        /// <summary>
        /// クローンを返します
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // MemberwiseClone would share Param, so it is replaced with a cloned one and each copy
            // can change Enable on its own.
            var clone=(AddUnderlineFilter)MemberwiseClone();
            clone.Param = (AddUnderlineFilterParam)this.Param.Clone();
            return clone;
        }


        #endregion

        #region IFilter メンバー

        /// <summary>
        /// フィルタ実行
        /// </summary>
        /// <param name="srcImages"></param>
        /// <returns></returns>
        public override void GetImage(List<FilterParam> srcImages)
        {
            //経過時間測定用
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            try
            {
                var param = (AddUnderlineFilterParam)this.Param;

                foreach (var srcImageParam in srcImages)
                {
                    // Entries with a null image or null ChainParam are skipped and left unchanged.
                    if (srcImageParam != null
                        && srcImageParam.Image != null
                        && srcImageParam.ChainParam != null)
                    {
                        var srcImage = srcImageParam.Image;
                        var chainParam = srcImageParam.ChainParam;

                        // Draws on a full-size copy, so the source bitmap is never modified.
                        Bitmap dstImage = Imaging.GetCopyImage(srcImageParam.Image
                            , new Rectangle(0, 0, srcImageParam.Image.Width, srcImageParam.Image.Height));
                        using (Graphics g = Graphics.FromImage(dstImage))
                        {
                            Pen p = new Pen(Color.Black);
                            g.DrawLine(p, 0, 0, dstImage.Width, 0);
                            // Height-1 is the last row; e.g. a 100-pixel-high image gets lines on
                            // rows 0 and 99.
                            g.DrawLine(p, 0, dstImage.Height-1, dstImage.Width, dstImage.Height-1);
                            p.Dispose();
                        }

                        // The list now holds the copy, so the original is disposed here, and later
                        // filters must not keep references to it.
                        srcImageParam.Image = dstImage;
                        srcImage.Dispose();
                        srcImage = null;
                        GC.Collect();
                    }
                }
            }
            finally
            {
                sw.Stop();
                // Set in finally, so the time is recorded even when drawing throws.
                Elapsed = sw.ElapsedMilliseconds;
            }
        }
        #endregion
    }
}
