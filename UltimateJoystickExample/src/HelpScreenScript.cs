/*
 * Drives the start menu of the AR scene. Button handlers switch between the start, help,
 * instruktion, podpiska and podarki panels and log most screen changes to GameManager.Instance.ga
 * when it exists. The journal canvas and this object's own canvas are shown or hidden through
 * CanvasGroup alpha, interactable and blocksRaycasts. CloseScreen leaves the menu for the camera
 * view: it sets AppManager.appStarted, caches the active TrackableEventHandler objects and replays
 * the state of markers already being tracked. BackToMenu reverses this using that cached array, so
 * it expects CloseScreen to have run before it, and the remaining handlers open fixed web pages.
 */
using UnityEngine;
using System.Collections;
using ArLib;
using Vuforia;

public class HelpScreenScript : MonoBehaviour
{
    public GameObject start,help,podpiska,podarki,border,instruktion,screenShare,backMenu,instructnMarker,BackgroundPlane,JournalCanvas;
    private CanvasGroup cGroup;
    private CanvasGroup startGroup;
    /// <summary>
    /// Filled by CloseScreen with the scene's handlers and read back by BackToMenu.
    /// </summary>
    private Vuforia.TrackableEventHandler[] markers;
    /// <summary>
    /// Makes CheckNewJournal write its PlayerPrefs entry at most once per instance.
    /// </summary>
    private bool isSave;


    void Awake()
    {
        // Awake runs before any Start, so the border is published to AppManager before other
        // scripts' Start methods can read it.
        AppManager.BorderImage = border;
    }


    void Start()
    {
        MarkerManager.Instance.InstructionMarker = instructnMarker;
        cGroup = JournalCanvas.GetComponent<CanvasGroup>();
        startGroup = GetComponent<CanvasGroup>();
        // Opening on the start panel also hides help, instruktion, podpiska and podarki, whatever
        // state the scene was saved with.
        SetStart();
        StartCoroutine(ResetPositionBackgroundPlane());
    }

    IEnumerator ResetPositionBackgroundPlane()
    {
        // Waits one second, then searches the scene by name if BackgroundPlane was not assigned,
        // and records its world y position in MarkerManager.
        yield return new WaitForSeconds(1.0f);
        if (!BackgroundPlane)
            BackgroundPlane = GameObject.Find("BackgroundPlane");
        MarkerManager.Instance.BackgroundFixSizeY = BackgroundPlane.transform.position.y;
    }

    public void SetHelp()
    {
        if (GameManager.Instance.ga)
            GameManager.Instance.ga.LogScreen("Start help");
        instruktion.SetActive(false);
        start.SetActive(false);
        help.SetActive(true);
    }

    public void SetStart()
    {
        if (GameManager.Instance.ga)
            GameManager.Instance.ga.LogScreen("Start");
        start.SetActive(true);
        help.SetActive(false);
        instruktion.SetActive(false);
        podpiska.SetActive(false);
        podarki.SetActive(false);
    }

    public void SetInstruktion()
    {
        if (GameManager.Instance.ga)
            GameManager.Instance.ga.LogScreen("Instruktion");
        instruktion.SetActive(true);
        help.SetActive(false);
    }

    public void SetKladovaya()
    {
        if (GameManager.Instance.ga)
            GameManager.Instance.ga.LogScreen("Kladovaya");
        // The journal canvas is shown by making its CanvasGroup opaque and clickable; BackToMenu
        // hides it the same way in reverse.
        cGroup.alpha = 1f;
        cGroup.interactable = true;
        cGroup.blocksRaycasts = true;
    }

    public void CheckNewJournal()
    {
        if (!isSave)
        {
            // Builds one zero per journal joined by percent signs: three journals give "0%0%0",
            // one gives "0" and none gives an empty string.
            string value = string.Empty;
            for (int i = 0; i < XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal.Count; i++)
            {
                if (XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal.Count - 1 == i)
                {
                    value += 0;
                }
                else
                {
                    value += 0 + "%";
                }
            }

            PlayerPrefs.SetString("NewJournal", value);
            PlayerPrefs.Save();

            isSave = true;
        }
    }

