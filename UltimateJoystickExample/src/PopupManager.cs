/*
 * Drives the journal screen's popups: a message popup that shows one panel per message type, and a
 * download popup whose JournalContainer is filled with the journal that owns a requested bundle.
 * Awake reads XmlManager's loaded set for the version text, so that set must exist before this
 * component wakes. Instance is only assigned in Start. renewalLenght is a counter that
 * JournalManager reads, decrements and resets.
 */
using ArLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// OnClick uses the Internet value (0) as a panelMessage index but a literal 1 for RemoveBundle, so
/// the panelMessage order must match those indexes.
/// </summary>
public enum TypeMessage
{
    Internet,
    Update,
    RemoveBundle
}

public class PopupManager : MonoBehaviour
{
    public GameObject popupMessage;

    public GameObject popupDowloadMessage;

    public GameObject butttonYes;

    public GameObject renewalCount;
    public GameObject renewalCountGift;

    public GameObject newJournal;

    public GameObject journalCanvas;

    public Text textVersion;

    public Text textPanel;

    public bool isLoadinGame;

    public GameObject[] panelMessage;

    /// <summary>
    /// Count of journals awaiting renewal; a value above zero makes JournalManager show the update
    /// banner.
    /// </summary>
    public int renewalLenght;

    private CanvasGroup cGroup;

    private JournalSerialized journalSerialized;

    public static PopupManager Instance { get; set; }


    public CanvasGroup CGroup
    {
        get
        {
            return cGroup;
        }

        set
        {
            cGroup = value;
        }
    }

    private void Awake()
    {
        // Shown as "0.<versionMarkers>.<id>", so versionMarkers 3 and id 12 give "0.3.12".
        textVersion.text = "0." + XmlManager<XmlSetSerialized>.Instance.xmlSet.Info.versionMarkers + '.' + XmlManager<XmlSetSerialized>.Instance.xmlSet.id;
    }

    // Use this for initialization
    void Start()
    {

        // Because this is set here and not in Awake, other components' Awake cannot rely on
        // Instance.
        Instance = this;
        renewalLenght = 0;
        CGroup = journalCanvas.GetComponent<CanvasGroup>();
    }

    public void UpdateLoadContentPopup()
    {
        popupDowloadMessage.GetComponent<JournalContainer>().Donwload();
    }

    /// <summary>
    /// Takes the first journal whose bundles include this alias. It loads that journal's non-"ios"
    /// bundles into the download popup's container and empties its progress bar. With no match,
    /// nothing changes.
    /// </summary>
    public void FoundBundleLoad(string nameBundle)
    {
        bool findJournal = false;

        foreach (var item in XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal)
        {
            foreach (var Bundle in item.Bundle)
            {
                if (nameBundle == Bundle.alias)
                {
                    findJournal = true;
                    // This only leaves the inner loop, and the findJournal check below ends the
                    // outer one.
                    break;
                }
            }
            if (findJournal)
            {
                isLoadinGame = true;
                journalSerialized = item;

                JournalContainer jC = popupDowloadMessage.GetComponent<JournalContainer>();
                jC.JournalSerialized = journalSerialized;
                jC.BundleSerialized.Clear();

                foreach (var item2 in journalSerialized.Bundle)
                {
                    if(item2.type != "ios")
                    jC.BundleSerialized.Add(item2);
                }

                jC.OnEnableCanvas();
                jC.progressBar.rectTransform.localScale = new Vector3(0, 1, 1);

                break;
            }
        }
    }

    public void ShowPopup()
    {
        isLoadinGame = true;
        // OnEnable runs synchronously inside SetActive, so components enabled by this toggle see
        // isLoadinGame true, and it is false again afterward.
        popupDowloadMessage.SetActive(!popupDowloadMessage.activeSelf);

        isLoadinGame = false;
    }

    public void OnUnloadMarker()
    {
        var journalContainers = journalCanvas.GetComponentsInChildren<JournalContainer>();

        foreach (var item in journalContainers)
        {

            // Only containers whose bar is empty or full, not mid-download, are refreshed.
            if(item.progressBar.rectTransform.localScale.x == 0f || item.progressBar.rectTransform.localScale.x == 1f)
            item.OnEnableCanvas();
        }

        // Each tracked handler is driven from TRACKED to NO_POSE so that its lost-tracking logic
        // runs.
        var allTEHdrs = FindObjectsOfType<Vuforia.TrackableEventHandler>();

        for (int i = 0; i < allTEHdrs.Length; i++)
        {
            if (allTEHdrs[i].status == Vuforia.TrackableBehaviour.Status.TRACKED)
            allTEHdrs[i].OnTrackableStateChanged(Vuforia.TrackableBehaviour.Status.NO_POSE, allTEHdrs[i].status);
        }
    }

    public void inLarder()
    {
        isLoadinGame = true;
        popupDowloadMessage.SetActive(!popupDowloadMessage.activeSelf);

        isLoadinGame = false;

        CGroup.alpha = 1;
        CGroup.interactable = true;
        CGroup.blocksRaycasts = true;

        var journalContainers = journalCanvas.GetComponentsInChildren<JournalContainer>();

        foreach (var item in journalContainers)
        {
            if (item.progressBar.rectTransform.localScale.x == 0f || item.progressBar.rectTransform.localScale.x == 1f)
                item.OnEnableCanvas();
        }
    }

    public void OnClick(TypeMessage type)
    {
        popupMessage.SetActive(true);

        switch (type)
        {
            case TypeMessage.Internet:
                if(GameManager.Instance.ga)
                    GameManager.Instance.ga.LogScreen("Popup Internet");
                panelMessage[(int)TypeMessage.Internet].SetActive(true);
                break;
            case TypeMessage.RemoveBundle:
                if (GameManager.Instance.ga)
                    GameManager.Instance.ga.LogScreen("Popup Delete");
                panelMessage[1].SetActive(true);
                break;
            default:
                break;
        }
    }

    public void ClosePopupMessage()
    {
        for (int i = 0; i < panelMessage.Length; i++)
        {
            panelMessage[i].SetActive(false);
        }
        // This toggles rather than hides, so a call while the popup is closed opens it with all
        // panels hidden.
        popupMessage.SetActive(!popupMessage.activeSelf);
    }
}
