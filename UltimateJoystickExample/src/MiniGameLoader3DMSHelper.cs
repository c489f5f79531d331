/*
 * Loads a mini-game prefab and its control UI from asset bundles, attaches the model to this image
 * target, and wires up to four on-screen buttons to the game's GameEventsHelper. LoadAssetsCor is
 * the coroutine entry point. It ends in LoadMiniGameFromPrefab when loading succeeds and in
 * CrashDonwload when it fails. The loaded bundles, the live model (StabilizationGO), the
 * TheLockMarker flag and the delete/back UI are shared through ArLib.MarkerManager.Instance.
 * UnloadAll clears TheLockMarker, which the loading coroutine polls to abandon a load, and it
 * turns the model into a camera-parented, touch-controlled object. ClickDeleteButton then unloads
 * both bundles and destroys the model and the UI clones collected in loadedObj.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Overrides the load, unload, failure and delete steps of ArLib.MiniGameLoader and uses its
/// LoadingInProcess flag, NameUIelements name and loadedObj list.
/// </summary>
public class MiniGameLoader3DMSHelper : ArLib.MiniGameLoader
{
    /// <summary>
    /// Scene object tagged "ShootUI" looked up on each LoadMiniGameFromPrefab call. When it is
    /// non-null it is used instead of cloning the bundle UI, and it changes how the first and
    /// second buttons are set up.
    /// </summary>
    private GameObject moveAndShootUI;
    /// <summary>
    /// The four buttons are taken from the first UI object seen and are assigned only while butt is
    /// null, so later calls keep using the same Button instances.
    /// </summary>
    private Button butt;
    private Button buttSec;
    private Button buttThird;
    private Button buttFourth;
    /// <summary>
    /// Bundle loaded from file by this loader. It is published to MarkerManager.AssetBundleGO only
    /// once the target is still tracked at the end of loading, and it is unloaded before a fresh
    /// load from file.
    /// </summary>
    private AssetBundle assetBundle;
    /// <summary>
    /// Local X rotation of the model's first child, captured when the model is first instantiated.
    /// It is given back to the mover when an existing model is returned to the marker.
    /// </summary>
    private float angleXmodel;

    protected override void Start()
    {
        base.Start();
        // Set after base.Start. It serves both as the argument to LoadAssetUI and as the asset
        // name of the UI prefab inside the UI bundle.
        NameUIelements = "moveandshotui_3dms";
    }

    /// <summary>
    /// Coroutine. Each "yield return null" waits one frame, and "yield break" ends the load at
    /// once.
    /// </summary>
    protected override IEnumerator LoadAssetsCor()
    {
        // Marks the load as running. The popup, reuse, missing-file and final paths clear it
        // again.
        LoadingInProcess = true;

        ArLib.AppManager.LoaderImage.SetActive(true);
        ArLib.AppManager.BorderImage.SetActive(false);
        // UnloadAll sets this lock back to false. The checks after the bundle loads and while the
        // prefab loads treat false as a cancelled load.
        ArLib.MarkerManager.Instance.TheLockMarker = true;
        // Restricts Vuforia to tracking one image target at a time while a game is being loaded.
        VuforiaConfiguration.Instance.Vuforia.MaxSimultaneousImageTargets = 1;

        // Bundle file named after this target object. For example, an object named Dino reads
        // persistentDataPath + "/Dino.unity3d".
        string pathBundle = Application.persistentDataPath + "/" + gameObject.name + ".unity3d";

        // An open popup (canvas group alpha exactly 1) cancels loading before anything is read
        // from disk, and everything is unloaded.
        if (PopupManager.Instance.CGroup.alpha == 1)
        {
            LoadingInProcess = false;
            ArLib.AppManager.LoaderImage.SetActive(false);
            UnloadAll();
            yield break;
        }

        GameObject go;
        GameObject uiGo;

        if (File.Exists(pathBundle))
        {
            AssetBundleCreateRequest bundleLoadRequest = null;
            var name = "None";

            // Takes the last '/'-separated segment of the shared bundle's name. For example,
            // "bundles/dino.ios" gives "dino.ios", which is compared with the object name plus
            // ".ios".
            if (ArLib.MarkerManager.Instance.AssetBundleGO != null)
            {
                var bundleName = ArLib.MarkerManager.Instance.AssetBundleGO.name.Split('/');
                name = bundleName[bundleName.Length - 1];
            }
            
            // A new bundle is read when none is shared or when the shared one belongs to another
            // game. The shared bundle is then unloaded together with all assets loaded from it,
            // and its live model is destroyed.
            if (ArLib.MarkerManager.Instance.AssetBundleGO == null || name != gameObject.name + ".ios")
            {
                if (ArLib.MarkerManager.Instance.AssetBundleGO != null)
                {
                    ArLib.MarkerManager.Instance.AssetBundleGO.Unload(true);
                    Destroy(ArLib.MarkerManager.Instance.StabilizationGO);
                    ArLib.MarkerManager.Instance.StabilizationGO = null;
                    ArLib.MarkerManager.Instance.UiDeleteGO.SetActive(false);
                }

                // Releases any bundle this loader still holds, so the same file is not loaded
                // twice at the same time.
                if (assetBundle != null)
                {
                    assetBundle.Unload(true);
                    assetBundle = null;
                }

                bundleLoadRequest = AssetBundle.LoadFromFileAsync(pathBundle);

                while (!bundleLoadRequest.isDone)
                {
                    yield return null;
                }

                yield return bundleLoadRequest;

                assetBundle = bundleLoadRequest.assetBundle;
            }
            else if (name == gameObject.name + ".ios")
            {
                // The shared bundle already belongs to this game, so the existing model is reused.
                // The UI argument is null, so only the scene's ShootUI object can supply buttons.
                LoadMiniGameFromPrefab(ArLib.MarkerManager.Instance.StabilizationGO, null);
                ArLib.AppManager.LoaderImage.SetActive(false);
                LoadingInProcess = false;
                yield break;
            }

            // Stops if UnloadAll ran while the bundle was loading or if the file could not be
            // opened as a bundle.
            if (!ArLib.MarkerManager.Instance.TheLockMarker || assetBundle == null)
            {
                CrashDonwload();
                yield break;
            }

            // The prefab inside the bundle must carry the same name as this target object.
            AssetBundleRequest goRequest = assetBundle.LoadAssetAsync<GameObject>(gameObject.name);
            while (!goRequest.isDone)
            {
                // Checks for cancellation once per frame until the prefab load finishes.
                if (!ArLib.MarkerManager.Instance.TheLockMarker)
                {
                    CrashDonwload();
                    yield break;
                }
                yield return null;
            }

            yield return goRequest;

            // A missing asset, or one that is not a GameObject, gives null and takes the failure
            // path.
            go = goRequest.asset as GameObject;

            if (go == null)
            {
                CrashDonwload();
                yield break;
            }

            //UI Object loading

            if (ArLib.MarkerManager.Instance.AssetBundleUI == null)
            {
                // No UI bundle is shared yet, so one is requested and this coroutine waits for
                // that request to finish.
                yield return StartCoroutine(LoadAssetUI(NameUIelements));
            }
            else if (!ArLib.MarkerManager.Instance.AssetBundleUI.name.Contains("3dms"))
            {
                // A shared UI bundle whose name lacks "3dms" is treated as belonging to another
                // game type and is replaced.
                ArLib.MarkerManager.Instance.AssetBundleUI.Unload(true);
                yield return StartCoroutine(LoadAssetUI(NameUIelements));
            }

            // Whichever branch ran, the UI prefab is read from MarkerManager.AssetBundleUI under
            // the NameUIelements name.
            AssetBundleRequest goRequestUI = ArLib.MarkerManager.Instance.AssetBundleUI.LoadAssetAsync<GameObject>(NameUIelements);

            while (!goRequestUI.isDone)
            {
                yield return null;
            }

            yield return goRequestUI;

            // May be null. LoadMiniGameFromPrefab then falls back to the scene's ShootUI object.
            uiGo = goRequestUI.asset as GameObject;
        }
        else
        {
            // No bundle file on disk. CrashDonwload then offers the download popup.
            CrashDonwload();
            LoadingInProcess = false;
            yield break;
        }

        // Analytics are logged only when the ga object exists. The same guard wraps every logging
        // listener below.
        if (GameManager.Instance.ga)
        {
            GameManager.Instance.ga.LogScreen(gameObject.name);
            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "Load", 1);
        }

        ArLib.AppManager.BorderImage.SetActive(false);

        // The model is created only if this target is still tracked when loading ends. Only then
        // is the bundle published as the shared game bundle.
        if (GetComponent<TrackableEventHandler>().status == TrackableBehaviour.Status.TRACKED)
        {
            ArLib.MarkerManager.Instance.AssetBundleGO = assetBundle;
            ArLib.AppManager.LoaderImage.SetActive(false);
            LoadMiniGameFromPrefab(go, uiGo);
        }
        else
        {
            // Picks the loader image when another, differently named target is tracked, and the
            // border image otherwise. For example, with handlers [self, B (tracked)], the first
            // pass sets border on and the second sets loader on and stops. With no handlers at
            // all, the images are left as they were.
            CrashDonwload();
            var trackables = FindObjectsOfType<TrackableEventHandler>();
            for (int i = 0; i < trackables.Length; i++)
            {
                if (gameObject.name != trackables[i].gameObject.name && trackables[i].status == TrackableBehaviour.Status.TRACKED)
                {
                    ArLib.AppManager.LoaderImage.SetActive(true);
                    ArLib.AppManager.BorderImage.SetActive(false);
                    break;
                }

                ArLib.AppManager.LoaderImage.SetActive(false);
                ArLib.AppManager.BorderImage.SetActive(true);
            }
        }

        LoadingInProcess = false;
    }

    /// <summary>
    /// Places the model on this target in one of two ways: a fresh clone, or the existing
    /// markerless model brought back. It then refreshes shaders, picks the UI and wires the buttons
    /// to the model's event helper.
    /// </summary>
    protected override void LoadMiniGameFromPrefab(GameObject minigame, GameObject ui)
    {
        if (minigame == null)
        {
            return;
        }

        GameObject model;
        GameObject g_cloneUI;


        if (ArLib.MarkerManager.Instance.StabilizationGO == null)
        {
            // First placement. The clone becomes the shared model, and its first child's angle is
            // read before parenting so it can be restored later.
            model = Instantiate(minigame);
            ArLib.MarkerManager.Instance.StabilizationGO = model;
            angleXmodel = model.transform.GetChild(0).transform.localEulerAngles.x;

            // Snaps the clone to the target's origin with no local rotation.
            model.transform.parent = gameObject.transform;
            model.transform.localRotation = Quaternion.Euler(Vector3.zero);
            model.transform.localPosition = Vector3.zero;
            ArLib.MarkerManager.Instance.UiDeleteGO.SetActive(false);
            ArLib.MarkerManager.Instance.UiBackGO.SetActive(true);

        }
        else
        {
            ArLib.MarkerManager.Instance.UiDeleteGO.SetActive(false);
            ArLib.MarkerManager.Instance.UiBackGO.SetActive(true);
            // Reuse path. The model keeps its world pose while it is reparented, and its free
            // touch rotation and zoom are switched off so the mover can steer it to the marker.
            model = ArLib.MarkerManager.Instance.StabilizationGO;
            model.transform.SetParent(gameObject.transform, true);
            model.GetComponent<ArLib.MarkerlessTouch>().enabled = false;
            model.GetComponent<ArLib.ZoomObjectTouch>().enabled = false;
            var mover = model.transform.GetComponent<ArLib.MoverScript>();

            if (model.GetComponent<ArLib.MarkerHelper>())
            {
                // A plane marker is hidden by setting its material alpha to 0 rather than by
                // deactivating it.
                if (model.GetComponent<ArLib.MarkerHelper>().IsPlane)
                {
                    var color = mover.PlaneMarker.GetComponent<MeshRenderer>().material.color;
                    color.a = 0;
                    mover.PlaneMarker.GetComponent<MeshRenderer>().material.color = color;
                }

                // Cameras inside the model are switched back on. Because GetComponentsInChildren
                // without an argument is used, only cameras on active objects are found.
                if (model.GetComponent<ArLib.MarkerHelper>().IsRenderer)
                {
                    var camerasInModel = model.transform.GetComponentsInChildren<Camera>();
                    foreach (var camera in camerasInModel)
                    {
                        camera.enabled = true;
                    }
                }
            }

            // Restores the captured angle and chase length for marker mode. MoverPoint at zero
            // targets the marker origin, and GetSpeed is called only after these values are set.
            mover.AngleX = angleXmodel;
            mover.ChaseLenght = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.chaseLenghtOnMarker;
            mover.MoverPoint = Vector3.zero;
            mover.GetSpeed();
            if (model.transform.GetComponentInChildren<ArLib.JumpAnimalsUp>())
            {
                model.transform.GetComponentInChildren<ArLib.JumpAnimalsUp>().enabled = false;
            }

            mover.IsMover = true;
            mover.IsPlane = false;
        }

        // Includes renderers on inactive objects. Only each renderer's first material is touched,
        // and reading r.material gives that renderer its own material instance.
        Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);

        foreach (Renderer r in renderers)
        {
            if (r.materials.Length > 0)
            {
                Material m = r.material;
                string shaderName = m.shader.name;
                // Looks the shader up by name and assigns it to the material again. When the name
                // is not found, a warning is logged and the material is left as it is.
                Shader shader = Shader.Find(shaderName);

                if (shader != null)
                {
                    m.shader = shader;
                    Debug.Log("Shader name:" + shaderName + " gameobject:" + r.gameObject.name);
                }
                else
                {
                    Debug.LogWarning("unable to refresh shader: " + shaderName + " in material " + m.name);
                }
            }
        }


        // Gives the first active object with the tag, or null when none exists.
        moveAndShootUI = GameObject.FindGameObjectWithTag("ShootUI");

        // The bundle UI is cloned only when the scene has no tagged UI and a prefab was supplied.
        // Otherwise the scene object, possibly null, is used.
        if (moveAndShootUI == null && ui != null)
        {
            g_cloneUI = Instantiate(ui);
        }
        else
        {
            g_cloneUI = moveAndShootUI;
        }

        Button[] buttons = null;

        if (g_cloneUI != null)
        {
            buttons = g_cloneUI.GetComponentsInChildren<Button>(true);
        }

        // Whichever object was chosen is recorded here so that ClickDeleteButton destroys it.
        loadedObj.Add(g_cloneUI);

        if (butt == null)
        {
            // The first four Button components in hierarchy order, inactive ones included, become
            // buttons one to four. The UI must therefore contain at least four buttons.
            butt = buttons[0];
            buttSec = buttons[1];
            buttThird = buttons[2];
            buttFourth = buttons[3];
            if (moveAndShootUI != null)
            {
                // The first button is made interactable only when the scene's tagged UI is reused.
                butt.interactable = true;
            }

            if (model.GetComponent<ArLib.MarkerHelper>() && butt.GetComponentInChildren<Text>())
            {
                // Labels the first button with the model's NameMarker, but only when both the
                // MarkerHelper and a Text child exist.
                butt.GetComponentInChildren<Text>().text = model.GetComponent<ArLib.MarkerHelper>().NameMarker;
            }
        }
        else if (model.GetComponent<ArLib.MarkerHelper>() && butt.GetComponentInChildren<Text>())
        {
            butt.GetComponentInChildren<Text>().text = model.GetComponent<ArLib.MarkerHelper>().NameMarker;
        }

        // Hidden by default. It is shown below only when the event helper has listeners set up in
        // the Inspector.
        butt.gameObject.SetActive(false);

        // Searches this target and its children, returning the first active GameEventsHelper or
        // null.
        var eventsHelper = gameObject.GetComponentInChildren<GameEventsHelper>();

        if (eventsHelper != null)
        {
            var assign = false;
            // GetPersistentEventCount counts only listeners serialized in the Inspector, not ones
            // added with AddListener.
            if (eventsHelper.buttonClick.GetPersistentEventCount() > 0 ||
                eventsHelper.buttonDown.GetPersistentEventCount() > 0 ||
                eventsHelper.buttonUp.GetPersistentEventCount() > 0)
            {
                assign = true;
            }

            if (assign)
            {
                butt.gameObject.SetActive(true);
                // Replaces the button's own click event with the helper's event object, so the
                // Inspector-configured click listeners run when it is clicked.
                butt.onClick = eventsHelper.buttonClick;

                // When down or up listeners exist, analytics are attached to those events.
                // Otherwise they are attached to the click event.
                if (eventsHelper.buttonDown.GetPersistentEventCount() > 0 || eventsHelper.buttonUp.GetPersistentEventCount() > 0)
                {
                    eventsHelper.buttonDown.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonMaster down", 1);
                        }
                    });

                    eventsHelper.buttonUp.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonMaster up", 1);
                        }
                    });
                }
                else
                {
                    butt.onClick.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonMaster click", 1);
                        }
                    });
                }

                var buttScript = butt.GetComponent<ButtonPositionScript>();
                // ButtonPositionScript is given the helper's down and up events alongside the
                // click wiring above.
                buttScript.UiGameButtonDown = eventsHelper.buttonDown;
                buttScript.UiGameButtonUp = eventsHelper.buttonUp;
            }
            else
            {
                butt.gameObject.SetActive(false);
            }

            var assignSecond = false;
            if (eventsHelper.secondButtonClick.GetPersistentEventCount() > 0 ||
                eventsHelper.secondButtonDown.GetPersistentEventCount() > 0 ||
                eventsHelper.secondButtonUp.GetPersistentEventCount() > 0)
            {
                assignSecond = true;
            }

            if (assignSecond)
            {
                // Unlike the first button, this button's onClick is not replaced. Its analytics
                // click listener is added only when no scene ShootUI object was found.
                buttSec.gameObject.SetActive(true);

                if (eventsHelper.secondButtonDown.GetPersistentEventCount() > 0 || eventsHelper.secondButtonUp.GetPersistentEventCount() > 0)
                {
                    eventsHelper.secondButtonDown.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonSecond down", 1);
                        }
                    });

                    eventsHelper.secondButtonUp.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonSecond up", 1);
                        }
                    });
                }
                else if (moveAndShootUI == null)
                {
                    buttSec.onClick.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonSecond click", 1);
                        }
                    });
                }

                var buttSecScript = buttSec.GetComponent<ButtonPositionScript>();
                buttSecScript.UiGameButtonDown = eventsHelper.secondButtonDown;
                buttSecScript.UiGameButtonUp = eventsHelper.secondButtonUp;

                // The helper's on and off sprites replace the script's defaults only when they are
                // set. The button then starts by showing the off sprite.
                if (eventsHelper.secondButtonOnImg)
                {
                    buttSecScript.on = eventsHelper.secondButtonOnImg;
                }

                if (eventsHelper.secondButtonOffImg)
                {
                    buttSecScript.off = eventsHelper.secondButtonOffImg;
                }

                buttSec.GetComponent<Image>().sprite = buttSecScript.off;
            }
            else
            {
                buttSec.gameObject.SetActive(false);
            }

            var assignThird = false;
            if (eventsHelper.thirdButtonClick.GetPersistentEventCount() > 0 ||
                eventsHelper.thirdButtonDown.GetPersistentEventCount() > 0 ||
                eventsHelper.thirdButtonUp.GetPersistentEventCount() > 0)
            {
                assignThird = true;
            }

            if (assignThird)
            {
                // Set up like the second button, except that the analytics click listener is added
                // whether or not the scene UI was reused.
                buttThird.gameObject.SetActive(true);

                if (eventsHelper.thirdButtonDown.GetPersistentEventCount() > 0 || eventsHelper.thirdButtonUp.GetPersistentEventCount() > 0)
                {
                    eventsHelper.thirdButtonDown.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonThird down", 1);
                        }
                    });

                    eventsHelper.thirdButtonUp.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonThird up", 1);
                        }
                    });
                }
                else
                {
                    buttThird.onClick.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonThird click", 1);
                        }
                    });
                }

                var buttThirdScript = buttThird.GetComponent<ButtonPositionScript>();
                buttThirdScript.UiGameButtonDown = eventsHelper.thirdButtonDown;
                buttThirdScript.UiGameButtonUp = eventsHelper.thirdButtonUp;

                if (eventsHelper.thirdButtonOnImg)
                {
                    buttThirdScript.on = eventsHelper.thirdButtonOnImg;
                }

                if (eventsHelper.thirdButtonOffImg)
                {
                    buttThirdScript.off = eventsHelper.thirdButtonOffImg;
                }

                buttThird.GetComponent<Image>().sprite = buttThirdScript.off;
            }
            else
            {
                buttThird.gameObject.SetActive(false);
            }

            var assignFourth = false;
            if (eventsHelper.fourthButtonClick.GetPersistentEventCount() > 0 ||
                eventsHelper.fourthButtonDown.GetPersistentEventCount() > 0 ||
                eventsHelper.fourthButtonUp.GetPersistentEventCount() > 0)
            {
                assignFourth = true;
            }

            if (assignFourth)
            {
                // Set up like the third button, with the fourth group of helper events and
                // sprites.
                buttFourth.gameObject.SetActive(true);

                if (eventsHelper.fourthButtonDown.GetPersistentEventCount() > 0 || eventsHelper.fourthButtonUp.GetPersistentEventCount() > 0)
                {
                    eventsHelper.fourthButtonDown.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonFourth down", 1);
                        }
                    });

                    eventsHelper.fourthButtonUp.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonFourth up", 1);
                        }
                    });
                }
                else
                {
                    buttFourth.onClick.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)
                        {
                            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonFourth click", 1);
                        }
                    });
                }


                var buttFourthScript = buttFourth.GetComponent<ButtonPositionScript>();
                buttFourthScript.UiGameButtonDown = eventsHelper.fourthButtonDown;
                buttFourthScript.UiGameButtonUp = eventsHelper.fourthButtonUp;

                if (eventsHelper.fourthButtonOnImg)
                {
                    buttFourthScript.on = eventsHelper.fourthButtonOnImg;
                }

                if (eventsHelper.fourthButtonOffImg)
                {
                    buttFourthScript.off = eventsHelper.fourthButtonOffImg;
                }

                buttFourth.GetComponent<Image>().sprite = buttFourthScript.off;

            }
            else
            {
                buttFourth.gameObject.SetActive(false);
            }

            // The game's message requests go to UiMessagesScript.ShowMessage, and its close event
            // goes to CloseMessage.
            eventsHelper.SetMessageAction(
                UiMessagesScript.ShowMessage);
            eventsHelper.messageClose.AddListener(UiMessagesScript.CloseMessage);

            // Camera.main gives the first enabled camera tagged MainCamera.
            eventsHelper.MainCamera = Camera.main;

            eventsHelper.ManualStartButton.AddListener(() =>
            {
                if (GameManager.Instance.ga)
                {
                    GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "Start Game", 1);
                }
            });

            eventsHelper.ManualFinishButton.AddListener(() =>
            {
                if (GameManager.Instance.ga)
                {
                    GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "Finish Game", 1);
                }
            });

            // Invoked last, so that the buttons, messages and camera are all wired before the
            // game's enable listeners run.
            eventsHelper.enable.Invoke();

        }
    }

    protected override void CrashDonwload()
    {
        // Runs the base failure handling first, then offers a download only when the bundle file
        // is absent and the download popup is not already showing. This keeps repeated failures
        // from reopening it.
        base.CrashDonwload();

        var pathBundle = Application.persistentDataPath + "/" + gameObject.name + ".unity3d";

        if (!File.Exists(pathBundle) && !PopupManager.Instance.popupDowloadMessage.activeSelf)
        {
            PopupManager.Instance.ShowPopup();
            PopupManager.Instance.FoundBundleLoad(gameObject.name);
        }
    }

    public override void UnloadAll()
    {
        // Cleared first, so that a LoadAssetsCor still running stops at its next cancellation
        // check.
        ArLib.MarkerManager.Instance.TheLockMarker = false;

        UiMessagesScript.CloseMessage();

        // A live model is kept rather than destroyed. It is reparented to the main camera and
        // given markerless touch, zoom and mover settings from the XML configuration.
        if (ArLib.MarkerManager.Instance.StabilizationGO != null)
        {
            var stabilizationModel = ArLib.MarkerManager.Instance.StabilizationGO;
            stabilizationModel.transform.SetParent(Camera.main.transform);

            // Adds any missing control component, so the GetComponent calls below always find one.
            if (!stabilizationModel.GetComponent<ArLib.MoverScript>())
            {
                stabilizationModel.AddComponent<ArLib.MoverScript>();
            }
            if (!stabilizationModel.GetComponent<ArLib.MarkerlessTouch>())
            {
                stabilizationModel.AddComponent<ArLib.MarkerlessTouch>();
            }
            if (!stabilizationModel.GetComponent<ArLib.ZoomObjectTouch>())
            {
                stabilizationModel.AddComponent<ArLib.ZoomObjectTouch>();
            }

            var touch_scene = stabilizationModel.GetComponent<ArLib.MarkerlessTouch>();
            var zoomObject = stabilizationModel.GetComponent<ArLib.ZoomObjectTouch>();

            zoomObject.ZoomSpeed = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.zoomSpeed;

            touch_scene.MoveSpeed = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.moveSpeedRotation;
            touch_scene.MoveSpeedY = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.moveSpeedY;
            touch_scene.AnglesYMax = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.angleMax;
            touch_scene.AnglesYMin = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.angleMin;
            touch_scene.enabled = true;
            zoomObject.enabled = true;

            var mover = stabilizationModel.transform.GetComponent<ArLib.MoverScript>();

            if (stabilizationModel.GetComponent<ArLib.MarkerHelper>() && stabilizationModel.GetComponent<ArLib.MarkerHelper>().IsPlane)
            {
                // The second child (index 1) is used as the plane marker, so a model flagged
                // IsPlane needs at least two children.
                mover.PlaneMarker = stabilizationModel.transform.GetChild(1).gameObject;
                mover.IsPlane = true;
            }

            mover.AngleX = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.angleYStabilization;
            mover.TimeStabilization = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.transitionTime;
            mover.ChaseLenght = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.chaseLenghtFromMarker;
            mover.RotSpeed = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.turnSpeed;
            mover.MoverPoint = new Vector3(ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.positionX, ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.positionY,
                ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.positionZ);
            mover.Transparency = ArLib.XmlManager<XmlSetSerialized>.Instance.xmlSet.InfoRotation.transparencyMarker;
            mover.GetSpeed();
            if (stabilizationModel.transform.GetComponentInChildren<ArLib.JumpAnimalsUp>())
            {
                stabilizationModel.transform.GetComponentInChildren<ArLib.JumpAnimalsUp>().enabled = false;
            }
            // Moves the camera to the world origin with no rotation after the model has been
            // parented to it.
            Camera.main.transform.position = Vector3.zero;
            Camera.main.transform.rotation = Quaternion.identity;

            mover.IsMover = true;

            ArLib.MarkerManager.Instance.UiDeleteGO.SetActive(true);
            ArLib.MarkerManager.Instance.UiBackGO.SetActive(false);
            // Clears earlier listeners before adding ClickDeleteButton, so repeated unloads do not
            // stack the handler.
            ArLib.MarkerManager.Instance.UiDeleteGO.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            ArLib.MarkerManager.Instance.UiDeleteGO.GetComponentInChildren<Button>().onClick.AddListener(ClickDeleteButton);
        }
        else
        {
            // With no live model, the shared reference is cleared and the delete UI hidden, but
            // only when this loader holds a bundle.
            if (assetBundle)
            {
                ArLib.MarkerManager.Instance.StabilizationGO = null;
                ArLib.MarkerManager.Instance.UiDeleteGO.SetActive(false);
            }
        }

        // Base unloading runs last, after the model hand-off above.
        base.UnloadAll();
    }

    public void DeleteStabilization()
    {
        // Public entry point that performs the same steps as the delete button.
        ClickDeleteButton();
    }

    private void OnApplicationQuit()
    {
        // Unloads before logging the quit event.
        UnloadAll();

        if (GameManager.Instance.ga)
        {
            GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "Quit", 1);
        }
    }

    /// <summary>
    /// Hides the instruction, shows the back UI, unloads both shared bundles together with the
    /// assets loaded from them, and destroys the model.
    /// </summary>
    protected override void ClickDeleteButton()
    {
        ArLib.MarkerManager.Instance.InstructionMarker.SetActive(false);
        ArLib.MarkerManager.Instance.UiBackGO.SetActive(true);
        ArLib.MarkerManager.Instance.UiDeleteGO.SetActive(false);

        if (ArLib.MarkerManager.Instance.AssetBundleGO)
        {
            ArLib.MarkerManager.Instance.AssetBundleGO.Unload(true);
        }

        if (ArLib.MarkerManager.Instance.AssetBundleUI)
        {
            ArLib.MarkerManager.Instance.AssetBundleUI.Unload(true);
        }

        // Drops the game bundle reference after unloading, so a later LoadAssetsCor reads the
        // bundle from file again.
        ArLib.MarkerManager.Instance.AssetBundleGO = null;
        Destroy(ArLib.MarkerManager.Instance.StabilizationGO);

        if (ArLib.AppManager.BorderImage)
        {
            ArLib.AppManager.BorderImage.SetActive(true);
        }

        // Destroy the instanciated UI objects if they exist
        for (int i = 0; i < loadedObj.Count; i++)
        {
            // Destroys every UI object recorded by LoadMiniGameFromPrefab. The list is then
            // emptied so each object is destroyed only once.
            Destroy(loadedObj[i]);
        }

        loadedObj.Clear();
    }
}
