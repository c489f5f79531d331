/*
 * Base of the camera rigs that follow a target.
 */
using UnityEngine;

namespace UltimateJoystickExample.ThirdPerson {
    public abstract class AbstractTargetFollower : MonoBehaviour {
    }
}
