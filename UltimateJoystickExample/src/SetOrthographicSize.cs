/*
 * Every frame, in the editor too, sets the camera's orthographic size to five times its parent's z
 * scale, so a z scale of 2 gives 10.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetOrthographicSize : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        if (GetComponent<Camera>() && transform.parent)
        {
            GetComponent<Camera>().orthographicSize = transform.parent.localScale.z * 5;
        }
	}
}
