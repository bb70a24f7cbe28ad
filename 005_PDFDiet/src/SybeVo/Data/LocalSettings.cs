/*
 * Locates the settings file and template folder beside the running executable and stores objects
 * there as indented XML through DataContractSerializer. Save turns an object into text with
 * Serialize and writes it as UTF-8. Load reads the whole file and hands it to Deserialize. Both
 * file methods catch every exception, so callers get false or default(T) instead of an error. The
 * parameterless Load also returns default(T) when settings.xml is absent.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace SybeVo.Data
{
    public class LocalSettings
    {
        public static readonly string ParameterFilename = "settings.xml";
        public static readonly string TemplateFoldername = "template";

        /// <summary>
        /// 実行ファイル存在場所を取得する
        /// </summary>
        public static string GetStartupPath
        {
            get
            {
                // Application.ExecutablePath is the full path of the running program, so these
                // paths follow the executable's folder and not the working directory.
                string exe = Application.ExecutablePath;
                String startupPath = Path.GetDirectoryName(exe);
                return startupPath;
            }
        }

        /// <summary>
        /// 設定ファイルのパスを取得する
        /// </summary>
        public static string GetParameterFilePath
        {
            get
            {
                return Path.Combine(GetStartupPath, ParameterFilename);
            }
        }
        /// <summary>
        /// 自動選別テンプレートファイルのパスを取得する
        /// </summary>
        public static string GetTemplatePath
        {
            get
            {
                return Path.Combine(GetStartupPath, TemplateFoldername);
            }
        }

        /// <summary>
        /// 格納済の設定ファイルを読み込み、クラスを返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Load<T>()
        {
            string filename = GetParameterFilePath;
            if (!File.Exists(filename))
            {
                // For reference types this is null, so callers need their own fallback settings.
                return default(T);
            }
            return Load<T>(filename);
        }

        /// <summary>
        /// 設定ファイルを読み込み、クラスを返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static T Load<T>(string filename)
        {
            // Any read or parse failure, including XML whose root does not match T's data
            // contract, ends in default(T).
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    return LocalSettings.Deserialize<T>(sr.ReadToEnd());
                }
            }
            catch (Exception)
            {
                // 読み込みエラー時はとりあえずデフォルトを返す
                return default(T);
            }
        }

        /// <summary>
        /// 指定のファイル名にオブジェクトを保存（XML形式）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool Save<T>(T obj, string filename)
        {
            try
            {
                // The false argument means overwrite, so each save replaces the whole file.
                using (StreamWriter sw = new StreamWriter(filename, false, Encoding.UTF8))
                {
                    sw.Write(LocalSettings.Serialize<T>(obj));
                }
                return true;
            }
            catch (Exception )
            {
                // Any I/O or serialization error is reported only as false, with the exception
                // discarded.
                return false;
            }
        }

        public static string Serialize<T>(T obj)
        {
            StringBuilder sb = new StringBuilder();

            XmlWriterSettings set = new XmlWriterSettings();
            set.Indent = true;
            set.IndentChars = "\t";
            // The writer must be disposed before sb.ToString, because disposing flushes the last
            // buffered XML into the builder.
            using (XmlWriter xw = XmlWriter.Create(sb, set))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(xw, obj);
            }
            return sb.ToString();
        }

        public static T Deserialize<T>(string s)
        {
            using (StringReader sr = new StringReader(s))
            using (XmlReader reader = XmlReader.Create(sr))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                // ReadObject throws when the XML does not fit T's contract, and Load(string) turns
                // that into default(T).
                return (T)serializer.ReadObject(reader);
            }
        }
    }
}
