/*
 * Command-line entry point for the conversion. It prints the program name and version, checks the
 * arguments, and loads the parameter file named by -s. It then passes the parameters and source
 * paths to MainProcess, which Setup prepares for the output folder before Run. Every exception
 * along the way is caught and printed after the error header, so Main returns normally.
 */
using System;
using System.IO;
using System.Reflection;
using PDFDietProcess.classes;
using SybeVo.Data;

namespace PDFDietProcess
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                AssemblyName myAssemblyName = Assembly.GetExecutingAssembly().GetName();
                Console.WriteLine(string.Format(Properties.Resources.Version, myAssemblyName.Name, myAssemblyName.Version.ToString()));

                // 変換元とパラメータファイルのチェック
                CommandLineParser parser = CommandLineParser.Parse(args);
                // -s is mandatory, and a null parse result is rejected the same way.
                if (parser == null || !parser.Dic.ContainsKey("-s"))
                {
                    throw new ArgumentException(Properties.Resources.InvalidCommandLineParameter);
                }

                // Every remaining argument must be an existing file or folder; one bad path stops
                // the run before anything is converted.
                if (parser.List.Count < 1 || !parser.List.TrueForAll(path => File.Exists(path) || Directory.Exists(path)))
                {
                    throw new ArgumentException(Properties.Resources.InvalidCommandLineSource);
                }

                // パラメータファイルは実行ファイルのフォルダから読む
                var parameter = LocalSettings.Load<PDFDiet.Parameter>(Path.Combine(LocalSettings.GetStartupPath, parser.Dic["-s"]));
                // The -s value is joined to the program's folder, and Path.Combine keeps a rooted
                // -s path as given. A null result from Load counts as an invalid file.
                if (parameter == null)
                {
                    throw new ArgumentException(Properties.Resources.InvalidParameterFile);
                }
                parameter.CheckEmptyData();
                // The reader list is always reloaded here, replacing whatever the parameter file
                // held.
                parameter.DocReaders = PDFDiet.DocReaderList.LoadDeviceList();
                // Only the presence of -m matters. Without it, the file's own EnableMultiThread
                // value is kept.
                if (parser.Dic.ContainsKey("-m"))
                {
                    parameter.EnableMultiThread = true;
                }

                string outputFolder;
                // Without -o, outputFolder stays null, and Setup receives that null.
                parser.Dic.TryGetValue("-o", out outputFolder);

                // 変換を実行
                var process = new MainProcess { Parameter = parameter, Files = parser.List.ToArray() };
                process.Setup(outputFolder);
                process.Run();
            }
            catch (Exception ex)
            {
                Console.WriteLine(Properties.Resources.ConsoleErrorMessageHeader + ex.Message);
            }
        }
    }
}
