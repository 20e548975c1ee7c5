// Stand-in for the update server (list.php and the update files) and the support upload handler
// that AutoUpdaterDialog and SupportDialog talk to; see README.md, "Stand-ins".
// Run: mono UpdateServer.exe <port> <root folder> <product>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class UpdateServer
    {
        public const string SupportPath = "support.php";

        private readonly string m_root;
        private readonly string m_product;
        private readonly object m_uploadLock = new object();
        private HttpListener m_listener;
        private Thread m_thread;

        public UpdateServer(string root, string product)
        {
            m_root = Path.GetFullPath(root);
            m_product = product;
        }

        public int Port { get; private set; }
        /// <summary>For AutoUpdaterOptions.BaseUrl, e.g. http://127.0.0.1:8080/</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        /// <summary>For SupportDialogOptions.HandlerUrl.</summary>
        public string SupportUrl => BaseUrl + SupportPath;
        /// <summary>Each upload goes into its own numbered folder here: the posted file and fields.txt.</summary>
        public string UploadsDir => Path.Combine(m_root, "uploads");

        /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port) and returns the port.</summary>
        public int Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(BaseUrl);
            m_listener.Start();
            m_thread = new Thread(Loop) { IsBackground = true, Name = "UpdateServer" };
            m_thread.Start();
            return port;
        }

        public void Stop()
        {
            var listener = m_listener;
            m_listener = null;
            if (listener == null) return;
            try { listener.Close(); } catch { }
            m_thread?.Join(2000);
        }

        private void Loop()
        {
            var listener = m_listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch { break; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                var req = ctx.Request;
                var path = Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/');
                if (req.HttpMethod == "GET" && path == "list.php")
                    List(req, res);
                else if (req.HttpMethod == "GET")
                    ServeFile(path, res);
                else if (req.HttpMethod == "POST" && path == SupportPath)
                    Upload(req, res);
                else
                    res.StatusCode = 404;
            }
            catch (Exception ex)
            {
                res.StatusCode = 500;
                Write(res, ex.Message);
            }
            finally
            {
                try { res.Close(); } catch { }
            }
        }

        private void List(HttpListenerRequest req, HttpListenerResponse res)
        {
            var product = req.QueryString["product"];
            var subdir = req.QueryString["subdir"] ?? "";
            var dir = LocalPath(subdir);
            if (string.IsNullOrEmpty(product) || dir == null)
            {
                res.StatusCode = 400;
                return;
            }
            if (product != m_product || !Directory.Exists(dir))
                return;
            var names = Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal);
            Write(res, string.Concat(names.Select(n => n + "\n")));
        }

        private void ServeFile(string path, HttpListenerResponse res)
        {
            var file = LocalPath(path);
            if (file == null) { res.StatusCode = 400; return; }
            if (!File.Exists(file)) { res.StatusCode = 404; return; }
            res.ContentType = "application/octet-stream";
            var bytes = File.ReadAllBytes(file);
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Maps a relative URL path into the root folder; null when it leaves the root.</summary>
        private string LocalPath(string relative)
        {
            var full = Path.GetFullPath(Path.Combine(m_root, relative.TrimStart('/')));
            return full == m_root || full.StartsWith(m_root + Path.DirectorySeparatorChar) ? full : null;
        }

        private void Upload(HttpListenerRequest req, HttpListenerResponse res)
        {
            byte[] body;
            using (var ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            var parts = ParseMultipart(req.ContentType, body);
            var file = parts?.FirstOrDefault(p => p.FileName != null);
            var fileName = file == null ? "" : Path.GetFileName(file.FileName);
            if (fileName.Length == 0)
            {
                res.StatusCode = 400;
                Write(res, "Cannot parse the upload.");
                return;
            }

            string dir;
            lock (m_uploadLock)
            {
                Directory.CreateDirectory(UploadsDir);
                var n = Directory.GetDirectories(UploadsDir).Length + 1;
                while (Directory.Exists(Path.Combine(UploadsDir, n.ToString()))) n++;
                dir = Directory.CreateDirectory(Path.Combine(UploadsDir, n.ToString())).FullName;
            }
            File.WriteAllBytes(Path.Combine(dir, fileName), file.Data);
            var fields = new StringBuilder();
            foreach (var name in new[] {"title", "product", "customer"})
            {
                var part = parts.FirstOrDefault(p => p.Name == name && p.FileName == null);
                fields.Append(name + ": " + (part == null ? "" : Encoding.UTF8.GetString(part.Data)) + "\n");
            }
            File.WriteAllText(Path.Combine(dir, "fields.txt"), fields.ToString(), new UTF8Encoding(false));
            Write(res, "OK");
        }

        private class Part
        {
            public string Name, FileName;
            public byte[] Data;
        }

        /// <summary>Splits a multipart/form-data body into its parts; null when it is not one.</summary>
        private static List<Part> ParseMultipart(string contentType, byte[] body)
        {
            if (contentType == null || !contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                return null;
            var bpos = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (bpos < 0) return null;
            var boundary = contentType.Substring(bpos + 9).Split(';')[0].Trim().Trim('"');
            var delim = Encoding.ASCII.GetBytes("--" + boundary);
            var next = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            var headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");

            var parts = new List<Part>();
            int pos = IndexOf(body, delim, 0);
            if (pos < 0) return null;
            pos += delim.Length;
            while (true)
            {
                if (pos + 2 > body.Length) return null;
                if (body[pos] == '-' && body[pos + 1] == '-') return parts;
                if (body[pos] != '\r' || body[pos + 1] != '\n') return null;
                pos += 2;
                var hend = IndexOf(body, headerEnd, pos);
                if (hend < 0) return null;
                var headers = Encoding.UTF8.GetString(body, pos, hend - pos);
                var start = hend + 4;
                var end = IndexOf(body, next, start);
                if (end < 0) return null;
                var part = new Part { Data = new byte[end - start] };
                Array.Copy(body, start, part.Data, 0, part.Data.Length);
                foreach (var line in headers.Split(new[] {"\r\n"}, StringSplitOptions.None))
                {
                    if (!line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase)) continue;
                    part.Name = HeaderParam(line, "name");
                    part.FileName = HeaderParam(line, "filename");
                }
                if (part.Name == null) return null;
                parts.Add(part);
                pos = end + next.Length;
            }
        }

        private static string HeaderParam(string line, string key)
        {
            foreach (var item in line.Split(';').Skip(1))
            {
                var kv = item.Trim().Split(new[] {'='}, 2);
                if (kv.Length == 2 && kv[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    return kv[1].Trim().Trim('"');
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        private static void Write(HttpListenerResponse res, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            res.ContentType = "text/plain; charset=utf-8";
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public static int Main(string[] args)
        {
            if (args.Length != 3 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("Usage: mono UpdateServer.exe <port> <root folder> <product>");
                return 2;
            }
            var server = new UpdateServer(args[1], args[2]);
            server.Start(port);
            Console.WriteLine("Listening on " + server.BaseUrl + " (support: " + server.SupportUrl + ")");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
