/*
 * Deskews bitmaps by piping each one through ImageMagick's convert program. The image is encoded
 * as PNG and written to the process's standard input, and the PNG that comes back on standard
 * output replaces the original bitmap in its FilterParam. DeskewFilterParam carries the per-filter
 * switch, and Clone copies it so each filter copy gets its own parameter object. GetImage times
 * the whole pass and stores the milliseconds in Elapsed, even when an exception leaves the loop
 * early.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Diagnostics;

using SybeVo.Data;


namespace PDFDiet.Filter
{
    /// <summary>
    /// 自動傾き補正の為のパラメータ
    /// </summary>
    public class DeskewFilterParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// フィルタを有効にするのかどうか
        /// </summary>
        public bool Enable { get; set; }

        public DeskewFilterParam()
        {
            Enable = false;
        }

        /// <summary>
        /// パラメータを複製します
        /// </summary>
        /// <returns>パラメータの複製</returns>
        public object Clone()
        {
            // MemberwiseClone is enough here because the only state is a bool.
            return this.MemberwiseClone();
        }
    }

    public class DeskewFilter : BitmapFilterBase
    {
        public override string Name
        {
            get { return "DeskewFilter"; }
        }

        /// <summary>
        /// ImageMagickのConvert.exeへのパス
        /// </summary>
        public string ConverterPath
        {
            get
            {
                // The path is resolved against the startup folder, so the filter is available only
                // when convert.exe sits next to the executable.
                return Path.Combine(LocalSettings.GetStartupPath, "convert.exe");
            }
        }

        /// <summary>
        /// このフィルタが動作可能かどうか
        /// 環境依存の要素(convert.exeやdll類など)が足りない可能性があるので、実行時に検証
        /// </summary>
        public bool Enable
        {
            get
            {
                // The check runs on each read, so the filter becomes available as soon as the file
                // appears.
                return File.Exists(ConverterPath);
            }
        }

        public DeskewFilter()
        {
            this.Param = new DeskewFilterParam();
        }

        /// <summary>
        /// このフィルタを複製します
        /// </summary>
        /// <returns>複製したフィルタオブジェクト</returns>
        public override object Clone()
        {
            var deskewfilter = (DeskewFilter)this.MemberwiseClone();
            // Without this copy both filters would share one parameter object, and a change to one
            // would show in the other.
            deskewfilter.Param = (DeskewFilterParam)this.Param.Clone();
            return deskewfilter;
        }

        /// <summary>
        /// フィルタをかける
        /// </summary>
        /// <param name="srcImages">変換元イメージのリスト</param>
        public override void GetImage(List<FilterParam> srcImages)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                // フィルタ毎のパラメータを取得
                var param = (DeskewFilterParam)this.Param;

                foreach (FilterParam src in srcImages)
                {
                    // Entries that lack an image or chain parameters are passed over and stay
                    // unchanged.
                    if (src == null
                       || src.Image == null
                       || src.ChainParam == null)
                    {
                        continue;
                    }

                    // 処理で失敗するとsrcの参照がなくなるの退避させる
                    var origin = src.Image;

                    // チェインのパラメータを取得
                    var chainparam = src.ChainParam;

                    // このフィルタが有効でなければ処理を終える
                    if (!Enable)
                    {
                        // This returns rather than continuing: when convert.exe is absent the
                        // method leaves at the first usable entry, so no image in the list is
                        // processed, and the finally block still records Elapsed.
                        return;
                    }

                    // ImageMagickは入出力にストリームを使う前提なのでまずはPNFで
                    var srcStream = new MemoryStream();
                    src.Image.Save(srcStream, ImageFormat.Png);
                    var psi = new ProcessStartInfo();
                    psi.FileName = "convert.exe";
                    // "-deskew 40%" asks ImageMagick to straighten the image with a 40% threshold;
                    // "png:-" for both input and output means read PNG from standard input and
                    // write PNG to standard output.
                    psi.Arguments = @"-deskew 40% png:- png:-";
                    psi.CreateNoWindow = true;
                    psi.RedirectStandardOutput = true;
                    psi.RedirectStandardInput = true;
                    psi.UseShellExecute = false;

                    var p = System.Diagnostics.Process.Start(psi);
                    p.StandardInput.BaseStream.Write(srcStream.ToArray(), 0, (int)srcStream.Length);
                    // Closing standard input tells convert that the data has ended; without it
                    // convert would keep waiting for input and the read below would block.
                    p.StandardInput.Close();

                    srcStream.Dispose();
                    srcStream = null;

                    var fileStream = p.StandardOutput.BaseStream;

                    var dest = new Bitmap(fileStream);

                    fileStream.Dispose();
                    fileStream = null;

                    // The original is disposed only after the new bitmap has been decoded, so a
                    // failure in the process or in decoding leaves src.Image pointing at the
                    // original.
                    src.Image = dest;

                    origin.Dispose();
                    origin = null;
                    GC.Collect();
                }
            }
            finally
            {
                sw.Stop();
                this.Elapsed = sw.ElapsedMilliseconds;
            }
        }
    }
}
