/*
 * Shows and hides a message image with one OK button through static references that other code
 * assigns; each reference is skipped while null, so unassigned parts are left alone.
 */
using ArLib;
using UnityEngine;
using UnityEngine.UI;
public static class UiMessagesScript
{
    public static RawImage message;
    public static RawImage buttonImg;
    public static Button buttonOk;
    public static void ShowMessage(Texture2D _message, Texture2D _button, Button.ButtonClickedEvent callback)
    {
        if (message != null)
        {
            message.gameObject.SetActive(true);
            message.texture = _message;
        }
        // The border image is hidden with the message, and CloseMessage does not show it again.
        if (AppManager.BorderImage != null)
        {
            AppManager.BorderImage.SetActive(false);
        }
        if (buttonImg != null)
        {
            buttonImg.gameObject.SetActive(true);
            buttonImg.texture = _button;
        }
        if (buttonOk != null)
        {
            buttonOk.gameObject.SetActive(true);
            // Replaces the button's whole onClick event with the caller's object, dropping any
            // listeners it had before.
            buttonOk.onClick = callback;
        }
    }

    public static void CloseMessage()
    {
        if (message != null)
        {
            message.gameObject.SetActive(false);

        }
        if (buttonImg != null)
        {
            buttonImg.gameObject.SetActive(false);

        }
        if (buttonOk != null)
        {
            buttonOk.gameObject.SetActive(false);
        }
    }
}
