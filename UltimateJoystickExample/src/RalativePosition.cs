/*
 * Places this RectTransform at fractions _x and _y of its parent's size, reapplied on every
 * property set and every frame.
 */
using UnityEngine;

public class RalativePosition : MonoBehaviour {

	public float _x;
	public float x {
		get {
			return _x;
		}
		set {
			_x = value;
			SetPosition ();
		}
	}

	public float _y;
	public float y{
		get {
			return _y;
		}
		set {
			_y = value;
			SetPosition ();
		}
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		SetPosition ();
	}

	private void SetPosition(){
		Vector2 parentSize = gameObject.transform.parent.gameObject.GetComponent<RectTransform> ().sizeDelta;
		RectTransform rt = gameObject.GetComponent<RectTransform> ();
		Vector2 v = rt.anchoredPosition;

		// Offset by half the child's size; e.g. parent width 800, _x 0.25 and child width 100 give
		// x 250; y grows negative downward.
		v.x = parentSize.x * _x + rt.sizeDelta.x / 2f;
		v.y = -parentSize.y * _y - rt.sizeDelta.y / 2f;
		rt.anchoredPosition = v;

	}
}
