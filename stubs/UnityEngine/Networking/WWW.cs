// Stand-in for UnityEngine.WWW, WWWForm and ThreadPriority (Unity's simple web requests): a real GET, or a POST
// of a form, run in the background; a coroutine can yield the WWW until it is done.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? String.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        // The fields as application/x-www-form-urlencoded: name=value pairs, escaped, joined by '&'.
        public byte[] data
        {
            get
            {
                var body = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in fields)
                {
                    if (body.Length > 0)
                    {
                        body.Append('&');
                    }
                    body.Append(Escape(pair.Key)).Append("=").Append(Escape(pair.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }

        static string Escape(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpFetch fetch;

        public WWW(string url)
        {
            fetch = new HttpFetch(url, "GET", null, null, null);
        }

        // Posts the form's fields.
        public WWW(string url, WWWForm form)
        {
            fetch = new HttpFetch(url, "POST", form.data, "application/x-www-form-urlencoded", null);
        }

        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

        public bool isDone
        {
            get { return fetch.isDone; }
        }

        // Null on success.
        public string error
        {
            get { return isDone ? fetch.error : null; }
        }

        public byte[] bytes
        {
            get { return isDone && fetch.data != null ? fetch.data : new byte[0]; }
        }

        public string text
        {
            get { return isDone ? HttpFetch.Text(fetch.data) : String.Empty; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        // Aborts the request if it is still running.
        public void Dispose()
        {
            fetch.Abort();
        }
    }
}
