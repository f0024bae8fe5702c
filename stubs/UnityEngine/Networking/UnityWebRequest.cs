// Stand-in for UnityEngine.Networking (Unity's web requests): UnityWebRequest sent in the background, its
// AsyncOperation to yield, and the download handlers that keep the bytes or a decoded texture.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        HttpFetch fetch;
        volatile HttpFetch result;      // set once the download handler has the data

        public UnityWebRequest(string url) : this(url, "GET")
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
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

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (fetch != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent");
            }
            var operation = new UnityWebRequestAsyncOperation();
            fetch = new HttpFetch(url, method, null, null, finished =>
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

        // Aborts the request if it is still running.
        public void Dispose()
        {
            if (fetch != null)
            {
                fetch.Abort();
            }
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    // Decodes the downloaded PNG or JPEG into a texture on the first read (on the caller's thread); null when the
    // bytes are not an image.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;

        public DownloadHandlerTexture(bool readable)
        {
        }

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
    }
}
