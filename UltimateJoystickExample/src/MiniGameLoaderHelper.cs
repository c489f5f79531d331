using ArLib;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;
using Debug = UnityEngine.Debug;
using Screen = UnityEngine.Screen;

/// <summary>
/// Mini game load.
/// </summary>
public class MiniGameLoaderHelper : MiniGameLoader
{
    /// <summary>
    /// The first unload.
    /// </summary>
    bool firstUnload;

    /// <summary>
    /// The move and shoot user interface.
    /// </summary>
    GameObject moveAndShootUI;

    /// <summary>
    /// The asset bundle.
    /// </summary>
    AssetBundle assetBundle;

    /// <summary>
    /// Gets or sets the asset bundle.
    /// </summary>
    /// <value>The asset bundle.</value>
    public AssetBundle AssetBundle { get { return assetBundle; } set { assetBundle = value; } }

    /// <summary>
    /// The tracable EH.
    /// </summary>
    TrackableEventHandler tracableEH;

    protected override void Start()
    {
        base.Start();

        NameUIelements = "moveandshotui";
        tracableEH = GetComponent<TrackableEventHandler>();
    }

    protected override IEnumerator LoadAssetsCor()
    {
        LoadingInProcess = true;
        AppManager.LoaderImage.SetActive(true);
        AppManager.BorderImage.SetActive(false);
        MarkerManager.Instance.TheLockMarker = true;

        if (gameObject.tag != "Player")
        {
            VuforiaConfiguration.Instance.Vuforia.MaxSimultaneousImageTargets = 1;
        }
        else
        {
            VuforiaConfiguration.Instance.Vuforia.MaxSimultaneousImageTargets = 8;
        }

        string pachUI = Application.persistentDataPath + "/moveandshotui.unity3d";
        string pathBundle = Application.persistentDataPath + '/' + gameObject.name + ".unity3d";
        bool isAnimalsloadUI = false;
        if (PopupManager.Instance.CGroup.alpha == 1)
        {
            LoadingInProcess = false;
            AppManager.LoaderImage.SetActive(false);
            UnloadAll();
            yield break;
        }

#if UNITY_STANDALONE || UNITY_ANDROID || UNITY_IOS
        if (System.IO.File.Exists(pathBundle))
        {
            AssetBundleCreateRequest bundleLoadRequest = null;
            GameObject go;
            if (AnimalsManager.Instance == null)
            {
                string name = "None";
                if (MarkerManager.Instance.AssetBundleGO != null)
                {
                    string[] bundleName = MarkerManager.Instance.AssetBundleGO.name.Split('/');
                    name = bundleName[bundleName.Length - 1];
                }
                if (MarkerManager.Instance.AssetBundleGO == null || name != gameObject.name+ ".ios")
                {
                    if (MarkerManager.Instance.AssetBundleGO != null)
                    {
                        if (MarkerManager.Instance.UiDeleteGO.activeSelf)
                        {
                            Debug.Log(gameObject.name + "Asset3DMSBundleUnload");
                            ClickDeleteButton();
                        } else
                        {
                            Debug.Log(gameObject.name + "AssetBundleUnload");
                            MarkerManager.Instance.AssetBundleGO.Unload(true);
                        }
                    }

                    bundleLoadRequest = AssetBundle.LoadFromFileAsync(pathBundle);
                    while (!bundleLoadRequest.isDone)
                    {                        
                        yield return null;
                    }
                    yield return bundleLoadRequest;
                    MarkerManager.Instance.AssetBundleGO = bundleLoadRequest.assetBundle;
                }
                if (!MarkerManager.Instance.TheLockMarker || MarkerManager.Instance.AssetBundleGO == null)
                {

                    CrashDonwload();
                    yield break;
                }
                var goRequest = MarkerManager.Instance.AssetBundleGO.LoadAssetAsync<GameObject>(gameObject.name);
                while (!goRequest.isDone)
                {
                    if (!MarkerManager.Instance.TheLockMarker)
                    {
                        CrashDonwload();
                        yield break;
                    }
                    yield return null;
                }
                yield return goRequest;
                go = goRequest.asset as GameObject;
            } else
            {
                if (assetBundle == null)
                {
                    bundleLoadRequest = AssetBundle.LoadFromFileAsync(pathBundle);
                    while (!bundleLoadRequest.isDone)
                    {
                        yield return null;
                    }
                    yield return bundleLoadRequest;
                    assetBundle = bundleLoadRequest.assetBundle;
                }
                var goRequest = assetBundle.LoadAssetAsync<GameObject>(gameObject.name);
                while (!goRequest.isDone)
                {
                    yield return null;
                }
                yield return goRequest;
                go = goRequest.asset as GameObject;
                if (go != null && go.tag != "Player")
                {
                    AppManager.LoaderImage.SetActive(false);
                    LoadingInProcess = false;
                    assetBundle.Unload(true);
                    yield break;
                }
            }
            if (go == null)
            {
                CrashDonwload();
                yield break;
            }
            if (go.tag == "Player")
            {
                if (AnimalsManager.Instance == null)
                {
                    if (bundleLoadRequest != null && bundleLoadRequest.assetBundle != null)
                    {
                        assetBundle = bundleLoadRequest.assetBundle;
                    }

                    if (MarkerManager.Instance.AssetBundleUI == null)
                    {
                        yield return StartCoroutine(LoadAssetUI(NameUIelements));
                    }
                    else if (MarkerManager.Instance.AssetBundleUI.name.Contains("3dms")) {
                        MarkerManager.Instance.AssetBundleUI.Unload(true);
                        yield return StartCoroutine(LoadAssetUI(NameUIelements));
                    }
                    var goRequestUI = MarkerManager.Instance.AssetBundleUI.LoadAssetAsync<GameObject>(NameUIelements);

                    while (!goRequestUI.isDone)
                    {
                        yield return null;
                    }
                    yield return goRequestUI;
                    var uiGo = goRequestUI.asset as GameObject;
                    if (tracableEH.status == TrackableBehaviour.Status.EXTENDED_TRACKED)
                    {
                        LoadMiniGameFromPrefab(go, uiGo);
                    }
                    AppManager.LoaderImage.SetActive(false);
                    LoadingInProcess = false;
                    isAnimalsloadUI = true;
                    yield break;
                }
            }

            if (GameManager.Instance.ga)
            {
                GameManager.Instance.ga.LogScreen(gameObject.name);
                GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "Load", 1);
            }
            if (go.tag != "Player" && tracableEH.status == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                if (MarkerManager.Instance.AssetBundleUI != null)
                {
                    MarkerManager.Instance.AssetBundleUI.Unload(true);
                }
                LoadMiniGameFromPrefab(go, null);

            }
            else if (!isAnimalsloadUI && tracableEH.status == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                LoadMiniGameFromPrefab(go, null);
            }
        }
        else
        {
            CrashDonwload();
            yield break;
        }
#endif
        AppManager.LoaderImage.SetActive(false);
        LoadingInProcess = false;

    }

    protected override void LoadMiniGameFromPrefab(GameObject minigame, GameObject ui)
    {
        GameObject go = null;
        if (minigame != null)
        {
            go = Instantiate(minigame);
        }
        else
        {
            if (!PopupManager.Instance.popupDowloadMessage.activeSelf)
            {
                PopupManager.Instance.ShowPopup();
                PopupManager.Instance.FoundBundleLoad(gameObject.name);
            }
            return;
        }

       

        go.transform.parent = this.gameObject.transform;
        go.transform.localPosition = Vector3.zero;

        var renderers = go.GetComponentsInChildren<Renderer>(true);
        foreach (var r in renderers)
        {
            if (r.materials.Length > 0)
            {
                var mat = r.material;
                string shaderName = mat.shader.name;
                Shader shader = Shader.Find(shaderName);
                if (shader != null)
                {
                    mat.shader = shader;
                    Debug.Log("Shader name:" + shaderName + " gameobject:" + r.gameObject.name);
                }
                else
                {
                    Debug.LogWarning("unable to refresh shader: " + shaderName + " in material " + mat.name);
                }
            }
        }

#if UNITY_ANDROID || UNITY_IOS || UNITY_STANDALONE_WIN || UNITY_EDITOR_WIN

        moveAndShootUI = GameObject.FindGameObjectWithTag("ShootUI");
        if (moveAndShootUI == null && ui != null)
        {
            go = Instantiate(ui);
        } else
        {
            go = moveAndShootUI;
        }
        Button[] buttonObj = null;
        if (go != null)
        {
            buttonObj = go.GetComponentsInChildren<Button>(true);
        }
        UltimateJoystick joystiksFirst = UltimateJoystick.GetJoystick("move");
        UltimateJoystick joystiksSecond = UltimateJoystick.GetJoystick("angle");
        UltimateJoystick joystiksThird = UltimateJoystick.GetJoystick("thirdJ");
        UltimateJoystick joystiksFourth = UltimateJoystick.GetJoystick("fourthJ");

        if (AnimalsManager.Instance != null)
        {
            AnimalsManager.Instance.OnButtonsFound();
            AnimalsManager.Instance.Butt.gameObject.SetActive(false);
            AnimalsManager.Instance.ButtSec.gameObject.SetActive(false);
            AnimalsManager.Instance.ButtThird.gameObject.SetActive(false);
            AnimalsManager.Instance.ButtFourth.gameObject.SetActive(false);
            joystiksFirst.UpdatePositioning();
            joystiksSecond.UpdatePositioning();
            joystiksThird.UpdatePositioning();
            joystiksFourth.UpdatePositioning();
            joystiksFirst.gameObject.SetActive(false);
            joystiksSecond.gameObject.SetActive(false);
            joystiksThird.gameObject.SetActive(false);
            joystiksFourth.gameObject.SetActive(false);
        }

        var gameEventsHelper = gameObject.GetComponentInChildren<GameEventsHelper>();
        if (gameEventsHelper != null && AnimalsManager.Instance != null)
        {
            bool isHaveButtomMaster = false;
            if (gameEventsHelper.buttonClick.GetPersistentEventCount() > 0 | gameEventsHelper.buttonDown.GetPersistentEventCount() > 0 | gameEventsHelper.buttonUp.GetPersistentEventCount() > 0)
            {
                isHaveButtomMaster = true;
            }
            if (isHaveButtomMaster)
            {
                AnimalsManager.Instance.Butt.gameObject.SetActive(true);
                if (gameEventsHelper.buttonDown.GetPersistentEventCount() > 0 | gameEventsHelper.buttonUp.GetPersistentEventCount() > 0)
                {
                    gameEventsHelper.buttonDown.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonMaster down", 1);
                    });
                    gameEventsHelper.buttonUp.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonMaster up", 1);
                    });
                } else if (moveAndShootUI == null)
                {
                    AnimalsManager.Instance.Butt.onClick.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonMaster click", 1);
                    });
                }


                var buttScript = AnimalsManager.Instance.Butt.GetComponent<ButtonPositionScript>();
                buttScript.UiGameButtonDown = gameEventsHelper.buttonDown;
                buttScript.UiGameButtonUp = gameEventsHelper.buttonUp;

                if (gameEventsHelper.buttonOnImg)
                {
                    buttScript.on = gameEventsHelper.buttonOnImg;
                }
                if (gameEventsHelper.buttonOffImg)
                {
                    buttScript.off = gameEventsHelper.buttonOffImg;
                }
                AnimalsManager.Instance.Butt.GetComponent<Image>().sprite = buttScript.off;
            }
            else
            {
                AnimalsManager.Instance.Butt.gameObject.SetActive(false);
            }

            bool isHaveSecondButton = false;
            if (gameEventsHelper.secondButtonClick.GetPersistentEventCount() > 0 | gameEventsHelper.secondButtonDown.GetPersistentEventCount() > 0 | gameEventsHelper.secondButtonUp.GetPersistentEventCount() > 0)
            {
                isHaveSecondButton = true;
            }
            if (isHaveSecondButton)
            {
                AnimalsManager.Instance.ButtSec.gameObject.SetActive(true);
                if (gameEventsHelper.secondButtonDown.GetPersistentEventCount() > 0 | gameEventsHelper.secondButtonUp.GetPersistentEventCount() > 0)
                {
                    gameEventsHelper.secondButtonDown.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonSecond down", 1);
                    });
                    gameEventsHelper.secondButtonUp.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonSecond up", 1);
                    });
                } else if (moveAndShootUI == null)
                {
                    AnimalsManager.Instance.ButtSec.onClick.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonSecond click", 1);
                    });
                }

                var buttScript = AnimalsManager.Instance.ButtSec.GetComponent<ButtonPositionScript>();
                buttScript.UiGameButtonDown = gameEventsHelper.secondButtonDown;
                buttScript.UiGameButtonUp = gameEventsHelper.secondButtonUp;

                if (gameEventsHelper.secondButtonOnImg)
                {
                    buttScript.on = gameEventsHelper.secondButtonOnImg;
                }
                if (gameEventsHelper.secondButtonOffImg)
                {
                    buttScript.off = gameEventsHelper.secondButtonOffImg;
                }
                AnimalsManager.Instance.ButtSec.GetComponent<Image>().sprite = buttScript.off;
            }
            else
            {
                AnimalsManager.Instance.ButtSec.gameObject.SetActive(false);
            }


            bool isHaveThirdButton = false;
            if (gameEventsHelper.thirdButtonClick.GetPersistentEventCount() > 0 | gameEventsHelper.thirdButtonDown.GetPersistentEventCount() > 0 | gameEventsHelper.thirdButtonUp.GetPersistentEventCount() > 0)
            {
                isHaveThirdButton = true;
            }
            if (isHaveThirdButton)
            {
                AnimalsManager.Instance.ButtThird.gameObject.SetActive(true);
                if (gameEventsHelper.thirdButtonDown.GetPersistentEventCount() > 0 | gameEventsHelper.thirdButtonUp.GetPersistentEventCount() > 0)
                {
                    gameEventsHelper.thirdButtonDown.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonThird down", 1);
                    });
                    gameEventsHelper.thirdButtonUp.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonThird up", 1);
                    });
                } else if (moveAndShootUI == null)
                {
                    AnimalsManager.Instance.ButtThird.onClick.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonThird click", 1);
                    });
                }
                var buttScript = AnimalsManager.Instance.ButtThird.GetComponent<ButtonPositionScript>();
                buttScript.UiGameButtonDown = gameEventsHelper.thirdButtonDown;
                buttScript.UiGameButtonUp = gameEventsHelper.thirdButtonUp;
                if (gameEventsHelper.thirdButtonOnImg)
                {
                    buttScript.on = gameEventsHelper.thirdButtonOnImg;
                }
                if (gameEventsHelper.thirdButtonOffImg)
                {
                    buttScript.off = gameEventsHelper.thirdButtonOffImg;
                }
                AnimalsManager.Instance.ButtThird.GetComponent<Image>().sprite = buttScript.off;
            }
            else
            {
                AnimalsManager.Instance.ButtThird.gameObject.SetActive(false);
            }

            bool isHaveFourthButton = false;
            if (gameEventsHelper.fourthButtonClick.GetPersistentEventCount() > 0 | gameEventsHelper.fourthButtonDown.GetPersistentEventCount() > 0 | gameEventsHelper.fourthButtonUp.GetPersistentEventCount() > 0)
            {
                isHaveFourthButton = true;
            }
            if (isHaveFourthButton)
            {
                AnimalsManager.Instance.ButtFourth.gameObject.SetActive(true);
                if (gameEventsHelper.fourthButtonDown.GetPersistentEventCount() > 0 | gameEventsHelper.fourthButtonUp.GetPersistentEventCount() > 0)
                {
                    gameEventsHelper.fourthButtonDown.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonFourth down", 1);
                    });
                    gameEventsHelper.fourthButtonUp.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonFourth up", 1);
                    });
                } else if (moveAndShootUI == null)
                {
                    AnimalsManager.Instance.ButtFourth.onClick.AddListener(() =>
                    {
                        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "ButtonFourth click", 1);
                    });
                }
                var buttScript = AnimalsManager.Instance.ButtFourth.GetComponent<ButtonPositionScript>();
                buttScript.UiGameButtonDown = gameEventsHelper.fourthButtonDown;
                buttScript.UiGameButtonUp = gameEventsHelper.fourthButtonUp;
                if (gameEventsHelper.fourthButtonOnImg)
                {
                    buttScript.on = gameEventsHelper.fourthButtonOnImg;
                }
                if (gameEventsHelper.fourthButtonOffImg)
                {
                    buttScript.off = gameEventsHelper.fourthButtonOffImg;
                }
                AnimalsManager.Instance.ButtFourth.GetComponent<Image>().sprite = buttScript.off;
            }
            else
            {
                AnimalsManager.Instance.ButtFourth.gameObject.SetActive(false);
            }

            gameEventsHelper.SetMessageAction(UiMessagesScript.ShowMessage);
            gameEventsHelper.messageClose.AddListener(UiMessagesScript.CloseMessage);

            gameEventsHelper.joystic = joystiksFirst;
            if (!gameEventsHelper.NeedJoystic)
            {
                gameEventsHelper.joystic.gameObject.SetActive(false);
                if (isHaveButtomMaster)
                {
                    var buttScript = AnimalsManager.Instance.Butt.GetComponent<ButtonPositionScript>();
                    buttScript.position = ButtonPositionScript.ButtonPositionEnum.Right;
                }

            }
            else
            {
                gameEventsHelper.joystic.gameObject.SetActive(true);
                if (isHaveButtomMaster)
                {
                    var buttScript = AnimalsManager.Instance.Butt.GetComponent<ButtonPositionScript>();
                    buttScript.position = ButtonPositionScript.ButtonPositionEnum.Left;
                }

            }

            gameEventsHelper.joysticSecond = joystiksSecond;
            if (!gameEventsHelper.NeedSecondJoystic)
            {
                gameEventsHelper.joysticSecond.gameObject.SetActive(false);
                if (isHaveSecondButton)
                {
                    var buttScript = AnimalsManager.Instance.ButtSec.GetComponent<ButtonPositionScript>();
                    buttScript.position = ButtonPositionScript.ButtonPositionEnum.Right;
                }

            }
            else
            {
                gameEventsHelper.joysticSecond.gameObject.SetActive(true);
                if (isHaveSecondButton)
                {
                    var buttScript = AnimalsManager.Instance.ButtSec.GetComponent<ButtonPositionScript>();
                    buttScript.position = ButtonPositionScript.ButtonPositionEnum.Left;
                }

            }

            gameEventsHelper.joysticThird = joystiksThird;
            if (!gameEventsHelper.NeedThirdJoystic)
            {
                gameEventsHelper.joysticThird.gameObject.SetActive(false);
                if (isHaveThirdButton)
                {
                    var buttScript = AnimalsManager.Instance.ButtThird.GetComponent<ButtonPositionScript>();
                    buttScript.position = ButtonPositionScript.ButtonPositionEnum.Right;
                }

            }
            else
            {
                gameEventsHelper.joysticThird.gameObject.SetActive(true);
                if (isHaveThirdButton)
                {
                    var buttScript = AnimalsManager.Instance.ButtThird.GetComponent<ButtonPositionScript>();
                    buttScript.position = ButtonPositionScript.ButtonPositionEnum.Left;
                }

            }

            gameEventsHelper.joysticFourth = joystiksFourth;
            if (!gameEventsHelper.NeedFourthJoystic)
            {
                gameEventsHelper.joysticFourth.gameObject.SetActive(false);
                if (isHaveFourthButton)
                {
                    var buttScript = AnimalsManager.Instance.ButtFourth.GetComponent<ButtonPositionScript>();
                    buttScript.position = ButtonPositionScript.ButtonPositionEnum.Right;
                }

            }
            else
            {
                gameEventsHelper.joysticFourth.gameObject.SetActive(true);
                if (isHaveFourthButton)
                {
                    var buttScript = AnimalsManager.Instance.ButtFourth.GetComponent<ButtonPositionScript>();
                    buttScript.position = ButtonPositionScript.ButtonPositionEnum.Left;
                }

            }
            gameEventsHelper.MainCamera = Camera.main;
            gameEventsHelper.ManualStartButton.AddListener(() =>
            {
                if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "Start Game", 1);
            });
            gameEventsHelper.ManualFinishButton.AddListener(() =>
            {
                if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "Finish Game", 1);
            });
            gameEventsHelper.enable.Invoke();
        }
