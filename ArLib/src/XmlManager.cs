/*
 * A generic MonoBehaviour, reached through a static Instance that survives scene loads, that
 * downloads files over the legacy WWW API into Application.persistentDataPath and reads or writes
 * a T as XML. Each download coroutine maps request progress onto a slice of a shared 0 to 1 ratio.
 * It draws that ratio by scaling a bar Image along x and writing a percent Text. It hands the new
 * ratio back through resultRatio, because its ratio parameter is a copy. Failures surface only
 * through IsError, and for DownloadBundles also IsVersion, so callers yield on a coroutine and
 * then check those flags. RequestWaitingWWW catches stalls using the progress and waitingProgress
 * fields that every download shares.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using ArLib.Xml;

namespace ArLib
{
    public class XmlManager<T> : MonoBehaviour
    {
        private XmlDocument _document;
        private string path;

        #region singleton
        /// <summary>
        /// Each Awake overwrites Instance, so if several objects exist for the same T, the last one
        /// to wake is the one reachable here.
        /// </summary>
        public static XmlManager<T> Instance { get; set; }
        private void Awake()
        {
            Instance = this;
            IsError = false;
            isVersion = false;
            DontDestroyOnLoad(this.gameObject);
        }
        #endregion

        #region Property
        public bool IsError { get => isError; set => isError = value; }
        public bool IsVersion { get => isVersion; set => isVersion = value; }
        #endregion
        /// <summary>
        /// How many unchanged progress checks in a row RequestWaitingWWW tolerates before it flags
        /// IsError.
        /// </summary>
        private const int WAITING_PROGRESS_WWW = 1500;

        private bool isError;
        private bool isVersion;
        private int waitingProgress;
        private float progress;
        #region xml main
        /// <summary>
        /// SaveFile serializes xmlSet; neither field is assigned anywhere in this class.
        /// </summary>
        public T xmlSet;
        public T xmlSetTemp;
        #endregion

        // The address from which DataBaseMarkerLoad last fetched the marker XML.
        public string link;

        #region DownloadManager

        /// <summary>
        /// data Xml Load
        /// </summary>
        /// <param name="urlLoadXml"> url of Xml </param>
        /// <param name="nameXml"> name of Xml </param>
        /// <returns></returns>
        public IEnumerator DataXmlLoad(string urlLoadXml,string nameXml, Image progressBarImage, Text textpB ,float ratio, Action<float> resultRatio ,float ratioXml = 0.2f)
        {
            // The stall counters are reset because RequestWaitingWWW compares against whatever
            // progress an earlier download left behind.
            IsError = false;
            progress = 0;
            waitingProgress = 0;
            WWW www = new WWW(urlLoadXml);          
            // The file lands directly under persistentDataPath, with nameXml as its relative name.
            path = Application.persistentDataPath + "/" + nameXml;

            while (!www.isDone)
            {
                // This download fills only the first ratioXml of the bar: with ratioXml 0.2 and
                // progress 0.5 the bar sits at 0.1 and shows "10%".
                ratio = (www.progress) * ratioXml;
                textpB.text = (ratio * 100).ToString("0") + "%";
                progressBarImage.rectTransform.localScale = new Vector3(ratio, 1, 1);
                Debug.Log(www.progress);
                // Each pass waits one frame inside RequestWaitingWWW and one more after it, so the
                // stall limit counts passes of about two frames each; a stall ends the coroutine
                // with IsError set.
                yield return StartCoroutine(RequestWaitingWWW(www.progress));
                if (IsError)
                    yield break;
                yield return null;

            }
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
                IsError = true;
            }
            else
            {
                // On success the bar jumps to exactly ratioXml, and the caller learns the new
                // value only through resultRatio.
                textpB.text = (ratioXml * 100).ToString() + "%";
                ratio = ratioXml;
                resultRatio(ratio);
                progressBarImage.rectTransform.localScale = new Vector3(ratio, 1, 1);

                byte[] bytes = www.bytes;
                // An empty body counts as a failure even when the request reported no error.
                if (bytes.Length > 0)
                { 
                    File.WriteAllBytes(path, bytes);
                }
                else
                {
                    IsError = true;
                }

            }
            www.Dispose();
        }

        /// <summary>
        /// Downloads each pathLoad[i] and saves it under nameMarker[i], so the two arrays are read
        /// in parallel and nameMarker must be at least as long.
        /// </summary>
        public IEnumerator DataBaseMarkerLoad(string[] pathLoad, string[] nameMarker, Image progressBarImage, Text textpB, float ratio, Action<float> resultRatio,float ratioXmlComplete = 1.0f)
        {
            IsError = false;
            progress = 0;
            waitingProgress = 0;

            float ratioOld = ratio;
            // The span from the starting ratio to ratioXmlComplete is split evenly. From 0.2 to
            // 1.0 with four files, each file gets 0.2, so the first file at half progress shows
            // "30%". An empty pathLoad throws at pathLoad[0] below.
            float percent = (ratioXmlComplete - ratioOld) / pathLoad.Length;
            float jointPercent = ratioOld;
            // link takes the first URL of the list, before any request starts.
            link = pathLoad[0];
            for (int i = 0; i < pathLoad.Length; i++)
            {
                string url = pathLoad[i];
                string r = "?r=";
                // The random r query value makes each request URL differ, so an HTTP cache is
                // unlikely to return a stored copy.
                int a = UnityEngine.Random.Range(0, 100000);

                WWW www = new WWW(url + r + a);

                while (!www.isDone)
                {
                    ratio = jointPercent + (www.progress * percent);
                    if (textpB != null)
                        textpB.text = (ratio * 100).ToString("0") + "%";
                    if (progressBarImage != null)
                        progressBarImage.rectTransform.localScale = new Vector3(ratio, 1, 1);
                    Debug.Log(www.progress);
                    yield return StartCoroutine(RequestWaitingWWW(www.progress));
                    if (IsError)
                        yield break;
                    yield return null;
                }
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {

                    Debug.Log(www.error);
                    IsError = true;
                }
                else
                {
                    // The last file snaps the ratio to ratioXmlComplete instead of adding one more
                    // share, so float rounding cannot leave the bar just short; earlier files move
                    // jointPercent forward by one share.
                    if (i == pathLoad.Length - 1)
                    {
                        ratio = ratioXmlComplete;
                        if (textpB != null)
                            textpB.text = (ratio * 100).ToString("0") + "%";
                        if (progressBarImage != null)
                            progressBarImage.rectTransform.localScale = new Vector3(ratio, 1, 1);
                    }
                    else
                    {
                        ratio = jointPercent + percent;
                        jointPercent = ratio;
                        if (textpB != null)
                            textpB.text = (ratio * 100).ToString("0") + "%";
                        if (progressBarImage != null)
                            progressBarImage.rectTransform.localScale = new Vector3(ratio, 1, 1);
                    }

                    // No separator is inserted, so names must start with "/": "/m.dat" resolves
                    // inside persistentDataPath, while "m.dat" becomes a sibling path that
                    // IsInsideDataPath rejects, setting IsError.
                    string savePathMarker = Application.persistentDataPath + nameMarker[i];               
                    resultRatio(ratio);
                    
                    byte[] bytes = www.bytes;
                    if (bytes.Length > 0 && IsInsideDataPath(savePathMarker))
                    {
                        File.WriteAllBytes(savePathMarker, bytes);
                    }
                    else
                    {
                        IsError = true;
                    }
                }
                www.Dispose();
            }
        }

        private static bool IsInsideDataPath(string filePath)
        {
            // The base is trimmed and given exactly one trailing separator, so ".../files2/x"
            // cannot pass as inside ".../files". GetFullPath also resolves ".." segments before
            // the ordinal, case-sensitive prefix test.
            string basePath = Path.GetFullPath(Application.persistentDataPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        private IEnumerator RequestWaitingWWW(float progressWWW)
        {
            // Progress equal to the last value seen counts as a stalled check, and any change
            // resets the count. IsError is set once more than 1500 stalled checks have passed in a
            // row. Both values start at 0, so a request that never reports progress fails after
            // about 1500 checks.
            if (progress == progressWWW)
            {
                if (waitingProgress > WAITING_PROGRESS_WWW)
                {
                    IsError = true;
                }
                waitingProgress++;
            }
            else
            {
                waitingProgress = 0;
                progress = progressWWW;
            }
            yield return null;
        }

        /// <summary>
        /// Downloads one media or model file and saves it as persistentDataPath/name plus an
        /// extension chosen by type; for models, formatModel is the extension.
        /// </summary>
        public IEnumerator LoadResources(string resourceUrl, string name, Image progressBarImage, Text textpB, TypeUrl type, float ratio, Action<float> resultRatio, float ratioGifOrVideo = 0.2f, string formatModel = "FBX")
        {

            IsError = false;
            progress = 0;
            waitingProgress = 0;

            float ratioOld = ratio;
            // This file fills ratioGifOrVideo of the bar, starting at the given ratio: starting at
            // 0.4 with a share of 0.1, half progress shows "45%".
            float percent = ratioGifOrVideo;
            float jointPercent = ratioOld;
            WWW www = new WWW(string.Concat(resourceUrl, "?r=", UnityEngine.Random.Range(0, 100000).ToString()));

            while (!www.isDone)
            {
                ratio = jointPercent + (www.progress * percent);
                textpB.text = (ratio * 100).ToString("0") + "%";
                progressBarImage.rectTransform.localScale = new Vector3(ratio, 1, 1);

                yield return StartCoroutine(RequestWaitingWWW(www.progress));
                if (IsError)
                    yield break;
                yield return null;
            }
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                IsError = true;
                Debug.Log(www.error);
                www.Dispose();
                yield break;
            }
            else
            {
                // The end value is the start plus the whole share, recomputed from ratioOld rather
                // than from the last progress value.
                ratio = ratioOld + ratioGifOrVideo;
                textpB.text = (ratio * 100).ToString("0") + "%";
                progressBarImage.rectTransform.localScale = new Vector3(ratio, 1, 1);
                resultRatio(ratio);
            }

            byte[] bytes = www.bytes;

            string savePath = "";
            if (type == TypeUrl.Gif)
                savePath = Application.persistentDataPath + "/" + name + ".gif";
            else if (type == TypeUrl.Video)
                savePath = Application.persistentDataPath + "/" + name + ".mp4";
            else if (type == TypeUrl.Image)
                savePath = Application.persistentDataPath + "/" + name + ".jpg";
            else if (type == TypeUrl.Model)        
                savePath = Application.persistentDataPath + "/" + name + "." + formatModel;



            // Each failure after the transfer disposes the request and ends the coroutine with
            // IsError set, so callers must check IsError after yielding.
            if (bytes.Length > 0)
            {
                if (!IsInsideDataPath(savePath))
                {
                    IsError = true;
                    www.Dispose();
                    yield break;
                }
                File.WriteAllBytes(savePath, bytes);
            }
            else
            {
                IsError = true;
                www.Dispose();
                yield break;
            }

            www.Dispose();
        }

        /// <summary>
        /// assetbundles Load
        /// </summary>
        /// <returns></returns>
        public IEnumerator DownloadBundles(List<BundleSerializedXml> bundleSerialized, List<BundleSerializedXml> bundleSerializedTemp,
             Image progressBarImage, Text textpB, float ratio, Action<float> resultRatio, float ratioXmlComplete = 1.0f, string additionalPath = "")
        {
            // Saves each bundle as persistentDataPath/additionalPath+alias.unity3d. Before that,
            // it fetches any gif, video, image or model the bundle lists. A bundle whose file is
            // already on disk is skipped, or checked against bundleSerializedTemp by alias and
            // version.
            IsError = false;
            isVersion = false;
            progress = 0;
            waitingProgress = 0;

            float ratioOld = ratio;
            // Each bundle gets an equal share of the span up to ratioXmlComplete; an empty list
            // never enters the loop and reports the starting ratio unchanged.
            float percent = (ratioXmlComplete - ratioOld) / bundleSerialized.Count;
            float jointPercent = ratioOld;
            WWW www = null;

            // If the temp list is longer, its aliases missing from bundleSerialized are appended
            // to the caller's list, and both lists are sorted by alias. The share is then
            // recomputed: current {a} and temp {a, c} both end as {a, c}, with half the span each.
            if (bundleSerializedTemp != null && bundleSerialized.Count < bundleSerializedTemp.Count)
            {
                bool hasBundle = false;
                for (int j = 0; j < bundleSerializedTemp.Count; j++)
                {
                    hasBundle = false;
                    for (int k = 0; k < bundleSerialized.Count; k++)
                    {
                        if (bundleSerializedTemp[j].alias == bundleSerialized[k].alias)
                        {
                            hasBundle = true;
                            break;
                        }
                    }

                    if(!hasBundle)
                        bundleSerialized.Add(bundleSerializedTemp[j]);
                }

                bundleSerialized.Sort((BundleSerializedXml alias1, BundleSerializedXml alias2) => alias1.alias.CompareTo(alias2.alias));
                bundleSerializedTemp.Sort((BundleSerializedXml alias1, BundleSerializedXml alias2) => alias1.alias.CompareTo(alias2.alias));
                percent = (ratioXmlComplete - ratioOld) / bundleSerialized.Count;
            }

            for (int i = 0; i < bundleSerialized.Count; i++)
            {
                string saveFilePath = Application.persistentDataPath + "/" + additionalPath + bundleSerialized[i].alias + ".unity3d";
                if (!IsInsideDataPath(saveFilePath))
                {
                    resultRatio(ratio);
                    IsError = true;
                    Debug.Log("Not save file " + bundleSerialized[i].alias);
                    yield break;
                }
                // The version check runs only when both lists have the same count and the file
                // exists, and it compares entries by index, so both lists must be in the same
                // order. A matching alias and version just advances the bar. A mismatch sets
                // isVersion and stops without downloading anything.
                if (bundleSerializedTemp != null && bundleSerializedTemp.Count == bundleSerialized.Count 
                    && File.Exists(saveFilePath))
                {
                    if (bundleSerializedTemp[i].alias == bundleSerialized[i].alias &&
                        bundleSerializedTemp[i].version == bundleSerialized[i].version)
                    {
                        ExistsBundles(i, bundleSerialized, percent, ratioXmlComplete, ref progressBarImage, ref textpB, ref jointPercent, ref ratio);
                       continue;
                    }
                    else
                    {
                        isVersion = true;
                        yield break;
                    }
                }
                else
                {
                    // Without a comparable temp list, an existing file is kept as it is; the
                    // one-second wait happens only when it is the last bundle.
                    if(File.Exists(saveFilePath))
                    {
                        if (i == bundleSerialized.Count - 1)
                        {
                            yield return new WaitForSeconds(1);
                        }
                        ExistsBundles(i, bundleSerialized, percent, ratioXmlComplete, ref progressBarImage, ref textpB, ref jointPercent, ref ratio);
                        continue;
                    }

                }

                // The bundle and each of its extra assets split the bundle's share evenly: with a
                // gif and an image countPercent is 3, so a share of 0.3 gives each download 0.1.
                int countPercent = CheckPercent(bundleSerialized[i]);

                if (bundleSerialized[i].gifurl != null)
                {
                    // LoadResources reports its end ratio through the lambda, and jointPercent
                    // follows it so the next download starts where this one ended.
                    yield return StartCoroutine(LoadResources(AppManager.base_url + bundleSerialized[i].gifurl, additionalPath + bundleSerialized[i].alias, progressBarImage, textpB,
                    TypeUrl.Gif, ratio, (value) => ratio = value, percent / countPercent));
                    jointPercent = ratio;
                }

                if (bundleSerialized[i].videourl != null)
                {
                    yield return StartCoroutine(LoadResources(AppManager.base_url + bundleSerialized[i].videourl, additionalPath + bundleSerialized[i].alias, progressBarImage, textpB,
                    TypeUrl.Video, ratio, (value) => ratio = value, percent / countPercent));
                    jointPercent = ratio;
                }

                if (bundleSerialized[i].imageurl != null)
                {
                    yield return StartCoroutine(LoadResources(AppManager.base_url + bundleSerialized[i].imageurl, additionalPath + bundleSerialized[i].alias, progressBarImage, textpB,
                    TypeUrl.Image, ratio, (value) => ratio = value, percent / countPercent));
                    jointPercent = ratio;
                }

                if (bundleSerialized[i].modelurl != null)
                {
                    yield return StartCoroutine(LoadResources(AppManager.base_url + bundleSerialized[i].modelurl, additionalPath + bundleSerialized[i].alias, progressBarImage, textpB,
                    TypeUrl.Model, ratio, (value) => ratio = value, percent / countPercent, bundleSerialized[i].formatModel));
                    jointPercent = ratio;
                }

                www = new WWW(AppManager.base_url + bundleSerialized[i].url + "?r=" + UnityEngine.Random.Range(0, 100000).ToString());

                while (!www.isDone)
                {
                    // With extras, the bundle download fills only its own 1/countPercent of the
                    // share; without extras it fills the whole share.
                    if (bundleSerialized[i].gifurl != null || bundleSerialized[i].videourl != null 
                        || bundleSerialized[i].imageurl != null || bundleSerialized[i].modelurl != null)
                        ratio = jointPercent + (www.progress * percent) / countPercent;
                    else
                        ratio = jointPercent + (www.progress * percent);

                    textpB.text = (ratio * 100).ToString("0") + "%";
                    progressBarImage.rectTransform.localScale = new Vector3(ratio, 1, 1);
                    yield return StartCoroutine(RequestWaitingWWW(www.progress));

                    if (IsError)
                        yield break;
                    yield return null;
                }
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    resultRatio(ratio);
                    IsError = true;
                    Debug.Log(www.error);
                    www.Dispose();
                    yield break;
                }
                else
                {
                    // Progress moves by the same amount the loop above used, or snaps to
                    // ratioXmlComplete for the last bundle.
                    if (bundleSerialized[i].gifurl != null || bundleSerialized[i].videourl != null
                        || bundleSerialized[i].imageurl != null || bundleSerialized[i].modelurl != null)
                        ExistsBundles(i, bundleSerialized, (percent / countPercent), ratioXmlComplete, ref progressBarImage, ref textpB, ref jointPercent, ref ratio);
                    else
                        ExistsBundles(i, bundleSerialized, percent, ratioXmlComplete, ref progressBarImage, ref textpB, ref jointPercent, ref ratio);
                }

                byte[] bytes = www.bytes;

                if (bytes.Length > 0)
                {
                    File.WriteAllBytes(saveFilePath, bytes);
                }
                else
                {
                    resultRatio(ratio);
                    IsError = true;
                    Debug.Log("Not save file " + bundleSerialized[i].alias);
                    www.Dispose();
                    yield break;
                }
                www.Dispose();
            }
            // Reports the final ratio once every bundle is handled. The early exits report it
            // themselves before breaking, except the isVersion and stall exits.
            resultRatio(ratio);
        }

        /// <summary>
        /// Counts 1 for the bundle plus 1 for each extra URL that is not null, so the result is
        /// between 1 and 5.
        /// </summary>
        private int CheckPercent(BundleSerializedXml bundleSerializedXml)
        {
            int countPercent = 1;
            if (bundleSerializedXml.gifurl != null)
            {
                countPercent++;
            }
            if (bundleSerializedXml.videourl != null)
            {
                countPercent++;
            }
            if (bundleSerializedXml.imageurl != null)
            {
                countPercent++;
            }
            if (bundleSerializedXml.modelurl != null)
            {
                countPercent++;
            }
            return countPercent;
        }

        private void ExistsBundles(int i, List<BundleSerializedXml> bundleSerialized, float percent, float ratioXmlComplete,
            ref Image progressBarImage, ref Text textpB, ref float jointPercent, ref float ratio)
        {
            // The last bundle snaps the ratio to ratioXmlComplete; any other adds percent to
            // jointPercent and moves the bar to the new value.
            if (i == bundleSerialized.Count - 1)
            {
                ratio = ratioXmlComplete;
                textpB.text = (ratio * 100).ToString("0") + "%";
                progressBarImage.rectTransform.localScale = new Vector3(ratio, 1, 1);
            }
            else
            {
                ratio = jointPercent + percent;
                jointPercent = ratio;
                textpB.text = (jointPercent*100).ToString("0") + "%";
                progressBarImage.rectTransform.localScale = new Vector3(jointPercent, 1, 1);
            }
        }

        #endregion

        #region xml save and load

        //Xml 파일 만들기 위함
        public void SaveFile()
        {
            // Writes xmlSet as a T to Resources/valrito.xml under Application.dataPath, replacing
            // any existing file.
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            //Remove namespace
            XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding its
            // default xsi and xsd declarations to the root element.
            nameSpace.Add(string.Empty, string.Empty);

            FileStream streams = new FileStream(Application.dataPath + "/Resources/valrito.xml", FileMode.Create);
            serializer.Serialize(streams, xmlSet, nameSpace);
            streams.Close();
        }

        public T LoadXmlData(string path)
        {
            try
            {
                _document = new XmlDocument();
                // A null resolver keeps the document from fetching external DTDs or entities while
                // it loads.
                _document.XmlResolver = null;
                var data = File.ReadAllText(path);
                _document.LoadXml(data);
                XmlSerializer serializer = new XmlSerializer(typeof(T)); //gets type of object
                // Index 1 assumes the first child node is the XML declaration and the second is
                // the root element that maps to T.
                XmlReader reader = new XmlNodeReader(_document.ChildNodes[1]);
                return (T)serializer.Deserialize(reader);
            }
            catch (Exception e)
            {
                // Any failure, from a missing file to malformed XML or a root that does not match
                // T, is logged and returns default(T) with isError set, so callers must check the
                // result or IsError.
                Debug.Log(e.Message);
                isError = true;
                return default(T);
            }
        }

        #endregion
    }
}
