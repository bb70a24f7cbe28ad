using System.Collections.Generic;
using OpenCvSharp;

namespace PDFDiet.Filter
{
    /// <summary>
    /// ビットマップフィルタの基底クラス
    /// </summary>
    public abstract class BitmapFilterBase : IBitmapFilter
    {
        /// <summary>
        /// 名前
        /// </summary>
        public virtual string Name
        {
            get
            {
                return this.GetType().Name;
            }
        }

        /// <summary>
        /// 処理時間(ミリ秒)
        /// </summary>
        public long Elapsed { get; protected set; }

        /// <summary>
        /// パラメータ
        /// </summary>
        public IFilterParam Param { get; set; }

        /// <summary>
        /// 詳細出力するかどうか
        /// </summary>
        public bool Verbose { get; set; }

        /// <summary>
        /// 元画像の上書きを要求するかどうか
        /// </summary>
        public bool SrcImageOverwriteRequest { get; set; }

        /// <summary>
        /// Clone生成
        /// </summary>
        /// <returns>object型</returns>
        public abstract object Clone();

        /// <summary>
        /// ビットマップ取得
        /// </summary>
        /// <param name="srcImages">送られてきたビットマップ</param>
        public abstract void GetImage(List<FilterParam> srcImages);

        /// <summary>
        /// 描画付きビットマップ取得
        /// </summary>
        /// <param name="srcImages">送られてきたビットマップ</param>
        public virtual void GetImageDraw(List<FilterParam> srcImages)
        {
            this.GetImage(srcImages);
        }

        /// <summary>
        /// リセット
        /// </summary>
        public virtual void Reset()
        {
            this.Elapsed = 0;
        }
    }

    /// <summary>
    /// OpenCVフィルタの基底クラス
    /// </summary>
    public abstract class OpenCVFilterBase : IOpenCVFilter
    {
        /// <summary>
        /// 名前
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// 返す画像の数
        /// </summary>
        public abstract int ReturnCount { get; }

        /// <summary>
        /// 画像を返すかどうか
        /// </summary>
        public abstract bool GetReturnImage { get; }

        /// <summary>
        /// 処理時間(ミリ秒)
        /// </summary>
        public long Elapsed { get; protected set; }

        /// <summary>
        /// パラメータ
        /// </summary>
        public IFilterParam Param { get; set; }

        /// <summary>
        /// 詳細出力するかどうか
        /// </summary>
        public bool Verbose { get; set; }

        /// <summary>
        /// Clone生成
        /// </summary>
        /// <returns>object型</returns>
        public abstract object Clone();

        /// <summary>
        /// 画像取得
        /// </summary>
        /// <param name="srcImage">元画像</param>
        /// <param name="dstImage">出力先画像</param>
        /// <returns>処理後の画像</returns>
        public abstract IplImage GetImage(IplImage srcImage, IplImage dstImage);

        /// <summary>
        /// リセット
        /// </summary>
        public virtual void Reset()
        {
            this.Elapsed = 0;
        }
    }
}
