// Stand-in for Unity's WWW: downloads a url in the background (file: read from disk, http(s) through HttpClient);
// a coroutine yielding it resumes once isDone (a file at once, http when the answer has come).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task<byte[]> m_Task;
        string m_Error;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) m_Task = ReadFile(url);
            else m_Task = Task.Run(() => Fetch(url, postData));
        }

        // Local files are read at once, so they are done before the first yield returns.
        static Task<byte[]> ReadFile(string url)
        {
            try
            {
                return Task.FromResult(File.ReadAllBytes(new Uri(url).LocalPath));
            }
            catch (Exception e)
            {
                return Task.FromException<byte[]>(e);
            }
        }

        static async Task<byte[]> Fetch(string url, byte[] postData)
        {
            var uri = new Uri(url);
            HttpResponseMessage response = postData == null
                ? await s_Http.GetAsync(uri).ConfigureAwait(false)
                : await s_Http.PostAsync(uri, new ByteArrayContent(postData)).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Task.IsCompleted; } }
        /// <summary>
        /// Jumps from 0 to 1 in this stub, whereas Unity reports fractional download progress.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>Null while loading and on success; the failure's message otherwise.</summary>
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (m_Task.IsFaulted && m_Error == null)
                {
                    Exception e = m_Task.Exception.GetBaseException();
                    m_Error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message;
                }
                return m_Error;
            }
        }

        public byte[] bytes { get { return isDone && m_Task.Status == TaskStatus.RanToCompletion ? m_Task.Result : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }

        /// <summary>
        /// Spaces become %20 here, whereas Unity's EscapeURL writes them as +.
        /// </summary>
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? ""); }

        /// <summary>
        /// Does nothing in this stub; Unity's Dispose aborts a download that is still running.
        /// </summary>
        public void Dispose() { }
    }
}
