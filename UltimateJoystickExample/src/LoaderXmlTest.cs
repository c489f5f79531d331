/*
 * Hidden developer panel that reloads the app's content XML and marker database from a dev or test
 * server. Cliced counts taps and Update reveals testUI on the fifth; PassEnter checks the typed
 * password and starts XmlLoad. XmlLoad downloads the content XML, then XmlMarkerLoad downloads the
 * two marker files, reads the saved XML from persistent storage, rebuilds the journal and gift
 * containers and re-registers the markers. On a download error ErrorWWWLoad falls back to the file
 * already stored at path, and progress goes to progressBar and texts with ratio carried between
 * the two stages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ArLib;
using UnityEngine;
using UnityEngine.UI;

public class LoaderXmlTest : MonoBehaviour
{
    /// <summary>
    /// Tap count from Cliced; Update resets it to zero when it reaches five.
    /// </summary>
    int clics = 0;
    public GameObject testUI;
    public GameObject input;
    public DynamicMarkerHelper dynamicMH;
    public GameObject JournalCont;
    public GameObject GiftCont;
    public Text texts;
    public Image progressBar;
    /// <summary>
    /// Progress fraction shared by both download stages; each stage writes its final value back
    /// through the lambda it is given, so the next stage starts from it.
    /// </summary>
    private float ratio;
    public Text pass;
    private string path;

    void Start()
    {
        path = Application.persistentDataPath + "/valrito_testandroid.xml";
    }

    void Update()
    {
        if (clics == 5)
        {
            testUI.SetActive(true);
            clics = 0;
        }
    }

    public void UpdateContainer()
    {
        // Shows the loading as complete: 100% text and a full-scale progress bar.
        texts.text = "100%";
        ratio = 1.0f;
        progressBar.rectTransform.localScale = Vector3.one;
    }

    public void PassEnter()
    {
        if (pass.text == "dev")
        {
            if (GameManager.Instance.ga)
                GameManager.Instance.ga.LogScreen("TruePasswordDev");
            input.SetActive(false);
            StartCoroutine(XmlLoad("dev"));
        }
        else if (pass.text == "test")
        {
            if (GameManager.Instance.ga)
                GameManager.Instance.ga.LogScreen("TruePasswordTest");
            input.SetActive(false);
            StartCoroutine(XmlLoad("test"));
        }
        else
        {
            // Any other password only clears the field and leaves the panel open.
            pass.text = String.Empty;
        }
    }

    IEnumerator XmlLoad(string name)
    {
        string wwwUrl = String.Empty;
        string nameXml = "valrito_testandroid.xml";

        if (name == "dev")
        {
            wwwUrl = "http://content.example/dev/android.xml";
            // base_url is taken from the currently loaded set before the download replaces it, and
            // is later prefixed to the marker file addresses.
            AppManager.base_url = XmlManager<XmlSetSerialized>.Instance.xmlSet.vova;
        }
        else if (name == "test")
        {
            wwwUrl = "http://content.example/test/android.xml";
            AppManager.base_url = XmlManager<XmlSetSerialized>.Instance.xmlSet.test;
        }


        yield return (StartCoroutine(XmlManager<XmlSetSerialized>.Instance.DataXmlLoad(wwwUrl, nameXml, progressBar, texts,
            ratio, ((value) => { ratio = value; }), 0.4f)));


        if (XmlManager<XmlSetSerialized>.Instance.IsError)
        {
            StartCoroutine(ErrorWWWLoad());
            yield break;
        }

        // Not awaited, so XmlLoad ends while the marker stage runs on.
        StartCoroutine(XmlMarkerLoad());
    }

    IEnumerator XmlMarkerLoad()
    {
        string[] markerUrl = new[]
        {
            AppManager.base_url + XmlManager<XmlSetSerialized>.Instance.xmlSet.Info.urlXmlMarker, AppManager.base_url + XmlManager<XmlSetSerialized>.Instance.xmlSet.Info.urlDataMarker
        };
        string[] markerName = new[]
        {
            "/ValritoPlus.xml", "/ValritoPlus.dat"
        };

        yield return (StartCoroutine(XmlManager<XmlSetSerialized>.Instance.DataBaseMarkerLoad(markerUrl, markerName, progressBar, texts,
            ratio, ((value) => { ratio = value; }), 1f)));

        // Reads back the XML stored at path, the same file name passed to DataXmlLoad as nameXml.
        XmlManager<XmlSetSerialized>.Instance.xmlSet = XmlManager<XmlSetSerialized>.Instance.LoadXmlData(path);

        if (XmlManager<XmlSetSerialized>.Instance.IsError)
        {
            yield return StartCoroutine(ErrorWWWLoad());
            yield break;
        }

        // Existing containers are collected before the new ones are generated, so only the old
        // ones are destroyed; Destroy takes effect at the end of the frame.
        JournalContainer[] goJournal = JournalCont.GetComponentsInChildren<JournalContainer>();
        GiftContainer[] goGift = GiftCont.GetComponentsInChildren<GiftContainer>();

        for (int i = 0; i < goJournal.Length; i++)
        {
            Destroy(goJournal[i].gameObject);
        }

        for (int i = 0; i < goGift.Length; i++)
        {
            Destroy(goGift[i].gameObject);
        }

        JournalManager.Instance.LoadNewJournalforXML();
        JournalManager.Instance.GenerateJournalContainer();
        GiftManager.Instance.LoadGift();
        GiftManager.Instance.GenerateGiftContainer();
        // Brings the password field back for the next use and re-registers the markers with true
        // before closing the panel.
        input.SetActive(true);
        dynamicMH.RegisterVuforiaMarkers(true);
        testUI.SetActive(false);
    }

    IEnumerator ErrorWWWLoad()
    {
        texts.text = "Error loading!";
        if (File.Exists(path))
        {
            XmlManager<XmlSetSerialized>.Instance.xmlSet = XmlManager<XmlSetSerialized>.Instance.LoadXmlData(path);
            UpdateContainer();
        }
        else
        {
            // Without a stored file there is nothing to fall back on, so only the error text is
            // shown.
            texts.text = "Error game!";
        }

        yield return null;
    }

    public void Cliced()
    {
        clics++;
    }
}
