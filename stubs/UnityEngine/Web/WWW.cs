// Stand-in for the Unity engine's WWW and WWWForm (real HTTP on a worker thread, sent to the server address setting when set), written for this project's build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    // The request runs at once on a worker thread; a coroutine that yields it waits until isDone.
    // When EngineHost.ServerAddress is set, the request goes to the same path and query on that
    // address instead of the scheme, host and port in the URL. Without it, only a loopback host is
    // contacted: this build reaches no other machine.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private readonly byte[] m_PostData;
        private readonly Dictionary<string, string> m_RequestHeaders;

        private volatile bool m_IsDone;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        /// <summary>
        /// The response headers are kept here, but no property exposes them, unlike Unity's WWW,
        /// whose responseHeaders returns them.
        /// </summary>
        private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        private HttpWebRequest m_Request;
        private volatile bool m_Disposed;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            m_PostData = postData;
            m_RequestHeaders = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            if (postData != null && !m_RequestHeaders.ContainsKey("Content-Type"))
                m_RequestHeaders["Content-Type"] = "application/x-www-form-urlencoded";
            ThreadPool.QueueUserWorkItem(_ => Run());
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_IsDone; } }
        public override bool keepWaiting { get { return !m_IsDone; } }

        public string error { get { return m_IsDone ? m_Error : null; } }

        public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }

        public string text
        {
            get
            {
                if (!m_IsDone)
                    return "";
                return Encoding.UTF8.GetString(m_Bytes);
            }
        }

        public void Dispose()
        {
            m_Disposed = true;
            HttpWebRequest request = m_Request;
            if (request != null && !m_IsDone)
                request.Abort();
        }

        public static string EscapeURL(string s)
        {
            if (s == null)
                return null;
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        // The address the request really goes to, or null with the reason in error.
        internal static Uri Target(string url, out string error)
        {
            error = null;
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                error = "<url> malformed";
                return null;
            }
            string server = EngineHost.ServerAddress;
            if (!string.IsNullOrEmpty(server))
            {
                Uri redirected;
                if (!Uri.TryCreate(server.TrimEnd('/') + uri.PathAndQuery, UriKind.Absolute, out redirected))
                {
                    error = "<url> malformed";
                    return null;
                }
                return redirected;
            }
            if (!uri.IsLoopback)
            {
                error = "No server address set: this build reaches no host but this machine";
                return null;
            }
            return uri;
        }

        private void Run()
        {
            try
            {
                string targetError;
                Uri target = Target(m_Url, out targetError);
                if (target == null)
                {
                    m_Error = targetError;
                    return;
                }
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
                m_Request = request;
                request.Proxy = null;
                request.AllowAutoRedirect = true;
                request.Method = m_PostData != null ? "POST" : "GET";
                foreach (KeyValuePair<string, string> header in m_RequestHeaders)
                    SetHeader(request, header.Key, header.Value);
                if (m_Disposed)
                {
                    m_Error = "aborted";
                    return;
                }
                if (m_PostData != null)
                {
                    request.ContentLength = m_PostData.Length;
                    using (Stream body = request.GetRequestStream())
                        body.Write(m_PostData, 0, m_PostData.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e)
                {
                    response = e.Response as HttpWebResponse;
                    if (response == null)
                    {
                        m_Error = Describe(e);
                        return;
                    }
                }
                using (response)
                {
                    ReadResponse(response);
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            finally
            {
                m_IsDone = true;
            }
        }

        private void ReadResponse(HttpWebResponse response)
        {
            int status = (int)response.StatusCode;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["STATUS"] = "HTTP/" + response.ProtocolVersion + " " + status + " " + response.StatusDescription;
            foreach (string key in response.Headers.AllKeys)
                headers[key.ToUpperInvariant()] = response.Headers[key];
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream memory = new MemoryStream())
            {
                if (stream != null)
                    stream.CopyTo(memory);
                m_Bytes = memory.ToArray();
            }
            m_ResponseHeaders = headers;
            if (status >= 400)
                m_Error = status + " " + response.StatusDescription;
        }

        internal static string Describe(WebException e)
        {
            switch (e.Status)
            {
                case WebExceptionStatus.ConnectFailure:
                    return "Cannot connect to destination host";
                case WebExceptionStatus.NameResolutionFailure:
                    return "Cannot resolve destination host";
                case WebExceptionStatus.Timeout:
                    return "Request timeout";
                case WebExceptionStatus.RequestCanceled:
                    return "aborted";
                default:
                    return e.Message;
            }
        }

        internal static void SetHeader(HttpWebRequest request, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-type":
                    request.ContentType = value;
                    break;
                case "user-agent":
                    request.UserAgent = value;
                    break;
                case "accept":
                    request.Accept = value;
                    break;
                case "content-length":
                    break;
                default:
                    request.Headers[name] = value;
                    break;
            }
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public WWWForm()
        {
        }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                // This stub always sends url-encoded fields and has no AddBinaryData, whereas
                // Unity's WWWForm has AddBinaryData and then sends multipart/form-data with its
                // boundary in this header.
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }

        // The fields URL-encoded as "name=value&name=value".
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> entry in fields)
                {
                    if (sb.Length > 0)
                        sb.Append('&');
                    sb.Append(WWW.EscapeURL(entry.Key)).Append('=').Append(WWW.EscapeURL(entry.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
