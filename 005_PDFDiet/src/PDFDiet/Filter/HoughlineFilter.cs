/*
 * Estimates page tilt by finding line segments with a probabilistic Hough transform and averaging
 * the angles of segments close to vertical. GetImage runs GetHoughlines on each usable bitmap and
 * turns every segment into an angle between 0 and 180 degrees. It stores the mean of the angles
 * strictly between 85 and 95 in the chain parameters' TiltAveDegree. Bitmaps are not modified.
 * GetImageDraw only runs detection on the first usable entry and then returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OpenCvSharp;
using OpenCvSharp.CPlusPlus;

using System.Windows.Media.Media3D;
using System.Drawing;
using System.Diagnostics;


namespace PDFDiet.Filter
{
    /// <summary>
    /// ハフ変換フィルターパラメータ
    /// </summary>
    public class HoughlineParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// 有効フラグ
        /// </summary>
        private bool _Enable;
        public bool Enable
        {
            get
            {
                return _Enable;
            }

            set
            {
                _Enable = value;
            }
        }

        // コンストラクタ
        public HoughlineParam()
        {
            this.Enable = true;
        }

        #region ICloneable メンバ

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }

    /// <summary>
    /// ハフ変換で直線を検出し、
    /// 縦に近い直線の傾きの平均を求めるフィルター
    /// </summary>
    public class Houghline : BitmapFilterBase
    {
        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // A shallow copy, so unlike the other filters the clone shares the same Param object.
            return MemberwiseClone();
        }

        /// <summary>
        /// 画像の取得
        /// </summary>
        /// <param name="srcImages"></param>
        /// <returns></returns>
        public override void GetImageDraw(List<FilterParam> srcImages)
        {
            var sw = new Stopwatch();
            sw.Start();

            try
            {
                var param = (HoughlineParam)Param;

                foreach (var x in srcImages)
                {
                    if (x != null && x.Image != null && x.ChainParam != null)
                    {
                        var src = x.Image;

                        var chainParam = x.ChainParam;

                        // Returns after the first entry that has an image and chain parameters;
                        // the finally block still records Elapsed.
                        var list = GetHoughlines(src);
                        return;
                    }
                }
            }
            finally
            {
                sw.Stop();
                Elapsed = sw.ElapsedMilliseconds;
            }
        }

        public override void GetImage(List<FilterParam> srcImages)
        {
            var sw = new Stopwatch();
            sw.Start();

            try
            {
                var param = (HoughlineParam)Param;

                foreach (var x in srcImages)
                {
                    if (x != null && x.Image != null && x.ChainParam != null)
                    {
                        var src = x.Image;

                        var chainParam = x.ChainParam;

                        var lines = GetHoughlines(src);

                        var xs = new List<float>();
                        var ys = new List<float>();
                        var ss = new List<float>();
                        foreach (var line in lines)
                        {
                            // 角度の算出
                            var sa = line.P1.X - line.P2.X;
                            // Atan2 of the endpoint differences, made non-negative, gives 0 to 180
                            // degrees. For example, P1 (100,300) and P2 (102,100) give atan2(200,
                            // -2) ≈ 90.57. The reversed order gives -89.43, which becomes 89.43.
                            var syu = line.P1.Y - line.P2.Y;
                            var d = (float)Math.Atan2(syu, sa);
                            var degree = (float)(d * 180 / Math.PI);
                            degree = degree < 0 ? degree * -1 : degree;

                            var box = new Rectangle();
                            box.Width = (int)Math.Abs(line.P2.X - line.P1.X);
                            box.Height = (int)Math.Abs(line.P2.Y - line.P1.Y);

                            if (box.Height < box.Width)
                            {
                                ys.Add(degree);
                            }
                            else
                            {
                                xs.Add(degree);
                            }

                            // 角度が85度から95度の間の場合のみ足す
                            if (degree > 85 && degree < 95)
                            {
                                // Only angles strictly inside 85 to 95 count, so exactly 85 or 95
                                // is ignored.
                                ss.Add(degree);
                            }
                        }
                        // For example, band angles 89 and 91 give 90. With no segment in the band,
                        // the previous TiltAveDegree is kept unchanged.
                        var value = ss.Count > 0 ? ss.Average() : chainParam.TiltAveDegree;
                        chainParam.TiltAveDegree = value;
                    }
                }
            }
            finally
            {
                sw.Stop();
                Elapsed = sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// ハフ変換で直線を探索
        /// </summary>
        /// <returns></returns>
        public static List<CvLineSegmentPoint> GetHoughlines(Bitmap bitmap)
        {
            var value = new List<CvLineSegmentPoint>();

            // Works on a grayscale copy, so the caller's bitmap is never altered. Canny then runs
            // with thresholds 50 and 200 and a 3x3 aperture, writing edges back into the same Mat.
            var image = OpenCVImaging.GetGrayScaleImage(bitmap);

            //画素値の一時格納用
            using (Mat imageSrc = new Mat(image))
            {
                //ハフ線変換用
                CvCpp.Canny(imageSrc, imageSrc, 50, 200, ApertureSize.Size3, false);
                // The search uses 1-pixel distance steps and 2-degree angle steps (π/90). A
                // segment needs 50 votes and a length of at least 50 pixels, and gaps of up to 10
                // pixels are bridged.
                double rho = 1;
                int threshold = 50;
                double minLineLength = 50;
                double maxLineGap = 10;
                var division = 90;

                var s = CvCpp.HoughLinesP(imageSrc, rho, Math.PI / division, threshold, minLineLength, maxLineGap);
                value = new List<CvLineSegmentPoint>(s);
            }

            // The grayscale image is released after the Mat scope has finished using it.
            image.Dispose();
            image = null;

            return value;
        }
        // コンストラクタ
        public Houghline()
            : base()
        {
        }
    }

}
