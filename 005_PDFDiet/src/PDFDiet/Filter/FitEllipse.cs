/*
 * Draws every ellipse that FitEllipseCompress.GetEllipses finds in each input bitmap onto a copy
 * of that bitmap with a 10-pixel red pen, then puts the copy back into the same FilterParam.
 * Entries lacking an image or chain parameter are left untouched, and the run time in milliseconds
 * lands in Elapsed even when drawing throws.
 */
using System.Collections.Generic;
using System.Drawing;
using PDFDiet.Filter;

using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using System.Diagnostics;

namespace PDFDiet.Filter
{
    /// <summary>
    /// 画像から検出した楕円を赤線で描画するフィルタです
    /// </summary>
    public class FitEllipse : BitmapFilterBase
    {
        public override object Clone()
        {
            // MemberwiseClone copies fields shallowly, so a clone shares the same Param object
            // with the original.
            return this.MemberwiseClone();
        }

        public override void GetImage(List<FilterParam> srcImages)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {
                ScaleImageParam p = (ScaleImageParam)Param;

                foreach (FilterParam srcImage in srcImages)
                {
                    if (srcImage == null || srcImage.Image == null || srcImage.ChainParam == null)
                    {
                        continue;
                    }
                    Bitmap src = srcImage.Image;
                    FilterChainParam cp = srcImage.ChainParam;
                    int width = src.Width;
                    int height = src.Height;

                    // Drawing goes onto a clone so the ellipse search still reads the unmarked
                    // source pixels.
                    Bitmap dst = (Bitmap)src.Clone();
                    Graphics g = Graphics.FromImage(dst);
                    Pen p1 = new Pen(Color.Red);
                    p1.Width = 10f;
                    OpenCvSharp.CvBox2D[] ellipses = FitEllipseCompress.GetEllipses(src);

                    foreach (CvBox2D ellipse in ellipses)
                    {

                        // Translating to the centre, rotating by Angle degrees and translating
                        // back makes the ellipse turn about its own centre rather than the image
                        // origin.
                        g.ResetTransform();
                        g.TranslateTransform(ellipse.Center.X, ellipse.Center.Y);
                        g.RotateTransform(ellipse.Angle);
                        g.TranslateTransform(ellipse.Center.X * -1, ellipse.Center.Y * -1);

                        Rectangle r = new Rectangle();
                        // The box is centred on Center and truncated to whole pixels: centre (100,
                        // 50) with size 40 x 20 gives X 80, Y 40, width 40, height 20.
                        r.X = (int)(ellipse.Center.X - (ellipse.Size.Width / 2.0F));
                        r.Y = (int)(ellipse.Center.Y - (ellipse.Size.Height / 2.0F));
                        r.Width = (int)ellipse.Size.Width;
                        r.Height = (int)ellipse.Size.Height;
                        g.DrawEllipse(p1, r);
                        g.ResetTransform();
                    }
                    p1.Dispose();
                    g.Dispose();
                    srcImage.Image = dst;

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
