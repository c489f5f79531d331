/*
 * Rotates this object with a one-finger drag while the parent MoverScript is not moving it.
 * Horizontal drag adds to a yaw angle with no limit, and vertical drag adds to a pitch angle
 * clamped to AnglesYMin..AnglesYMax. Each Moved touch rebuilds localRotation from the two angles.
 */
using UnityEngine;
namespace ArLib
{
    public class MarkerlessTouch : MonoBehaviour
    {
        public float MoveSpeed { get => moveSpeed; set => moveSpeed = value; }
        public float SwipeResistanceX { get => swipeResistanceX; set => swipeResistanceX = value; }
        public float SwipeResistanceY { get => swipeResistanceY; set => swipeResistanceY = value; }
        public float MoveSpeedY { get => moveSpeedY; set => moveSpeedY = value; }
        public float AnglesYMax { get => anglesYMax; set => anglesYMax = value; }
        public float AnglesYMin { get => anglesYMin; set => anglesYMin = value; }

        [SerializeField]
        private float moveSpeed = 1;

        [SerializeField]
        private float moveSpeedY = 0.1f;

        [SerializeField]
        private float anglesYMax = 20;

        [SerializeField]
        private float anglesYMin = -20;

        [SerializeField]
        private float swipeResistanceX = 50;

        [SerializeField]
        private float swipeResistanceY = 50;

        float deltaY = 0;
        float deltaX = 0;

        MoverScript moveScripts;

        Vector3 touchPosition;
        float RotateAngle;

        // Use this for initialization
        void Start()
        {
            // A MoverScript must exist on this object or a parent, because Update dereferences it
            // every frame.
            moveScripts = GetComponentInParent<MoverScript>();
            Vector3 eulerAngle = transform.eulerAngles;
            // Yaw starts from the world Y angle but is applied as a local rotation, and pitch
            // starts at zero, so the first drag drops any existing pitch.
            deltaX = eulerAngle.y;
            deltaY = 0;
        }

        // Update is called once per frame
        void Update()
        {
            if(moveScripts.IsMover) return;
            processDrag();
        }

        /// <summary>
        /// Wraps by one 360 step only beyond ±360 and then clamps; for example 370 becomes 10, and
        /// 25 with the range -20..20 gives 20.
        /// </summary>
        public static float ClampAngle(float angle, float min, float max)
        {
            if (angle < -360)
                angle += 360;
            if (angle > 360)
                angle -= 360;

            return Mathf.Clamp(angle, min, max);
        }

        void processDrag()
        {
            // Only single-finger gestures rotate, so two or more touches are ignored.
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Moved)
                {
                    Vector2 touchDelta = touch.deltaPosition;
                    // With MoveSpeed 1, a 10 px drag to the right lowers yaw by 10 degrees; with
                    // MoveSpeedY 0.1, a 10 px upward drag raises pitch by 1 degree.
                    deltaX = deltaX + touchDelta.x * MoveSpeed * -1;
                    deltaY = deltaY - touchDelta.y * MoveSpeedY * -1;

                    deltaY = ClampAngle(deltaY, AnglesYMin, AnglesYMax);
                    Quaternion rotate = Quaternion.Euler(deltaY, deltaX, 0);
                    transform.localRotation = rotate;
                }
            }
        }
    }
}
