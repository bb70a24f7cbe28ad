/*
 * Reads DeviceList.txt from the startup folder and turns each non-empty line not starting with //
 * into a DocReader through DocReader.Parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace PDFDiet
{
    public class DocReaderList
    {
        public static readonly string DeviceListFilename = "DeviceList.txt";

        /// <summary>
        /// デバイスリストファイルを読み込んでDocReaderクラスに変換して返す
        /// </summary>
        /// <returns></returns>
        public static List<DocReader> LoadDeviceList()
        {
            var list = new List<DocReader>();

            try
            {
                var filename = Path.Combine(SybeVo.Data.LocalSettings.GetStartupPath, DeviceListFilename);
                using (var sr = new StreamReader(filename))
                {
                    string line = "";
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(line) && !line.StartsWith("//"))
                        {
                            var d = DocReader.Parse(line);
                            // A line Parse cannot read stops the load; the catch shows it in a
                            // message box and returns the devices read before it.
                            if (d == null) throw new ArgumentException(line);
                            list.Add(d);
                        }
                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                // A missing or unreadable file is also reported here, so the caller always gets a
                // list, possibly empty, and never an exception.
                System.Windows.Forms.MessageBox.Show(string.Format(PDFDietLibrary.Properties.Resources.DeviceList_NotFound, DeviceListFilename, ex.Message));
                return list;
            }
        }
    }
}
