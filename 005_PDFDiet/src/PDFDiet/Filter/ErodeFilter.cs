/*
 * Holds the erosion settings and the OpenCV step that applies them. GetImage reads Iteration from
 * the filter's shared Param, runs Cv.Erode from the source into the given destination, and always
 * records the time taken in Elapsed. When Iteration is zero or less, dstImage is returned exactly
 * as it came in, without the source being copied into it.
 */
using System;
using System.Diagnostics;

using OpenCvSharp;

namespace PDFDiet.Filter
{
    /// <summary>
    /// ErodeFilter用の設定
    /// </summary>
    public class ErodeFilterParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// 有効かどうか
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// 収縮処理の繰り返し回数
        /// </summary>
        public int Iteration;

        public ErodeFilterParam()
        {
            this.Enable = true;
            this.Iteration = 1;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// 収縮フィルタ: 3x3の最小値を Iteration 回かけ、白地の上の黒い線を太らせる
    /// </summary>
    public class ErodeFilter : OpenCVFilterBase
    {
        public override string Name { get { return "Erode"; } }

        public override int ReturnCount { get { return 1; } }

        public override bool GetReturnImage { get { return true; } }

        public ErodeFilter()
        {
            this.Param = new ErodeFilterParam();
        }

        public override object Clone()
        {
            ErodeFilter clone = (ErodeFilter)this.MemberwiseClone();
            // Param is copied as well, so changing a clone's Iteration leaves the original
            // filter's settings unchanged; MemberwiseClone alone would share one Param object.
            clone.Param = (ErodeFilterParam)this.Param.Clone();
            return clone;
        }

        public override IplImage GetImage(IplImage srcImage, IplImage dstImage)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                ErodeFilterParam param = (ErodeFilterParam)this.Param;
                if (param.Iteration > 0)
                {
                    // A null element makes OpenCV use its default 3x3 rectangle, and each
                    // iteration takes the minimum again, so Iteration 2 widens dark lines about as
                    // much as a 5x5 minimum.
                    Cv.Erode(srcImage, dstImage, null, param.Iteration);
                }
                return dstImage;
            }
            finally
            {
                // This runs in finally, so Elapsed is set even when the Param cast or the erosion
                // throws.
                sw.Stop();
                Elapsed = sw.ElapsedMilliseconds;
            }
        }
    }
}
