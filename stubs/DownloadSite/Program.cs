// Stand-in for the download sites the suite fetches files from: the Ghostscript mirror that
// GhostscriptDownloader downloads gs904w32full-gpl.zip from, and the maker's site that PDFDietEasy's
// CheckVerup reads version.txt from. A small HTTP service on a loopback port that answers each GET,
// proxy-form (http_proxy=http://127.0.0.1:<port>) or direct, with the file of its folder named by the
// last segment of the URL's path, and 404 when there is none (LoopbackHttp.cs in stubs/SruCatalog).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Stubs;

namespace DownloadSite
{
    class Program
    {
        /// <summary>
        /// DownloadSite.exe &lt;port&gt; &lt;folder&gt;
        /// </summary>
        static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: DownloadSite.exe <port> <folder>");
                return 1;
            }
            string folder = Path.GetFullPath(args[1]);

            LoopbackHttp.Serve(port, string.Format("Download site on http://127.0.0.1:{0}/ from {1}", port, folder),
                (stream, url, target) => Serve(stream, url, target, folder));
            return 0;
        }

        static void Serve(NetworkStream stream, Uri url, string target, string folder)
        {
            string name = Uri.UnescapeDataString(url.Segments[url.Segments.Length - 1]);
            string path = Path.Combine(folder, name);
            bool found = !name.EndsWith("/") && File.Exists(path);
            Console.WriteLine("{0} -> {1}", target, found ? path : "404");
            if (found)
            {
                LoopbackHttp.Write(stream, "200 OK", "application/octet-stream", File.ReadAllBytes(path));
            }
            else
            {
                LoopbackHttp.Write(stream, "404 Not Found", "text/plain", Encoding.UTF8.GetBytes("no such file\n"));
            }
        }
    }
}