#endif
    }
    protected override void CrashDonwload()
    {
        base.CrashDonwload();
        string pathBundle = Application.persistentDataPath + '/' + gameObject.name + ".unity3d";
        if (!System.IO.File.Exists(pathBundle))
        {
            if (!PopupManager.Instance.popupDowloadMessage.activeSelf)
            {
                PopupManager.Instance.ShowPopup();
                PopupManager.Instance.FoundBundleLoad(gameObject.name);
            }
        }else
        {

            TrackableEventHandler trackable = GetComponent<TrackableEventHandler>();
            trackable.OnTrackableStateChanged(TrackableBehaviour.Status.DETECTED, TrackableBehaviour.Status.NO_POSE);
        }

    }


    public override void UnloadAll()
    {
        MarkerManager.Instance.TheLockMarker = false;
        base.UnloadAll();
        UiMessagesScript.CloseMessage();
        if (firstUnload)
        {
            if (AnimalsManager.Instance == null)
            {
                Debug.Log(gameObject.name + "AssetBundlesUnload");
                AssetBundle.UnloadAllAssetBundles(true);
            }
            Debug.Log("Unload");
            if (GameManager.Instance.ga)
            {
                GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "Unload", 1);
                GameManager.Instance.ga.LogScreen("Camera");
            }
        } else
        {
            firstUnload = true;
        }
    }

    void OnApplicationQuit()
    {
        UnloadAll();
        if (GameManager.Instance.ga)GameManager.Instance.ga.LogEvent("MiniGame", gameObject.name, "Quit", 1);
    }

    protected override void  ClickDeleteButton()
    {
        MarkerManager.Instance.InstructionMarker.SetActive(false);
        MarkerManager.Instance.UiBackGO.SetActive(true);
        MarkerManager.Instance.UiDeleteGO.SetActive(false);
        MarkerManager.Instance.AssetBundleGO.Unload(true);
        MarkerManager.Instance.AssetBundleUI.Unload(true);
        MarkerManager.Instance.AssetBundleGO = null;
        Destroy(MarkerManager.Instance.StabilizationGO);
        Destroy(UnityEngine.GameObject.FindGameObjectWithTag("ShootUI"));
    }
}
