/*
 * Sets the Vuforia camera to the chosen focus mode once, at startup.
 */
using UnityEngine;

public class VuforiaFocusMode : MonoBehaviour
{
    public Vuforia.CameraDevice.FocusMode focusMode;
    bool focusResult = false;

    void  Start (){
		focusResult = Vuforia.CameraDevice.Instance.SetFocusMode(focusMode);
	}

	
	void  OnGUI (){
	}

}
