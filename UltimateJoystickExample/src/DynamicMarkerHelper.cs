using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using ArLib;
using Vuforia;

using ArLib.Simple;

public class DynamicMarkerHelper : DynamicMarker {

    // Ссылка на объект не загрузки
    public GameObject goImageMarker;

    private float ratio;

    private bool desible;
    
    protected override void Start()
    {
        DataSetNamed = "ValritoPlus.xml";
        // Load Dataset
        base.Start();
        RegisterVuforiaMarkers(false);
    }

    public void RegisterVuforiaMarkers(bool UnRegister)
    {
        desible = true;

        var vuforia = VuforiaARController.Instance;
        if (UnRegister)
        {
            DestroyDataSets();
        }
        vuforia.RegisterVuforiaStartedCallback(LoadDataSet<MiniGameLoaderHelper, MiniGameLoader3DMSHelper, Vuforia.TrackableEventHandler>);
    }

    public void ReloadButton()
    {
        ErrorLoadDataSet();
        goImageMarker.transform.GetChild(1).gameObject.SetActive(false);
        goImageMarker.transform.GetChild(0).transform.GetComponent<AnimatorTextLoading>().enabled = true;
        XmlManager<XmlSetSerialized>.Instance.IsError = false;
    }

    /// <summary>
    /// Обработчик when xml file cannot download with use alias name.
    /// </summary>
    protected override void ErrorLoadDataSet()
    {
        base.ErrorLoadDataSet();

        string path1 = Application.persistentDataPath + "/ValritoPlus.dat";
        string path2 = Application.persistentDataPath + "/ValritoPlus.xml";

        // If file not exist, try to download every time until success.
        if (!File.Exists(path1) || !File.Exists(path2))
        {
            goImageMarker.SetActive(true);
            AppManager.LoaderImage.SetActive(true);
            StartCoroutine(LoadingMarker());
        }
    }

    IEnumerator LoadingMarker()
    {
        string[] words = XmlManager<XmlSetSerialized>.Instance.link.Split(new string[] { "ValritoPlus.xml" }, System.StringSplitOptions.None);

        string[] words1 = words[0].Split(new string[] { "/files/" }, System.StringSplitOptions.None);

        string url = String.Empty;
#if UNITY_IOS
        url = words1[0] + "/data.v2/files/ValritoPlus.xml";
#elif UNITY_ANDROID
        url = words1[0] +"/data/data/"+ Application.identifier + "/ValritoPlus.xml";
#endif

        UploadBundlesList uploadBundlesList = new UploadBundlesList(
                Path.Combine(Application.persistentDataPath + "/ValritoPlus.dat"),
                url,
                new Action<string>((error) => {
                    Debug.Log("error: " + error);
                }),
                (value) => {
                    ratio = value;          
                },
                (ready) =>
                { }
                );
        yield return StartCoroutine(uploadBundlesList.UploadBundle());

        RegisterVuforiaMarkers(true);
    }
}
