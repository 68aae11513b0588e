// Stand-in for the engine's WWW and WWWForm: real HTTP GET/POST done on a background thread (the system HTTP proxy
// setting applies); a coroutine that yields the WWW resumes once the request has completed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        readonly string m_url;
        volatile bool done;
        byte[] m_bytes = new byte[0];
        string m_error;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Hashtable headers)
        {
            m_url = url;
            new System.Threading.Thread(() => Fetch(postData, headers)) { IsBackground = true }.Start();
        }

        void Fetch(byte[] postData, Hashtable headers)
        {
            try
            {
                // a file URL ("file:///" + path, as scripts build it) reads the local file
                if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { m_bytes = File.ReadAllBytes(Uri.UnescapeDataString(m_url.Substring(7))); done = true; return; }
                var req = (HttpWebRequest)WebRequest.Create(m_url);
                req.Timeout = 30000;
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string k = h.Key.ToString(), v = Convert.ToString(h.Value);
                        if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = v;
                        else if (k.Equals("User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = v;
                        else if (k.Equals("Accept", StringComparison.OrdinalIgnoreCase)) req.Accept = v;
                        else if (!k.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) req.Headers[k] = v;
                    }
                if (postData != null)
                {
                    req.Method = "POST";
                    if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
                    req.ContentLength = postData.Length;
                    using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }
                HttpWebResponse resp;
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch (WebException e)
                {
                    resp = e.Response as HttpWebResponse;
                    if (resp == null) throw;
                    m_error = (int)resp.StatusCode + " " + resp.StatusDescription;
                }
                using (resp)
                using (Stream s = resp.GetResponseStream())
                using (var ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    m_bytes = ms.ToArray();
                }
            }
            catch (Exception e) { m_error = e.Message; }
            done = true;
        }

        public string url { get { return m_url; } }
        public bool isDone { get { return done; } }
        public string error { get { return done ? m_error : null; } }
        public byte[] bytes { get { return done ? m_bytes : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(m_bytes) : ""; } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); t.name = m_url; return t; } }
        public void Dispose() { }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if (c < 128 && (char.IsLetterOrDigit(c) || "-_.".IndexOf(c) >= 0)) sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var buf = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '+') buf.Add((byte)' ');
                else if (s[i] == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2])) { buf.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
                else buf.AddRange(e.GetBytes(s[i].ToString()));
            }
            return e.GetString(buf.ToArray());
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public Hashtable headers { get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.ConvertAll(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)).ToArray())); }
        }
    }
}
