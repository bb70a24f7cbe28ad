/*
 * Keeps application-level settings in one lazily loaded instance saved as PDFDietEasyParameter.xml
 * beside the startup path: a temporary-folder override, the selected profile, the update-check and
 * proxy flags, and which settings groups are expanded. Instance loads the file on first read and
 * falls back to constructor defaults, and Save writes the same file. The three temporary-path
 * helpers all go through GetTemporaryFolder, which resolves and creates the working folder.
 * DeleteTemporaryFolder removes that folder only when no related process is running.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;


using System.Diagnostics;

namespace PDFDiet
{
    [DataContract(Name = "PDFDietEasyParameter", Namespace="")]
    public class PDFDietEasyParameter
    {
        #region static value
        private static PDFDietEasyParameter _instance;
        #endregion

        #region static property
        public static PDFDietEasyParameter Instance
        {
            get
            {
                // The instance is built once and reused afterwards; Load substitutes defaults when
                // LocalSettings.Load returns null, so the first read always ends with a usable
                // instance.
                if (_instance == null)
                {
                    _instance = Load();
                }

                if (_instance == null)
                {
                    _instance = new PDFDietEasyParameter();
                }

                return _instance;
            }
        }
        #endregion

        #region field
        [DataMember(Name = "GroupGrid_General_Visible")]
        public bool GroupGrid_General_Visible;

        [DataMember(Name = "GroupGrid_Input_Visible")]
        public bool GroupGrid_Input_Visible;

        [DataMember(Name = "GroupGrid_Filter_Size_Visible")]
        public bool GroupGrid_Filter_Size_Visible;

        [DataMember(Name = "GroupGrid_Filter_Image_Visible")]
        public bool GroupGrid_Filter_Image_Visible;

        [DataMember(Name = "GroupGrid_Output")]
        public bool GroupGrid_Output;
        #endregion

        #region property
        [DataMember(Name = "TemporaryFolder")]
        public string TemporaryFolder { get; set; }

        [DataMember(Name = "SelectedProfileTitle")]
        public string SelectedProfileTitle { get; set; }

        [DataMember(Name = "IsProfileSelect")]
        public bool IsProfileSelect { get; set; }

        [DataMember(Name = "CheckNewVersion")]
        public bool CheckNewVersion { get; set; }

        [DataMember(Name = "UseProxy")]
        public bool UseProxy { get; set; }

        #endregion


        #region Constructor
        /// <summary>
        /// Private, so code outside the class gets the settings through Instance. The defaults turn
        /// the profile selection and new-version check on, and the proxy and every group panel off.
        /// </summary>
        private PDFDietEasyParameter()
        {
            TemporaryFolder = "";
            SelectedProfileTitle = "";
            IsProfileSelect = true;
            CheckNewVersion = true;
            UseProxy = false;
            GroupGrid_General_Visible = false;
            GroupGrid_Input_Visible = false;
            GroupGrid_Filter_Size_Visible = false;
            GroupGrid_Filter_Image_Visible = false;
            GroupGrid_Output = false;
        }
        #endregion

        #region static method
        private static PDFDietEasyParameter Load()
        {
            // Load and Save build the same path, so a saved file is read back on the next start.
            string path = System.IO.Path.Combine(SybeVo.Data.LocalSettings.GetStartupPath, "PDFDietEasyParameter.xml");

            PDFDietEasyParameter data = SybeVo.Data.LocalSettings.Load<PDFDietEasyParameter>(path);
            if (data == null) data = new PDFDietEasyParameter();
            return data;
        }
        #endregion

        #region method

        /// <summary>
        /// save
        /// </summary>
        public bool Save()
        {
            try
            {
                string path = System.IO.Path.Combine(SybeVo.Data.LocalSettings.GetStartupPath, "PDFDietEasyParameter.xml");

                var result = SybeVo.Data.LocalSettings.Save<PDFDietEasyParameter>(this, path);
                return result;
            }
            catch (Exception ex)
            {
                // Any exception during saving is reported only as false, so callers must check the
                // return value.
                return false;
            }
        }

        /// <summary>
        /// テンポラリフォルダを削除します。
        /// </summary>
        public bool DeleteTemporaryFolder()
        {
            var processes = Process.GetProcesses();
            var current = Process.GetCurrentProcess();

            // Looks for other running processes whose lower-cased name starts with one of the
            // three prefixes, skipping the current process and any name ending in vshost.
            var v = from p in processes
                    where
                    (p.Id != current.Id) &&
                    !p.ProcessName.ToLower().EndsWith("vshost") &&
                    (p.ProcessName.ToLower().StartsWith("pdfdietprocess") ||
                     p.ProcessName.ToLower().StartsWith("pdf2cleartextprocess") ||
                     p.ProcessName.ToLower().StartsWith("pdfdieteasy"))
                    select p;

            // If even one such process is found, the folder is left alone and false is returned,
            // so a folder another of these processes may be using is not removed.
            if (v == null || v.Count() > 0) return false;


            // GetTemporaryFolder creates the folder when it is missing, so the Exists check below
            // is normally true and the delete is recursive.
            string temporaryFolder = GetTemporaryFolder();

            try
            {
                if (System.IO.Directory.Exists(temporaryFolder))
                {
                    System.IO.Directory.Delete(temporaryFolder, true);
                }

                return true;
            }
            catch(Exception ex)
            {
                // 削除に失敗した場合。
                System.Windows.Forms.MessageBox.Show(string.Format("テンポラリフォルダ {0} が削除できませんでした。", temporaryFolder));
                // A failed delete is shown to the user in a message box and reported as false.
                return false;
            }
        }
        /// <summary>
        /// テンポラリフォルダを取得します。
        /// </summary>
        public string GetTemporaryFolder()
        {
            string path = "";

            // An empty TemporaryFolder means the system temp path. In either case a PDFDiet
            // subfolder is used; for example, TemporaryFolder D:\work gives D:\work\PDFDiet.
            if ("".Equals(TemporaryFolder))
            {
               path = System.IO.Path.Combine(System.IO.Path.GetTempPath() , "PDFDiet");
            }
            else
            {
                path = System.IO.Path.Combine(TemporaryFolder, "PDFDiet");
            }

            try
            {
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
            }
            catch { }

            // 取得できなかった場合はデフォルトに読み替える
            if (!System.IO.Directory.Exists(path))
            {
                try
                {
                    // When the chosen folder could not be created, a Temp folder under the startup
                    // path is used instead. If that also fails, the path is returned even though
                    // it may not exist.
                    path = System.IO.Path.Combine(SybeVo.Data.LocalSettings.GetStartupPath, "Temp");
                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }

                }
                catch { }

            }


            return path;
        }

        /// <summary>
        /// 出力テンポラリフォルダを取得します。
        /// </summary>
        public string GetOutputTemporaryFolder(string prefix, string sourceFilename)
        {
            string baseFolder = GetTemporaryFolder();

            // Only builds the name and does not create the folder. For example, prefix out and
            // source C:\in\book.pdf give <temp>\out-book-<ticks>, where the tick count tells apart
            // calls made at different moments.
            string temporaryFolder =
                System.IO.Path.Combine(baseFolder, string.Format("{0}-{1}-{2}", prefix, System.IO.Path.GetFileNameWithoutExtension(sourceFilename),DateTime.Now.Ticks));

            return temporaryFolder;
        }

        /// <summary>
        /// 独自の 一時ファイル名を返します。
        /// </summary>
        public string GetTemporaryFilename(string prefix, string ext)
        {
            // 日付＋guid＋拡張子

            return System.IO.Path.Combine(
                GetTemporaryFolder(), string.Format("{0}-{1:D4}{2:D2}{3:D2}{4:D2}{5:D2}{6:D2}{7:D2}{8}.{9}",
                prefix,
                DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond, System.Guid.NewGuid().ToString(),
                ext)
                );

        }

        #endregion

    }
}
