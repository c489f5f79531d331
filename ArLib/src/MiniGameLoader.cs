/*
 * The base for components that load a mini-game from asset bundles stored under
 * persistentDataPath. Subclasses supply the LoadAssetsCor coroutine and LoadMiniGameFromPrefab.
 * LoadAssets starts the coroutine unless a load is flagged as in progress. Shared state goes
 * through MarkerManager.Instance and AppManager: TheLock serializes bundle loads and the UI bundle
 * is cached on the manager. A missing file hides the loader image and unloads the children, while
 * ClickDeleteButton unloads the object bundle and destroys the loaded objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace ArLib
{
    public abstract class MiniGameLoader : MonoBehaviour
    {
        #region PUBLIC_VARIABLE
        /// <summary>
        /// This class only reads LoadingInProcess and clears it on failure; nothing here sets it to
        /// true.
        /// </summary>
        public bool LoadingInProcess { get => loadingInProcess; set => loadingInProcess = value; }
        public bool LoadGame { get => loadGame; set => loadGame = value; }
        public string NameUIelements { get => nameUIelements; set => nameUIelements = value; }
        #endregion // PUBLIC_VARIABLE

        #region PRIVATE_VARIABLE
        private string nameUIelements;

        [SerializeField]
        private bool loadingInProcess = false;
        [SerializeField]
        private bool loadGame = false;

        protected List<GameObject> loadedObj = new List<GameObject>();
        #endregion // PRIVATE_VARIABLE

        #region MONOBEHAVIOR_METHODS
        protected virtual void Start()
        {
            // The object's name is lowercased once at start, for example Dino becomes dino.
            gameObject.name = gameObject.name.ToLower();
        }
        #endregion // MONOBEHAVIOR_METHODS

        #region PUBLIC_METHODS
        public virtual void LoadAssets()
        {
            if (LoadingInProcess) return;

            // The catch sees only exceptions thrown while StartCoroutine runs the coroutine up to
            // its first yield; later errors inside the coroutine do not reach it.
            try
            {
                StartCoroutine(LoadAssetsCor());
            }
            catch
            {
                StopCoroutine("LoadAssetsCor");
                LoadingInProcess = false;
                AppManager.LoaderImage.SetActive(false);
                UnloadAll();
            }
        }

        protected abstract IEnumerator LoadAssetsCor();

        protected abstract void LoadMiniGameFromPrefab(GameObject minigame, GameObject ui);

        /// <summary>
        /// Waits one frame at a time until no other loader holds TheLock, then takes it; both
        /// branches below release it before returning.
        /// </summary>
        protected IEnumerator LoadAssetUI(string nameUI)
        {
            while (MarkerManager.Instance.TheLock) yield return null;
            MarkerManager.Instance.TheLock = true;

            // For example, nameUI "menu" gives persistentDataPath + "/menu.unity3d".
            string pachUI = Application.persistentDataPath + "/" + nameUI + ".unity3d";

            if (System.IO.File.Exists(pachUI))
            {
                // A UI bundle already cached on the manager is reused, so here nameUI only drives
                // the file-existence check.
                if (MarkerManager.Instance.AssetBundleUI == null)
                {
                    AssetBundleCreateRequest bundleLoadUI = AssetBundle.LoadFromFileAsync(pachUI);

                    while (!bundleLoadUI.isDone) yield return null;

                    yield return bundleLoadUI;

                    MarkerManager.Instance.AssetBundleUI = bundleLoadUI.assetBundle;
                }

                MarkerManager.Instance.TheLock = false;
            }
            else
            {
                // The lock is released before cleanup so other loaders waiting on it can proceed.
                MarkerManager.Instance.TheLock = false;
                CrashDonwload();
                yield break;
            }
        }

        protected virtual void CrashDonwload()
        {
            LoadingInProcess = false;
            AppManager.LoaderImage.SetActive(false);
            UnloadAll();
        }

        public virtual void UnloadAll()
        {
            // GameEvents listeners get the disable signal before the children holding them are
            // destroyed.
            GameEvents gameevents = gameObject.GetComponentInChildren<GameEvents>();
            if (gameevents != null)
            {
                gameevents.disable.Invoke();
            }
            foreach (Transform child in transform)
            {
                // Destroy takes effect at the end of the frame, so the children remain in
                // transform while this loop runs.
                Destroy(child.gameObject);
            }
            // Releases assets that nothing references anymore, as an asynchronous operation that
            // is not awaited here.
            Resources.UnloadUnusedAssets();
        }

        protected virtual void ClickDeleteButton()
        {
            MarkerManager.Instance.InstructionMarker.SetActive(false);
            MarkerManager.Instance.UiDeleteGO.SetActive(false);
            // Requires a loaded object bundle. Unload(true) also releases assets from it that are
            // still in use, and clearing the reference lets a later load store a fresh bundle.
            MarkerManager.Instance.AssetBundleGO.Unload(true);
            MarkerManager.Instance.AssetBundleGO = null;
            Destroy(MarkerManager.Instance.StabilizationGO);
            if (AppManager.BorderImage) AppManager.BorderImage.SetActive(true);

            // Destroys the objects recorded in loadedObj and then empties the list, so a second
            // delete finds nothing to destroy.
            for (int i = 0; i < loadedObj.Count; i++)
            {
                Destroy(loadedObj[i]);
            }
            loadedObj.Clear();
        }
        #endregion // PUBLIC_METHODS
    }
}
