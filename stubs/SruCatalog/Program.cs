// Stand-in for the national library's SRU catalogue service (iss.ndl.go.jp/api/sru): a small HTTP
// service on a loopback port that answers searchRetrieve requests for query=isbn="..." with a Dublin
// Core record from a tab-separated catalogue file. Requests reach it as proxy-form requests
// (http_proxy=http://127.0.0.1:<port>) as well as directly (LoopbackHttp.cs).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using Stubs;

namespace SruCatalog
{
    class Program
    {
        static readonly XNamespace srw = "http://www.loc.gov/zing/srw/";
        static readonly XNamespace srw_dc = "info:srw/schema/1/dc-schema";
        static readonly XNamespace dc = "http://purl.org/dc/elements/1.1/";

        /// <summary>
        /// SruCatalog.exe &lt;port&gt; [&lt;catalog file&gt;]; the catalogue defaults to catalog.txt beside the exe.
        /// </summary>
        static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: SruCatalog.exe <port> [<catalog file>]");
                return 1;
            }
            string catalog = args.Length > 1 ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog.txt");

            LoopbackHttp.Serve(port, string.Format("SRU catalogue on http://127.0.0.1:{0}/ from {1}", port, catalog),
                (stream, url, target) => Serve(stream, url, target, catalog));
            return 0;
        }

        static void Serve(NetworkStream stream, Uri url, string target, string catalog)
        {
            string isbn = GetIsbn(url.Query);
            string[] record = isbn == null ? null : Lookup(catalog, isbn);
            Console.WriteLine("{0} -> {1}", target, record == null ? "0 records" : record[1]);
            LoopbackHttp.Write(stream, "200 OK", "text/xml; charset=utf-8", Response(record));
        }

        /// <summary>The ISBN of query=isbn="..." in the query string, or null.</summary>
        static string GetIsbn(string query)
        {
            foreach (string pair in query.TrimStart('?').Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0 || Uri.UnescapeDataString(pair.Substring(0, eq)) != "query")
                {
                    continue;
                }
                string value = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' ')).Trim();
                if (value.StartsWith("isbn="))
                {
                    return value.Substring("isbn=".Length).Trim().Trim('"');
                }
            }
            return null;
        }

        /// <summary>The catalogue line (isbn, title, creator, subject, publisher) of the ISBN, or null.</summary>
        static string[] Lookup(string catalog, string isbn)
        {
            foreach (string line in File.ReadAllLines(catalog, Encoding.UTF8))
            {
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split('\t');
                if (fields.Length >= 5 && fields[0].Trim() == isbn)
                {
                    return fields;
                }
            }
            return null;
        }

        /// <summary>An SRU searchRetrieveResponse with the record in Dublin Core, or with no records.</summary>
        static byte[] Response(string[] record)
        {
            XElement response = new XElement(srw + "searchRetrieveResponse",
                new XElement(srw + "version", "1.2"),
                new XElement(srw + "numberOfRecords", record == null ? 0 : 1));
            if (record != null)
            {
                response.Add(new XElement(srw + "records",
                    new XElement(srw + "record",
                        new XElement(srw + "recordSchema", "info:srw/schema/1/dc-v1.1"),
                        new XElement(srw + "recordPacking", "xml"),
                        new XElement(srw + "recordData",
                            new XElement(srw_dc + "dc",
                                new XAttribute(XNamespace.Xmlns + "srw_dc", srw_dc),
                                new XAttribute(XNamespace.Xmlns + "dc", dc),
                                new XElement(dc + "title", record[1]),
                                new XElement(dc + "creator", record[2]),
                                new XElement(dc + "subject", record[3]),
                                new XElement(dc + "publisher", record[4]))),
                        new XElement(srw + "recordPosition", 1))));
            }
            XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", null), response);
            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter w = new StreamWriter(ms, new UTF8Encoding(false)))
                {
                    doc.Save(w);
                }
                return ms.ToArray();
            }
        }
    }
}
