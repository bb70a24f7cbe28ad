/*
 * Runs a chain of OpenCV filters over each image in a batch. Each Bitmap is converted to an
 * IplImage, passed through every enabled IOpenCVFilter in list order, converted back to a Bitmap
 * and put into the batch in place of the original. Filters flagged with GetReturnImage hand back
 * an image that becomes the next filter's input; the others change the image in place. Clone and
 * Reset are passed on to every filter, so copies are independent and a reset reaches the whole
 * chain.
 */
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PDFDiet.Filter
{
    /// <summary>
    /// IplImageフィルタのパラメータ
    /// </summary>
    public class IplImageFilterParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// 有効かどうか
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IplImageFilterParam()
        {
            this.Enable = true;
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
    /// IplImageフィルタ
    /// </summary>
    public class IplImageFilter : BitmapFilterBase
    {
        /// <summary>
        /// 名前
        /// </summary>
        public override string Name { get { return "IplImage"; } }
        /// <summary>
        /// フィルタ
        /// 順番に適用します
        /// </summary>
        public List<IOpenCVFilter> Filters;

        /// <summary>
        /// すべてのフィルタが無効かどうか
        /// </summary>
        public bool IsAllDisable
        {
            get
            {
                // TrueForAll is true for an empty list, so a chain with no filters counts as all
                // disabled and leaves images untouched.
                return this.Filters.TrueForAll(delegate(IOpenCVFilter f)
                {
                    return !f.Param.Enable;
                });
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IplImageFilter()
        {
            Initialize();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filter"></param>
        public IplImageFilter(IOpenCVFilter filter)
        {
            Initialize();
            this.Filters.Add(filter);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filter"></param>
        public IplImageFilter(params IOpenCVFilter[] filter)
        {
            Initialize();
            this.Filters.AddRange(filter);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            this.Param = new IplImageFilterParam();
            this.Filters = new List<IOpenCVFilter>();
        }

        #region ICloneable メンバー

        /// <summary>
        /// クローンを返します
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Built as a new instance so the clone owns its own Filters list, and each filter is
            // cloned rather than shared.
            IplImageFilter clone = new IplImageFilter();
            clone.Param = (IplImageFilterParam)this.Param.Clone();
            for (int i = 0; i < Filters.Count; i++)
            {
                clone.Filters.Add((IOpenCVFilter)Filters[i].Clone());
            }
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
                //すべてのフィルタが無効なら何もしない
                if (this.IsAllDisable)
                    return;

                // Entries with a null image or null ChainParam are skipped and left unchanged.
                foreach (var srcImageParam in srcImages)
                {
                    if (srcImageParam != null
                        && srcImageParam.Image != null
                        && srcImageParam.ChainParam != null)
                    {
                        var srcImage = srcImageParam.Image;
                        var chainParam = srcImageParam.ChainParam;

                        IplImage dstImage = OpenCvSharp.BitmapConverter.ToIplImage(srcImage);
                        //画像フィルタ処理
                        foreach (var filter in this.Filters)
                        {
                            // A disabled filter is skipped, and the image carries on to the next
                            // filter in the list.
                            if (filter.Param.Enable)
                            {
                                // Each filter gets the same image as source and destination; when
                                // it returns an image, that result replaces dstImage for the
                                // filters after it.
                                if (filter.GetReturnImage)
                                {
                                    //戻り値が必要なとき
                                    dstImage = filter.GetImage(dstImage, dstImage);
                                }
                                else
                                {
                                    //戻り値が必要ないとき
                                    filter.GetImage(dstImage, dstImage);
                                }
                            }
                        }
                        //Bitmapに変換、ローカル変数リリース
                        Bitmap dst = OpenCVImaging.GetSameTypeImage(dstImage);

                        // The IplImage is released once converted, and the original Bitmap is
                        // disposed only after the list holds its replacement.
                        dstImage.Dispose();
                        srcImageParam.Image = dst;
                        srcImage.Dispose();
                        srcImage = null;
                        GC.Collect();
                    }
                }
            }
            finally
            {
                sw.Stop();
                // Set in finally, so Elapsed is recorded even on the early return for an
                // all-disabled chain.
                Elapsed = sw.ElapsedMilliseconds;
            }
        }
        #endregion

        /// <summary>
        /// リセットします
        /// </summary>
        public override void Reset()
        {
            // Resets this filter's own state, then each filter in the chain.
            base.Reset();
            foreach (var f in this.Filters)
            {
                f.Reset();
            }
        }
    }
}
