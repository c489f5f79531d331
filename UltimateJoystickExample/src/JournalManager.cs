using ArLib;
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;
using Vuforia;

public class JournalManager : MonoBehaviour {

    public GameObject journalList;

    public GameObject journalContainer;

    public GameObject imageGoUpdateBundle;
    public GameObject imageGoNewBundle;

    public Dictionary<string, int> jointBundle;

    public static JournalManager Instance { get; set; }

    private float journalSize;

    private bool isNewJournal;

    List<JournalContainer> jCUpdate;

    // Заглушка узнаем сколько нового журнала
    string journalNewCount;

    string[] jNewVersion;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        isNewJournal = false;
        jointBundle = new Dictionary<string, int>();
        jCUpdate = new List<JournalContainer>();

        LoadNewJournalforXML();
        GenerateJournalContainer();
    }

    public void LoadNewJournalforXML()
    {
        journalNewCount = PlayerPrefs.GetString("NewJournal");
        jNewVersion = journalNewCount.Split('%');


        if (journalNewCount != string.Empty && jNewVersion.Length != XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal.Count)
        { 
            journalNewCount = string.Empty;
        }

    }


    public void GenerateJournalContainer()
    {
        // Stuff for loading from local
        string saveListVersion = string.Empty;

        int k = 0;

        foreach (var journal in XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal)
        {
            // Attempt to load save file
            string loadedString = PlayerPrefs.GetString(journal.name);

            // Instantiate prefab
            GameObject goJournal = Instantiate(journalContainer, Vector3.zero, Quaternion.identity);

            // Stuff for UI
            JournalContainer container = goJournal.GetComponent<JournalContainer>();
            container.texts[0].text = journal.name;
            container.JournalSerialized = journal;
                                               
            
            saveListVersion += CheckNewChangedJournal(k, journal, container);

            foreach (var item in journal.Bundle)
            {
                if (item.type != "ios")
                {
                    // Attempt to load save file
                    if (loadedString != string.Empty)
                    {
                        RepeatingBundle(item);
                    }
                    // Add bundle to list of journal
                    container.BundleSerialized.Add(item);
                    // get Size Journal
                    journalSize += item.size;
                }
            }

            container.texts[2].text = journalSize.ToString("0") + "mb";
            journalSize = 0;

            // Parent to list under journal
            goJournal.transform.SetParent(journalList.transform, false);

            container.UpdateContainer();

            // Load bundle from save
            container.SavedData = PlayerPrefs.GetString(journal.name);

            container.RenewalUpdate(false);

            jCUpdate.Add(container);
            k++;
        }



        if (PopupManager.Instance.renewalLenght > 0)
        {
            imageGoUpdateBundle.transform.GetChild(1).transform.GetChild(0).GetComponent<Text>().text = XmlManager<XmlSetSerialized>.Instance.xmlSet.Info.TextTitleUpdateBundles;
            imageGoUpdateBundle.transform.GetChild(1).transform.GetChild(1).GetComponent<Text>().text = XmlManager<XmlSetSerialized>.Instance.xmlSet.Info.TextUpdateBundles;
            imageGoUpdateBundle.SetActive(true);
        }

        if (isNewJournal && XmlManager<XmlSetSerialized>.Instance.xmlSet.IsTablesNew == "true")
        {
            imageGoNewBundle.transform.GetChild(1).transform.GetChild(0).GetComponent<Text>().text = XmlManager<XmlSetSerialized>.Instance.xmlSet.Info.TextTitleNewBundles;
            imageGoNewBundle.transform.GetChild(1).transform.GetChild(1).GetComponent<Text>().text = XmlManager<XmlSetSerialized>.Instance.xmlSet.Info.TextNewBundles;
            imageGoNewBundle.SetActive(true);
        }

        if (saveListVersion != string.Empty)
        {
            PlayerPrefs.SetString("NewJournal", saveListVersion);
            PlayerPrefs.Save();
        }
    }

    public void UpdateBundles()
    {
        imageGoUpdateBundle.transform.GetChild(1).transform.GetChild(2).gameObject.SetActive(true);
        StartCoroutine(UpdateBundles(jCUpdate));
    }

    IEnumerator UpdateBundles(List<JournalContainer> jCUpdate)
    {
        if (jCUpdate != null)
        {
            foreach (var itemUpdate in jCUpdate)
            {
                if (itemUpdate.isUpdate == true)
                {
                    yield return StartCoroutine(itemUpdate.Renewal());
                    PopupManager.Instance.renewalLenght -= 1;
                }
            }
        }

        imageGoUpdateBundle.SetActive(false);
    }

    // Проверка пришли ли какие нибудь новые журналы
    string CheckNewChangedJournal(int i, JournalSerialized journal, JournalContainer jC)
    {
        string saveListVersion = string.Empty;

        if (journalNewCount == string.Empty)
        {

            if (journal.type == "new")
            {
                PopupManager.Instance.newJournal.SetActive(true);

                isNewJournal = true;
                if (imageGoNewBundle.activeSelf)
                {
                    imageGoNewBundle.SetActive(true);
                }

                jC.newJournal.SetActive(true);
                // Прибавляем к строке переход
                if (i == XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal.Count - 1)
                {
                    saveListVersion = "1";
                }
                else
                {
                    saveListVersion = "1%";

                }
            }
            else
            {
                // Прибавляем к строке переход
                if (i == XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal.Count - 1)
                {
                    saveListVersion = "0";
                }
                else
                {
                    saveListVersion = "0%";

                }
            }
        }
        else
        {

            if (jNewVersion[i] == "1")
            {
                isNewJournal = true;

                PopupManager.Instance.newJournal.SetActive(true);
                jC.newJournal.SetActive(true);
            }
        }

        return saveListVersion;
    }

    public void PopupMessageClear()
    {        
        PopupManager.Instance.textPanel.text = "Очистить приложение ?";
        PopupManager.Instance.OnClick(TypeMessage.RemoveBundle);
        PopupManager.Instance.butttonYes.GetComponent<Button>().onClick.RemoveAllListeners();
        PopupManager.Instance.butttonYes.GetComponent<Button>().onClick.AddListener(ClearJournalContainer);
    }

    void ClearJournalContainer()
    {
        string saveListVersion = string.Empty;

        foreach (var journal in XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal)
        {
            foreach (var item in journal.Bundle)
            {
                string path = null;
#if UNITY_ANDROID
                path = Application.persistentDataPath + '/' + item.alias + ".unity3d";
#elif UNITY_IOS
                path = Application.persistentDataPath + '/' + item.alias;
#endif

                // Удаление gif файла
                if (item.gifurl != null || item.videourl != null)
                {
                    string pathGif = String.Empty;
                    if (item.gifurl != null)
                    {
                        pathGif = Application.persistentDataPath + '/' + item.alias + ".gif";
                    }
                    else
                    {
                        pathGif = Application.persistentDataPath + '/' + item.alias + ".mp4";
                    }
                    if (File.Exists(pathGif))
                    {
                        File.Delete(pathGif);
                    }
                    else
                    {
                        Debug.Log("Not found gif file!");
                    }
                }

                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                else
                {
                    Debug.Log("Not found file!");
                }               
            }

            PlayerPrefs.SetString(journal.name, saveListVersion);

        }

        PlayerPrefs.SetString("NewJournal", saveListVersion);
        jointBundle.Clear();

        PopupManager.Instance.renewalCount.SetActive(false);
        PopupManager.Instance.renewalLenght = 0;

        PlayerPrefs.Save();
        
        var jC = FindObjectsOfType<JournalContainer>();
        foreach (var item in jC)
        {
            item.progressBar.rectTransform.localScale = new Vector3(0, 1, 1);
            item.UpdateContainer();
        }

#if UNITY_ANDROID
        string path_AndroidXml = Application.persistentDataPath + "/valrito_android.xml";
#endif
        string path_xml = Application.persistentDataPath + "/ValritoPlus.xml";
        string path_dat = Application.persistentDataPath + "/ValritoPlus.dat";
#if UNITY_ANDROID
        File.Delete(path_AndroidXml);
#endif
        File.Delete(path_xml);
        File.Delete(path_dat);
    }

    public float DeleteBundle(List<BundleSerialized> bundleSerialized) 
    {
        float sizeVes = 0;

        for (int i = 0; i < bundleSerialized.Count; i++)
        {
            string path = null;

#if UNITY_ANDROID
            path = Application.persistentDataPath + '/' + bundleSerialized[i].alias + ".unity3d";
#elif UNITY_IOS
            path = Application.persistentDataPath + '/' + bundleSerialized[i].alias;
#endif
            sizeVes += bundleSerialized[i].size;
            if (jointBundle.ContainsKey(bundleSerialized[i].alias))
            {
                if (jointBundle[bundleSerialized[i].alias] > 1)
                {
                    jointBundle[bundleSerialized[i].alias] -= 1;
                    continue;
                }
                else
                {
                    Instance.jointBundle.Remove(bundleSerialized[i].alias);
                }
            }

            // Удаление gif файла
            if (bundleSerialized[i].gifurl != null || bundleSerialized[i].videourl != null)
            {
                string pathGif = Application.persistentDataPath + '/' + bundleSerialized[i].alias + ".gif";
                if (bundleSerialized[i].gifurl != null)
                {
                    pathGif = Application.persistentDataPath + '/' + bundleSerialized[i].alias + ".gif";
                }
                else
                {
                    pathGif = Application.persistentDataPath + '/' + bundleSerialized[i].alias + ".mp4";
                }
                if (File.Exists(pathGif))
                {
                    File.Delete(pathGif);
                }
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }
            else
            {
                Debug.Log("Not found file!");
            }
        }

        return sizeVes;
    }

    public void RepeatingBundle(BundleSerialized bundle)
    {

        if (bundle.repeat == "yes")
        {
        if (jointBundle.Count == 0)
        {
            jointBundle.Add(bundle.alias, 1);
        }
        else
        {
            if (jointBundle.ContainsKey(bundle.alias))
            {
                jointBundle[bundle.alias] += 1;
            }
            else
            {
                jointBundle.Add(bundle.alias, 1);
            }
        }
        }
    }

    public GameObject LoadAssetBundleForMemory(string path)
    {
        var data = AssetBundle.LoadFromFileAsync(path);
        var myLoadedAssetBundle = data.assetBundle;
        var asset = myLoadedAssetBundle.LoadAsset(myLoadedAssetBundle.name) as GameObject;

        Debug.Log(myLoadedAssetBundle.name);
        myLoadedAssetBundle.Unload(false);
        return asset;
    }

    public string GetSaveString(JournalSerialized journalSerialized, List<BundleSerialized> bundleSerialized)
    {
        string saveString = string.Empty;

        saveString += journalSerialized.version.ToString() + '|';

        for (int j = 0; j < bundleSerialized.Count; j++)
        {
            if (j == bundleSerialized.Count - 1)
            {
                saveString += bundleSerialized[j].version.ToString() + '|';
            }
            else
            {
                saveString += bundleSerialized[j].version.ToString() + '%';
            }
        }

        return saveString;
    }
}
