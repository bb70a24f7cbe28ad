// Part of the stand-ins for web services (stubs/SruCatalog, stubs/DownloadSite): the HTTP/1.1 they
// share. It answers one GET at a time on a loopback port; a request reaches it as a proxy-form request
// (http_proxy=http://127.0.0.1:<port>, the whole URL in the request line) as well as directly.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Stubs
{
    static class LoopbackHttp
    {
        /// <summary>Answers the GET of the URL in the request line (whole in proxy form, else only path and query).</summary>
        public delegate void Handler(NetworkStream stream, Uri url, string target);

        /// <summary>Listens on the port, prints the banner, then hands each GET to the handler.</summary>
        public static void Serve(int port, string banner, Handler handler)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine(banner);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        // Request line and headers, up to the empty line; a GET has no body.
                        string requestLine = ReadLine(stream);
                        while (ReadLine(stream).Length > 0)
                        {
                        }
                        string[] parts = requestLine.Split(' ');
                        if (parts.Length < 2 || parts[0] != "GET")
                        {
                            Write(stream, "405 Method Not Allowed", "text/plain", Encoding.UTF8.GetBytes("GET only\n"));
                            continue;
                        }
                        handler(stream, new Uri(new Uri("http://localhost/"), parts[1]), parts[1]);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error: " + ex.Message);
                    }
                }
            }
        }

        static string ReadLine(NetworkStream stream)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }

        /// <summary>Writes the response; each connection answers one request (Mono keeps a proxy's connection open unless Proxy-Connection says close).</summary>
        public static void Write(NetworkStream stream, string status, string contentType, byte[] body)
        {
            string head = "HTTP/1.1 " + status + "\r\nContent-Type: " + contentType
                + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n";
            byte[] h = Encoding.ASCII.GetBytes(head);
            stream.Write(h, 0, h.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }
    }
}
