/*
 * Base camera rig that, on Awake, finds the camera under this object and uses that camera's parent
 * as the pivot it turns around.
 */
using UnityEngine;

namespace UltimateJoystickExample.ThirdPerson {
    public abstract class PivotBasedCameraRig : AbstractTargetFollower {
        protected Transform m_Cam; // the transform of the camera
        protected Transform m_Pivot; // the point at which the camera pivots around
        protected Vector3 m_LastTargetPosition;

        protected PivotBasedCameraRig() {
        }

        // Awake is called when the script is being loaded.
        protected virtual void Awake() {
            // Needs a Camera on this object or a child; otherwise the lookup returns null and
            // .transform throws.
            m_Cam = GetComponentInChildren<Camera>().transform;
            m_Pivot = m_Cam.parent;
        }
    }
}
