/*
 * Keeps the Vuforia camera in continuous autofocus. It sets that mode once Vuforia starts and
 * again after each resume, and it offers a one-off focus trigger that returns to continuous mode
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

public class Autofocus : MonoBehaviour {

	// Use this for initialization
	void Start () {
		var vuforia = VuforiaARController.Instance;
        vuforia.RegisterVuforiaStartedCallback(OnVuforiaStarted);
        vuforia.RegisterOnPauseCallback(OnPaused);
	}

	// Update is called once per frame
	void Update () {

	}

	void OnVuforiaStarted() {
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

	/// <summary>
	/// The focus mode is set again only on resume (paused false), since a pause can leave the
	/// camera in another mode.
	/// </summary>
	void OnPaused(bool paused) {
        if (!paused) {
            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        }
    }

	// Call this to trigger a single shot autofocus after which it will
    // return to continuous autofocus.
    public void	TriggerAutoFocus()	{
        StartCoroutine(TriggerAutoFocusAndEnableContinuousFocusIfSet());
    }

    /// <summary>
    /// Triggered focus is given one second before continuous autofocus is restored.
    /// </summary>
    IEnumerator	TriggerAutoFocusAndEnableContinuousFocusIfSet()
    {
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
        yield	return new WaitForSeconds(1f);
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }
}
