using System;
using System.Collections.Generic;
using PDFDiet.Filter;
using System.Drawing.Imaging;
using PDFDiet.BookMaker;

namespace PDFDiet.Sink
{
    /// <summary>
    /// 各シンクの基底クラス
    /// このクラスは直接使用しない
    /// </summary>
    public class BaseSink : ISink
    {
        /// <summary>
        /// 変換元パス。ファイル名もしくはフォルダー名が格納される
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// 出力先パス。ファイル名になる
        /// </summary>
        public string Destination { get; set; }
        /// <summary>
        /// テンポラリフォルダーパス。ファイル名もしくはフォルダー名が格納される
        /// </summary>
        public string TemporaryFolder { get; set; }
        /// <summary>
        /// 出力の種類
        /// </summary>
        public virtual IBookMaker Maker { get; set; }
        /// <summary>
        /// 変換に必要なパラメーター
        /// </summary>
        public Parameter Param { get; set; }
        /// <summary>
        /// 目次（しおり）
        /// </summary>
        public TOC TOC { get; set; }
        /// <summary>
        /// 開始イベント
        /// </summary>
        public virtual event EventHandler Start;
        /// <summary>
        /// 進捗イベント
        /// </summary>
        public virtual event ProgressEventHandler Progress;
        /// <summary>
        /// 終了イベント
        /// </summary>
        public virtual event EventHandler Finished;

        /// <summary>
        /// ソースを開く
        /// </summary>
        /// <returns></returns>
        public virtual bool Open()
        {
            throw new ApplicationException("This is base class.");
        }
        /// <summary>
        /// イメージリストを出力
        /// </summary>
        /// <param name="srcImages"></param>
        /// <param name="name"></param>
        /// <param name="format"></param>
        /// <param name="resolution"></param>
        public virtual void Push(List<FilterParam> srcImages, string name, ImageFormat format, int resolution)
        {
            throw new ApplicationException("This is base class.");
        }
        /// <summary>
        /// 出力先を閉じる
        /// </summary>
        public virtual void Close()
        {
            throw new ApplicationException("This is base class.");
        }
    }
}
