// Stand-in for UnityEngine.Networking (Unity's web requests): UnityWebRequest sent in the background, its
// AsyncOperation to yield, and the download handlers that keep the bytes, the text or a decoded texture.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        HttpFetch fetch;
        volatile HttpFetch result;      // set once the download handler has the data

        public UnityWebRequest() : this(null, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone
        {
            get { return result != null; }
        }

        // Null while running and on success.
        public string error
        {
            get { return isDone ? result.error : null; }
        }

        public long responseCode
        {
            get { return isDone ? result.responseCode : 0; }
        }

        public bool isNetworkError
        {
            get { return isDone && result.networkError; }
        }

        public bool isHttpError
        {
            get { return isDone && !result.networkError && result.responseCode >= 400; }
        }

        public float downloadProgress
        {
            get { return isDone ? 1f : 0f; }
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            string value;
            return isDone && result.responseHeaders.TryGetValue(name.ToUpperInvariant(), out value) ? value : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (fetch != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be changed");
            }
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            fetch = new HttpFetch(url, method, null, requestHeaders, finished =>
            {
                if (downloadHandler != null)
                {
                    downloadHandler.data = finished.data ?? new byte[0];
                }
                result = finished;
                operation.isDone = true;
            });
            return operation;
        }

        [Obsolete("Use SendWebRequest")]
        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        public void Abort()
        {
            if (fetch != null)
            {
                fetch.Abort();
            }
        }

        public void Dispose()
        {
            Abort();
        }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }

        public string text
        {
            get { return HttpFetch.Text(data); }
        }

        public bool isDone
        {
            get { return data != null; }
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // Decodes the downloaded PNG or JPEG into a texture (on the first read, on the caller's thread); null when
    // the bytes are not an image.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;

        public DownloadHandlerTexture() : this(true)
        {
        }

        public DownloadHandlerTexture(bool readable)
        {
            this.readable = readable;
        }

        public bool readable { get; private set; }

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && data != null)
                {
                    var decoded = new Texture2D(2, 2);
                    if (decoded.LoadImage(data))
                    {
                        m_Texture = decoded;
                    }
                }
                return m_Texture;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }
    }
}
