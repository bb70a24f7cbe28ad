/*
 * Sharpens an OpenCV image by convolving it with a small kernel built from the filter's
 * parameters, and records how long the work took. UnsharpMaskFilterParam holds the enable flag,
 * the kernel side length and the strength. GetImage reads these from Param and passes both images
 * to UnsharpMasking, which builds the kernel and filters into dstImage. GetImage then stores the
 * elapsed milliseconds and returns the destination image it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;

using OpenCvSharp;
using OpenCvSharp.CPlusPlus;

namespace PDFDiet.Filter
{
    public class UnsharpMaskFilterParam : IFilterParam, ICloneable
    {
        public bool Enable { get; set; }
        public int Size;
        /// <summary>
        /// Sharpening strength: it scales the negative weights and the centre weight together, so
        /// the kernel still sums to 1.
        /// </summary>
        public float k;
        public UnsharpMaskFilterParam()
        {
            this.Enable = true;
            this.Size = 3;
            this.k = 1.0f;
        }
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
    public class UnsharpMaskFilter : OpenCVFilterBase
    {
        public override string Name
        {
            get { return "UnsharpMask"; }
        }
        public override int ReturnCount
        {
            get { return 1; }
        }
        public override bool GetReturnImage
        {
            get { return false; }
        }
        public UnsharpMaskFilter()
        {
            this.Param = new UnsharpMaskFilterParam();
        }
        public override object Clone()
        {
            UnsharpMaskFilter ret = (UnsharpMaskFilter)MemberwiseClone();
            // Copies the parameters as well, so a cloned filter can be tuned without changing this
            // one.
            ret.Param = (UnsharpMaskFilterParam)this.Param.Clone();
            return ret;
        }
        /// <summary>
        /// 一枚の入力から一枚画像の画像を得る
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public override IplImage GetImage(IplImage srcImage, IplImage dstImage)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            UnsharpMaskFilterParam p = (UnsharpMaskFilterParam)this.Param;
            this.UnsharpMasking(srcImage, dstImage, p.Size, p.k);

            sw.Stop();
            this.Elapsed = sw.ElapsedMilliseconds;
            return dstImage;
        }

        private void UnsharpMasking(IplImage srcImage, IplImage dstImage, int size, float k)
        {
            // A size below 1 leaves dstImage unwritten, yet GetImage still returns it.
            if (size < 1)
            {
                return;
            }
            // Flat row-major index of the middle cell: 4 for size 3 and 12 for size 5. It also
            // equals the number of odd indices below size*size.
            int center = (size * size / 2);
            List<float> kernel = new List<float>();
            kernel.Add(0);
            for (int i = 1; i < size * size; i++)
            {
                if (i % 2 == 0)
                {
                    kernel.Add(0);
                }
                else
                {
                    // Every odd index gets -k/center, and there are exactly center of them, so
                    // together they add to -k. For size 3 and k 1 this puts -0.25 at indices 1, 3,
                    // 5 and 7.
                    kernel.Add(-1 * k / center);
                }
            }
            
             
            // Overwrites the centre cell, which here is always an even index still holding 0, with
            // 1 + k, so the weights total 1 and brightness is kept. Math.Max only matters for size
            // 1, where center is 0 and the kernel becomes the identity [1]. Size 3 with k 1 gives
            // a centre of 2.
            kernel[center] = 1.0f + center * k / Math.Max(center, 1);

            CvMat mat = new CvMat(size, size, MatrixType.F32C1, kernel.ToArray());

            Cv.Filter2D(srcImage, dstImage, mat);
        }
    }
}
