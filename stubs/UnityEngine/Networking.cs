// Stand-in of the Unity engine: WWW, WWWForm and UnityWebRequest doing real HTTP in the background while frames run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName)> fields = new List<(string, byte[], string)>();
        public void AddField(string fieldName, string value) { fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { fields.Add((fieldName, contents, fileName ?? "file.dat")); }

        internal HttpContent Content()
        {
            if (!fields.Any(f => f.fileName != null))
                return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, Encoding.UTF8.GetString(f.data))));
            var multipart = new MultipartFormDataContent();
            foreach (var f in fields)
            {
                var part = new ByteArrayContent(f.data);
                if (f.fileName != null) { part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream"); multipart.Add(part, f.name, f.fileName); }
                else multipart.Add(part, f.name);
            }
            return multipart;
        }
    }

    internal sealed class HttpCall
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task task;
        public byte[] body = new byte[0];
        public long status;
        public string error;

        public HttpCall(string url, HttpMethod method, HttpContent content)
        {
            task = Run(url, method, content);
            lock (PlayerLoopHost.requests) PlayerLoopHost.requests.Add(task);
        }
        public bool done { get { return task.IsCompleted; } }
        public void Abort() { cancel.Cancel(); }

        async Task Run(string url, HttpMethod method, HttpContent content)
        {
            try
            {
                using (var request = new HttpRequestMessage(method, url) { Content = content })
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    status = (long)response.StatusCode;
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    body = data;
                }
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested) { error = "Request aborted"; }
            catch (OperationCanceledException) { error = "Request timeout"; }
            catch (Exception e) { error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message; }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpCall call;
        bool disposed;
        public WWW(string url) { this.url = url; call = new HttpCall(url, HttpMethod.Get, null); }
        public WWW(string url, WWWForm form) { this.url = url; call = new HttpCall(url, HttpMethod.Post, form.Content()); }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            var content = new ByteArrayContent(postData ?? new byte[0]);
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            call = new HttpCall(url, HttpMethod.Post, content);
        }

        public string url { get; private set; }
        public bool isDone { get { return disposed || call.done; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return disposed && !call.done ? "Request aborted" : isDone ? call.error : null; } }
        public byte[] bytes { get { return isDone ? call.body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return new Texture2D(2, 2); } }
        public void Dispose() { if (!call.done) call.Abort(); disposed = true; }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
