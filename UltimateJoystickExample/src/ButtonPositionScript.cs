/*
 * Positions a UI button as a mirror of an UltimateJoystick every frame and swaps its sprite on
 * press and release. Each swap raises a UnityEvent that other code subscribes to.
 */
using UnityEngine;
using UnityEngine.Events;

public class ButtonPositionScript : MonoBehaviour {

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
		// Layout is recomputed every frame, so the button follows any change to the joystick's
		// size or position.
		if(isUltimateButton)
		{
			
			RectTransform myRect = GetComponent<RectTransform>();
			
			// A Left button anchors and pivots on the bottom-right corner and negates the
			// joystick's x. For example, a joystick at (120, 80) puts the button at (-120, 80)
			// from the right edge, the mirror of the joystick across the screen.
			if(position == ButtonPositionEnum.Left){
				myRect.anchorMax = new Vector2(1,0);
				myRect.anchorMin = new Vector2(1,0);
				myRect.pivot = new Vector2(1,0);
				
				myRect.sizeDelta = joystic.joystickSizeFolder.sizeDelta;
				
				Vector2 anchorPsition = joystic.gameObject.GetComponent<RectTransform>().anchoredPosition;
				
				myRect.anchoredPosition = new Vector2( -anchorPsition.x,  anchorPsition.y );
			}
			else
			{
				// Otherwise the button anchors at the bottom-left and takes the joystick's offset
				// unchanged.
				myRect.anchorMax = new Vector2(0,0);
				myRect.anchorMin = new Vector2(0,0);
				myRect.pivot = new Vector2(0,0);
				
				myRect.sizeDelta = joystic.joystickSizeFolder.sizeDelta;
				
				Vector2 anchorPsition = joystic.gameObject.GetComponent<RectTransform>().anchoredPosition;
				
				myRect.anchoredPosition = new Vector2( anchorPsition.x,  anchorPsition.y );			
			}
		}
	}

	

	/// <summary>
	/// On and Off are paired: each sets the matching sprite and then raises its event.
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
