/*
 * Prepares the AR view for a screenshot and restores it afterwards. SetScreen hides the shooting
 * UI, share button, back button and, if shown, the stabilization delete button before calling
 * ScreenShare.ScreenSavePhoto, and CloseShare puts them back. isStabilization carries between the
 * two calls which of the delete button or back button was visible.
 */
using ArLib;
using UnityEngine;

public class ShareHelper : MonoBehaviour
{
    public GameObject ButtonBack;
    public GameObject ButtonShare;
    public GameObject ButtonClose;
    public GameObject Share;
    public GameObject LogFenvinor;
    public GameObject ScreenImage;
    [HideInInspector] public GameObject BackgroundPlane;
    private ScreenShare screenShare;
    private GameObject moveAndShootUI;
    private bool isStabilization;

    private void Start()
    {
        isStabilization = false;
        screenShare = GetComponent<ScreenShare>();
        BackgroundPlane = GameObject.Find("BackgroundPlane");
    }

    public void SetScreen()
    {
        if (moveAndShootUI == null)
        {
            // Looked up by tag only until found, then cached; FindGameObjectWithTag finds only
            // active objects, so after SetActive(false) the cached reference is the only way back
            // to it.
            moveAndShootUI = GameObject.FindGameObjectWithTag("ShootUI");
        }

        if (moveAndShootUI != null)
            moveAndShootUI.SetActive(false);
        LogFenvinor.SetActive(true);
        Share.SetActive(false);
        ButtonBack.SetActive(false);
        if (MarkerManager.Instance.UiDeleteGO.activeSelf)
        {
            isStabilization = true;
            MarkerManager.Instance.UiDeleteGO.SetActive(false);
        }

        screenShare.ScreenSavePhoto();
    }

    public void CloseShare()
    {
        if (moveAndShootUI != null)
            moveAndShootUI.SetActive(true);
        BackgroundPlane.GetComponent<MeshRenderer>().enabled = true;
        LogFenvinor.SetActive(false);
        // Exactly one of the delete button and the back button is shown, chosen by the flag
        // SetScreen set; the flag is cleared at the end for the next screenshot.
        if (isStabilization)
        {
            MarkerManager.Instance.UiDeleteGO.SetActive(true);
            ButtonBack.SetActive(false);
        }
        else
        {
            MarkerManager.Instance.UiDeleteGO.SetActive(false);
            ButtonBack.SetActive(true);
        }

        Share.SetActive(true);
        ScreenImage.SetActive(false);
        ButtonShare.SetActive(false);
        ButtonClose.SetActive(false);
        isStabilization = false;
    }
}
