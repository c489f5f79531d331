/*
 * Meant to run as a Unity coroutine: UploadBundle reports progress to onProgress every frame until
 * the download ends and once more after it, then either passes the error text to onError and
 * stops, or writes the bytes to savePath and passes that path to onReady.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace ArLib.Simple
{
    /// <summary>
    /// Fetches one file and saves it, reporting progress, the error text or the saved path.
    /// </summary>
    public class UploadBundlesList
    {
        private string savePath;
        private string url;
        private Action<string> onError;
        private Action<float> onProgress;
        private Action<string> onReady;

        public UploadBundlesList(string savePath, string url, Action<string> onError, Action<float> onProgress, Action<string> onReady)
        {
            this.savePath = savePath;
            this.url = url;
            this.onError = onError;
            this.onProgress = onProgress;
            this.onReady = onReady;
        }

        public IEnumerator UploadBundle()
        {
            WWW www = new WWW(url);

            while (!www.isDone)
            {
                onProgress(www.progress);
                yield return null;
            }
            yield return www;
            onProgress(www.progress);

            if (!string.IsNullOrEmpty(www.error))
            {
                onError(www.error);
                yield break;
            }

            // WriteAllBytes replaces any existing file; the folder must already exist.
            File.WriteAllBytes(savePath, www.bytes);
            onReady(savePath);
        }
    }
}
