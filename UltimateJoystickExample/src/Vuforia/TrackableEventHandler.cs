/*
 * Reacts to Vuforia tracking changes for one marker object. After Start registers the handler,
 * OnTrackableStateChanged records the status, routes found states to OnTrackingFound and all
 * others to OnTrackingLost, and flags the marker's mini-game loader to load or not. Found shows
 * the marker's renderers and colliders and loads assets only while AppManager.appStarted is true.
 * Lost unloads, moves untracked markers to the origin and toggles the border and loader images.
 * HelpScreenScript also calls OnTrackableStateChanged directly and reads the public status field.
 */
using ArLib;
using UnityEngine;

namespace Vuforia
{
    public class TrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        /// <summary>
        /// MiniGameLoaderHelper is preferred when both it and MiniGameLoader3DMSHelper are present.
        /// </summary>
        private MiniGameLoader gameLoader;
        public TrackableBehaviour.Status status;

        private TrackableBehaviour mTrackableBehaviour;
        private bool isBorderActive;

        void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }

            if (GetComponent<MiniGameLoaderHelper>())
            {
                gameLoader = GetComponent<MiniGameLoaderHelper>();
            }
            else if (GetComponent<MiniGameLoader3DMSHelper>())
            {
                gameLoader = GetComponent<MiniGameLoader3DMSHelper>();
            }
        }

        public void OnTrackableStateChanged(
            TrackableBehaviour.Status previousStatus,
            TrackableBehaviour.Status newStatus)
        {
            // Stored before the branches so the loops over all handlers see the new value.
            status = newStatus;
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                OnTrackingFound();
                if (gameLoader)
                    gameLoader.LoadGame = true;
            }
            else
            {
                OnTrackingLost();
                // The UNDEFINED previous status comes from HelpScreenScript.BackToMenu; with the
                // app not started the status is kept at TRACKED after the content is hidden, so
                // CloseScreen later replays this marker as found.
                if (!AppManager.appStarted && previousStatus == TrackableBehaviour.Status.UNDEFINED)
                {
                    status = TrackableBehaviour.Status.TRACKED;
                }
                if (gameLoader)
                    gameLoader.LoadGame = false;
            }
        }

        private void OnTrackingFound()
        {
            // While the download popup is open nothing is shown, though the caller still sets
            // LoadGame to true.
            if (PopupManager.Instance.popupDowloadMessage.activeSelf)
                return;

            // Resolved again on each find instead of relying only on the loader found in Start.
            if (GetComponent<MiniGameLoaderHelper>())
            {
                gameLoader = GetComponent<MiniGameLoaderHelper>();
            }
            else if (GetComponent<MiniGameLoader3DMSHelper>())
            {
                gameLoader = GetComponent<MiniGameLoader3DMSHelper>();
            }

            if (!AppManager.appStarted)
                return;

            // The true argument includes inactive children, so their renderers and colliders are
            // enabled too.
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
            isBorderActive = true;

            // Enable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = true;
            }

            // Enable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = true;
            }

            if (gameLoader)
                gameLoader.LoadAssets();

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
        }

        private void OnTrackingLost()
        {
            // For markers whose MarkerHelper reports IsRenderer, child cameras are turned off and
            // each RC_Get_Texture is asked for its stabilization texture.
            if (gameObject.GetComponentInChildren<MarkerHelper>() && gameObject.GetComponentInChildren<MarkerHelper>().IsRenderer)
            {
                foreach (var item in gameObject.transform.GetComponentsInChildren<Camera>())
                {
                    item.enabled = false;
                }

                foreach (var item in gameObject.transform.GetComponentsInChildren<RC_Get_Texture>())
                {
                    item.GetRenderTextureStabilization();
                }
            }

            if (gameLoader)
                gameLoader.UnloadAll();

            // This handler's status already holds the lost value, so it is moved back to the
            // origin along with every other handler that is not TRACKED.
            var markers = FindObjectsOfType<TrackableEventHandler>();

            for (var i = 0; i < markers.Length; i++)
            {
                if (markers[i].status == TrackableBehaviour.Status.TRACKED)
                {
                    if (AppManager.BorderImage)
                    {
                        isBorderActive = false;
                    }
                }
                else
                {
                    markers[i].gameObject.transform.position = Vector3.zero;
                    markers[i].gameObject.transform.rotation = Quaternion.identity;
                }
            }

            // Before the app starts, the border and loader images are left as they are.
            if (!AppManager.appStarted)
                return;

            if (AppManager.BorderImage)
            {
                // The border frame is shown only when no stabilized object exists.
                if (MarkerManager.Instance.StabilizationGO == null)
                {
                    AppManager.BorderImage.SetActive(true);
                }
                else
                {
                    AppManager.BorderImage.SetActive(false);
                }
            }

            if (AppManager.LoaderImage)
            {
                AppManager.LoaderImage.SetActive(false);
            }

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
        }
    }
}
