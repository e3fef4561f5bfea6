// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// WWW: a real HTTP request (GET, or POST when there is data to send) run in the background; a coroutine
// that yields it resumes once it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();
        readonly Task m_task;
        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;
        Dictionary<string, string> m_headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            }
            catch (Exception e)
            {
                m_error = e.Message; m_done = true; m_task = Task.CompletedTask;
                return;
            }
            if (postData != null) req.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (KeyValuePair<string, string> h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            m_task = Run(req);
        }

        async Task Run(HttpRequestMessage req)
        {
            try
            {
                using (HttpResponseMessage resp = await s_client.SendAsync(req).ConfigureAwait(false))
                {
                    Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    h["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> p in resp.Headers) h[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> p in resp.Content.Headers) h[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
                    m_bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    m_headers = h;
                    if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { m_error = e.Message; }
            finally { m_done = true; }
        }

        public string url { get; private set; }
        public bool isDone { get { return m_done; } }
        public override bool keepWaiting { get { return !m_done; } }
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return m_done ? m_headers : new Dictionary<string, string>(); } }

        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }

        /// <summary>
        /// Dispose does nothing in this stub, so a request still in progress runs on to its end and
        /// its result is still kept, whereas Unity's WWW stops the request and frees its resources
        /// on Dispose.
        /// </summary>
        public void Dispose() { }
    }
}
