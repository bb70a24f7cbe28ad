/*
 * Turns a page image into grayscale or a black-and-white image. BinaryImageFilterParam holds three
 * flags, and a five-item choice list reads and writes them through SelectedIndex.
 * BinaryImageFilter reads those flags in GetImage: it converts the source to grayscale and returns
 * that when Grayscale is set. Otherwise it thresholds the gray image in place, using either an
 * adaptive Gaussian threshold or Otsu's global threshold, optionally inverted. Clone also copies
 * the parameters, so a cloned filter can be changed without touching the original, and each
 * GetImage call stores its run time in Elapsed.
 */
using System;
using System.Diagnostics;

using PDFDiet;
using OpenCvSharp;

namespace PDFDiet.Filter
{
    /// <summary>
    /// BinaryImageFilter用の設定
    /// </summary>
    public class BinaryImageFilterParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// When true, GetImage returns the gray image at once and Adaptive and Inverse are not
        /// read.
        /// </summary>
        public bool Grayscale;   // 2値化しない
        /// <summary>
        /// Chooses adaptive Gaussian thresholding instead of Otsu's single global threshold.
        /// </summary>
        public bool Adaptive;    // 最適閾値を自動的に設定する
        /// <summary>
        /// Selects the inverted threshold type, so pixels that would become 255 become 0 and the
        /// reverse.
        /// </summary>
        public bool Inverse;     // 白／黒反転する

        #region IFilterParam メンバ

        public bool Enable
        {
            get;set;
        }

        #endregion

        #region ユーザインターフェース

        /// <summary>
        /// Display labels for the five choices; their order must match the indexes 0 to 4 that
        /// SelectedIndex uses.
        /// </summary>
        public static string[] ItemsName
        {
            get
            {
                return new[] {
                    PDFDietLibrary.Properties.Resources.BinaryImageFilterParamItemsName01,
                    PDFDietLibrary.Properties.Resources.BinaryImageFilterParamItemsName02,
                    PDFDietLibrary.Properties.Resources.BinaryImageFilterParamItemsName03,
                    PDFDietLibrary.Properties.Resources.BinaryImageFilterParamItemsName04,
                    PDFDietLibrary.Properties.Resources.BinaryImageFilterParamItemsName05};
            }
        }


        public int SelectedIndex
        {
            get
            {
                // Only five of the eight flag combinations have an index. Any other, such as
                // Grayscale together with Inverse, reads back as 0 even though the flags stay set.
                if (Grayscale == false && Adaptive == false && Inverse == false)
                    return 0;
                else if (Grayscale == false && Adaptive == false && Inverse == true)
                    return 1;
                else if (Grayscale == false && Adaptive == true && Inverse == false)
                    return 2;
                else if (Grayscale == false && Adaptive == true && Inverse == true)
                    return 3;
                else if (Grayscale == true && Adaptive == false && Inverse == false)
                    return 4;
                else
                    return 0;
            }
            set
            {
                // Each index sets all three flags, so earlier values never carry over into the new
                // choice; for example 3 gives Adaptive and Inverse with Grayscale off.
                switch (value)
                {
                    case 0:   // なし
                        Grayscale = false;
                        Adaptive = false;
                        Inverse = false;
                        break;
                    case 1:   // Inverse
                        Grayscale = false;
                        Adaptive = false;
                        Inverse = true;
                        break;
                    case 2:   // Auto
                        Grayscale = false;
                        Adaptive = true;
                        Inverse = false;
                        break;
                    case 3:   // Auto + Inverse
                        Grayscale = false;
                        Adaptive = true;
                        Inverse = true;
                        break;
                    case 4:   // Grayscale
                        Grayscale = true;
                        Adaptive = false;
                        Inverse = false;
                        break;
                    // Any index outside 0 to 4 clears all three flags, the same as index 0.
                    default:   // なし
                        Grayscale = false;
                        Adaptive = false;
                        Inverse = false;
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BinaryImageFilterParam()
        {
            this.Enable = true;
            // New parameters default to plain grayscale, which SelectedIndex reports as 4.
            this.Grayscale = true;
            this.Adaptive = false;
            this.Inverse = false;
        }

        #region ICloneable メンバ

        public object Clone()
        {
            // Every field here is a bool, including the auto-property Enable, so the shallow copy
            // shares no state with the original.
            return this.MemberwiseClone();
        }

        #endregion
    }

    public class BinaryImageFilter : OpenCVFilterBase
    {
        #region IFilter 要素

        public override string Name
        {
            get
            {
                return "BinaryImage";
            }
        }

        public override int ReturnCount
        {
            get
            {
                return 1;
            }
        }

        public override bool GetReturnImage
        {
            get
            {
                return true;
            }
        }

        #endregion

        public BinaryImageFilter()
        {
            this.Param = new BinaryImageFilterParam();
        }

        #region ICloneable メンバ

        public override object Clone()
        {
            BinaryImageFilter clone = (BinaryImageFilter)this.MemberwiseClone();
            // Param is replaced by its own copy; without this the clone and the original would
            // share one parameter object, and changing a setting on one would change both.
            clone.Param = (BinaryImageFilterParam)this.Param.Clone();
            return clone;
        }

        #endregion

        #region IFilter メンバ

        public override IplImage GetImage(IplImage srcImage, IplImage dstImage)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                // The cast requires Param to hold a BinaryImageFilterParam, as the constructor
                // sets it.
                BinaryImageFilterParam param = (BinaryImageFilterParam)this.Param;

                IplImage grayImage = OpenCVImaging.GetGrayScaleImage(srcImage);
                if (param.Grayscale == true)
                {
                    return grayImage;
                }
                if (param.Adaptive == true)
                {
                    // Block size 7 gives each pixel a 7x7 Gaussian-weighted neighbourhood mean,
                    // and 8 is subtracted from that mean to get the pixel's threshold. Source and
                    // destination are the same image, so the gray image is overwritten.
                    Cv.AdaptiveThreshold(grayImage, grayImage, 255,
                        AdaptiveThresholdType.GaussianC,
                        param.Inverse ? ThresholdType.BinaryInv : ThresholdType.Binary, 7, 8);
                }
                else
                {
                    // With the Otsu flag the passed threshold of 0 is ignored, and OpenCV computes
                    // one threshold from the image histogram; pixels above it become 255, or 0
                    // when inverted.
                    Cv.Threshold(grayImage, grayImage, 0, 255,
                        param.Inverse ? ThresholdType.Otsu | ThresholdType.BinaryInv : ThresholdType.Otsu | ThresholdType.Binary);
                }
                // The dstImage argument is not used; the result is always the image that
                // GetGrayScaleImage returned.
                return grayImage;
            }
            finally
            {
                sw.Stop();
                // Because this runs in finally, Elapsed is updated even when the conversion
                // throws.
                Elapsed = sw.ElapsedMilliseconds;
            }
        }

        #endregion
    }
}
