/*
 * Loads a remote XML config at startup and decides what else the app needs before continuing.
 * Start sets the file paths and runs XmlLoad, which downloads the config and hands off to
 * XmlVersionController; that routine loads the stored config, downloads marker data when it is
 * missing or outdated, may pause on an app-update panel, and finally sets isComplete and calls
 * UpdateContainer. Download failures go to ErrorWWWLoad, which continues from cached files if all
 * three exist or else shows the reload button, whose handler ButtonRefreshInternet restarts the
 * chain.
 */
using ArLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PreLoaderHelper : PreLoader
{
    const float percentDatMarket = 1.00f; //процент загрузки данных для отображения загрузочного экрана и текста
    const float percentXML = 0.1f; //процент загрузки данных для отображения загрузочного экрана и текста
   
	string nameXml;
     
    private XmlManager<XmlSetSerialized> xmlManager;

	bool isPaused;
	bool isErrorLoader;
	bool isUpdateBundle;

	protected override void Start()
    {
        base.Start();
        ratio = 0f;
        isPaused = false;
		isErrorLoader = false;
	   
        xmlManager = XmlManager<XmlSetSerialized>.Instance;
        
        // Local copies of the two marker data files and the main config; pathTemp holds a freshly
        // downloaded config while a stored one exists.
        pathDataMarker = Application.persistentDataPath + "/ValritoPlus.dat";
        pathDataMarkerXml = Application.persistentDataPath + "/ValritoPlus.xml";
        path = Application.persistentDataPath + "/valrito_android.xml";
        pathTemp = Application.persistentDataPath + "/tempvalrito_android.xml";
		nameXml = "valrito_android.xml";
		StartCoroutine(XmlLoad());
    }

    protected override void LoadSceneGame()
    {
        base.LoadSceneGame();
    }

    private IEnumerator XmlLoad()
    {
        // The random query value makes each request URL differ.
        string url = "http://config.example/prod/android.xml?r=" + UnityEngine.Random.Range(0, 100000);

		// With a stored config, the download goes to the temp file for comparison; without one it
		// becomes the stored config and the run counts as new.
		if (File.Exists(path))
        {
			yield return StartCoroutine(xmlManager.DataXmlLoad(url, "temp" + nameXml, ProgressBarImage, Texts, ratio, (value) => ratio = value, percentXML));
			isNewGame = false;
        }
        else
        {
			yield return StartCoroutine(xmlManager.DataXmlLoad(url, nameXml, ProgressBarImage, Texts, ratio, (value) => ratio = value, percentXML));
			isNewGame = true;
        }
	   
		if (xmlManager.IsError)
		{
			StartCoroutine(ErrorWWWLoad());
			yield break;
		}
		
		StartCoroutine(XmlVersionController());
	}

	protected override IEnumerator XmlVersionController()
	{
		xmlManager.xmlSet = xmlManager.LoadXmlData(path);

		AppManager.base_url = xmlManager.xmlSet.prod;

		// URL and file name arrays are matched by index: XML marker first, data marker second.
		markerUrl = new string[] { AppManager.base_url + xmlManager.xmlSet.Info.urlXmlMarker, AppManager.base_url + xmlManager.xmlSet.Info.urlDataMarker };
		markerName = new string[] { "/ValritoPlus.xml", "/ValritoPlus.dat" };
		if (isNewGame)
        {
			yield return StartCoroutine(xmlManager.DataBaseMarkerLoad(markerUrl, markerName, ProgressBarImage, Texts, ratio, (value) => ratio = value, percentDatMarket));
			if (xmlManager.IsError)
			{
				yield return StartCoroutine(ErrorWWWLoad());
			}
			// isErrorLoader is set only when ErrorWWWLoad found no cached files, so a failure that
			// still has cached data completes.
			if (isErrorLoader)
				yield break;
			else
				isComplete = true;
            UpdateContainer();
        }
        else
        {
            xmlManager.xmlSetTemp = xmlManager.LoadXmlData(pathTemp);
            // Flags are compared as the string "true"; the panel appears only when the temp config
            // asks for it and its version differs from the running build.
            if (xmlManager.xmlSetTemp.IsTables == "true" && xmlManager.xmlSetTemp.AppVersion != Application.version)
            {
                ImageUpdateApp.SetActive(true);
                ImageUpdateApp.transform.GetChild(1).transform.GetChild(1).GetComponent<Text>().text = xmlManager.xmlSetTemp.TextsUpdate;

                // A critical update removes a child of the panel, discards the temp config and
                // ends loading here, so the panel stays up.
                if (xmlManager.xmlSetTemp.IsCriticalUpdate == "true")
                {
                    Destroy(ImageUpdateApp.transform.GetChild(0).transform.GetChild(1).gameObject);
                    File.Delete(pathTemp);
                    yield break;
                }
                else
                {
                    // Waits frame by frame until UpdateApp(false) clears isPaused.
                    isPaused = true;
                    while (isPaused)
                        yield return null;
                }
            }

            // A higher id means the downloaded config is newer; marker data is downloaded again
            // only if versionMarkers changed, otherwise just if a marker file is missing.
            if (xmlManager.xmlSetTemp.id > xmlManager.xmlSet.id)
            {
                if (xmlManager.xmlSet.Info.versionMarkers != xmlManager.xmlSetTemp.Info.versionMarkers)
                {
                    yield return StartCoroutine(xmlManager.DataBaseMarkerLoad(markerUrl, markerName, ProgressBarImage, Texts, ratio, (value) => ratio = value, percentDatMarket));
					if (xmlManager.IsError)
					{
						yield return StartCoroutine(ErrorWWWLoad());
					}
					if (isErrorLoader)
						yield break;
				}
				else
                {
                    yield return StartCoroutine(ExistsDataMarker());
				   
					if (isErrorLoader)
						yield break;
				}
                Debug.Log("Replace");
                // The temp config replaces the stored one with no backup copy, then becomes the
                // active set.
                File.Replace(pathTemp, path, null);
                File.Delete(pathTemp);
                xmlManager.xmlSet = xmlManager.xmlSetTemp;
                AppManager.base_url = xmlManager.xmlSet.prod;
                xmlManager.xmlSetTemp = null;
				isComplete = true;
                UpdateContainer();
            }
            else
            {
                yield return StartCoroutine(ExistsDataMarker());
				if (isErrorLoader)
					yield break;
				File.Delete(pathTemp);
                xmlManager.xmlSetTemp = null;
				isComplete = true;
				UpdateContainer();
            }
        }
    }

    private IEnumerator ExistsDataMarker()
    {
        // Downloads markers only when either local marker file is missing.
        if (!File.Exists(pathDataMarker) || !File.Exists(pathDataMarkerXml))
        {
            yield return StartCoroutine(xmlManager.DataBaseMarkerLoad(markerUrl, markerName, ProgressBarImage, Texts, ratio, (value) => ratio = value, percentDatMarket));
			if (xmlManager.IsError)
			{
				yield return StartCoroutine(ErrorWWWLoad());
			}
		}
    }

    /// <summary>
    /// Records acceptance in PlayerPrefs under NewGame and registers for remote notifications; if
    /// loading already finished, UpdateContainer runs now.
    /// </summary>
    public void AcceptedPrivacyNotice()
    {
        isNewGame = true;
        RegisterForRemoteNotifications();
        PlayerPrefs.SetInt("NewGame", 1);
        PlayerPrefs.Save();
        isPrivacyNotice = true;
        if (isComplete)
        {
            UpdateContainer();
        }
        ImagePrivacyNotice.SetActive(false);
    }

    /// <summary>
    /// true opens urlGoogleApp from the temp config and leaves the coroutine paused; false hides
    /// the panel and lets it resume.
    /// </summary>
    public void UpdateApp(bool isUpdate)
    {
        if (isUpdate)
        {
            Application.OpenURL(xmlManager.xmlSetTemp.Info.urlGoogleApp);
        }
        else
        {
            isPaused = false;
            ImageUpdateApp.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the progress bar to empty, clears the completion and error flags and restarts the
    /// whole load from XmlLoad.
    /// </summary>
    public void ButtonRefreshInternet()
    {
        ProgressBarImage.rectTransform.localScale = new Vector3(0, 1, 1);
        ProgressBarImage.sprite = SpriteUI[0];
        isComplete = false;
		isErrorLoader = false;
		StartCoroutine(XmlLoad());
        ImagePopumErrorInternet.SetActive(false);
        ButtonReload.SetActive(false);
        xmlManager.IsError = false;
    }

    public void GoPrivacyNotice()
    {
        Application.OpenURL("https://app.example/privacy-policy.html");
    }

    void RegisterForRemoteNotifications()
    {
        NPBinding.NotificationService.RegisterForRemoteNotifications();
    }

    void UnregisterForRemoteNotifications()
    {
        NPBinding.NotificationService.UnregisterForRemoteNotifications();
    }

    protected override IEnumerator ErrorWWWLoad()
	{
		// Falls back to an offline start only when the config and both marker files are stored;
		// otherwise it flags the error so XmlVersionController stops, and offers a reload.
		if (File.Exists(path) && File.Exists(pathDataMarker) && File.Exists(pathDataMarkerXml))
		{
			xmlManager.xmlSet = xmlManager.LoadXmlData(path);
			isComplete = true;
			UpdateContainer();
			yield return null;
		}
		else
		{
			UpdateContainer();
			isErrorLoader = true;
			ButtonReload.SetActive(true);
			yield return null;
		}
	}
}
