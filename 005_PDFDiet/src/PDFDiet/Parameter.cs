/*
 * Holds every option for one conversion job as a data contract: the input path, output format,
 * reader device and page direction, plus the switches and values for each image stage. The stages
 * are splitting, rotation, margin compression with nombre removal, binarisation and erosion,
 * scaling, page combining, gamma, unsharp mask and underline. The constructor fills defaults
 * through InitializeParam and then InitializeFilterParam, and CheckEmptyData restores defaults for
 * values that arrive as zero, null, empty or None. Several Enable flags are not stored but
 * computed from a direction or rotation value. The chosen reader is kept only as DocReaderName and
 * looked up in the unsaved DocReaders list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PDFDiet.Filter;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;

namespace PDFDiet
{
    /// <summary>
    /// The contract name and empty namespace fix the XML names used when a Parameter is saved or
    /// loaded; only members marked DataMember are written.
    /// </summary>
    [DataContract(Name = "Parameter", Namespace="")]
    public class Parameter
    {
        #region static value
        public static readonly string OutputFileSuffix = "-converted";
        /// <summary>
        /// Fallback device name used by InitializeParam, and by CheckEmptyData when DocReaderName
        /// is null or empty. It resolves to a real reader only when DocReaders holds one with
        /// exactly this Name.
        /// </summary>
        public static readonly string defaultReaderName = "Sony Reader";
        #endregion

        #region private property

        #region Input/Output

        [DataMember(Name = "SelectedPath")]
        public string SelectedPath { get; set; }

        [DataMember(Name = "BookMakerType")]
        public BookMakerType BookMakerType { get; set; }

        [DataMember(Name = "OutputType")]
        public OutputType OutputType { get; set; }

        /// <summary>
        /// The selected reader is stored only by this name; SelectedDocReader and
        /// SetSelectedDocReader read and write it.
        /// </summary>
        [DataMember(Name = "DocReaderName")]
        public string DocReaderName { get; set; }

        [DataMember(Name = "Producer")]
        public string Producer { get; set; }

        [DataMember(Name = "Creator")]
        public string Creator { get; set; }

        /// <summary>
        /// Stored as an enum; InternalImageQualityValue turns it into a number.
        /// </summary>
        [DataMember(Name = "InternalImageQuality")]
        public InternalImageQuality InternalImageQuality { get; set; }

        [DataMember(Name = "OutputAnalyzeData")]
        public bool OutputAnalyzeData { get; set; }
        # endregion

        #region Output Epub/Mobi

        /// <summary>
        /// ページ送りの方向
        /// </summary>
        [DataMember(Name="PageProgressionDirection")]
        public PageProgressionDirection PageProgressionDirection { get; set; }

        /// <summary>
        /// ブックマークの章題名先頭に連番をつける
        /// </summary>
        [DataMember(Name = "VisibleBookmarkTitleNumber")]
        public bool VisibleBookmarkTitleNumber { get; set; }

        #endregion

        #region Filter

        /// <summary>
        /// 先頭ページのみ縮小フィルタ処理をする
        /// </summary>
        [DataMember(Name = "FirstPageOnlyScaleFiltered")]
        public bool FirstPageOnlyScaleFiltered { get; set; }

        /// <summary>
        /// フィルタ処理をメモリ上で行う
        /// </summary>
        [DataMember(Name = "FilterOnMemory")]
        public bool FilterOnMemory { get; set; }

        /// <summary>
        /// 最大プロセス
        /// </summary>
        [DataMember(Name="MaxProcess")]
        public int MaxProcess { get; set; }


        /// <summary>
        /// マルチタスク
        /// </summary>
        [DataMember(Name="EnableMultiThread")]
        public bool EnableMultiThread { get; set; }

        /// <summary>
        /// 白紙ページを削除する
        /// </summary>
        [DataMember(Name = "RemoveWhitePage")]
        public bool RemoveWhitePage { get; set; }

        /// <summary>
        /// 目次を作成する
        /// </summary>
        [DataMember(Name = "OpenContents")]
        public bool OpenContents { get; set; }

        /// <summary>
        /// 画像を縮小する
        /// </summary>
        [DataMember(Name = "IsScaleImage")]
        public bool IsScaleImage { get; set; }


        #region Split Image

        /// <summary>
        /// 画像分割が有効か
        /// </summary>
        [IgnoreDataMember]
        public bool EnableSplitImageFilter { get { return SplitImageDirection != SplitDirection.None; } }

        /// <summary>
        /// 画像分割方向
        /// </summary>
        [DataMember(Name = "SplitImageDirection")]
        public SplitDirection SplitImageDirection { get; set; }

        /// <summary>
        /// 画像分割ページの順番タイプ
        /// </summary>
        [DataMember(Name = "SplitImagePageOrder")]
        public SplitPageOrder SplitImagePageOrder { get; set; }

        /// <summary>
        /// 画像分割ページマージン
        /// </summary>
        [DataMember(Name = "SplitImageMargin")]
        public float SplitImageMargin { get; set; }
        #endregion

        #region Pre Rotate Image

        /// <summary>
        /// Computed, not stored: any PreRotateFlipType other than RotateNoneFlipNone turns the
        /// rotate step on, so setting the rotation is the only switch.
        /// </summary>
        [IgnoreDataMember]
        public bool EnablePreRotateFilter { get { return PreRotateFlipType != RotateFlipType.RotateNoneFlipNone; } }

        /// <summary>
        /// 画像回転
        /// </summary>
        [DataMember(Name = "PreRotateFlipType")]
        public RotateFlipType PreRotateFlipType { get; set; }

        #endregion

        #region Post Split Image

        /// <summary>
        /// 画像分割が有効か
        /// </summary>
        [IgnoreDataMember]
        public bool EnablePostSplitImageFilter { get { return PostSplitImageDirection != SplitDirection.None; } }

        /// <summary>
        /// 画像分割方向
        /// </summary>
        [DataMember(Name = "PostSplitImageDirection")]
        public SplitDirection PostSplitImageDirection { get; set; }

        /// <summary>
        /// 画像分割ページの順番タイプ
        /// </summary>
        [DataMember(Name = "PostSplitImagePageOrder")]
        public SplitPageOrder PostSplitImagePageOrder { get; set; }

        /// <summary>
        /// 画像分割ページマージン
        /// </summary>
        [DataMember(Name = "PostSplitImageMargin")]
        public float PostSplitImageMargin { get; set; }

        #endregion

        #region Compress

        /// <summary>
        /// 横方向の最大圧縮率
        /// </summary>
        [DataMember(Name="CompressXCountMax")]
        public int CompressXCountMax { get; set;}

        /// <summary>
        /// 横方向の圧縮刻み
        /// </summary>
        [DataMember(Name="CompressXStep")]
        public int CompressXStep { get; set;}

        /// <summary>
        /// 縦方向の最大圧縮率
        /// </summary>
        [DataMember(Name = "CompressYCountMax")]
        public int CompressYCountMax { get; set; }

        /// <summary>
        /// 縦方向の圧縮刻み
        /// </summary>
        [DataMember(Name = "CompressYStep")]
        public int CompressYStep { get; set; }

        /// <summary>
        /// 圧縮する方向
        /// </summary>
        [DataMember(Name="Direction")]
        public CompressDirection Direction { get; set; }

        /// <summary>
        /// 非最大抑制処理を行う
        /// </summary>
        [DataMember(Name="nonmax", IsRequired=false)]
        public bool nonmax { get; set; }

        /// <summary>
        /// 固定閾値
        /// </summary>
        [DataMember(Name="threshold")]
        public int threshold { get; set; }

        #region Nombre
        /// <summary>
        /// ノンブル除外
        /// </summary>
        [DataMember(Name = "RemoveNombre")]
        public bool RemoveNombre { get; set; }

        /// <summary>
        /// ノンブルのオフセット閾値の基準 % 
        /// </summary>
        [DataMember(Name = "NombreOffsetThresholdPer")]
        public int NombreOffsetThresholdPer { get; set; }

        /// <summary>
        /// ノンブル除外の閾値
        /// </summary>
        [DataMember(Name = "NombreRemoveThreshold")]
        public double NombreRemoveThreshold { get; set; }
        #endregion

        /// <summary>
        /// 余白除去を適用する
        /// </summary>
        [DataMember(Name = "EnableCompressFilter")]
        public bool EnableCompressFilter { get; set; }

        /// <summary>
        /// 余白部分の置き換え色
        /// </summary>
        [DataMember(Name="MarginBackgroundColor")]
        public Color MarginBackgroundColor { get; set; }

        /// <summary>
        /// 余白部分の色を強制的に変更する
        /// </summary>
        [DataMember(Name="MarginBackgroundForce")]
        public bool MarginBackgroundForce { get; set; }

        /// <summary>
        /// 圧縮時の余白部分の増減値X 
        /// </summary>
        [DataMember(Name = "MarginXPixel")]
        public int MarginXPixel { get; set; }

        /// <summary>
        /// 圧縮時の余白部分の増減値Y
        /// </summary>
        [DataMember(Name = "MarginYPixel")]
        public int MarginYPixel { get; set; }

        /// <summary>
        /// 余白除去処理
        /// </summary>
        [DataMember(Name="CompressType")]
        public CompressType CompressType { get; set; }

        #endregion


        #region PreBinary Filter

        /// <summary>
        /// 二値化処理をする
        /// </summary>
        [DataMember(Name="EnableBinaryFilter")]
        public bool EnableBinaryFilter { get; set; }

        /// <summary>
        /// グレースケール化する
        /// </summary>
        [DataMember(Name = "Grayscale")]
        public bool Grayscale { get; set; }

        [DataMember(Name="Adaptive")]
        public bool Adaptive { get; set; }

        /// <summary>
        /// 反転する
        /// </summary>
        [DataMember(Name="Inverse")]
        public bool Inverse { get; set; }

        /// <summary>
        /// 収縮処理をする
        /// </summary>
        [DataMember(Name="EnableErodeFilter")]
        public bool EnableErodeFilter { get; set; }

        /// <summary>
        /// 収縮処理の繰り返し回数
        /// </summary>
        [DataMember(Name="Iteration")]
        public int Iteration { get; set; }

        #endregion

        #region Scale Imae Filter

        /// <summary>
        /// 画像を縮小する
        /// </summary>
        [DataMember(Name="EnableScaleImageFilter")]
        public bool EnableScaleImageFilter { get; set; }

        /// <summary>
        /// 補完モード
        /// </summary>
        [DataMember(Name = "InterpolationMode")]
        public InterpolationMode InterpolationMode { get; set; }


        /// <summary>
        /// 縮小時の余白
        /// </summary>
        [DataMember(Name = "ScaleMargin")]
        public int ScaleMargin { get; set; }

        #endregion

        #region Combine page

        /// <summary>
        /// 画像結合方向
        /// </summary>
        [DataMember(Name = "CombineDirection")]
        public CombineDirection CombineDirection { get; set; }

        /// <summary>
        /// 画像回転
        /// </summary>
        [DataMember(Name = "RotateFlipType")]
        public RotateFlipType RotateFlipType { get; set; }

        /// <summary>
        /// 画像結合ページの順番タイプ
        /// </summary>
        [DataMember(Name = "CombinePageOrder")]
        public CombinePageOrder CombinePageOrder { get; set; }

        /// <summary>
        /// 画像結合が有効か
        /// </summary>
        [IgnoreDataMember]
        public bool EnableCombinePage { get { return CombineDirection != CombineDirection.None; } }

        #endregion

        #region GammaCorrection Filter

        /// <summary>
        /// ガンマ補正を有効にする
        /// </summary>
        [DataMember(Name="EnableGammaCorrectionFilter")]
        public bool EnableGammaCorrectionFilter { get; set; }

        /// <summary>
        /// ガンマ補正値
        /// </summary>
        [DataMember(Name = "Gamma")]
        public double Gamma { get; set; }

        #endregion

        #region Unsharp Mask Filter

        /// <summary>
        /// アンシャープ・マスクを有効にする
        /// </summary>
        [DataMember(Name = "EnableUnsharpMaskFilter")]
        public bool EnableUnsharpMaskFilter { get; set; }

        /// <summary>
        /// アンシャープ・マスクの強度（デフォルト1.0）
        /// </summary>
        [DataMember(Name = "UnsharpK")]
        public float UnsharpK { get; set; }

        /// <summary>
        /// アンシャープ・マスクのぼかしのサイズ（デフォルトは3）
        /// </summary>
        [DataMember(Name = "UnsharpSize")]
        public int UnsharpSize { get; set; }

        #endregion

        #region Add underline Filter
        /// <summary>
        /// 下線の追加を有効にする
        /// </summary>
        [DataMember(Name = "EnableAddUnderlineFilter")]
        public bool EnableAddUnderlineFilter { get; set; }

        #endregion

        #endregion

        #endregion


        #region property

        /// <summary>
        /// 内包するDocReader
        /// </summary>
        [IgnoreDataMember]
        public List<DocReader> DocReaders;

        /// <summary>
        /// 現在選択している内包するDocReaderのインデックスを返します
        /// </summary>
        public int GetSelectedDocReaderIndex()
        {
            // Returns -1 when there are no readers to search, and also when no entry's Name
            // matches.
            if (DocReaders == null || DocReaders.Count < 1) return -1;

            int index = 0;
            // The loop counts null entries too, so the returned value is a valid position in
            // DocReaders. Matching is ordinal and case-sensitive, and the first of several readers
            // with the same Name wins.
            foreach(var l in DocReaders)
            {
                if (l == null) { index++; continue; }

                if(DocReaderName.Equals(l.Name)) return index;

                index++;
            }

            return -1;

        }
        /// <summary>
        /// 現在選択しているデバイスを返します
        /// </summary>
        public DocReader SelectedDocReader
        {
            get
            {
                // With no match, a new DocReader is returned on each read. It is not added to
                // DocReaders, so changes made to it are not kept.
                int index = GetSelectedDocReaderIndex();
                if (index >= 0) return DocReaders[index];

                return new DocReader();
            }
            set
            {
                // The setter records only the reader's Name, so the selection survives
                // serialization through DocReaderName while DocReaders itself is not saved.
                SetSelectedDocReader(value);
            }
        }


        /// <summary>
        /// InternalImageQualityの数値表現
        /// </summary>
        [IgnoreDataMember]
        public int InternalImageQualityValue
        {
            get
            {
                // Maps the quality choice to a number: Low gives 30, Medium gives 50, and every
                // other value, including High_Default, gives 75.
                switch (InternalImageQuality)
                {
                    case PDFDiet.InternalImageQuality.Low:
                        return 30;

                    case PDFDiet.InternalImageQuality.Medium:
                        return 50;

                    default:
                        return 75;
                }
            }
        }
        #endregion

        #region Constructor
        public Parameter()
        {
            // Both initialisers set PageProgressionDirection to RTL, and the other members are
            // split between them, so either one can be rerun alone without touching the other's
            // group.
            InitializeParam();
            InitializeFilterParam();
        }
        #endregion

        #region method
        /// <summary>
        /// Resets job identity and run settings: an empty SelectedPath, BookMakerType PDF,
        /// OutputType Same, the default reader, Producer and Creator metadata, and the process
        /// settings.
        /// </summary>
        public void InitializeParam()
        {
            // Creator is built from the entry assembly as its name, a space and its version
            // string.
            var assembly = Assembly.GetEntryAssembly();
            var assemblyName = assembly.GetName();
            string ver = string.Format("{0} {1}", assemblyName.Name, assemblyName.Version.ToString());

            SelectedPath = "";
            BookMakerType = PDFDiet.BookMakerType.PDF;
            OutputType = PDFDiet.OutputType.Same;
            this.DocReaderName = defaultReaderName;
            this.Producer = "iTextSharp 5.0.5 (c) 1T3XT BVBA";
            this.Creator = ver;
            this.PageProgressionDirection = PageProgressionDirection.RTL;

            this.FilterOnMemory = false;
            this.MaxProcess = 2;
            this.EnableMultiThread = true;
        }

        /// <summary>
        /// Resets the output and filter options only. SelectedPath, the book and output types, the
        /// reader name, Producer, Creator and the process settings keep their values, so this can
        /// restore filter defaults without losing the job's input and device.
        /// </summary>
        public void InitializeFilterParam()
        {
            this.OpenContents = true;
            this.RemoveWhitePage = false;
            this.InternalImageQuality = InternalImageQuality.High_Default;
            this.OutputAnalyzeData = false;

            this.PageProgressionDirection = PageProgressionDirection.RTL;
            this.VisibleBookmarkTitleNumber = false;
            this.FirstPageOnlyScaleFiltered = true;

            #region Image filter initialize

            this.PreRotateFlipType = RotateFlipType.RotateNoneFlipNone;

            #region Pre Split Direction
            // Both split stages default to None, so EnableSplitImageFilter and
            // EnablePostSplitImageFilter start false, while their order and margin are still set
            // for when a direction is chosen.
            this.SplitImageDirection = SplitDirection.None;
            this.SplitImagePageOrder = SplitPageOrder.L2R;
            this.SplitImageMargin = 1.0f;
            #endregion

            #region Post Split Direction
            this.PostSplitImageDirection = SplitDirection.None;
            this.PostSplitImagePageOrder = SplitPageOrder.L2R;
            this.PostSplitImageMargin = 1.0f;
            #endregion
            // These compression defaults are the same numbers CheckEmptyData restores when a
            // loaded value is zero: a maximum of 20 in steps of 1 on each axis, and threshold 30.
            this.CompressXCountMax = 20;
            this.CompressXStep = 1;
            this.CompressYCountMax = 20;
            this.CompressYStep = 1;
            this.Direction = CompressDirection.OnlyCompressY;
            this.nonmax = true;
            this.threshold = 30;

            #region Nombre
            // Nombre removal starts on, with a 4 percent offset and a 0.8 removal threshold, again
            // matching what CheckEmptyData restores.
            this.RemoveNombre = true;
            this.NombreOffsetThresholdPer = 4;
            this.NombreRemoveThreshold = 0.8;
            #endregion

            this.EnableCompressFilter = true;
            // FromArgb with three arguments gives alpha 255, so the default margin colour is
            // opaque white.
            this.MarginBackgroundColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.MarginBackgroundForce = false;
            this.MarginXPixel = 10;
            this.MarginYPixel = 10;
            this.CompressType = CompressType.RemoveWhiteSpace;

            //図形処理の初期値はここから
            this.EnableBinaryFilter = true;
            this.Grayscale = true;
            this.Adaptive = false;
            this.Inverse = false;
            this.EnableErodeFilter = true;
            this.Iteration = 1;
            //ここまで

            this.EnableScaleImageFilter = true;
            this.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            this.ScaleMargin = 10;
            // CombineDirection None leaves EnableCombinePage false until a direction is picked.
            this.CombineDirection = PDFDiet.Filter.CombineDirection.None;
            this.CombinePageOrder = CombinePageOrder.L2R;
            this.RotateFlipType = System.Drawing.RotateFlipType.RotateNoneFlipNone;

            this.EnableGammaCorrectionFilter = false;
            this.Gamma = 1.0;

            this.EnableUnsharpMaskFilter = true;
            this.UnsharpK = 1.0f;
            this.UnsharpSize = 3;

            this.EnableAddUnderlineFilter = false;
            #endregion
        }

        /// <summary>
        /// 自身のコピーを出力します。
        /// </summary>
        public Parameter Clone()
        {
            // MemberwiseClone is shallow. Value members and strings are copied, but the clone
            // shares the same DocReaders list object, so adding or removing readers through one is
            // seen by the other.
            return this.MemberwiseClone() as Parameter;
        }

        /// <summary>
        /// 空のデータを確認し初期値をセットします。
        /// </summary>
        public void CheckEmptyData()
        {
            // Zero is treated as a value missing from loaded data and is replaced by the
            // InitializeFilterParam default, so a stored 0 does not survive; for example,
            // threshold 0 becomes 30 while threshold 12 is kept. Booleans, Gamma, the margins and
            // the other fields are not repaired here.
            CompressXCountMax = CompressXCountMax == 0 ? 20 : CompressXCountMax;
            CompressXStep = CompressXStep == 0 ? 1 : CompressXStep;
            CompressYCountMax = CompressYCountMax == 0 ? 20 : CompressYCountMax;
            CompressYStep = CompressYStep == 0 ? 1 : CompressYStep;
            threshold = threshold == 0 ? 30 : threshold;

            NombreOffsetThresholdPer = NombreOffsetThresholdPer == 0 ? 4 : NombreOffsetThresholdPer;
            // This is an exact comparison on a double, so only a value of exactly 0.0 is replaced
            // by 0.8.
            NombreRemoveThreshold = NombreRemoveThreshold == 0 ? 0.8 : NombreRemoveThreshold;

            // None for BookMakerType or OutputType is handled the same way and replaced by PDF and
            // Same.
            if (BookMakerType == PDFDiet.BookMakerType.None)
            {
                BookMakerType = PDFDiet.BookMakerType.PDF;
            }

            if (OutputType == OutputType.None)
            {
                OutputType = PDFDiet.OutputType.Same;
            }

            if (string.IsNullOrEmpty(DocReaderName))
            {
                DocReaderName = defaultReaderName;
            }
        }

        /// <summary>
        /// 不足しているテンプレートのパスを返します（すべて揃っている場合は空文字）
        /// </summary>
        public string HasTemplateFiles()
        {
            // Only Mobi and ePub need templates; any other BookMakerType returns an empty string
            // at once.
            switch (BookMakerType)
            {
                case PDFDiet.BookMakerType.Mobi:
                    {
                        string folder = System.IO.Path.Combine(SybeVo.Data.LocalSettings.GetTemplatePath, "mobi");
                        string[] filenames = new string[] { "content.xhtml", "toc.xhtml", "style.css", "toc.ncx", "metadata.opf", "metadata-wtoc.opf" };

                        // The template folder itself is checked first, and its path is returned
                        // when it is missing.
                        if (!System.IO.Directory.Exists(folder)) return folder;


                        // Files are checked in the listed order and the first missing one is
                        // returned, so one call reports at most one gap. For example, if only
                        // style.css is absent, the result is the template path plus
                        // mobi\style.css.
                        foreach (string filename in filenames)
                        {
                            string path = System.IO.Path.Combine(folder, filename);
                            if (!System.IO.File.Exists(path)) return path;
                        }

                        return "";
                    }

                case PDFDiet.BookMakerType.ePub:
                    {
                        string folder = System.IO.Path.Combine(SybeVo.Data.LocalSettings.GetTemplatePath, "epub");
                        // ePub needs the same first four files as Mobi, epub.opf in place of the
                        // two metadata files, and container.xml and mimetype, seven files in all.
                        string[] filenames = new string[] { "content.xhtml", "toc.xhtml", "style.css", "toc.ncx", "epub.opf", "container.xml", "mimetype" };

                        if (!System.IO.Directory.Exists(folder)) return folder;

                        foreach (string filename in filenames)
                        {
                            string path = System.IO.Path.Combine(folder, filename);
                            if (!System.IO.File.Exists(path)) return path;
                        }

                        return "";
                    }

                default:
                    return "";
            }
        }


        /// <summary>
        /// 選択しているドキュメントリーダーをセットします
        /// </summary>
        /// <param name="r"></param>
        public void SetSelectedDocReader(DocReader r)
        {
            // A null reader is ignored and the previous DocReaderName stays. The name is stored
            // without checking that the reader is in DocReaders.
            if (r == null) return;

            this.DocReaderName = r.Name;
        }
        #endregion

    }

}
