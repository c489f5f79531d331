/*
 * Downloads the platform's AssetBundle manifest when the object starts, using the "ios/" folder on
 * iPhone and "android/" otherwise, and records the names of the loaded manifest assets in
 * Dependencies.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ArLib;
using System.Collections.Generic;


public class LoadScript : MonoBehaviour

{
    public Hash128 uiHash;
    public Hash128 modelHash;
    private string platform = "android/"; // Android / iOS
    public List<string> Dependencies = new List<string>();

    private List<GameObject> loadedObj = new List<GameObject>();

    void Start()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platform = "ios/";
        }
        StartCoroutine(LoadManifest());
    }

    void Update()
    {
    }

    IEnumerator LoadManifest()
    {
        while (!Caching.ready)
            yield return null;

        // The manifest bundle is named after its folder, for example base_url + "android/android".
        WWW www1 = new WWW(AppManager.base_url + platform + platform.TrimEnd('/'));
        yield return www1;
        if (www1.assetBundle == null)
        {
            www1.Dispose();
            yield break;
        }
        AssetBundleManifest[] man = www1.assetBundle.LoadAllAssets<AssetBundleManifest>();
        for (int i = 0; i < man.Length; i++) {
            Debug.Log(man[i].GetAssetBundleHash("1_kv").ToString());
            Dependencies.Add(man[i].name);
        }
        // Unload(false) frees the bundle data but keeps the manifests already loaded from it.
        www1.assetBundle.Unload(false);
        www1.Dispose();
    }
}
