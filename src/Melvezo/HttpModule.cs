/*
 * Downloads a file for a LoadRequest and replies with the result. Handler starts the async
 * Download and yields each frame until the task ends. On success it stores the bytes and writes
 * them to LocalCachePath; otherwise, when FallbackToCache allows, it reads that cached copy, and
 * then it calls Reply. Download turns an exception, timeout or non-success status into null, so
 * Handler only checks the task's status and whether there is a result.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Loads files over HTTP for the whole run. A load keeps a copy at its cache path and, when
    /// asked, falls back to that copy if the download fails.
    /// </summary>
    public class HttpModule : Module
    {
        /// <summary>
        /// Download WebPath; Data holds the bytes and Success tells whether there are any.
        /// </summary>
        public class LoadRequest : RequestBase
        {
            public string WebPath;
            public string LocalCachePath;
            public bool FallbackToCache;
            public int TimeoutSecond = 30;

            public bool Success;
            public byte[] Data;
        }

        static readonly HttpClient client = new HttpClient();

        [RequestHandler]
        IEnumerator Handler(LoadRequest req)
        {
            var download = Download(req.WebPath, req.TimeoutSecond);
            // Yields once per frame until the task finishes, so reading Result below does not
            // block.
            while (!download.IsCompleted)
                yield return null;

            if (download.Status == TaskStatus.RanToCompletion && download.Result != null)
            {
                req.Data = download.Result;
                req.Success = true;
                if (!string.IsNullOrEmpty(req.LocalCachePath))
                {
                    try
                    {
                        // A failed cache write is only logged, and the request still succeeds with
                        // the downloaded bytes.
                        File.WriteAllBytes(req.LocalCachePath, req.Data);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("HttpModule: can't cache " + req.LocalCachePath + ": " + e.Message);
                    }
                }
            }
            else if (req.FallbackToCache && !string.IsNullOrEmpty(req.LocalCachePath) && File.Exists(req.LocalCachePath))
            {
                // Success is true for a cache hit too, so Success alone does not tell cached bytes
                // from fresh ones.
                req.Data = File.ReadAllBytes(req.LocalCachePath);
                req.Success = true;
            }
            else
            {
                req.Data = null;
                req.Success = false;
            }
            // Each of the three branches above reaches this call, so a failed load is answered as
            // well.
            req.Reply();
        }

        static async Task<byte[]> Download(string url, int timeoutSecond)
        {
            try
            {
                // With the default of 30, GetAsync is cancelled after 30 seconds; the cancellation
                // is caught below and becomes null.
                using (var cancel = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeoutSecond)))
                using (var response = await client.GetAsync(url, cancel.Token).ConfigureAwait(false))
                {
                    // A status such as 404 gives null instead of the body of the error response.
                    if (!response.IsSuccessStatusCode)
                        return null;
                    return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("HttpModule: can't load " + url + ": " + e.Message);
                return null;
            }
        }
    }
}
