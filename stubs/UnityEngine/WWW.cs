// Stand-in for Unity's UnityEngine.WWW: reads file:// and plain paths at once; the stand-in has no
// network, so other addresses end with an error.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Reads a local file synchronously in the constructor and fails any other address at once,
    /// unlike Unity's WWW, which downloads asynchronously.
    /// </summary>
    [Obsolete("Use UnityWebRequest, a fully featured replacement which is more efficient and has additional features")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public WWW(string url)
        {
            m_Url = url;
            string path = url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                path = Uri.UnescapeDataString(path.Substring("file://".Length));
            if (path.Contains("://"))
            {
                m_Error = "Cannot connect to destination host";
                return;
            }
            if (!File.Exists(path))
            {
                m_Error = "Cannot read file: " + path;
                return;
            }
            m_Bytes = File.ReadAllBytes(path);
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return m_Error; } }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
        public AssetBundle assetBundle { get { return null; } }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() {}
    }
}
