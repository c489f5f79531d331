/*
 * Sets the day light to 0.8 on start. Enable limits Vuforia to one tracked image target, shows the
 * start message and hides the border image; Disable shows the finish message.
 */
using UnityEngine;
using Vuforia;
using ArLib;
using UnityEngine.UI;

public class PlayTheCover : MonoBehaviour
{
    public GameEvents events;

    private const float INTENSITY_LIGHT = 0.8f;

    private void Start()
    {
        MarkerManager.Instance.LightDay.intensity = INTENSITY_LIGHT;
    }

    public void Enable()
    {
        VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, 1);
        Debug.Log("Run Enable");

        events.ShowMessage(null,null, events.ManualStartButton);

        if (AppManager.BorderImage != null)
        {
            AppManager.BorderImage.SetActive(false);
        }
    }
    public void Disable()
    {
        Debug.Log("Run Disable");
        events.ShowMessage(null, null, events.ManualFinishButton);
    }
}
