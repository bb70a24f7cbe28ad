namespace PDFDietLibrary.Properties
{
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///   このクラスが使用するキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PDFDietLibrary.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        /// <summary>
        ///   厳密に型付けされたこのリソース クラスを使用して、すべてのリソース検索の
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }

            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   明瞭化処理(ブラシ)・標準の指数を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string BinaryImageFilterParamItemsName01
        {
            get
            {
                return ResourceManager.GetString("BinaryImageFilterParamItemsName01", resourceCulture);
            }
        }

        /// <summary>
        ///   エロージョン（白潰れ）処理・標準の指数を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string BinaryImageFilterParamItemsName02
        {
            get
            {
                return ResourceManager.GetString("BinaryImageFilterParamItemsName02", resourceCulture);
            }
        }

        /// <summary>
        ///   明瞭化処理（ブラシ）を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string BinaryImageFilterParamItemsName03
        {
            get
            {
                return ResourceManager.GetString("BinaryImageFilterParamItemsName03", resourceCulture);
            }
        }

        /// <summary>
        ///   エロージョン（白潰れ）処理を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string BinaryImageFilterParamItemsName04
        {
            get
            {
                return ResourceManager.GetString("BinaryImageFilterParamItemsName04", resourceCulture);
            }
        }

        /// <summary>
        ///   ローカライズされていない文字列を検索します。
        /// </summary>
        public static string BinaryImageFilterParamItemsName05
        {
            get
            {
                return ResourceManager.GetString("BinaryImageFilterParamItemsName05", resourceCulture);
            }
        }

        /// <summary>
        ///   一時フォルダの削除に失敗した を検索します。
        /// </summary>
        public static string BookMakerDeleteTempFolderError
        {
            get
            {
                return ResourceManager.GetString("BookMakerDeleteTempFolderError", resourceCulture);
            }
        }

        /// <summary>
        /// テンプレートのロードに失敗したを検索します。
        /// </summary>
        public static string BookMakerLoadTemplateError
        {
            get
            {
                return ResourceManager.GetString("BookMakerLoadTemplateError", resourceCulture);
            }
        }

        /// <summary>
        ///   メタファイルの作成に失敗したを検索します。
        /// </summary>
        public static string BookMakerMakeMetafileError
        {
            get
            {
                return ResourceManager.GetString("BookMakerMakeMetafileError", resourceCulture);
            }
        }

        /// <summary>
        ///   Makencx.exe が異常終了したを検索します。
        /// </summary>
        public static string BookMakerMakencxError
        {
            get
            {
                return ResourceManager.GetString("BookMakerMakencxError", resourceCulture);
            }
        }

        /// <summary>
        ///   一時フォルダの作成に失敗した を検索します。
        /// </summary>
        public static string BookMakerMakeTempFolderError
        {
            get
            {
                return ResourceManager.GetString("BookMakerMakeTempFolderError", resourceCulture);
            }
        }

        /// <summary>
        ///   ページの読み込みに失敗したを検索します。
        /// </summary>
        public static string BookMakerReadSourceFileError
        {
            get
            {
                return ResourceManager.GetString("BookMakerReadSourceFileError", resourceCulture);
            }
        }

        /// <summary>
        ///   枠線抜き取り処理・標準の指数を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string CompressFilterParamItemsName01
        {
            get
            {
                return ResourceManager.GetString("CompressFilterParamItemsName01", resourceCulture);
            }
        }

        /// <summary>
        ///   太さ補正処理・標準の指数を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string CompressFilterParamItemsName02
        {
            get
            {
                return ResourceManager.GetString("CompressFilterParamItemsName02", resourceCulture);
            }
        }

        /// <summary>
        ///   枠線抜き取り処理を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string CompressFilterParamItemsName03
        {
            get
            {
                return ResourceManager.GetString("CompressFilterParamItemsName03", resourceCulture);
            }
        }

        /// <summary>
        ///   太さ補正処理を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string CompressFilterParamItemsName04
        {
            get
            {
                return ResourceManager.GetString("CompressFilterParamItemsName04", resourceCulture);
            }
        }

        /// <summary>
        ///   枠線抜き取り処理・枠線抜取り処理の画像更正領域を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string CompressFilterParamItemsName05
        {
            get
            {
                return ResourceManager.GetString("CompressFilterParamItemsName05", resourceCulture);
            }
        }

        /// <summary>
        ///   'リーダー'が見つからない を検索します。
        /// </summary>
        public static string DeviceList_NotFound
        {
            get
            {
                return ResourceManager.GetString("DeviceList_NotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Container.xmlの作成に失敗したを検索します。
        /// </summary>
        public static string ePubMakerMakeContainerFileError
        {
            get
            {
                return ResourceManager.GetString("ePubMakerMakeContainerFileError", resourceCulture);
            }
        }

        /// <summary>
        /// Mimetypeの作成に失敗したを検索します。
        /// </summary>
        public static string ePubMakerMakeMimetypeError
        {
            get
            {
                return ResourceManager.GetString("ePubMakerMakeMimetypeError", resourceCulture);
            }
        }

        /// <summary>
        ///   標準スタイルシートの作成に失敗したを検索します。
        /// </summary>
        public static string ePubMakerMakeStyleSheetError
        {
            get
            {
                return ResourceManager.GetString("ePubMakerMakeStyleSheetError", resourceCulture);
            }
        }

        /// <summary>
        ///   EPUBをコンバートする を検索します。
        /// </summary>
        public static string ePubMakerProgressEventArgsText
        {
            get
            {
                return ResourceManager.GetString("ePubMakerProgressEventArgsText", resourceCulture);
            }
        }

        /// <summary>
        ///   EPUBコンバート を検索します。
        /// </summary>
        public static string ePubMakerProgressEventArgsTitle
        {
            get
            {
                return ResourceManager.GetString("ePubMakerProgressEventArgsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   目次 を検索します。
        /// </summary>
        public static string ePubMakerTOCTitle
        {
            get
            {
                return ResourceManager.GetString("ePubMakerTOCTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   ファイルフォーマットをコンバートする を検索します。
        /// </summary>
        public static string FileFormatConverterProgressEventArgsText
        {
            get
            {
                return ResourceManager.GetString("FileFormatConverterProgressEventArgsText", resourceCulture);
            }
        }

        /// <summary>
        ///   ファイルフォーマットコンバート を検索します。
        /// </summary>
        public static string FileFormatConverterProgressEventArgsTitle
        {
            get
            {
                return ResourceManager.GetString("FileFormatConverterProgressEventArgsTitle", resourceCulture);
            }
        }

        /// <summary>
        /// ファイルがが見つからない を検索します。
        /// </summary>
        public static string FileNotFound
        {
            get
            {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }

        /// <summary>
        /// フォルダが見つからない を検索します。
        /// </summary>
        public static string FolderNotFound
        {
            get
            {
                return ResourceManager.GetString("FolderNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   PDFページの画像化に失敗したを検索します。
        /// </summary>
        public static string GhostScriptConverterExtractPageError
        {
            get
            {
                return ResourceManager.GetString("GhostScriptConverterExtractPageError", resourceCulture);
            }
        }

        /// <summary>
        ///   PDFを抽出する を検索します。
        /// </summary>
        public static string GhostScriptConverterProgressEventArgsText
        {
            get
            {
                return ResourceManager.GetString("GhostScriptConverterProgressEventArgsText", resourceCulture);
            }
        }

        /// <summary>
        ///   PDF抽出 を検索します。
        /// </summary>
        public static string GhostScriptConverterProgressEventArgsTitle
        {
            get
            {
                return ResourceManager.GetString("GhostScriptConverterProgressEventArgsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Ghostscriptをチェックする を検索します。
        /// </summary>
        public static string GhostscriptDownloaderCheckGhostscriptText
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderCheckGhostscriptText", resourceCulture);
            }
        }

        /// <summary>
        ///   Ghostscriptチェック を検索します。
        /// </summary>
        public static string GhostscriptDownloaderCheckGhostscriptTitle
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderCheckGhostscriptTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Ghostscriptのコピーに失敗したを検索します。
        /// </summary>
        public static string GhostscriptDownloaderCopyError
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderCopyError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ghostscriptファイルの準備が完了したを検索します。
        /// </summary>
        public static string GhostscriptDownloaderCopyFinished
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderCopyFinished", resourceCulture);
            }
        }

        /// <summary>
        ///   ダウンロード済みファイルの削除に失敗したを検索します。
        /// </summary>
        public static string GhostscriptDownloaderDeleteDownloadedFileError
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderDeleteDownloadedFileError", resourceCulture);
            }
        }

        /// <summary>
        /// ダウンロード済みのzipファイルの削除に失敗したを検索します。
        /// </summary>
        public static string GhostscriptDownloaderDeleteDownloadedZipError
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderDeleteDownloadedZipError", resourceCulture);
            }
        }

        /// <summary>
        ///   ダウンロードファイルの削除に失敗したを検索します。
        /// </summary>
        public static string GhostscriptDownloaderDeleteFolderError
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderDeleteFolderError", resourceCulture);
            }
        }

        /// <summary>
        ///   ダウンロード異常を検索します。
        /// </summary>
        public static string GhostscriptDownloaderDownloadFaild
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderDownloadFaild", resourceCulture);
            }
        }

        /// <summary>
        ///   Ghostscriptのインストールに失敗したを検索します。
        /// </summary>
        public static string GhostscriptDownloaderExtractError
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderExtractError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ghostscriptを展開中 を検索します。
        /// </summary>
        public static string GhostscriptDownloaderExtractEventArgsText
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderExtractEventArgsText", resourceCulture);
            }
        }

        /// <summary>
        ///   Ghostscript展開 を検索します。
        /// </summary>
        public static string GhostscriptDownloaderExtractEventArgsTitle
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderExtractEventArgsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Ghostscriptをダウンロードする を検索します。
        /// </summary>
        public static string GhostscriptDownloaderProgressEventArgsText
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderProgressEventArgsText", resourceCulture);
            }
        }

        /// <summary>
        ///   Ghostscriptのダウンロード を検索します。
        /// </summary>
        public static string GhostscriptDownloaderProgressEventArgsTitle
        {
            get
            {
                return ResourceManager.GetString("GhostscriptDownloaderProgressEventArgsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   PDFを抽出中 を検索します。
        /// </summary>
        public static string iTextSharpConverterProgressEventArgsText
        {
            get
            {
                return ResourceManager.GetString("iTextSharpConverterProgressEventArgsText", resourceCulture);
            }
        }

        /// <summary>
        ///   PDF抽出中 を検索します。
        /// </summary>
        public static string iTextSharpConverterProgressEventArgsTitle
        {
            get
            {
                return ResourceManager.GetString("iTextSharpConverterProgressEventArgsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   画像フォルダ を検索します。
        /// </summary>
        public static string MessageBoxSelect
        {
            get
            {
                return ResourceManager.GetString("MessageBoxSelect", resourceCulture);
            }
        }

        /// <summary>
        ///   スタイルシートのコピーに失敗したを検索します。
        /// </summary>
        public static string MobiMakerCopyStylesheetError
        {
            get
            {
                return ResourceManager.GetString("MobiMakerCopyStylesheetError", resourceCulture);
            }
        }

        /// <summary>
        ///   TOC.htmlの作成に失敗したを検索します。
        /// </summary>
        public static string MobiMakerMakeTOCError
        {
            get
            {
                return ResourceManager.GetString("MobiMakerMakeTOCError", resourceCulture);
            }
        }

        /// <summary>
        ///   {1}の移動（ファイル名変更）に失敗したを検索します。
        /// </summary>
        public static string MobiMakerMoveMobiError
        {
            get
            {
                return ResourceManager.GetString("MobiMakerMoveMobiError", resourceCulture);
            }
        }

        /// <summary>
        ///   目次 を検索します。
        /// </summary>
        public static string MobiMakerTOCTitle
        {
            get
            {
                return ResourceManager.GetString("MobiMakerTOCTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   プレビューには、KindleGen相当の、Amazon提供のKindle Gen ver2 x64 ja-jp ダウンロードサイト（http://www.amazon.co.jp/gp/feature.html/ref=amb_link_361609382_1?ie=UTF8&amp;docId=1000729991&amp;pf_rd_m=AN1VRQENFRJN5&amp;pf_rd_s=center-3&amp;pf_rd_r=18CSASR1M8HSBP1CJ651&amp;pf_rd_t=1401&amp;pf_rd_p=370019067&amp;pf_rd_i=1000729991）からダウンロードによる解凍が必要です。ダウンロードして進めますか?（Yesボタンを押すとブラウザの起動が始まり、ダウンロード操作をガイドする説明書が起動します。説明書の内容に従ってください。開いたブラウザを一旦閉じ、ダウンロードが完了して解凍が済んだら、再度、me [klds-p] で始まる情報）を検索します。
        /// </summary>
        public static string MobiSinkKindleGenDownloadConfirm
        {
            get
            {
                return ResourceManager.GetString("MobiSinkKindleGenDownloadConfirm", resourceCulture);
            }
        }

        /// <summary>
        ///   プレビューには、KindleGen相当の、Amazon提供のKindle Gen ver2 x64 ja-jp ダウンロードサイト（http://www.amazon.co.jp/gp/feature.html/ref=amb_link_361609382_1?ie=UTF8&amp;docId=1000729991&amp;pf_rd_m=AN1VRQENFRJN5&amp;pf_rd_s=center-3&amp;pf_rd_r=18CSASR1M8HSBP1CJ651&amp;pf_rd_t=1401&amp;pf_rd_p=370019067&amp;pf_rd_i=1000729991）からダウンロードによる解凍が必要です。 を検索します。
        /// </summary>
        public static string MobiSinkKindleGenDownloadDescription
        {
            get
            {
                return ResourceManager.GetString("MobiSinkKindleGenDownloadDescription", resourceCulture);
            }
        }

        /// <summary>
        /// ページがが見つからない を検索します。
        /// </summary>
        public static string PageNotFound
        {
            get
            {
                return ResourceManager.GetString("PageNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   PDFを作成する を検索します。
        /// </summary>
        public static string PDFMakerProgressEventArgsText
        {
            get
            {
                return ResourceManager.GetString("PDFMakerProgressEventArgsText", resourceCulture);
            }
        }

        /// <summary>
        ///   PDF作成 を検索します。
        /// </summary>
        public static string PDFMakerProgressEventArgsTitle
        {
            get
            {
                return ResourceManager.GetString("PDFMakerProgressEventArgsTitle", resourceCulture);
            }
        }

        /// <summary>
        /// PDFファイル	*.pdf|*.pdf を検索します。
        /// </summary>
        public static string PDFSourceDialogDefaultExt
        {
            get
            {
                return ResourceManager.GetString("PDFSourceDialogDefaultExt", resourceCulture);
            }
        }

        /// <summary>
        /// PDFファイルを選択してください を検索します。
        /// </summary>
        public static string PDFSourceDialogFilename
        {
            get
            {
                return ResourceManager.GetString("PDFSourceDialogFilename", resourceCulture);
            }
        }

        /// <summary>
        /// *.pdf を検索します。
        /// </summary>
        public static string PDFSourceDialogFilter
        {
            get
            {
                return ResourceManager.GetString("PDFSourceDialogFilter", resourceCulture);
            }
        }

        /// <summary>
        /// PDFファイルの読み込みに失敗したを検索します。
        /// </summary>
        public static string PDFSourceReadError
        {
            get
            {
                return ResourceManager.GetString("PDFSourceReadError", resourceCulture);
            }
        }

        /// <summary>
        ///   処理中のため実行中止を検索します。
        /// </summary>
        public static string ProgressEventArgsTitle
        {
            get
            {
                return ResourceManager.GetString("ProgressEventArgsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   回転処理・標準の指数を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string RotateFilterParamItemsName01
        {
            get
            {
                return ResourceManager.GetString("RotateFilterParamItemsName01", resourceCulture);
            }
        }

        /// <summary>
        ///   回転処理・印刷面を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string RotateFilterParamItemsName02
        {
            get
            {
                return ResourceManager.GetString("RotateFilterParamItemsName02", resourceCulture);
            }
        }

        /// <summary>
        ///   回転処理を用いたローカライズされた文字列を検索します。
        /// </summary>
        public static string RotateFilterParamItemsName03
        {
            get
            {
                return ResourceManager.GetString("RotateFilterParamItemsName03", resourceCulture);
            }
        }

        /// <summary>
        ///   開始頁、終了頁の指定が不正です を検索します。
        /// </summary>
        public static string SourceInvalidPageRange
        {
            get
            {
                return ResourceManager.GetString("SourceInvalidPageRange", resourceCulture);
            }
        }

        /// <summary>
        ///   解析中 を検索します。
        /// </summary>
        public static string Status_Analyzing
        {
            get
            {
                return ResourceManager.GetString("Status_Analyzing", resourceCulture);
            }
        }

        /// <summary>
        ///   中止処理中 を検索します。
        /// </summary>
        public static string Status_Closing
        {
            get
            {
                return ResourceManager.GetString("Status_Closing", resourceCulture);
            }
        }

        /// <summary>
        ///   圧縮処理 を検索します。
        /// </summary>
        public static string Status_Compress
        {
            get
            {
                return ResourceManager.GetString("Status_Compress", resourceCulture);
            }
        }

        /// <summary>
        ///   コンバート中 を検索します。
        /// </summary>
        public static string Status_Converting
        {
            get
            {
                return ResourceManager.GetString("Status_Converting", resourceCulture);
            }
        }

        /// <summary>
        ///   エラー を検索します。
        /// </summary>
        public static string Status_Error
        {
            get
            {
                return ResourceManager.GetString("Status_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   処理完了 を検索します。
        /// </summary>
        public static string Status_Finished
        {
            get
            {
                return ResourceManager.GetString("Status_Finished", resourceCulture);
            }
        }

        /// <summary>
        ///   目次作成中 を検索します。
        /// </summary>
        public static string Status_GetTOC
        {
            get
            {
                return ResourceManager.GetString("Status_GetTOC", resourceCulture);
            }
        }

        /// <summary>
        ///   待機中 を検索します。
        /// </summary>
        public static string Status_Idle
        {
            get
            {
                return ResourceManager.GetString("Status_Idle", resourceCulture);
            }
        }

        /// <summary>
        ///   未オープン を検索します。
        /// </summary>
        public static string Status_None
        {
            get
            {
                return ResourceManager.GetString("Status_None", resourceCulture);
            }
        }

        /// <summary>
        ///   オープン中 を検索します。
        /// </summary>
        public static string Status_Opened
        {
            get
            {
                return ResourceManager.GetString("Status_Opened", resourceCulture);
            }
        }

        /// <summary>
        ///   見開き分解 を検索します。
        /// </summary>
        public static string Status_PageSplit
        {
            get
            {
                return ResourceManager.GetString("Status_PageSplit", resourceCulture);
            }
        }

        /// <summary>
        ///   停止 を検索します。
        /// </summary>
        public static string Status_Stopped
        {
            get
            {
                return ResourceManager.GetString("Status_Stopped", resourceCulture);
            }
        }

        /// <summary>
        ///   フィルタ設定中 を検索します。
        /// </summary>
        public static string Status_ChainSettings
        {
            get
            {
                return ResourceManager.GetString("Status_ChainSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   待機 を検索します。
        /// </summary>
        public static string Status_Waiting
        {
            get
            {
                return ResourceManager.GetString("Status_Waiting", resourceCulture);
            }
        }

        /// <summary>
        ///   ページが最大ページ数 を超えている を検索します。
        /// </summary>
        public static string TOCPageOverError
        {
            get
            {
                return ResourceManager.GetString("TOCPageOverError", resourceCulture);
            }
        }

        /// <summary>
        ///   目次ファイルの読み込みに失敗したを検索します。
        /// </summary>
        public static string TOCReadError
        {
            get
            {
                return ResourceManager.GetString("TOCReadError", resourceCulture);
            }
        }

        /// <summary>
        /// 表紙を検索します。
        /// </summary>
        public static string TOCTitle_CoverPage
        {
            get
            {
                return ResourceManager.GetString("TOCTitle_CoverPage", resourceCulture);
            }
        }

        /// <summary>
        /// 目次を検索します。
        /// </summary>
        public static string TOCTitle_Section
        {
            get
            {
                return ResourceManager.GetString("TOCTitle_Section", resourceCulture);
            }
        }

        /// <summary>
        ///   Zipファイルを作成中 を検索します。
        /// </summary>
        public static string ZipMakerProgressEventArgsText
        {
            get
            {
                return ResourceManager.GetString("ZipMakerProgressEventArgsText", resourceCulture);
            }
        }

        /// <summary>
        ///   Zipファイル作成 を検索します。
        /// </summary>
        public static string ZipMakerProgressEventArgsTitle
        {
            get
            {
                return ResourceManager.GetString("ZipMakerProgressEventArgsTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Zipファイルの読み込みに失敗したを検索します。
        /// </summary>
        public static string ZipSourceReadError
        {
            get
            {
                return ResourceManager.GetString("ZipSourceReadError", resourceCulture);
            }
        }
    }
}
