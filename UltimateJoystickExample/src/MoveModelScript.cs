/*
 * Moves an object to a destination in two phases: MoveTo aims it and starts a roughly one-second
 * turn toward the travel direction, then Update accelerates, brakes to stop at the target and
 * snaps onto it. With loop set, each arrival starts a leg back to the previous start, so the
 * object shuttles between two points; the animator speed, sound manager and flag follow the
 * motion.
 */
using UnityEngine;

public class MoveModelScript : MonoBehaviour {

	public float maxSpeed = 1f; //maximum speed
	public float acseleration = 0.1f; //speed acseleration
	public float tormozAcseleration = -0.01f; //braking acseleration
	public float currSpeed; //current speed
	/// <summary>
	/// Distance needed to brake from the current speed to zero; it is updated only while
	/// accelerating and keeps its last value during braking.
	/// </summary>
	private float distToStop; //distanse to stop
	public Vector3 startPos; //startposition
	public Vector3 stopPos; //distanation position
	public bool loop = true;

	private bool rotationPlay;
	/// <summary>
	/// Share of the leg covered: Rotation resets it to 0 when the turn ends, and any value above 1
	/// finishes the leg.
	/// </summary>
	private float t = 1.1f;
	private float r = 1.1f;
	private float angle_new;
	private float angle_old;

	public MoveSoundManager sound;
	private Animator an;

	public bool IsMoving;

	public GameObject flag;

	//=====================================================
	private void Start(){
		an = GetComponentInChildren<Animator> ();
		stopPos = transform.position;
		MoveTo (stopPos);
	}

	//=====================================================
	private void Update(){
		if (!Rotation ())
			return;
		if (startPos == stopPos) {
			IsMoving = false;
			return;
		}
		float dist = (stopPos - transform.position).magnitude;
		float dist2 = (startPos - stopPos).magnitude;

		// Accelerate while farther than the braking distance v*v/(2*|b|); e.g. speed 0.5 and
		// braking -0.01 give 50 s to stop and 12.5 units of travel.
		if (Mathf.Abs (dist) > Mathf.Abs(distToStop)) {
			currSpeed += acseleration * Time.deltaTime;
			float x = currSpeed/-tormozAcseleration;
			distToStop = currSpeed * (x) + tormozAcseleration * (x) * (x)/2;
		} else {
			currSpeed += tormozAcseleration * Time.deltaTime;
		}

		if (currSpeed > maxSpeed)
			currSpeed = maxSpeed;
		// Braking through zero ends the leg: t=1.1 makes the arrival branch below snap onto
		// stopPos in this same frame.
		if (currSpeed < 0f) {
			currSpeed = 0f;
			t = 1.1f;
			IsMoving = false;
		}

		t += currSpeed * Time.deltaTime/dist2;

		if (an != null)
			an.speed = 2f * currSpeed / maxSpeed;

		transform.position = new Vector3 (Mathf.Lerp (transform.position.x, stopPos.x, t), Mathf.Lerp (transform.position.y, stopPos.y, t), Mathf.Lerp (transform.position.z, stopPos.z, t));

		if (t > 1f) {
			Vector3 tmp = startPos;
			transform.position = stopPos;
			startPos = stopPos;
			if (flag != null)
				flag.SetActive (false);
			if (sound != null)
				sound.PlaySound (false);

			if (loop) {
				MoveTo (tmp);
			}
		}
	}

	//=====================================================
	public void MoveTo(Vector3 dst){
		IsMoving = true;
		startPos = transform.position;
		stopPos = dst;
		currSpeed = 0f;
		distToStop = 0f;
		r = 0f;
		rotationPlay = true;

		Vector3 dir = (stopPos - startPos).normalized;

		// Yaw from direction: acos(x) in degrees, negated when z>=0; e.g. (0,0,1) gives -90,
		// (0,0,-1) gives 90 and (1,0,0) gives 0.
		float angle = Mathf.Acos(dir.x) * 180 / Mathf.PI;
		float angle2 = Mathf.Asin(dir.z) * 180 / Mathf.PI;
		angle_new = -angle;
		if (angle2 < 0)
			angle_new *= -1;
		angle_old = transform.rotation.eulerAngles.y;

		if (an != null) {
			an.Play ("loop");
			an.speed = 0f;
		}
		if (sound != null)
			sound.PlaySound (true);

		Rotation ();
	}

	private bool Rotation(){
		if (rotationPlay) {
			if (r > 1f) {
				t = 0f;
				rotationPlay = false;
				if (sound != null && startPos == stopPos)
					sound.PlaySound (false);
			}
			r += Time.deltaTime * 1f;
			Vector3 e = transform.rotation.eulerAngles;
			e.y = Mathf.LerpAngle (angle_old, angle_new, r);
			Quaternion q = transform.rotation;
			q.eulerAngles = e;
			transform.rotation = q;
			return false;
		}
		
		return true;
	}
}
