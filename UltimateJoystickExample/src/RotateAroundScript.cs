/*
 * Animates a turn about center over about one second: each frame restores the start pose, then
 * rotates by the angle interpolated from angle_old to angle_new, so the result is absolute rather
 * than cumulative. Rotate starts a new turn from the previous target.
 */
using UnityEngine;

public class RotateAroundScript : MonoBehaviour {

	public GameObject center;
	public float angle_new;
	public float angle_old;
	public float t;
	public Vector3 axis;
	public bool RotationInProcess;
	private Vector3 startPosition;

	// Use this for initialization
	void Start () {
		startPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		if (t < 1f)
		{
			Quaternion q = transform.localRotation;
			q.eulerAngles = Vector3.zero;
			transform.localRotation = q;
			transform.localPosition = startPosition;

			if (1f - t > Time.deltaTime)
				t += Time.deltaTime;
			else
				t = 1f;
			Vector3 axis2 = transform.TransformDirection(axis);
			float angle = Mathf.LerpAngle (angle_old, angle_new, t);
			transform.RotateAround (center.transform.position, axis2, angle);
		} else
			RotationInProcess = false;
	}

	public void Rotate(float _angle){
		angle_old = angle_new;
		angle_new = _angle;
		t = 0f;
		RotationInProcess = true;
	}
}
