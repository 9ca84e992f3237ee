// Stand-in for the maker's servers, which can't be reached here: the licence server (refuses every
// licence), the download server of the update info file and the setup, and the server that takes
// CSV uploads. A plain HTTP/1.1 server on 127.0.0.1; one request per connection.
//
//   dotnet VendorServer.dll <port> <downloadFolder> <uploadFolder>
//
//   POST /license            licence check: always 403 Forbidden
//   GET  /download/<file>    <downloadFolder>/<file> (the update info file, the setup), else 404
//   POST /upload/<file>      (or PUT) with Basic authentication (user name and password, neither
//                            empty; else 401): the body is stored as <uploadFolder>/<user>/<file>,
//                            201 Created. The body needs a Content-Length (else 411).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace VendorServer
{
    public static class Program
    {
        #region Fields

        private static string m_DownloadDirectory;
        private static string m_UploadDirectory;

        #endregion

        public static int Main(string[] args)
        {
            int port;

            if (args.Length != 3 || !Int32.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: VendorServer <port> <downloadFolder> <uploadFolder>");
                return 2;
            }

            m_DownloadDirectory = Path.GetFullPath(args[1]);
            m_UploadDirectory = Path.GetFullPath(args[2]);

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);

            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:{0}/", port);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();

                Task.Run(() => Serve(client));
            }
        }

        #region Private Methods

        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string[] requestLine = ReadLine(stream).Split(' ');
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;

                    while ((line = ReadLine(stream)).Length > 0)
                    {
                        int colon = line.IndexOf(':');

                        if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }

                    string method = requestLine[0];
                    string path = requestLine.Length > 1 ? requestLine[1].Split('?')[0] : "/";
                    string length;
                    // The body is read before any answer, so the client gets the answer in full.
                    byte[] body = headers.TryGetValue("Content-Length", out length) ? ReadBody(stream, Int32.Parse(length)) : null;

                    Console.WriteLine("{0} {1}", method, path);
                    Answer(stream, method, path, headers, body);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                }
            }
        }

        private static void Answer(Stream stream, string method, string path, Dictionary<string, string> headers, byte[] body)
        {
            if (path == "/license" || path.StartsWith("/license/"))
            {
                Respond(stream, 403, "Forbidden", "Licence refused.", null);
            }
            else if (path.StartsWith("/download/") && method == "GET")
            {
                string fileName = Path.Combine(m_DownloadDirectory, FileNameOf(path));

                if (File.Exists(fileName))
                {
                    Respond(stream, 200, "OK", File.ReadAllBytes(fileName), null);
                }
                else
                {
                    Respond(stream, 404, "Not Found", "No such file.", null);
                }
            }
            else if (path.StartsWith("/upload/") && (method == "POST" || method == "PUT"))
            {
                string user, password;

                if (body == null)
                {
                    Respond(stream, 411, "Length Required", "Content-Length required.", null);
                }
                else if (!ReadBasicCredentials(headers, out user, out password))
                {
                    Respond(stream, 401, "Unauthorized", "User name and password required.", "WWW-Authenticate: Basic realm=\"upload\"");
                }
                else
                {
                    string directory = Path.Combine(m_UploadDirectory, Path.GetFileName(user));

                    Directory.CreateDirectory(directory);
                    File.WriteAllBytes(Path.Combine(directory, FileNameOf(path)), body);
                    Respond(stream, 201, "Created", "Stored.", null);
                }
            }
            else
            {
                Respond(stream, 404, "Not Found", "Unknown address.", null);
            }
        }

        /// <summary>
        /// The last segment of the path, without any folder part.
        /// </summary>
        private static string FileNameOf(string path)
        {
            return Path.GetFileName(Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1)));
        }

        private static bool ReadBasicCredentials(Dictionary<string, string> headers, out string user, out string password)
        {
            string value;

            user = password = null;
            if (!headers.TryGetValue("Authorization", out value) || !value.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;

            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(value.Substring(6).Trim()));
            int colon = credentials.IndexOf(':');

            if (colon <= 0) return false;
            user = credentials.Substring(0, colon);
            password = credentials.Substring(colon + 1);
            return password.Length > 0;
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;

            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r') line.Append((char)b);
            }
            return line.ToString();
        }

        private static byte[] ReadBody(Stream stream, int length)
        {
            byte[] body = new byte[length];

            stream.ReadExactly(body, 0, length);
            return body;
        }

        private static void Respond(Stream stream, int status, string reason, string text, string extraHeader)
        {
            Respond(stream, status, reason, Encoding.UTF8.GetBytes(text), extraHeader);
        }

        private static void Respond(Stream stream, int status, string reason, byte[] body, string extraHeader)
        {
            StringBuilder head = new StringBuilder();

            head.AppendFormat("HTTP/1.1 {0} {1}\r\n", status, reason);
            head.AppendFormat("Content-Length: {0}\r\n", body.Length);
            head.Append("Content-Type: application/octet-stream\r\nConnection: close\r\n");
            if (extraHeader != null) head.Append(extraHeader).Append("\r\n");
            head.Append("\r\n");

            byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());

            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        #endregion
    }
}
