/*
 * Serves the image files inside a ZIP archive as numbered pages. Open checks that the file at
 * Source exists, opens it with Ionic.Zip and builds Entries, the image entries sorted by name, so
 * page N is Entries[N]. GetImage extracts one entry into memory under a lock, decodes it, passes
 * it through the Filter chain and returns it with its resolution. Open must come before GetImage,
 * GetName and Close.
 */
namespace PDFDiet.Source
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using Ionic.Zip;
    using PDFDiet.Filter;
    using PDFDietLibrary.Properties;

    /// <summary>
    /// Zipファイルの読み込みソースクラス
    /// </summary>
    public class ZipSource : SourceBase
    {
        /// <summary>
        /// Zipファイルの読み込みソースクラスの新しいインスタンスを初期化する。
        /// </summary>
        public ZipSource()
        {
            // An empty FilterList by default, so GetImage returns the decoded image unchanged
            // until filters are added or Filter is replaced.
            this.Filter = new FilterList();
        }

        private ZipFile zip;

        /// <summary>
        /// ソース名
        /// </summary>
        public override string Name
        {
            get
            {
                return "ZipSource";
            }
        }

        /// <summary>
        /// ソースは有効化されているか
        /// </summary>
        public override bool Enable
        {
            get
            {
                return IsOpen;
            }
        }

        /// <summary>
        /// 最大ページ数
        /// </summary>
        public override int MaxPages
        {
            get
            {
                if (IsOpen && Entries != null)
                {
                    return Entries.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// オープンしているか
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                return IsOpenValue;
            }
        }

        private bool IsOpenValue;
                               
        /// <summary>
        /// Serialises extraction and decoding in GetImage across threads; clones made by Clone
        /// share this same object.
        /// </summary>
        private object syncObject = new object();

        private System.Collections.Generic.List<Ionic.Zip.ZipEntry> _Entries;

        /// <summary>
        /// 対象Zipファイル上のファイルエントリリスト
        /// </summary>
        public System.Collections.Generic.List<Ionic.Zip.ZipEntry> Entries
        {
            get
            {
                // Lazily creates an empty list, so Entries is never null when read; before Open
                // the list is simply empty.
                if (this._Entries == null)
                {
                    this._Entries = new System.Collections.Generic.List<Ionic.Zip.ZipEntry>();
                }

                return this._Entries;
            }

            set
            {
                this._Entries = value;
            }
        }
      
        /// <summary>
        /// クローン生成
        /// </summary>
        /// <returns>object型</returns>
        public override object Clone()
        {
            // MemberwiseClone copies references, so the clone shares the open archive, the entry
            // list, the lock and the open flag. Only the filter chain is cloned, which gives each
            // copy its own filter state.
            var result = (ZipSource)this.MemberwiseClone();
            result.Filter = (FilterList)this.Filter.Clone();
            return result;
        }

        /// <summary>
        /// Open
        /// </summary>
        /// <returns>bool型</returns>
        public override bool Open()
        {
            if (!File.Exists(this.Source))
            {
                throw new ArgumentException(Resources.FileNotFound + "\n" + this.Source);
            }

            zip = new ZipFile(this.Source);
            this.Entries = GetValidEntries();

            // The source is marked open only after the entry list is built, so a failure while
            // reading the archive leaves IsOpen false.
            this.IsOpenValue = true;

            return true;
        }

        private List<ZipEntry> GetValidEntries()
        {
            var ret = new List<ZipEntry>();
                       
            var extensions = Imaging.GetSupportedExtentions();
            foreach (var entry in this.zip.Entries)
            {
                if (!entry.IsDirectory)
                {
                    foreach (var ext in extensions)
                    {
                        // The test is a case-insensitive suffix match against each supported
                        // extension. Directories and non-matching files are dropped, and the break
                        // stops one entry from being added twice.
                        if (entry.FileName.ToLower().EndsWith(ext.ToLower()))
                        {
                            ret.Add(entry);
                            break;
                        }
                    }
                }
            }

            // String.CompareTo compares names as text, not numerically, so page10.jpg sorts before
            // page2.jpg, and this order defines the page numbers.
            ret.Sort((a, b) => a.FileName.CompareTo(b.FileName));

            return ret;
        }       

        /// <summary>
        /// GetImage
        /// </summary>
        /// <param name="pagenumber">ページ番号</param>
        /// <returns>BitmapContainer型</returns>
        public override BitmapContainer GetImage(int pagenumber)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                ZipEntry entry = this.Entries[pagenumber];
               
                lock (this.syncObject)
                {
                    MemoryStream stream = new MemoryStream();
                    entry.Extract(stream);
                    stream.Position = 0;
                    Bitmap result = new Bitmap(stream);
                    stream = null;
                    GC.Collect();
                    if (this.Filter != null)
                    {
                        var filterParams = new List<FilterParam>
                        {
                            new FilterParam { Image = result, ChainParam = new FilterChainParam() }
                        };

                        this.Filter.GetImage(filterParams);
                        // A filter may replace the image in the entry. If it does, the original
                        // bitmap is disposed and the replacement is returned; otherwise the
                        // decoded bitmap itself is returned.
                        if (result != filterParams[0].Image)
                        {
                            result.Dispose();
                            result = null;
                            result = filterParams[0].Image;
                        }
                    }

                    var ret = new BitmapContainer
                    {
                        Image = result, 
                        HorizonalResolution = result.HorizontalResolution, 
                        VerticalResolution = result.VerticalResolution
                    };

                    return ret;
                }
            }
            catch (Exception exp)
            {
                // Every failure, including an index outside Entries, undecodable image data or a
                // filter error, is rethrown as ApplicationException carrying the localized message
                // and the inner message text.
                throw new ApplicationException(Resources.ZipSourceReadError + "\n\n" + exp.Message);
            }
            finally
            {
                sw.Stop();
                // Because Elapsed is recorded in finally, it covers extraction, decoding and
                // filtering even when the call fails.
                this.Elapsed = sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// クローズ
        /// </summary>
        /// <returns>bool型</returns>
        public override bool Close()
        {
            this.zip.Dispose();

            this.IsOpenValue = false;
            
            return true;
        }

        /// <summary>
        /// GetName
        /// </summary>
        /// <param name="pagenumber">ページ番号</param>
        /// <returns>string型</returns>
        public override string GetName(int pagenumber)
        {
            // Enable is the open flag, so calling this before Open, or with an index at or past
            // MaxPages, throws ArgumentOutOfRangeException.
            if (!Enable || MaxPages <= pagenumber)
            {
                throw new System.ArgumentOutOfRangeException(
                       Resources.PageNotFound + "\n\n" + pagenumber.ToString());
            }

            // The name is the archive name, a dash, the 1-based page number formatted against
            // MaxPages, then the archive's extension. For example, book.zip with index 0 gives
            // "book-", then the formatted 1, then ".zip".
            return string.Format(
                "{0}-{1}{2}",
                Path.GetFileNameWithoutExtension(this.Source),
                Imaging.GetFormattedPageNumber(this.MaxPages, (pagenumber + 1)),
                Path.GetExtension(this.Source));
        }
    }
}
