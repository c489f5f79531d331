/*
 * Shows one issue's download state in a list entry and drives its download, update and removal. It
 * reads a version string saved in PlayerPrefs under the name, and sets the label, progress
 * bar and buttons from that string and from which bundle files exist. A normal mode and a popup
 * mode (the game-loading popup with isPopup set) bind the buttons differently. DownloadBundles
 * fetches bundles in list order, each with an optional GIF or video, and fills the bar share by
 * share. It then reloads a tracked marker whose bundle was replaced and saves the new version
 * string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using ArLib;
using System;
using Vuforia;

public class JournalContainer : MonoBehaviour {

    /// <summary>
    /// Indices used here: 0 the prompt text, 1 the percent or error label, 2 the size in mb, 3 a
    /// number that Delete reads with int.Parse, which throws if it does not hold an integer.
    /// </summary>
    public Text[] texts;

    public Button donwloadButton;
    public Button renewalButton;

    public Button popupShowButton;

    public Image progressBar;

    public GameObject newJournal;
    /// <summary>
    /// Indices used here: 0 and 1 are the download button and its icon, 2 and 3 the delete button
    /// and its icon, 4 the normal bar and 5 the error bar.
    /// </summary>
    public Sprite[] spriteUI;

    /// <summary>
    /// Set by RenewalUpdate when an update is found and the isUpdate flag is "true". In
    /// that case no download is started there.
    /// </summary>
    public bool isUpdate;
    /// <summary>
    /// Combined with PopupManager.Instance.isLoadinGame, this selects popup mode everywhere in this
    /// class.
    /// </summary>
    public bool isPopup;

    private JournalSerialized journalSerialized;
    private List<BundleSerialized> bundleSerialized;

    /// <summary>
    /// Share of the whole bar for one bundle, set to 1 divided by the bundle count, so with 4
    /// bundles each bundle is worth 0.25.
    /// </summary>
    private float ratio;
    /// <summary>
    /// percent is the live value shown while a file downloads. jointPercent is the sum of the
    /// shares already finished, and live progress is added on top of it.
    /// </summary>
    private float percent;
    private float jointPercent;

    private bool isError;
    /// <summary>
    /// Set inside the download coroutine and handled by Update on a later frame, which shows the
    /// internet popup once and then clears the flag.
    /// </summary>
    private bool isErrorInternet;

    private AudioSource audioSourceButton;

    /// <summary>
    /// Layout as parsed by RenewalUpdate: the part before '|' starts with the issue version, and
    /// the part after it holds per-bundle versions separated by '%', in bundle list order.
    /// </summary>
    private string savedData;

    //renewal
    private string[] data;
    private string[] jVersion;
    /// <summary>
    /// While bundleVersion is not null, DownloadBundles skips bundles whose saved version matches
    /// and refetches the rest. Delete nulls it, so a fresh download reuses any existing files
    /// instead.
    /// </summary>
    private string[] bundleVersion;

    void Awake()
    {
        // Starts empty; the BundleSerialized setter may replace the list before Start runs.
        bundleSerialized = new List<BundleSerialized>();
        audioSourceButton = GetComponent<AudioSource>();
    }

    void Start()
    {
        // In popup mode the entry only prompts for the download, and the renewal button is rebound
        // to inLarder. journalSerialized must already be set here because it is read without a
        // null check.
        if (PopupManager.Instance.isLoadinGame && isPopup)
        {
            texts[0].text = "Загрузите " + journalSerialized.name + " с эффектами для просмотра!";

            renewalButton.onClick.RemoveAllListeners();
            renewalButton.onClick.AddListener(audioSourceButton.Play);
            renewalButton.onClick.AddListener(PopupManager.Instance.inLarder);
        }
        else
        {
            OnEnableCanvas();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isErrorInternet)
        {
            PopupMessageInternet();
            isErrorInternet = false;
        }
    }

    #region Properties

    /// <summary>
    /// Must be assigned before Start; OnEnableCanvas does nothing while it is null.
    /// </summary>
    public JournalSerialized JournalSerialized
    {
        get
        {
            return journalSerialized;
        }

        set
        {
            journalSerialized = value;
        }
    }

    public List<BundleSerialized> BundleSerialized
    {
        get
        {
            return bundleSerialized;
        }

        set
        {
            bundleSerialized = value;
        }
    }

    public string SavedData
    {
        get
        {
            return savedData;
        }

        set
        {
            savedData = value;
        }
    }

    #endregion

    public void OnEnableCanvas()
    {
        if (journalSerialized != null)
        {
            SavedData = PlayerPrefs.GetString(journalSerialized.name);

            // Normal mode only refreshes the update size label, because RenewalUpdate with
            // isRefresh true never starts a download.
            if (!PopupManager.Instance.isLoadinGame || !isPopup)
            {
                RenewalUpdate(true);
            }
            else
            {
                // The bar is emptied first so that a missing first bundle gives the plain 0% state
                // in UpdateContainerPopup, not the error state.
                progressBar.rectTransform.localScale = new Vector3(0, 1, 1);
                texts[0].text = "Загрузите " + journalSerialized.name + " с эффектами для просмотра!";

                UpdateContainerPopup();
            }
        }
    }

    /// <summary>
    /// Counts the bundles whose saved version differs from the current one and totals their size,
    /// but only when the saved version also differs. isRefresh true only updates the size
    /// label and button; false also flags a manual update or starts Renewal.
    /// </summary>
    public void RenewalUpdate(bool isRefresh)
    {
        // An empty saved string means not downloaded. jointPercent is set to exactly 1 only when
        // UpdateContainer or UpdateContainerPopup finds every file, because DownloadBundles leaves
        // it below 1 after its last bundle.
        if(SavedData == "" || jointPercent != 1)
        {
            return;
        }

        int updateCount = 0;     
        int lenghtRenewal = 0;
        float sizeRenewal = 0;
        bool currentIsRenewal = false;

        data = SavedData.Split('|');

        jVersion = data[0].Split('%');
        if (int.Parse(jVersion[0]) != journalSerialized.version)
        {
            bundleVersion = data[1].Split('%');

            // A saved list shorter than the current one is discarded and every bundle is treated
            // as version 0, so any bundle with a nonzero version counts as changed.
            if (bundleVersion.Length < bundleSerialized.Count)
            {
                bundleVersion = new string[bundleSerialized.Count];

                for (int i = 0; i < bundleVersion.Length; i++)
                {
                    bundleVersion[i] = "0";
                }
            }

            for (int i = 0; i < bundleSerialized.Count; i++)
            {                
                if ((bundleVersion.Length - 1) < i)
                {
                    break;
                }

                if (int.Parse(bundleVersion[i]) != bundleSerialized[i].version)
                {
                    // lenghtRenewal never exceeds 1, so the issue adds one to
                    // PopupManager.renewalLenght however many bundles changed. Example: saved
                    // versions 1%2%3 against current versions 1, 3 and 4 give updateCount 2,
                    // sizeRenewal equal to the second and third sizes, and lenghtRenewal 1.
                    if (!currentIsRenewal)
                    {
                        lenghtRenewal++;

                        currentIsRenewal = true;
                    }

                    updateCount++;

                    sizeRenewal += bundleSerialized[i].size;
                }
            }
        }

        if (updateCount > 0)
        {
            // The "0" format rounds to whole megabytes, so 12.6 shows as 13mb.
            texts[2].text = sizeRenewal.ToString("0") + "mb";
            renewalButton.interactable = true;

            if (!isRefresh)
            {
                if (journalSerialized.isUpdate == "true")
                {
                    isUpdate = true;

                    PopupManager.Instance.renewalLenght += lenghtRenewal;
                }
                else
                {
                    isUpdate = false;                   
                    
                    // bundleVersion stays filled from above, so the download refetches only the
                    // changed bundles.
                    StartCoroutine(Renewal());
                }
            }
        }
    }

    /// <summary>
    ///Update container
    /// </summary>
    public void UpdateContainer()
    {
        // Only the last two branches return. The full state therefore survives only if every
        // bundle file exists and a saved string exists; the first missing file replaces it. An
        // empty bundle list changes nothing.
        string savedData = PlayerPrefs.GetString(journalSerialized.name);

        for (int i = 0; i < bundleSerialized.Count; i++)
        {
            string bundle_save_path = Application.persistentDataPath + '/' + bundleSerialized[i].alias + ".unity3d";
            
            if (File.Exists(bundle_save_path) && savedData != "")
            {
                texts[1].text = "100%";
                progressBar.sprite = spriteUI[4];
                progressBar.rectTransform.localScale = new Vector3(1, 1, 1);

                percent = 1;
                jointPercent = 1;

                donwloadButton.onClick.RemoveAllListeners();
                donwloadButton.onClick.AddListener(PopupMessageDelete);
                donwloadButton.onClick.AddListener(audioSourceButton.Play);

                donwloadButton.image.sprite = spriteUI[2];
                donwloadButton.transform.GetChild(0).GetComponent<Image>().sprite = spriteUI[3];
                donwloadButton.interactable = true;

                renewalButton.interactable = false;
            }
            else if(progressBar.rectTransform.localScale.x == 0 || progressBar.rectTransform.localScale.x == 1)
            {
                texts[1].text = "0%";

                progressBar.sprite = spriteUI[4];
                progressBar.rectTransform.localScale = new Vector3(0, 1, 1);

                percent = 0;
                jointPercent = 0;

                donwloadButton.onClick.RemoveAllListeners();
                donwloadButton.onClick.AddListener(Donwload);
                donwloadButton.onClick.AddListener(audioSourceButton.Play);

                donwloadButton.image.sprite = spriteUI[0];
                donwloadButton.transform.GetChild(0).GetComponent<Image>().sprite = spriteUI[1];
                donwloadButton.interactable = true;

                renewalButton.interactable = false;

                return;
            }
            else
            {
                texts[1].text = "Ошибка";

                progressBar.sprite = spriteUI[5];
                progressBar.rectTransform.localScale = new Vector3(1, 1, 1);
                
                percent = 0;
                jointPercent = 0;

                donwloadButton.onClick.RemoveAllListeners();
                donwloadButton.onClick.AddListener(Donwload);
                donwloadButton.onClick.AddListener(audioSourceButton.Play);

                donwloadButton.image.sprite = spriteUI[0];
                donwloadButton.transform.GetChild(0).GetComponent<Image>().sprite = spriteUI[1];
                donwloadButton.interactable = true;

                renewalButton.interactable = false;

                return;
            }
        }
    }

    public void UpdateContainerPopup()
    {
        // Same scan as UpdateContainer but with popup bindings. The renewal and popup buttons stay
        // enabled, and a complete issue's button opens ShowPopup.
        string savedData = PlayerPrefs.GetString(journalSerialized.name);

        for (int i = 0; i < bundleSerialized.Count; i++)
        {
            string bundle_save_path = Application.persistentDataPath + '/' + bundleSerialized[i].alias + ".unity3d";

            if (File.Exists(bundle_save_path) && savedData != "")
            {
                texts[1].text = "100%";
                progressBar.sprite = spriteUI[4];
                progressBar.rectTransform.localScale = new Vector3(1, 1, 1);

                percent = 1;
                jointPercent = 1;

                donwloadButton.onClick.RemoveAllListeners();
                donwloadButton.onClick.AddListener(PopupManager.Instance.ShowPopup);
                donwloadButton.onClick.AddListener(audioSourceButton.Play);

                donwloadButton.interactable = true;
                renewalButton.interactable = true;

                popupShowButton.interactable = true;
            }
            else if (progressBar.rectTransform.localScale.x == 0)
            {
                texts[1].text = "0%";
                progressBar.sprite = spriteUI[4];
                progressBar.rectTransform.localScale = new Vector3(0, 1, 1);

                percent = 0;
                jointPercent = 0;

                donwloadButton.GetComponentInChildren<Text>().text = "Загрузить";
                donwloadButton.onClick.RemoveAllListeners();
                donwloadButton.onClick.AddListener(Donwload);
                donwloadButton.onClick.AddListener(audioSourceButton.Play);

                donwloadButton.interactable = true;
                renewalButton.interactable = true;

                popupShowButton.interactable = true;

                return;
            }
            else
            {
                texts[1].text = "Ошибка";
                progressBar.sprite = spriteUI[5];
                progressBar.rectTransform.localScale = new Vector3(1, 1, 1);

                percent = 0;
                jointPercent = 0;

                donwloadButton.GetComponentInChildren<Text>().text = "Загрузить";
                donwloadButton.onClick.RemoveAllListeners();
                donwloadButton.onClick.AddListener(Donwload);
                donwloadButton.onClick.AddListener(audioSourceButton.Play);

                donwloadButton.interactable = true;
                renewalButton.interactable = true;

                popupShowButton.interactable = true;

                return;
            }
        }
    }

    public IEnumerator Renewal()
    {
        texts[1].text = "0%";
        progressBar.sprite = spriteUI[4];
        progressBar.rectTransform.localScale = new Vector3(0, 1, 1);

        percent = 0;
        // Resetting jointPercent matters because DownloadBundles adds each finished share to it,
        // so a leftover value would start the bar partway.
        jointPercent = 0;

        yield return StartCoroutine(DownloadBundles());
    }

    public void Donwload()
    {
        // Bound only in states that have already set percent and jointPercent to 0, so progress
        // starts from empty.
        progressBar.sprite = spriteUI[4];

        StartCoroutine(DownloadBundles());
    }

    private void PopupMessageDelete()
    {
        PopupManager.Instance.textPanel.text = "Удалить журнал ?";
        PopupManager.Instance.OnClick(TypeMessage.RemoveBundle);
        // The Yes button is shared through PopupManager, so its listeners are cleared before this
        // entry's Delete is bound. Otherwise an earlier entry's Delete would run too.
        PopupManager.Instance.butttonYes.GetComponent<Button>().onClick.RemoveAllListeners();
        PopupManager.Instance.butttonYes.GetComponent<Button>().onClick.AddListener(Delete);
        PopupManager.Instance.butttonYes.GetComponent<Button>().onClick.AddListener(audioSourceButton.Play);
    }

    private void PopupMessageInternet()
    {
        PopupManager.Instance.OnClick(TypeMessage.Internet);
    }

    private void Delete()
    {
        donwloadButton.interactable = false;
        renewalButton.interactable = false;

        // DeleteBundle returns a size, which becomes the size label.
        float currentSize = JournalManager.Instance.DeleteBundle(BundleSerialized);

        if (!PopupManager.Instance.isLoadinGame || !isPopup)
        {
            texts[2].text = currentSize.ToString("0") + "mb";

            // A positive texts[3] means this issue was counted in renewalLenght, so it is taken
            // back out. The badge is then hidden at zero or below, or else shows the new count.
            if (int.Parse(texts[3].text) > 0)
            {
                PopupManager.Instance.renewalLenght--;
            }

            if (PopupManager.Instance.renewalLenght <= 0)
            {
                if (PopupManager.Instance.renewalCount != null)
                {
                    PopupManager.Instance.renewalCount.SetActive(false);
                }
                
            }
            else
            {
                if (PopupManager.Instance.renewalCount != null)
                {
                    PopupManager.Instance.renewalCount.GetComponentInChildren<Text>().text = PopupManager.Instance.renewalLenght.ToString();
                }                
            }
        }

        // Clearing the version cache makes the next DownloadBundles take the file-exists path. The
        // empty saved string makes the container scans treat the issue as not downloaded, so the
        // 100% branch cannot be chosen.
        data = null;
        jVersion = null;
        bundleVersion = null;
        SavedData = "";
      
        PlayerPrefs.SetString(journalSerialized.name, SavedData);
        PlayerPrefs.Save();

        if (PopupManager.Instance.popupMessage.activeSelf)
        {
            PopupManager.Instance.ClosePopupMessage();
        }

        if (!PopupManager.Instance.isLoadinGame || !isPopup)
        {
            UpdateContainer();
        }
        else
        {
            UpdateContainerPopup();
        }
    }

    /// <summary>
    ///Загрузка bundles
    /// </summary>
    private IEnumerator DownloadBundles()
    {
        WWW www = null;

        // Cleared at the start. Once any file fails, later bundles in this pass are not fetched,
        // only passed to RepeatingBundle.
        isError = false;

        ratio = 1 / (float)bundleSerialized.Count;
        
        // Buttons stay disabled until ExistsBundles reaches the last bundle or Delete rebuilds the
        // entry.
        donwloadButton.interactable = false;
        renewalButton.interactable = false;

        if (popupShowButton != null)
        {
            popupShowButton.interactable = false; 
        }

        int countRenewal = 0;

        for (int i = 0; i < bundleSerialized.Count; i++)
        {
            string bundle_save_path = Application.persistentDataPath + '/' + bundleSerialized[i].alias + ".unity3d";

            if (isError)
            {
                // When the failure came earlier in the pass, reaching the last bundle wipes the
                // saved record through Delete and ends the pass, so the record is not written
                // again after the loop.
                if (i == bundleSerialized.Count - 1)
                {
                    JournalManager.Instance.RepeatingBundle(bundleSerialized[i]);
                    Delete();

                    yield break;
                }
                else
                {
                    JournalManager.Instance.RepeatingBundle(bundleSerialized[i]);
                }
            }
            else
            {
                // With versions cached by RenewalUpdate, an unchanged bundle counts as present
                // without its file being checked.
                if (bundleVersion != null)
                {
                    if (int.Parse(bundleVersion[i]) == bundleSerialized[i].version)
                    {
                        ExistsBundles(i, bundleSerialized, ratio);

                        continue;
                    }
                    else
                    {
                        countRenewal++;
                    }

                }
                else if (File.Exists(bundle_save_path))
                {
                    // Without a version cache, an existing file is reused. On the last bundle the
                    // coroutine waits one second before ExistsBundles shows 100%.
                    if (i == bundleSerialized.Count - 1)
                    {
                        yield return new WaitForSeconds(1);
                    }

                    ExistsBundles(i, bundleSerialized, ratio);
                    JournalManager.Instance.RepeatingBundle(bundleSerialized[i]);

                    continue;
                }

                JournalManager.Instance.RepeatingBundle(bundleSerialized[i]);

                // gifurl takes precedence over videourl, so at most one media file is fetched per
                // bundle. It comes before the bundle and fills the first half of the bundle's
                // share. A failed media download sets isError, but this bundle is still fetched.
                if (bundleSerialized[i].gifurl != null)
                {
                    yield return StartCoroutine(LoadGifOrVideo(AppManager.base_url + bundleSerialized[i].gifurl, bundleSerialized[i].alias, TypeUrl.Gif));
                }
                else if (bundleSerialized[i].videourl != null)
                {
                    yield return StartCoroutine(LoadGifOrVideo(AppManager.base_url + bundleSerialized[i].videourl, bundleSerialized[i].alias, TypeUrl.Video));
                }

                www = new WWW(AppManager.base_url + bundleSerialized[i].url);
                
                while (!www.isDone)
                {
                    // Example with 2 bundles (ratio 0.5) where the first has a GIF: the GIF moves
                    // the bar to 0.25, then bundle progress of 0.6 gives 0.25 + 0.6 x 0.5 / 2 =
                    // 0.4.
                    if (bundleSerialized[i].gifurl != null || bundleSerialized[i].videourl != null)
                    {
                        percent = jointPercent + www.progress * ratio / 2;
                    }
                    else
                    {
                        percent = jointPercent + www.progress * ratio;
                    }   

                    texts[1].text = (percent * 100).ToString("0") + '%';
                    progressBar.rectTransform.localScale = new Vector3(percent, 1, 1);

                    yield return null;
                }

                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    ErrorWWWLoad();

                    // Only these two messages, compared in lower case, raise the internet popup.
                    // Other errors only change the label and bar.
                    if(www.error.ToLower() == "cannot resolve destination host" || www.error.ToLower() == "no internet connection")
                    {
                        isErrorInternet = true;
                    }
                    
                    Debug.Log(www.error);
                    www.Dispose();
                }
                else
                {
                    // Media bundles already added half their share in LoadGifOrVideo, so only the
                    // other half is added here.
                    if (bundleSerialized[i].gifurl != null || bundleSerialized[i].videourl != null)
                    {
                        ExistsBundles(i, bundleSerialized, ratio / 2);
                    }
                    else
                    {
                        ExistsBundles(i, bundleSerialized, ratio);
                    }

                    byte[] results = www.bytes;

                    // An empty body counts as a failure and writes no file.
                    if (results.Length != 0)
                    {
                        File.WriteAllBytes(bundle_save_path, results);
                    }
                    else
                    {
                        ErrorWWWLoad();
                        Debug.Log("Not save file " + bundleSerialized[i].alias);
                        www.Dispose();

                        continue;
                    }

                    www.Dispose();
                }
            }
        }

        // After the pass, if the bundle MarkerManager currently has loaded belongs to this issue,
        // the marker showing it loses and regains tracking around an unload of all asset bundles.
        string nameMarker = "None";
        Vuforia.TrackableEventHandler currentMarker = null;
        Vuforia.TrackableEventHandler[] listMarker = FindObjectsOfType<Vuforia.TrackableEventHandler>();

        if (MarkerManager.Instance.AssetBundleGO != null)
        {
            // The loaded bundle is identified by the last '/'-separated part of AssetBundleGO's
            // name, which is matched against the alias plus ".ios".
            string[] bundleName = MarkerManager.Instance.AssetBundleGO.name.Split('/');
            nameMarker = bundleName[bundleName.Length - 1];
        }

        foreach (BundleSerialized b in bundleSerialized)
        {
            if (b.alias + ".ios" == nameMarker)
            {
                for (int i = 0; i < listMarker.Length; i++)
                {
                    // Only a handler that is detected, tracked or extended tracked, and whose
                    // GameObject name equals the alias, is chosen.
                    if (listMarker[i].status == TrackableBehaviour.Status.DETECTED ||
                            listMarker[i].status == TrackableBehaviour.Status.TRACKED ||
                            listMarker[i].status == TrackableBehaviour.Status.EXTENDED_TRACKED)
                    {
                        if (b.alias == listMarker[i].name)
                        {
                            currentMarker = listMarker[i];

                            listMarker[i].OnTrackableStateChanged(TrackableBehaviour.Status.TRACKED, TrackableBehaviour.Status.NOT_FOUND);

                            break;
                        }
                    }
                }

                if (MarkerManager.Instance.AssetBundleGO) // Выгружаем старый бандл.
                {
                    // Passing true also destroys objects loaded from the bundles, not just the
                    // bundle data.
                    AssetBundle.UnloadAllAssetBundles(true);
                    Debug.Log("UnloadDonwloadBundles");
                }

                if (currentMarker)
                {
                    // Raised only after the unload, so the found transition runs with no bundle
                    // loaded.
                    currentMarker.OnTrackableStateChanged(TrackableBehaviour.Status.NOT_FOUND, TrackableBehaviour.Status.TRACKED);
                }

                break;
            }
        }

        SavedData = JournalManager.Instance.GetSaveString(journalSerialized, bundleSerialized);
      
        PlayerPrefs.SetString(journalSerialized.name, SavedData);
        PlayerPrefs.Save();

        // isError is still true here only when the last bundle failed, because otherwise the
        // loop's isError branch ended the pass. Delete then clears the record written just above.
        if (isError)
        {
            Delete();
        }
    }

    private IEnumerator LoadGifOrVideo(string gifurl, string name, TypeUrl type)
    {
        // Downloads one media file for the current bundle, moving the bar within the first half of
        // that bundle's share.
        WWW www = new WWW(gifurl);
        
        while (!www.isDone)
        {
            percent = jointPercent + www.progress * ratio / 2;

            texts[1].text = (percent * 100).ToString("0") + '%';
            progressBar.rectTransform.localScale = new Vector3(percent, 1, 1);

            yield return null;
        }

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            ErrorWWWLoad();

            Debug.Log(www.error);
            www.Dispose();

            yield break;
        }

        // On success, half the share is committed to jointPercent.
        jointPercent += ratio / 2;
        texts[1].text = (jointPercent * 100).ToString("0") + '%';
        progressBar.rectTransform.localScale = new Vector3(jointPercent, 1, 1);

        byte[] results = www.bytes;

        string bundle_save_path = string.Empty;

        // Saved beside the bundle as alias.gif or alias.mp4.
        if (type == TypeUrl.Gif)
        {
            bundle_save_path = Application.persistentDataPath + '/' + name + ".gif";
        }
        else
        {
            bundle_save_path = Application.persistentDataPath + '/' + name + ".mp4";
        }
        
        // An empty body is flagged as an error after the half share has already been added. An
        // error response returns earlier, without adding it.
        if (results.Length != 0)
        {
            File.WriteAllBytes(bundle_save_path, results);
        }
        else
        {
            ErrorWWWLoad();
            www.Dispose();

            yield break;
        }

        www.Dispose();
    }

    private void ExistsBundles(int i, List<BundleSerialized> bundleSerialized, float ratio)
    {
        // The last bundle only sets the label and bar to full and rebinds the download button,
        // without adding its share to jointPercent. Earlier bundles add the given share, which
        // callers halve for media bundles.
        if (i == bundleSerialized.Count - 1)
        {
            texts[1].text = "100%";
            progressBar.rectTransform.localScale = Vector3.one;

            // Normal mode turns the button into delete with a confirm popup. Popup mode makes it
            // show the popup and unload the marker, and relabels it "ОК" when it has a Text child.
            if (!PopupManager.Instance.isLoadinGame || !isPopup)
            {
                donwloadButton.onClick.RemoveAllListeners();
                donwloadButton.onClick.AddListener(PopupMessageDelete);
                donwloadButton.onClick.AddListener(audioSourceButton.Play);

                donwloadButton.image.sprite = spriteUI[2];
                donwloadButton.transform.GetChild(0).GetComponent<Image>().sprite = spriteUI[3];
                donwloadButton.interactable = true;
            }
            else
            {
                donwloadButton.onClick.RemoveAllListeners();
                donwloadButton.onClick.AddListener(PopupManager.Instance.ShowPopup);
                donwloadButton.onClick.AddListener(PopupManager.Instance.OnUnloadMarker);

                if (donwloadButton.GetComponentInChildren<Text>())
                {
                    donwloadButton.GetComponentInChildren<Text>().text = "ОК";
                }

                donwloadButton.onClick.AddListener(audioSourceButton.Play);

                donwloadButton.interactable = true;
                renewalButton.interactable = true;
                popupShowButton.interactable = true;
            }
        }
        else
        {
            jointPercent += ratio;
            texts[1].text = (jointPercent * 100).ToString("0") + '%';
            progressBar.rectTransform.localScale = new Vector3(jointPercent, 1, 1);
        }
    }

    private void ErrorWWWLoad()
    {
        // Only flags the failure and recolors the label and bar. The bar keeps its partial scale,
        // which the container scans later read as the error state.
        isError = true;
        texts[1].text = "Error";
        progressBar.sprite = spriteUI[5];
    }
}
