/*
 * Runs DLC asset downloads and passes their progress back to the game as messages. On Android, the
 * handler sends a table of localized notification strings once and then hands each task's file
 * list to a native activity method. Three private string handlers take text reports, parse them
 * into the shared progress, per-file and completion message objects, and dispatch those messages.
 * DownloadForWindow is a coroutine that does the same work in-process with HttpModule, downloading
 * files one at a time and filling the same message objects. SetApplicationPause passes the pause
 * state to the native side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    using DatabaseReplication;
    using DatabaseReplication.Request;

    using SharpFileSystem;
    using SharpFileSystem.FileSystems;
    using Data.DB;

    public partial class AssetDownloaderHandler : MonoBehaviour
    {
        public void PrepareNotificationString()
        {
            // Builds lines of the form "key|translated text" joined by newlines, with no newline
            // after the last one. The result is kept in localizeStringDict, and
            // AddAssetDownloadTask checks that field to decide whether the table still has to be
            // sent.
            localizeStringDict =
                string.Format("{0}|{1}\n", "Text/Push/AssetDownload/NotificationChannelProgress",
                                            LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/NotificationChannelProgress"))
                + string.Format("{0}|{1}\n", "Text/Push/AssetDownload/NotificationChannelComplete",
                                            LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/NotificationChannelComplete"))
                + string.Format("{0}|{1}\n", "Text/Push/AssetDownload/ContentName",
                                            LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/ContentName"))
                + string.Format("{0}|{1}\n", "Text/Push/AssetDownload/DownloadComplete",
                                            LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/DownloadComplete"))
                + string.Format("{0}|{1}\n", "Text/Push/AssetDownload/DownloadFailed",
                                            LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/DownloadFailed"))
                + string.Format("{0}|{1}", "Text/Push/AssetDownload/DownloadProgress",
                                            LocalizationDataRepository.TranslateText("Text/Push/AssetDownload/DownloadProgress"));

            // AndroidJavaClass only works on an Android player. This reaches the current activity
            // through UnityPlayer and calls a Java method on it by name.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("CallNativeMakeLocalizeStringTable", localizeStringDict);
        }

        public void AddAssetDownloadTask(AddAssetDownloadTask message)
        {
            // The table is built only while localizeStringDict is still empty, so the first task
            // sends it and later tasks skip this step.
            if (localizeStringDict.IsNullOrEmpty())
            {
                PrepareNotificationString();
            }
            string webPath = message.SourceWebPath;
            // Files go under persistentDataPath/DLC/<DLCName>, the same root that
            // DownloadForWindow uses.
            string localPath = PathEx.Combine(Application.persistentDataPath, "DLC").PlatformCombine(message.DLCName);
            // Each file becomes "path|size|priority\n", with the priority enum written as its
            // integer. Entries with an empty path are dropped. For example, two files give
            // "a|1200|1\nb|800|0\n", and an empty list gives an empty string.
            string downloadFilesString = message.DownloadFiles.Aggregate(string.Empty, (string current, AddAssetDownloadTask.TaskData taskData) =>
            {
                if (taskData.Path.IsNullOrEmpty())
                {
                    return current;
                }
                return current + taskData.Path + '|' + taskData.Size + '|' + (int)taskData.Priority + '\n';
            });

            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("CallNativeDownloadAssetBundle", webPath, localPath, downloadFilesString, message.TotalSize);
        }

        private IEnumerator DownloadForWindow(AddAssetDownloadTask message)
        {
            long totalSize = message.TotalSize;
            int totalCount = message.DownloadFiles.Count;
            int downloadedFileCount = 0;
            long downloadedFileSize = 0;

            string webPath = message.SourceWebPath;
            string localPath = PathEx.Combine(Application.persistentDataPath, "DLC").PlatformCombine(message.DLCName);

            HttpModule.DownloadRequest req = new HttpModule.DownloadRequest();
            // One request object and one progress callback serve every file. The callback adds the
            // current file's bytes to downloadedFileSize, which grows only after a file is
            // verified. For example, 5000 bytes from earlier files plus 300 bytes of the current
            // file report CurrentSize 5300.
            req.OnProgress = (HttpModule.DownloadRequest request, long downloaded, long fileSize) =>
            {
                assetDownloadProgressMessage.CurrentFileDownloadedSize = downloaded;
                assetDownloadProgressMessage.CurrentFileSize = fileSize;
                assetDownloadProgressMessage.CurrentSize = downloadedFileSize + downloaded;
                assetDownloadProgressMessage.Dispatch();
            };

            // The totals are set once, before the loop. The current count and size change only
            // when a file succeeds.
            assetDownloadedMessage.TotalSize = totalSize;
            assetDownloadedMessage.TotalCount = totalCount;

            StringBuilder errors = new StringBuilder();
            var files = message.DownloadFiles.ToList();
            for (int i = 0; i < files.Count; i++)
            {
                var fileData = files[i];
                // Worked example: a 6,144,000-byte file gives 6,144,000 / 30720 = 200 seconds. Any
                // file under 1,843,200 bytes stays at the 60-second floor.
                req.TimeoutSecond = Mathf.Max(60, (int)(fileData.Size / 30720)); //최대 30KB 미달 속도로 받으면 타임아웃됨
                req.LocalPath = PathEx.Combine(localPath, fileData.Path);
                req.WebPath = PathEx.Combine(webPath, fileData.Path);
                // The coroutine waits for each request to finish before starting the next, and
                // this is required because the same req is reused for every file.
                yield return WaitFor.Reply(req);

                // A failed or size-mismatched file is recorded by its path, and the loop goes on
                // to the next file. That file adds nothing to CurrentCount or CurrentSize.
                if (!req.Success)
                {
                    errors.Append(fileData.Path).Append('\n');
                    Debug.LogErrorFormat("Can't download {0}. retry.", req.WebPath);
                }
                else if (req.Size != fileData.Size)
                {
                    errors.Append(fileData.Path).Append('\n');
                    Debug.LogErrorFormat("Download file size mismatch {0}. retry.", req.WebPath);
                }
                else
                {
                    // Only files that arrived at their expected size get the no-backup flag and
                    // are counted.
                    req.LocalPath.SetNoBackupFlag();

                    downloadedFileSize += req.Size;
                    downloadedFileCount++;

                    assetDownloadedMessage.CurrentSize = downloadedFileSize;
                    assetDownloadedMessage.CurrentCount = downloadedFileCount;
                    assetDownloadedMessage.DownloadedAssetName = fileData.Path;
                    assetDownloadedMessage.Dispatch(fileData.Path);
                }
            }

            // TrimEnd removes the final newline so that Split yields no empty trailing entry; for
            // example, "a\nb\n" becomes ["a","b"]. The result reports success exactly when no file
            // failed.
            string errorFiles = errors.ToString().TrimEnd();

            allAssetDownloadedMessage.FailedFiles.Clear();
            if(!errorFiles.IsNullOrEmpty())
                allAssetDownloadedMessage.FailedFiles.AddRange(errorFiles.Split('\n'));

            allAssetDownloadedMessage.DispatchResult(allAssetDownloadedMessage.FailedFiles.IsEmpty());
        }

        private void OnFileDownloaded(string msg)
        {
            // The report has seven bar-separated fields: name, current count, total count,
            // current-file bytes, current-file size, cumulative bytes and total bytes. This
            // handler skips fields 3 and 4.
            string[] brokenMsg = msg.Split(Separator.BAR_SEPARATORS);

            if(brokenMsg.Length != 7)
            {
                Debug.LogError("ABDown : OnFileDownloaded - 값 형식이 맞지 않습니다");
            }

            assetDownloadedMessage.DownloadedAssetName = brokenMsg[0];
            assetDownloadedMessage.CurrentCount = StringExtMethod.ToInt(brokenMsg[1]);
            assetDownloadedMessage.TotalCount = StringExtMethod.ToInt(brokenMsg[2], Int32.MaxValue);

            assetDownloadedMessage.CurrentSize = StringExtMethod.ToLong(brokenMsg[5]);
            assetDownloadedMessage.TotalSize = StringExtMethod.ToLong(brokenMsg[6]);

            assetDownloadedMessage.Dispatch(assetDownloadedMessage.DownloadedAssetName);
        }

        private void OnFileDownloadProgress(string msg)
        {
            // Uses the same seven-field layout as OnFileDownloaded, and reads all of the fields
            // here.
            string[] brokenMsg = msg.Split(Separator.BAR_SEPARATORS);

            if (brokenMsg.Length != 7)
            {
                Debug.LogError("ABDown : OnFileDownloadProgress - 값 형식이 맞지 않습니다");
            }

            assetDownloadProgressMessage.DownloadedAssetName = brokenMsg[0];
            assetDownloadProgressMessage.CurrentCount = StringExtMethod.ToInt(brokenMsg[1]);
            assetDownloadProgressMessage.TotalCount = StringExtMethod.ToInt(brokenMsg[2], Int32.MaxValue);
            assetDownloadProgressMessage.CurrentFileDownloadedSize = StringExtMethod.ToLong(brokenMsg[3]);
            assetDownloadProgressMessage.CurrentFileSize = StringExtMethod.ToLong(brokenMsg[4]);
            assetDownloadProgressMessage.CurrentSize = StringExtMethod.ToLong(brokenMsg[5]);
            assetDownloadProgressMessage.TotalSize = StringExtMethod.ToLong(brokenMsg[6]);

            assetDownloadProgressMessage.Dispatch();
        }

        private void OnFinishAllDownloadTask(string msg)
        {
            // Text that starts with "error" means failure, and the lines after "error\n" are the
            // failed paths; for example, "error\na\nb" gives two entries. Any other text,
            // including an empty string, counts as success. FailedFiles is cleared first so that
            // results from an earlier run do not carry over.
            bool isSuccess = !msg.StartsWith("error");

            allAssetDownloadedMessage.FailedFiles.Clear();
            if (!isSuccess)
            {
                string[] brokenMsg = msg.RemovePrefix("error\n").Split('\n');
                allAssetDownloadedMessage.FailedFiles.AddRange(brokenMsg);
            }
            allAssetDownloadedMessage.DispatchResult(isSuccess);
        }

        public void SetApplicationPause(bool pause)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // The pause flag is passed to the native method as the integer 1 or 0.
            jo.Call("CallNativeSetPause", pause ? 1 : 0);
        }
    }
}
