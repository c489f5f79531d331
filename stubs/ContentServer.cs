/*
 * Stand-in for the content server: a small static HTTP server on 127.0.0.1 that serves a folder by
 * URL path, whatever the host name, so the app's own addresses reach it through a proxy setting.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public sealed class ContentServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string root;

        public ContentServer(string folder)
        {
            root = Path.GetFullPath(folder) + Path.DirectorySeparatorChar;
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; } }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(client));
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string target = reader.ReadLine()?.Split(' ')[1] ?? "/";
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                string path = Uri.UnescapeDataString(new Uri(new Uri("http://host/"), target).AbsolutePath);
                string file = Path.GetFullPath(Path.Combine(root, Path.Combine(path.Split('/', StringSplitOptions.RemoveEmptyEntries))));
                bool found = file.StartsWith(root, StringComparison.Ordinal) && File.Exists(file);
                byte[] body = found ? File.ReadAllBytes(file) : new byte[0];
                string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(body);
            }
        }

        public void Dispose() { listener.Stop(); }
    }
}