    public void SetPodpiska()
    {
        if (GameManager.Instance.ga)
            GameManager.Instance.ga.LogScreen("Podpiska");
        start.SetActive(false);
        podpiska.SetActive(true);
    }

    public void SetPodarki()
    {
        if (GameManager.Instance.ga)
            GameManager.Instance.ga.LogScreen("Podarki");
        start.SetActive(false);
        podarki.SetActive(true);
        // Opening the podarki panel hides the renewal gift counter and saves gift data with true.
        PopupManager.Instance.renewalCountGift.SetActive(false);
        GiftManager.Instance.SaveData(true);
    }

    public void BackToMenu()
    {
        // Invokes the delete button's listeners in code, as if the user had tapped it.
        MarkerManager.Instance.UiDeleteGO.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        backMenu.SetActive(false);
        screenShare.SetActive(false);
        AppManager.BorderImage.SetActive(false);
        // Must be false before the loop: with appStarted false and previous status UNDEFINED,
        // TrackableEventHandler hides the marker content but keeps its status at TRACKED, so a
        // later CloseScreen replays it as found.
        AppManager.appStarted = false;
   
        for (int j = 0; j < markers.Length; j++)
        {
            // Only markers in a found state are reset; for those with a MiniGameLoader3DMSHelper
            // child the stabilization is also removed and the border and back button hidden again.
            if ( markers[j].status == TrackableBehaviour.Status.DETECTED ||
              markers[j].status == TrackableBehaviour.Status.TRACKED ||
              markers [j].status == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
               
                var gameloader = markers[j].transform.GetComponentInChildren<MiniGameLoader3DMSHelper>();
                markers[j].OnTrackableStateChanged(TrackableBehaviour.Status.UNDEFINED, TrackableBehaviour.Status.NO_POSE);
                if (gameloader)
                {
                    gameloader.DeleteStabilization();
                    AppManager.BorderImage.SetActive(false);
                    backMenu.SetActive(false);
                }
            }
        }


        // Restores this menu's canvas and hides the journal canvas.
        startGroup.alpha = 1f;
        startGroup.interactable = true;
        startGroup.blocksRaycasts = true;

        cGroup.alpha = 0f;
        cGroup.interactable = false;
        cGroup.blocksRaycasts = false;
    }

    public void CloseScreen()
    {
        if (GameManager.Instance.ga)
            GameManager.Instance.ga.LogScreen("Camera");
        startGroup.alpha = 0f;
        startGroup.interactable = false;
        startGroup.blocksRaycasts = false;
        backMenu.SetActive(true);
        screenShare.SetActive(true);
        AppManager.BorderImage = border;
        AppManager.BorderImage.SetActive(true);
        // Set before the replay below, because OnTrackingFound returns before enabling renderers
        // and loading assets while appStarted is false.
        AppManager.appStarted = true;
        
        markers = FindObjectsOfType<Vuforia.TrackableEventHandler>();

        for (var i = 0; i < markers.Length; i++)
        {
            if (markers[i].status == TrackableBehaviour.Status.DETECTED ||
                markers[i].status == TrackableBehaviour.Status.TRACKED ||
                markers[i].status == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                // Replays each found marker's current status with LIMITED as the previous one, so
                // its handler runs OnTrackingFound now that the camera view is open.
                markers[i].OnTrackableStateChanged(TrackableBehaviour.Status.LIMITED, markers[i].status);
            }
        }
    }

    public void GoClearApp()
    {
        if (GameManager.Instance.ga)
            GameManager.Instance.ga.LogScreen("ClearApp");
        JournalManager.Instance.PopupMessageClear();
    }

    public void GoTest()
    {
        // Opens fixed pages in the system browser; GoBuyRU and GoBuyOther open the same address.
        Application.OpenURL("http://publisher.example/plus-test/");
    }

    public void GoBuyBY()
    {
        Application.OpenURL("http://publisher.example/neznajka/");
    }

    public void GoBuyRU()
    {
        Application.OpenURL("http://shop.example/product/valrito");
    }

    public void GoBuyKZ()
    {
        Application.OpenURL("https://shop-kz.example/p13203402-zhurnal-valrito.html");
    }

    public void GoBuyOther()
    {
        Application.OpenURL("http://shop.example/product/valrito");
    }
}
