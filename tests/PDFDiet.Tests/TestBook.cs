using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using iTextSharp.text.pdf;
using SybeVo.Data;

namespace PDFDiet.Tests
{
    /// <summary>
    /// Generated books for the tests: page images with wide white margins around a text block,
    /// as an image folder, a ZIP or a scanned PDF, in a fresh temporary folder.
    /// </summary>
    public class TestBook : IDisposable
    {
        public readonly string Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pdfdiet-test-" + Guid.NewGuid().ToString("N"));
        public static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;

        public TestBook()
        {
            Directory.CreateDirectory(Folder);
        }

        public string Path(string name)
        {
            return System.IO.Path.Combine(Folder, name);
        }

        /// <summary>A page: white, with a black text block in its middle third.</summary>
        public static Bitmap Page(int number, int width = 1240, int height = 1754)
        {
            var b = new Bitmap(width, height);
            b.SetResolution(150, 150);
            using (var g = Graphics.FromImage(b))
            using (var font = new Font("DejaVu Sans", width / 45f))
            {
                g.Clear(Color.White);
                for (int line = 0; line < 12; line++)
                {
                    g.DrawString("Page " + number + " line " + line + " the quick brown fox", font, Brushes.Black, width / 5f, height / 4f + line * height / 30f);
                }
            }
            return b;
        }

        /// <summary>Saves a JPEG that carries 150 dpi (Mono's System.Drawing writes no resolution).</summary>
        public static void SaveJpeg(Bitmap page, string path)
        {
            page.Save(path, ImageFormat.Jpeg);
            var bytes = File.ReadAllBytes(path);
            bytes[13] = 1; bytes[15] = 150; bytes[17] = 150;
            File.WriteAllBytes(path, bytes);
        }

        public string ImageFolder(string name, int pages)
        {
            string folder = Path(name);
            Directory.CreateDirectory(folder);
            for (int i = 1; i <= pages; i++)
            {
                using (var page = Page(i)) SaveJpeg(page, System.IO.Path.Combine(folder, string.Format("p{0:000}.jpg", i)));
            }
            return folder;
        }

        public string Zip(string name, int pages)
        {
            string folder = ImageFolder(name + "-pages", pages);
            string zip = Path(name + ".zip");
            using (var z = new Ionic.Zip.ZipFile())
            {
                z.AddDirectory(folder, "");
                z.Save(zip);
            }
            return zip;
        }

        /// <summary>A scanned PDF: one 150 dpi JPEG a page, filling an A4 page.</summary>
        public string Pdf(string name, int pages)
        {
            string folder = ImageFolder(name + "-pages", pages);
            string pdf = Path(name + ".pdf");
            var doc = new iTextSharp.text.Document();
            PdfWriter.GetInstance(doc, new FileStream(pdf, FileMode.Create));
            doc.SetMargins(0, 0, 0, 0);
            foreach (var file in Directory.GetFiles(folder))
            {
                var image = iTextSharp.text.Image.GetInstance(file);
                image.ScalePercent(72f / 150 * 100);
                image.SetAbsolutePosition(0, 0);
                doc.SetPageSize(new iTextSharp.text.Rectangle(image.ScaledWidth, image.ScaledHeight));
                if (doc.IsOpen()) doc.NewPage(); else doc.Open();
                doc.Add(image);
            }
            doc.Close();
            return pdf;
        }

        /// <summary>The shipped profile as the worker loads it, with another output type.</summary>
        public static Parameter Profile(BookMakerType type)
        {
            var p = LocalSettings.Load<Parameter>(System.IO.Path.Combine(BinFolder, "settings-default.xml"));
            p.CheckEmptyData();
            // The test host is not beside the data files, so the device list is read from the bin folder.
            p.DocReaders = new System.Collections.Generic.List<DocReader>();
            foreach (var line in File.ReadAllLines(System.IO.Path.Combine(BinFolder, DocReaderList.DeviceListFilename)))
            {
                if (!line.StartsWith("//")) p.DocReaders.Add(DocReader.Parse(line));
            }
            p.BookMakerType = type;
            return p;
        }

        /// <summary>Runs a program of the suite under Mono and returns what it printed; comSpec sets %ComSpec% for it.</summary>
        public static string Run(string exe, string arguments, string comSpec = null)
        {
            var psi = new ProcessStartInfo("mono", "\"" + System.IO.Path.Combine(BinFolder, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                WorkingDirectory = BinFolder,
            };
            if (comSpec != null) psi.EnvironmentVariables["ComSpec"] = comSpec;
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>A web-service stand-in of stubs/ on a free loopback port, the web proxy while it runs.</summary>
        public sealed class Service : IDisposable
        {
            readonly Process process;
            readonly IWebProxy proxy = WebRequest.DefaultWebProxy;

            public Service(string name, string arguments)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                string exe = System.IO.Path.GetFullPath(System.IO.Path.Combine(BinFolder, "../../../../../stubs", name, "bin/Debug/net48", name + ".exe"));
                process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2}", exe, port, arguments))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                });
                process.StandardOutput.ReadLine(); // listening
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            }

            public void Dispose()
            {
                WebRequest.DefaultWebProxy = proxy;
                if (!process.HasExited) process.Kill();
                process.WaitForExit();
                process.Dispose();
            }
        }
    }
}
