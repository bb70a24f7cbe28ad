/*
 * Applies gamma correction to an OpenCV image through a 256-entry lookup table.
 * GammaCorrectionFilterParam carries the gamma and an enable flag, and GetImage casts Param to
 * that type. On every call GetImage rebuilds the table from Param.Gamma, writes into the
 * destination image supplied by the caller, returns that same image, and stores the elapsed
 * milliseconds in Elapsed.
 */
using System;

using OpenCvSharp;
using System.Diagnostics;

namespace PDFDiet.Filter
{
    /// <summary>
    /// ガンマ補正フィルターパラメータ
    /// </summary>
    public class GammaCorrectionFilterParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// 1以上にすると明るくなる
        /// 1以下にすると暗くなる
        /// </summary>
        public double Gamma;

        /// <summary>
        /// 有効フラグ
        /// </summary>
        public bool Enable { get; set; }

        // コンストラクタ
        public GammaCorrectionFilterParam()
            : base()
        {
            this.Enable = false;
            // With gamma 1 each table entry equals or sits next to its own index, so pixels are
            // essentially unchanged.
            this.Gamma = 1;
        }
        // コンストラクタ
        public GammaCorrectionFilterParam(double gamma)
            : base()
        {
            this.Enable = false;
            this.Gamma = gamma;
        }

        #region ICloneable メンバ

        /// <summary>
        /// A memberwise copy is a full copy here because both fields are value types.
        /// </summary>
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
    public class GammaCorrectionFilter : OpenCVFilterBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get
            {
                return "GammaCorrection";
            }
        }

        /// <summary>
        /// 返り値の数値
        /// </summary>
        public override int ReturnCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// 必要メソッドの設定
        /// </summary>
        public override bool GetReturnImage
        {
            get
            {
                return false;
            }
        }

        // コンストラクタ
        public GammaCorrectionFilter()
            : base()
        {
            Param = new GammaCorrectionFilterParam();
        }

        // コンストラクタ
        public GammaCorrectionFilter(double gamma)
            : base()
        {
            Param = new GammaCorrectionFilterParam(gamma);
        }

        #region ICloneable メンバ

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            var clone = (GammaCorrectionFilter)this.MemberwiseClone();
            // The parameter object is copied separately so that changing the clone's gamma leaves
            // the original filter untouched.
            clone.Param = (GammaCorrectionFilterParam)this.Param.Clone();
            return clone;
        }

        #endregion

        /// <summary>
        /// 画像の取得
        /// </summary>
        /// <param name="srcImage"></param>
        /// <returns></returns>
        public override IplImage GetImage(IplImage srcImage, IplImage dstImage)
        {
            var sw = new Stopwatch();
            sw.Start();

            var param = (GammaCorrectionFilterParam)this.Param;

            // The source is only read; the result goes into dstImage, which the caller must
            // allocate with a size and depth that Cv.LUT accepts.
            GammaCorrection(srcImage, dstImage, param.Gamma);

            sw.Stop();
            Elapsed = sw.ElapsedMilliseconds;

            return dstImage;
        }

        /// <summary>
        /// OpenCVでのガンマ補正
        /// </summary>
        /// <param name="srcImage"></param>
        /// <param name="dstImage"></param>
        /// <param name="gamma"></param>
        private void GammaCorrection(IplImage srcImage, IplImage dstImage, double gamma)
        {
            var lut = new byte[256];
            int i;

            for (i = 0; i < lut.Length; i++)
            {
                // Each entry is (i/255)^(1/gamma) * 255, truncated to a byte. Example with gamma
                // 2: i = 64 gives about 127.75, stored as 127, so values above 1 brighten. Entries
                // 0 and 255 map to themselves for a positive gamma.
                lut[i] = (byte)(Math.Pow(i / 255.0, 1.0 / gamma) * 255.0);
            }

            // Wraps the table as a single-row, 8-bit, one-channel matrix, the form Cv.LUT uses for
            // 8-bit images.
            var LUT = new CvMat(1, 256, MatrixType.U8C1, lut);

            Cv.LUT(srcImage, dstImage, LUT);
            // The matrix is released right after the lookup, since it is rebuilt on every call.
            LUT.Dispose();
        }
    }
}
