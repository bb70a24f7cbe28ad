/*
 * Serves the supported image files of one folder as numbered pages. Source holds the folder path,
 * set by GetSourceByUI or directly. Open lists, filters and sorts that folder's files into Files;
 * MaxPages, GetName and GetImage then index this array from 0, and Close empties it again.
 * GetImage returns a copy of each image with no palette, passed through the Filter chain, and
 * records how long it took in Elapsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using SybeVo;
using PDFDiet.Filter;

namespace PDFDiet.Source
{
    /// <summary>
    /// フォルダ下の画像ファイルを扱うソースクラス
    /// </summary>
    public class FolderSource : SourceBase
    {
        /// <summary>
        /// ソース名
        /// </summary>
        public override string Name
        {
            get
            {
                return @"FolderSource";
            }
        }

        /// <summary>
        /// 有効かどうか
        /// </summary>
        public override bool Enable
        {
            // True only when Files has entries, so it stays false until Open finds at least one
            // supported file.
            get
            {
                if (Files == null || Files.Length <= 0)
                {
                    return false;

                }
                return true;
            }
        }

        /// <summary>
        /// ファイル一覧
        /// </summary>
        public string[] Files;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FolderSource()
            : base()
        {
            // Files starts as an empty array rather than null, so MaxPages returns 0 before Open.
            Files = new string[] { };
            Filter = new FilterList();
        }

        /// <summary>
        /// UIから入力対象を取得する
        /// </summary>
        /// <returns>成否</returns>
        public override bool GetSourceByUI()
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() != DialogResult.OK) { return false; }
            Source = dialog.SelectedPath;
            return true;
        }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // MemberwiseClone alone would share Files and Filter with the original, so both are
            // cloned to keep the copy independent.
            FolderSource clone = (FolderSource)MemberwiseClone();
            clone.Files =(string[]) Files.Clone();
            clone.Filter = (FilterList)this.Filter.Clone();
            return clone;
        }

        /// <summary>
        /// オープン
        /// </summary>
        public override bool Open()
        {
            // A null Source fails this check as well, since Directory.Exists returns false for
            // null.
            if(String.Empty.Equals(this.Source)||!Directory.Exists(this.Source))
            {
                throw new System.ArgumentException(PDFDietLibrary.Properties.Resources.FolderNotFound);
            }

            //ファイル一覧を取得
            Files = System.IO.Directory.GetFiles(this.Source);
            //画像ファイルのみ抽出
            Files = ClearInvalidFile(Files);
            //ファイルソート
            Array.Sort(Files);

            IsOpenValue = true;
            return true;
        }

        /// <summary>
        /// 無効ファイルを取り除く
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public static string[] ClearInvalidFile(string[] files)
        {
            List<string> ret = new List<string>();
            // Matching is a case-insensitive suffix test against each supported extension, so
            // PAGE.JPG matches .jpg; there is no break after a match, so a name is added once for
            // each extension it matches.
            string[] extensions = Imaging.GetSupportedExtentions();
            foreach (string file in files)
            {
                foreach (string extension in extensions)
                {
                    if (file.ToLower().EndsWith(extension.ToLower()))
                    {
                        ret.Add(file);
                    }
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// 指定ページの画像を取得する
        /// </summary>
        /// <param name="pagenumber">ページ番号（0オリジン)</param>
        /// <returns>画像</returns> 
        public override BitmapContainer GetImage(int pagenumber)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                // Only the upper bound is checked; a negative pagenumber fails at the array access
                // with the runtime's index exception instead.
                if (Files == null || Files.Length <= pagenumber)
                {
                    throw new System.ArgumentOutOfRangeException(PDFDietLibrary.Properties.Resources.SourceInvalidPageRange);
                }
                string file = Files[pagenumber];
                if (!File.Exists(file))
                {
                    throw new System.IO.FileNotFoundException(PDFDietLibrary.Properties.Resources.FileNotFound +"\n\n" + file);
                }
                //画像取得
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(file);
                // 複製して復帰
                System.Drawing.Bitmap result = new System.Drawing.Bitmap(bitmap);
                // Copying into a new Bitmap lets the file-backed one be disposed at once, which
                // releases the file; the copy does not keep the source resolution, so it is
                // reapplied when both values are positive.
                if (bitmap.HorizontalResolution > 0 && bitmap.VerticalResolution > 0)
                    result.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                bitmap.Dispose();
                // Indexed-palette images are redrawn as 24-bit RGB so callers never receive a
                // palette bitmap, and the palette copy is disposed after conversion.
                if( (result.PixelFormat & (System.Drawing.Imaging.PixelFormat.Indexed)) == (System.Drawing.Imaging.PixelFormat.Indexed)){
                        System.Drawing.Bitmap indexed = result;
                        result= result.Clone(new System.Drawing.Rectangle(0, 0, result.Width, result.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        indexed.Dispose();
                    }

                // The filter chain takes a one-item list and may replace its Image; when it does,
                // the pre-filter bitmap is disposed so only the returned one stays alive.
                if (Filter != null)
                {
                    //画像変換
                    List<FilterParam> p=new List<FilterParam>(){
                        new FilterParam(){
                    Image=result,
                    ChainParam=new FilterChainParam()
                    }};
                    //チェイン処理
                    Filter.GetImage(p);
                    if (result != p[0].Image)
                    {
                        result.Dispose();
                        result = p[0].Image;
                    }
                }
                return new BitmapContainer()
                {
                    Image = result,
                    Filename = file,
                    HorizonalResolution = result.HorizontalResolution,
                    VerticalResolution = result.VerticalResolution
                };

            }
            finally
            {
                // Elapsed is set in finally, so it also records the time of a call that threw.
                sw.Stop();
                Elapsed = sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// クローズ
        /// </summary>
        public override bool Close()
        {
            // Resetting to an empty array keeps MaxPages and Enable usable after Close.
            Files = new string[] { };
            IsOpenValue = false;
            return true;
        }

        /// <summary>
        /// 有効ページ数
        /// </summary>
        public override int MaxPages
        {
            get { return Files.Length; }
        }

        /// <summary>
        /// オープン状態
        /// </summary>
        public override bool IsOpen
        {
            get { return IsOpenValue; }
        }
        /// <summary>
        /// Is Open
        /// </summary>
        private bool IsOpenValue;

        /// <summary>
        /// 指定ページのファイル名を取得する
        /// </summary>
        /// <param name="pagenumber">ページ数</param>
        /// <returns>ファイル名</returns>
        public override string GetName(int pagenumber)
        {
            // Returns an empty string, without throwing, for an empty list or for an index at or
            // past the end.
            if (Files == null || Files.Length < 1 || Files.Length<=pagenumber)
            {
                new ArgumentOutOfRangeException(PDFDietLibrary.Properties.Resources.PageNotFound + "\n\n" + pagenumber);
                return "";
            }
            return Files[pagenumber];
        }
    }
}
