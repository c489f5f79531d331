/*
 * Swaps a UI button's sprite between on and off states and raises matching UnityEvents. Unlike
 * ButtonPositionScript, it never moves or resizes the button, so its placement stays as laid out.
 */
using UnityEngine;
using UnityEngine.Events;

public class ButtonPositionScript_3dms : MonoBehaviour {

	public UltimateJoystick joystic;
	public Sprite on;
	public Sprite off;
	public ButtonPositionEnum position;
	public bool isUltimateButton = true;

	public UnityEvent UiGameButtonDown = new UnityEvent();
	public UnityEvent UiGameButtonUp = new UnityEvent();

	// Use this for initialization
	public enum ButtonPositionEnum {Left, Right};
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}

	

	/// <summary>
	/// Sets the pressed sprite and then notifies the listeners on UiGameButtonDown.
	/// </summary>
	public void On(){
		this.GetComponent<UnityEngine.UI.Image> ().sprite = on;
		this.UiGameButtonDown.Invoke();
	}

	public void Off(){
		this.GetComponent<UnityEngine.UI.Image> ().sprite = off;
		this.UiGameButtonUp.Invoke();
	}
}
