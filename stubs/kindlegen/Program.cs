// Stand-in for Amazon's kindlegen.exe, as callKindleGen.bat runs it: kindlegen <opf> [flags] -o <name>.
// Writes <name> (a .mobi) beside the OPF by handing the book on to calibre's ebook-convert.
// The OPF that MobiMaker writes names its files by absolute paths and lists only the first page
// in its spine, which kindlegen accepted; calibre takes neither, so the book is first staged in a
// temporary folder: every manifest file copied there under its file name, the absolute paths in the
// OPF and the documents replaced by those names, and the manifest's XHTML documents missing from
// the spine appended to it in manifest order.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace KindleGen
{
    public static class Program
    {
        private static readonly XNamespace Opf = "http://www.idpf.org/2007/opf";

        public static int Main(string[] args)
        {
            string input = null;
            string output = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-o" && i + 1 < args.Length) output = args[++i];
                else if (args[i] == "-locale" && i + 1 < args.Length) i++;
                else if (!args[i].StartsWith("-") && input == null) input = args[i];
            }
            if (input == null || !File.Exists(input))
            {
                Console.Error.WriteLine("kindlegen: no input file: " + input);
                return 2;
            }
            input = Path.GetFullPath(input);
            if (output == null) output = Path.GetFileNameWithoutExtension(input) + ".mobi";
            var target = Path.Combine(Path.GetDirectoryName(input), output);

            var stage = Path.Combine(Path.GetTempPath(), "kindlegen-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(stage);
            try
            {
                var opf = Stage(input, stage);
                var mobi = Path.Combine(stage, "book.mobi");
                var code = Run("ebook-convert", Quote(opf) + " " + Quote(mobi));
                if (code != 0 || !File.Exists(mobi))
                {
                    Console.Error.WriteLine("kindlegen: ebook-convert failed (" + code + ")");
                    return 2;
                }
                File.Copy(mobi, target, true);
                Console.WriteLine("kindlegen: Mobi file built: " + target);
                return 0;
            }
            finally
            {
                Directory.Delete(stage, true);
            }
        }

        /// <summary>
        /// Copies the book into the stage folder and returns the staged OPF's path.
        /// </summary>
        private static string Stage(string input, string stage)
        {
            var opfFolder = Path.GetDirectoryName(input);
            var doc = XDocument.Load(input);
            var manifest = doc.Root.Element(Opf + "manifest");
            var items = manifest.Elements(Opf + "item").ToList();

            // original path (as written and in full) -> staged file name
            var names = new Dictionary<string, string>();
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var documents = new List<string>();
            foreach (var item in items)
            {
                var href = (string)item.Attribute("href");
                var source = Path.IsPathRooted(href) ? href : Path.Combine(opfFolder, href);
                var name = Path.GetFileName(source);
                if (!used.Add(name))
                {
                    name = (string)item.Attribute("id") + "-" + name;
                    used.Add(name);
                }
                names[href] = name;
                names[Path.GetFullPath(source)] = name;
                item.SetAttributeValue("href", name);
                File.Copy(source, Path.Combine(stage, name));

                var type = ((string)item.Attribute("media-type") ?? "").ToLowerInvariant();
                if (type.Contains("xhtml") || type.Contains("html") || type.Contains("ncx") || type.Contains("css"))
                    documents.Add(Path.Combine(stage, name));
            }

            // absolute paths inside the documents become the staged names (longest first)
            var rooted = names.Keys.Where(k => Path.IsPathRooted(k)).OrderByDescending(k => k.Length).ToList();
            foreach (var file in documents)
            {
                var text = File.ReadAllText(file);
                foreach (var path in rooted) text = text.Replace(path, names[path]);
                File.WriteAllText(file, text);
            }

            var guide = doc.Root.Element(Opf + "guide");
            if (guide != null)
            {
                foreach (var reference in guide.Elements(Opf + "reference"))
                {
                    var href = (string)reference.Attribute("href");
                    string name;
                    if (href != null && names.TryGetValue(href, out name)) reference.SetAttributeValue("href", name);
                }
            }

            var spine = doc.Root.Element(Opf + "spine");
            if (spine == null)
            {
                spine = new XElement(Opf + "spine");
                doc.Root.Add(spine);
            }
            var inSpine = new HashSet<string>(spine.Elements(Opf + "itemref").Select(e => (string)e.Attribute("idref")));
            foreach (var item in items)
            {
                var id = (string)item.Attribute("id");
                var type = ((string)item.Attribute("media-type") ?? "").ToLowerInvariant();
                if (type == "application/xhtml+xml" && !inSpine.Contains(id))
                    spine.Add(new XElement(Opf + "itemref", new XAttribute("idref", id)));
            }

            var staged = Path.Combine(stage, Path.GetFileName(input));
            doc.Save(staged);
            return staged;
        }

        private static int Run(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments);
            info.UseShellExecute = false;
            using (var p = Process.Start(info))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        private static string Quote(string s)
        {
            return "\"" + s + "\"";
        }
    }
}
