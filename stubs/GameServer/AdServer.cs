// Stand-in for the ad servers (the banners' config.xml and images) and for the news banners that the web
// server hands out (getBanner.php). One small HTTP handler on 127.0.0.1: the games reach the ad addresses
// written in the code through their HTTP proxy setting, so requests come with absolute URIs; the news
// images are asked for directly. What it serves is built from a data file (AdData.txt); images are blank,
// and an image that no ad or news line lists is not found (404).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;

namespace GameServer
{
    public static class AdServer
    {
        static TcpListener listener;
        static List<string[]> records = new List<string[]>();
        public static int Port;

        // port -1: the "port" record of the data file; 0: any free port.
        public static void Start(string dataFile, int port = -1)
        {
            if (!File.Exists(dataFile)) { Console.WriteLine("ad server: no " + dataFile); return; }
            records = File.ReadAllLines(dataFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|')).ToList();
            if (port < 0) port = int.Parse(records.First(r => r[0] == "port")[1]);
            TcpListener l = listener = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            Console.WriteLine("ad server on 127.0.0.1:" + Port + " (the games' HTTP proxy)");
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = l.AcceptTcpClient(); } catch (Exception) { return; }
                    try { using (c) Serve(c.GetStream()); } catch (Exception e) { Console.WriteLine("ad server: " + e.Message); }
                }
            }) { IsBackground = true }.Start();
        }

        public static void Stop()
        {
            if (listener != null) listener.Stop();
            listener = null;
        }

        // One request, one answer, then the connection closes.
        static void Serve(NetworkStream s)
        {
            var reader = new StreamReader(s, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            Uri uri = new Uri(new Uri("http://127.0.0.1:" + Port), request.Length > 1 ? request[1] : "/");
            byte[] body;
            string type = "text/plain; charset=utf-8", status = "200 OK", image = Path.GetFileName(uri.AbsolutePath);
            if (uri.AbsolutePath.EndsWith("/config.xml")) { body = Encoding.UTF8.GetBytes(Config(uri.Host)); type = "text/xml"; }
            else if (uri.AbsolutePath.EndsWith("/getBanner.php")) body = Encoding.UTF8.GetBytes(News(HttpUtility.ParseQueryString(uri.Query)["BannerID"]));
            else if (image.Length > 0 && records.Any(r => r[0] == "ad" && r[5] == image || r[0] == "news" && r[3] == image)) { body = Png(32, 16); type = "image/png"; }
            else { body = Encoding.UTF8.GetBytes("not found"); status = "404 Not Found"; }
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            s.Write(head, 0, head.Length);
            s.Write(body, 0, body.Length);
        }

        // ad|zone|id|type|use|image|link|start|stop: a fold ad carries its own image; the lines of a roll or
        // scroll ad are its subADs. Images are asked for at http://<host>/download/ad_test/img/<image>.
        static string Config(string host)
        {
            var x = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<config><promotionGroup>");
            Func<string, string> a = v => SecurityElement.Escape(v);
            foreach (var zone in records.Where(r => r[0] == "ad").GroupBy(r => r[1]))
            {
                x.AppendFormat("<promotion zone=\"{0}\" imageurl=\"http://{1}/download/ad_test/img/\">", a(zone.Key), a(host));
                foreach (var ad in zone.GroupBy(r => r[2]))
                {
                    string[] f = ad.First();
                    string image = string.Format(" image=\"{0}\" link=\"{1}\" adStart=\"{2}\" adStop=\"{3}\"", a(f[5]), a(f[6]), a(f[7]), a(f[8]));
                    x.AppendFormat("<ad id=\"{0}\" type=\"{1}\" use=\"{2}\"{3}>", a(ad.Key), a(f[3]), a(f[4]), f[3] == "fold" ? image : "");
                    if (f[3] != "fold")
                        foreach (string[] r in ad)
                            x.AppendFormat("<subAD use=\"{0}\" image=\"{1}\" link=\"{2}\" adStart=\"{3}\" adStop=\"{4}\"/>", a(r[4]), a(r[5]), a(r[6]), a(r[7]), a(r[8]));
                    x.Append("</ad>");
                }
                x.Append("</promotion>");
            }
            return x.Append("</promotionGroup></config>").ToString();
        }

        // news|banner id|interval|image|link|start|end|status -> "0#" and the records
        // "interval^image base URL^image^link^start^end^status" split by '|'; "1#" when the banner has none.
        public static string News(string bannerId)
        {
            var news = records.Where(r => r[0] == "news" && r[1] == bannerId)
                .Select(r => string.Join("^", new[] { r[2], "http://127.0.0.1:" + Port + "/news/", r[3], r[4], r[5], r[6], r[7] })).ToList();
            return news.Count == 0 ? "1#" : "0#" + string.Join("|", news);
        }

        // A blank (transparent) PNG of the given size.
        static byte[] Png(int w, int h)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", BE(w).Concat(BE(h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            byte[] raw = new byte[h * (1 + w * 4)];
            using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(raw, 0, raw.Length);
            z.Write(BE((raw.Length % 65521 << 16) | 1), 0, 4);   // Adler-32 of zero bytes
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BE(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            s.Write(BE(data.Length), 0, 4);
            s.Write(td, 0, td.Length);
            s.Write(BE((int)~crc), 0, 4);
        }
    }
}
