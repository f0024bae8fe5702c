// Stand-in for Unity's web transport (behind WWW and UnityEngine.Networking.UnityWebRequest): a real request
// over HTTP(S) with HttpClient, or the read of a file:// URL, run in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class HttpFetch
    {
        static readonly HttpClient client = new HttpClient();

        public byte[] data;
        public long responseCode;
        public string error;                // null on success
        public volatile bool isDone;

        readonly CancellationTokenSource cancel = new CancellationTokenSource();

        // Starts the request in the background; onDone runs on that background thread once the results are set.
        public HttpFetch(string url, string method, byte[] body, string contentType, Action<HttpFetch> onDone)
        {
            Task.Run(async () =>
            {
                try
                {
                    await Fetch(url, method, body, contentType);
                }
                catch (Exception e)
                {
                    error = cancel.IsCancellationRequested ? "Request aborted" : (e.InnerException ?? e).Message;
                }
                isDone = true;
                if (onDone != null)
                {
                    onDone(this);
                }
            });
        }

        public void Abort()
        {
            cancel.Cancel();
        }

        async Task Fetch(string url, string method, byte[] body, string contentType)
        {
            Uri uri = new Uri(url);
            if (uri.IsFile)
            {
                data = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token);
                responseCode = 200;
                return;
            }
            using (var request = new HttpRequestMessage(new HttpMethod(method), uri))
            {
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    responseCode = (long)response.StatusCode;
                    data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!response.IsSuccessStatusCode)
                    {
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
        }

        // UTF-8 text without a byte order mark.
        public static string Text(byte[] bytes)
        {
            if (bytes == null)
            {
                return String.Empty;
            }
            string text = System.Text.Encoding.UTF8.GetString(bytes);
            return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
        }
    }
}
