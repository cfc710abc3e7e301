// Stand-in for Unity's UnityWebRequest (GET) and its download handlers. The machine's one web server
// is the bundle server stand-in (stubs/BundleServer), in process: a request to "http://localhost/..."
// reaches it; any other host can't be reached. The body arrives over frames, 64 KB a frame, into the
// download handler.
using System;
using System.IO;
using System.Text;
using AssetBundleServer;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        const int BytesPerFrame = 64 * 1024;

        byte[] m_Body;
        bool m_Sent;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public bool isDone { get { return result != Result.InProgress; } }

        public float downloadProgress
        {
            get { return isDone ? 1f : m_Body == null || m_Body.Length == 0 ? 0f : (float)downloadedBytes / m_Body.Length; }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Sent)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be changed");
            m_Sent = true;
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            operation.m_Step = o => Step();
            EngineCore.AddOperation(operation);
            return operation;
        }

        // One frame of the transfer; true once it is over.
        bool Step()
        {
            if (isDone)
                return true;
            if (m_Body == null)
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https") || uri.Host != BundleServer.Host)
                    return Fail(Result.ConnectionError, "Cannot resolve destination host");
                byte[] body;
                responseCode = BundleServer.Get(uri, out body);
                // Any code other than 200 fails here, and the error body never reaches the
                // download handler. Unity gives ProtocolError only for codes of 400 and up, and it
                // still passes the response body to the handler.
                if (responseCode != 200)
                    return Fail(Result.ProtocolError, "HTTP/1.1 " + responseCode + " " + Encoding.UTF8.GetString(body));
                m_Body = body;
            }

            int count = (int)Math.Min(BytesPerFrame, m_Body.Length - (long)downloadedBytes);
            if (downloadHandler != null)
                downloadHandler.ReceiveData(m_Body, (int)downloadedBytes, count);
            downloadedBytes += (ulong)count;
            if ((long)downloadedBytes < m_Body.Length)
                return false;
            result = Result.Success;
            if (downloadHandler != null)
                downloadHandler.CompleteContent();
            return true;
        }

        bool Fail(Result failure, string message)
        {
            result = failure;
            error = message;
            if (downloadHandler != null)
                downloadHandler.CompleteContent();
            return true;
        }

        public void Abort()
        {
            if (m_Sent && !isDone)
                Fail(Result.ConnectionError, "Request aborted");
        }

        public void Dispose()
        {
            Abort();
            if (downloadHandler != null)
                downloadHandler.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public bool isDone { get; private set; }

        public byte[] data { get { return GetData(); } }

        public string text
        {
            get
            {
                byte[] bytes = GetData();
                return bytes == null ? null : Encoding.UTF8.GetString(bytes);
            }
        }

        protected virtual byte[] GetData() { return null; }

        protected internal abstract void ReceiveData(byte[] data, int offset, int count);

        protected internal virtual void CompleteContent()
        {
            isDone = true;
        }

        public virtual void Dispose() {}
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream m_Data = new MemoryStream();

        protected override byte[] GetData() { return m_Data.ToArray(); }

        protected internal override void ReceiveData(byte[] data, int offset, int count)
        {
            m_Data.Write(data, offset, count);
        }
    }

    // Writes the body to its file as it arrives; the file is made (or emptied) by the first bytes, so
    // a request that fails before any leaves no file.
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;
        FileStream m_File;

        public DownloadHandlerFile(string path)
        {
            m_Path = path;
        }

        protected internal override void ReceiveData(byte[] data, int offset, int count)
        {
            if (m_File == null)
                m_File = new FileStream(m_Path, FileMode.Create, FileAccess.Write);
            m_File.Write(data, offset, count);
        }

        protected internal override void CompleteContent()
        {
            Dispose();
            base.CompleteContent();
        }

        public override void Dispose()
        {
            if (m_File != null)
                m_File.Dispose();
            m_File = null;
        }
    }
}
