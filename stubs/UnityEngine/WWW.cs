// Stand-in for UnityEngine.WWW: real HTTP GET/POST (to this machine) and file:// reads, done in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string name, string value) { fields[name] = value; }
        public void AddField(string name, int value) { fields[name] = value.ToString(); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Task task;
        byte[] data;
        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Only ever 0 or 1 here, unlike Unity, which reports partial download progress.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); } }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://")) { data = File.ReadAllBytes(new Uri(url).LocalPath); return; }
                    HttpResponseMessage res = form == null ? await http.GetAsync(url)
                                                           : await http.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    data = await res.Content.ReadAsByteArrayAsync();
                    if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
            });
        }
        /// <summary>
        /// Does nothing in this stub, while Unity's Dispose stops a download in progress.
        /// </summary>
        public void Dispose() { }
    }
}
