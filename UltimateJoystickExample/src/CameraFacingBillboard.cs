/*
 * Turns this object each frame to match the camera's orientation, falling back to the main camera
 * when none is assigned.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    public Camera m_Camera;

    void Start()
    {
        if (m_Camera == null) {
            m_Camera = Camera.main;
        }
    }

    void Update()
    {
        Quaternion rot = m_Camera.transform.rotation;

        transform.LookAt (transform.position + rot * Vector3.forward, rot * Vector3.up);
        // After the view direction is matched, the object is tilted a quarter turn about the
        // camera's right axis.
        transform.Rotate (m_Camera.transform.right, -90f, Space.World);
    }
}
