/*
 * Abstract base for page sources. Every operation has an inert default that concrete sources
 * override: not enabled, not open, zero pages, Open and Close returning false, GetImage and Clone
 * returning null, and GetName returning an empty string. It also holds the FilterList a source
 * applies to its pages and an Elapsed time that only derived classes can set.
 */
namespace PDFDiet.Source
{
    using System;
    using PDFDiet.Filter;

    /// <summary>
    /// 読み込みソースの抽象クラス
    /// </summary>
    public abstract class SourceBase : ISource, ICloneable
    {
        /// <summary>
        /// Backing value for Elapsed, written in milliseconds by derived sources such as ZipSource.
        /// </summary>
        private long ElapsedValue;

        /// <summary>
        /// Stays null until a derived constructor or caller assigns it; ZipSource assigns an empty
        /// FilterList.
        /// </summary>
        private PDFDiet.Filter.FilterList filterValue;
        
        /// <summary>
        /// ソース名
        /// </summary>
        public virtual string Name
        {
            get
            {
                return "SourceBase";
            }
        }

        /// <summary>
        /// 有効性
        /// </summary>
        public virtual bool Enable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 最大ページ数
        /// </summary>
        public virtual int MaxPages
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 入力元
        /// </summary>
        public virtual string Source 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// オープン状態
        /// </summary>
        public virtual bool IsOpen
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// フィルタリスト
        /// </summary>
        public PDFDiet.Filter.FilterList Filter
        {
            get
            {
                return this.filterValue;
            }

            set
            {
                this.filterValue = value;
            }
        }

        /// <summary>
        /// 処理時間
        /// </summary>
        public long Elapsed
        {
            get
            {
                return this.ElapsedValue;
            }

            // Only derived classes can record timing, so outside code can read Elapsed but cannot
            // change it.
            protected set
            {
                this.ElapsedValue = value;
            }
        }
                
        /// <summary>
        /// Kindle用JPEG2000対応画像であるか
        /// </summary>
        public bool IsJPEG2k
        {
            get;
            protected set;
        }

        /// <summary>
        /// GUIによるソース有効化
        /// </summary>
        /// <returns>bool型</returns>
        public virtual bool GetSourceByUI()
        {
            // By default this reports success without doing anything.
            return true;
        }

        /// <summary>
        /// クローン生成
        /// </summary>
        /// <returns>object型</returns>
        public virtual object Clone()
        {
            // A source that does not override Clone yields null here; ZipSource overrides it.
            return null;
        }

        /// <summary>
        /// Open
        /// </summary>
        /// <returns>bool型</returns>
        public virtual bool Open()
        {
            return false;
        }

        /// <summary>
        /// GetImage
        /// </summary>
        /// <param name="pagenumber">ページ番号</param>
        /// <returns>BitmapContainer型</returns>
        public virtual BitmapContainer GetImage(int pagenumber)
        {
            return null;
        }

        /// <summary>
        /// Close
        /// </summary>
        /// <returns>bool型</returns>
        public virtual bool Close()
        {
            return false;
        }

        /// <summary>
        /// GetName
        /// </summary>
        /// <param name="pagenumber">ページ番号</param>
        /// <returns>string型</returns>
        public virtual string GetName(int pagenumber)
        {
            return "";
        }
    }
}
