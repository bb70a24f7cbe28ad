namespace PDFDietEasy.Properties {
    using System;
    
    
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
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PDFDietEasy.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AddUnderlineFilter_Title {
            get {
                return ResourceManager.GetString("AddUnderlineFilter_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   AdvancedSettings_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string AdvancedSettings_Title {
            get {
                return ResourceManager.GetString("AdvancedSettings_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CancelButton_Content に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string CancelButton_Content {
            get {
                return ResourceManager.GetString("CancelButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CheckNewVersion_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string CheckNewVersion_Title {
            get {
                return ResourceManager.GetString("CheckNewVersion_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CompressType_Compress に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string CompressType_Compress {
            get {
                return ResourceManager.GetString("CompressType_Compress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CompressType_None に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string CompressType_None {
            get {
                return ResourceManager.GetString("CompressType_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CompressType_RemoveWhiteSpace に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string CompressType_RemoveWhiteSpace {
            get {
                return ResourceManager.GetString("CompressType_RemoveWhiteSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ConsoleErrorMessageHeader に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string ConsoleErrorMessageHeader {
            get {
                return ResourceManager.GetString("ConsoleErrorMessageHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Default_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string Default_Title {
            get {
                return ResourceManager.GetString("Default_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DefaultProfileTitle に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string DefaultProfileTitle {
            get {
                return ResourceManager.GetString("DefaultProfileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DeleteProfileConfirm に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string DeleteProfileConfirm {
            get {
                return ResourceManager.GetString("DeleteProfileConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DeviceType_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string DeviceType_Title {
            get {
                return ResourceManager.GetString("DeviceType_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EnableBinaryFilter_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string EnableBinaryFilter_Title {
            get {
                return ResourceManager.GetString("EnableBinaryFilter_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EnableCompressFilter_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string EnableCompressFilter_Title {
            get {
                return ResourceManager.GetString("EnableCompressFilter_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EnableErodeFilter_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string EnableErodeFilter_Title {
            get {
                return ResourceManager.GetString("EnableErodeFilter_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EnableGammaCorrectionFilter_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string EnableGammaCorrectionFilter_Title {
            get {
                return ResourceManager.GetString("EnableGammaCorrectionFilter_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EnableMulthThread_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string EnableMulthThread_Title {
            get {
                return ResourceManager.GetString("EnableMulthThread_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EnableScaleImageFilter_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string EnableScaleImageFilter_Title {
            get {
                return ResourceManager.GetString("EnableScaleImageFilter_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EnableUnsharpMaskFilter に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string EnableUnsharpMaskFilter {
            get {
                return ResourceManager.GetString("EnableUnsharpMaskFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FAQ_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string FAQ_Title {
            get {
                return ResourceManager.GetString("FAQ_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FAQ_URL に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string FAQ_URL {
            get {
                return ResourceManager.GetString("FAQ_URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FirstPageOnlyScaleFiltered_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string FirstPageOnlyScaleFiltered_Title {
            get {
                return ResourceManager.GetString("FirstPageOnlyScaleFiltered_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FolderBrowserDialogDescription に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string FolderBrowserDialogDescription {
            get {
                return ResourceManager.GetString("FolderBrowserDialogDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Grayscale_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string Grayscale_Title {
            get {
                return ResourceManager.GetString("Grayscale_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GroupTitle_Filter_Image に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string GroupTitle_Filter_Image {
            get {
                return ResourceManager.GetString("GroupTitle_Filter_Image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GroupTitle_Filter_Size に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string GroupTitle_Filter_Size {
            get {
                return ResourceManager.GetString("GroupTitle_Filter_Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GroupTitle_General に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string GroupTitle_General {
            get {
                return ResourceManager.GetString("GroupTitle_General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GroupTitle_Input に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string GroupTitle_Input {
            get {
                return ResourceManager.GetString("GroupTitle_Input", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GroupTitle_Output に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string GroupTitle_Output {
            get {
                return ResourceManager.GetString("GroupTitle_Output", resourceCulture);
            }
        }
        
        /// <summary>
        ///   InternalImageQuality_High に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string InternalImageQuality_High {
            get {
                return ResourceManager.GetString("InternalImageQuality_High", resourceCulture);
            }
        }
        
        /// <summary>
        ///   InternalImageQuality_Low に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string InternalImageQuality_Low {
            get {
                return ResourceManager.GetString("InternalImageQuality_Low", resourceCulture);
            }
        }
        
        /// <summary>
        ///   InternalImageQuality_Medium に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string InternalImageQuality_Medium {
            get {
                return ResourceManager.GetString("InternalImageQuality_Medium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   InternalImageQuality_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string InternalImageQuality_Title {
            get {
                return ResourceManager.GetString("InternalImageQuality_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   IsProfileSelect_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string IsProfileSelect_Title {
            get {
                return ResourceManager.GetString("IsProfileSelect_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MainWindowMaxProcessLabel に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string MainWindowMaxProcessLabel {
            get {
                return ResourceManager.GetString("MainWindowMaxProcessLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MainWindowTitle_Compress に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string MainWindowTitle_Compress {
            get {
                return ResourceManager.GetString("MainWindowTitle_Compress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MainWindowTitle_PDF2ClearText に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string MainWindowTitle_PDF2ClearText {
            get {
                return ResourceManager.GetString("MainWindowTitle_PDF2ClearText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MakeProfileCommandTitle に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string MakeProfileCommandTitle {
            get {
                return ResourceManager.GetString("MakeProfileCommandTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MarginXYPixel_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string MarginXYPixel_Title {
            get {
                return ResourceManager.GetString("MarginXYPixel_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MaxProcess_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string MaxProcess_Title {
            get {
                return ResourceManager.GetString("MaxProcess_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MessageBoxSelect に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string MessageBoxSelect {
            get {
                return ResourceManager.GetString("MessageBoxSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Misc_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string Misc_Title {
            get {
                return ResourceManager.GetString("Misc_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NewVersionDownloadConfirm に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string NewVersionDownloadConfirm {
            get {
                return ResourceManager.GetString("NewVersionDownloadConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NoProcessErrorMessage に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string NoProcessErrorMessage {
            get {
                return ResourceManager.GetString("NoProcessErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NoProcessErrorTitle に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string NoProcessErrorTitle {
            get {
                return ResourceManager.GetString("NoProcessErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OKButton_Content に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string OKButton_Content {
            get {
                return ResourceManager.GetString("OKButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OpenContents_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string OpenContents_Title {
            get {
                return ResourceManager.GetString("OpenContents_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OutputAnalyzeData_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string OutputAnalyzeData_Title {
            get {
                return ResourceManager.GetString("OutputAnalyzeData_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OutputFormat_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string OutputFormat_Title {
            get {
                return ResourceManager.GetString("OutputFormat_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OutputType_Fixed に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string OutputType_Fixed {
            get {
                return ResourceManager.GetString("OutputType_Fixed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OutputType_Same に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string OutputType_Same {
            get {
                return ResourceManager.GetString("OutputType_Same", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OutputType_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string OutputType_Title {
            get {
                return ResourceManager.GetString("OutputType_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OutputType_UserSelect に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string OutputType_UserSelect {
            get {
                return ResourceManager.GetString("OutputType_UserSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PageCombine_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PageCombine_Title {
            get {
                return ResourceManager.GetString("PageCombine_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PageProgressionDirection_LTR に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PageProgressionDirection_LTR {
            get {
                return ResourceManager.GetString("PageProgressionDirection_LTR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PageProgressionDirection_RTL に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PageProgressionDirection_RTL {
            get {
                return ResourceManager.GetString("PageProgressionDirection_RTL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PageProgressionDirection_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PageProgressionDirection_Title {
            get {
                return ResourceManager.GetString("PageProgressionDirection_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PageRotation_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PageRotation_Title {
            get {
                return ResourceManager.GetString("PageRotation_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PageSplit_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PageSplit_Title {
            get {
                return ResourceManager.GetString("PageSplit_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Parallel_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string Parallel_Title {
            get {
                return ResourceManager.GetString("Parallel_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PostSplitImageMargin_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PostSplitImageMargin_Title {
            get {
                return ResourceManager.GetString("PostSplitImageMargin_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PreviewDescription_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PreviewDescription_Title {
            get {
                return ResourceManager.GetString("PreviewDescription_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PreviewSourceCantOpen に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PreviewSourceCantOpen {
            get {
                return ResourceManager.GetString("PreviewSourceCantOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Profile_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string Profile_Title {
            get {
                return ResourceManager.GetString("Profile_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ProfileSelectorWindowTitle に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string ProfileSelectorWindowTitle {
            get {
                return ResourceManager.GetString("ProfileSelectorWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RemoveNombre_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string RemoveNombre_Title {
            get {
                return ResourceManager.GetString("RemoveNombre_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RemoveWhitePage_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string RemoveWhitePage_Title {
            get {
                return ResourceManager.GetString("RemoveWhitePage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Request_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string Request_Title {
            get {
                return ResourceManager.GetString("Request_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Request_Url に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string Request_Url {
            get {
                return ResourceManager.GetString("Request_Url", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ScaleMargin_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string ScaleMargin_Title {
            get {
                return ResourceManager.GetString("ScaleMargin_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SettingWindowTitle に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingWindowTitle {
            get {
                return ResourceManager.GetString("SettingWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SplitImageMargin_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SplitImageMargin_Title {
            get {
                return ResourceManager.GetString("SplitImageMargin_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TaskBarIconProgressDescription に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string TaskBarIconProgressDescription {
            get {
                return ResourceManager.GetString("TaskBarIconProgressDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UseProxy_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string UseProxy_Title {
            get {
                return ResourceManager.GetString("UseProxy_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   VisibleBookmarkTitleNumber_Title に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string VisibleBookmarkTitleNumber_Title {
            get {
                return ResourceManager.GetString("VisibleBookmarkTitleNumber_Title", resourceCulture);
            }
        }
    }
}
