// Stands in for the game's server: the HTTP/1.1 front end as the client's HttpWebRequest polyfill speaks it
// (absolute-URI request line, keep-alive, Content-Length bodies, always status 200).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public sealed class HttpFront : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Server server;

        public HttpFront(Server server, string host, int port)
        {
            this.server = server;
            listener = new TcpListener(Dns.GetHostAddresses(host)[0], port);
            listener.Start();
            BaseUrl = "http://" + host + ":" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            server.BaseUrl = BaseUrl;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; private set; }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string path;
                    Dictionary<string, string> headers;
                    byte[] body;
                    while (ReadRequest(stream, out path, out headers, out body))
                    {
                        int status;
                        byte[] reply = server.Handle(path, headers, body, out status);
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + (status == 200 ? "200 OK" : status + " Unauthorized") + "\r\nContent-Type: application/octet-stream\r\nConnection: Keep-Alive\r\nContent-Length: " + reply.Length + "\r\n\r\n");
                        byte[] all = new byte[head.Length + reply.Length];
                        Buffer.BlockCopy(head, 0, all, 0, head.Length);
                        Buffer.BlockCopy(reply, 0, all, head.Length, reply.Length);
                        stream.Write(all, 0, all.Length);
                    }
                }
                catch (IOException) { }
                catch (Exception ex) { Console.WriteLine("request failed: " + ex); }
            }
        }

        /// <summary>Reads one request; the request line may carry the absolute URI. False at end of stream.</summary>
        private static bool ReadRequest(Stream stream, out string path, out Dictionary<string, string> headers, out byte[] body)
        {
            path = null; body = null;
            headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string line = ReadLine(stream);
            if (line == null) return false;
            string[] parts = line.Split(' ');
            if (parts.Length < 3) throw new IOException("bad request line: " + line);
            path = parts[1].StartsWith("http", StringComparison.OrdinalIgnoreCase) ? new Uri(parts[1]).AbsolutePath : parts[1];
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string length;
            body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
            for (int read = 0, n; read < body.Length; read += n)
            {
                if ((n = stream.Read(body, read, body.Length - read)) <= 0) throw new IOException("body cut short");
            }
            return true;
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n') return sb.ToString().TrimEnd('\r');
                sb.Append((char)b);
            }
            return sb.Length > 0 ? sb.ToString() : null;
        }

        public void Dispose()
        {
            listener.Stop();
            server.Dispose();
        }
    }
}
