// Stand-in for Unity's WWW and WWWForm, written from the callers in src/ (HTTP.cs, Check.cs, UploadFile.cs).
// Requests really go over HTTP on a background task, so isDone turns true without the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
    public class WWWForm {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
        readonly string boundary = "----UnityForm" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddBinaryData(string fieldName, byte[] contents) { files.Add(new KeyValuePair<string, byte[]>(fieldName, contents)); }

        public Dictionary<string, string> headers {
            get {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"";
                return h;
            }
        }

        public byte[] data {
            get {
                if (files.Count == 0) {
                    List<string> parts = new List<string>();
                    foreach (var f in fields) parts.Add(WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value));
                    return Encoding.UTF8.GetBytes(string.Join("&", parts));
                }
                MemoryStream s = new MemoryStream();
                foreach (var f in fields)
                    Write(s, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in files) {
                    Write(s, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"; filename=\"" + f.Key + ".dat\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    s.Write(f.Value, 0, f.Value.Length);
                    Write(s, "\r\n");
                }
                Write(s, "--" + boundary + "--\r\n");
                return s.ToArray();
            }
        }
        static void Write(Stream s, string text) { byte[] b = Encoding.UTF8.GetBytes(text); s.Write(b, 0, b.Length); }
    }

    public class WWW {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        byte[] body = new byte[0];
        string err;
        readonly string url;

        public WWW(string url) { this.url = url; Send(null, null); }
        public WWW(string url, WWWForm form) { this.url = url; Send(form.data, form.headers); }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) { this.url = url; Send(postData, headers); }

        public bool isDone { get { return done; } }
        public string error { get { return err; } }
        public byte[] bytes { get { return body; } }
        public string text { get { return Encoding.UTF8.GetString(body); } }
        public Texture2D texture {
            get {
                // Unity decodes the image into pixels. This stub only reads a PNG's width and
                // height from its header, and any other body gives a blank 8x8 texture.
                Texture2D t = new Texture2D(8, 8);
                if (body.Length > 24 && body[1] == 'P' && body[2] == 'N' && body[3] == 'G') {
                    t.width = body[16] << 24 | body[17] << 16 | body[18] << 8 | body[19];
                    t.height = body[20] << 24 | body[21] << 16 | body[22] << 8 | body[23];
                }
                return t;
            }
        }

        void Send(byte[] post, Dictionary<string, string> headers) {
            Task.Run(async () => {
                try {
                    HttpRequestMessage req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url);
                    string type = "application/x-www-form-urlencoded";
                    if (post != null) req.Content = new ByteArrayContent(post);
                    if (headers != null)
                        foreach (var h in headers) {
                            if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) type = h.Value;
                            else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    if (post != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                    using (HttpResponseMessage res = await client.SendAsync(req)) {
                        body = await res.Content.ReadAsByteArrayAsync();
                        if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                } catch (Exception e) {
                    err = e.InnerException != null ? e.InnerException.Message : e.Message;
                }
                done = true;
            });
        }
    }
}
