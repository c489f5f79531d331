/*
 * Moves this object toward MoverPoint, a local-position target, at Speed on each physics step
 * while IsMover is true. At the same time it eases its own rotation to identity and its first
 * child's rotation toward AngleX, 180 + AngleY. Within ChaseLenght it snaps to the point and to
 * zero rotation, clears IsMover and enables a child JumpAnimalsUp if present. When IsPlane is set,
 * it also writes Transparency into the plane marker's alpha and asks MarkerManager for the
 * instruction hint. GetSpeed sizes Speed so the trip takes about TimeStabilization seconds, and
 * MarkerlessTouch ignores touches while IsMover is set.
 */
using UnityEngine;
namespace ArLib
{
    public class MoverScript : MonoBehaviour
    {
        #region PUBLIC_VARIABLE
        public GameObject PlaneMarker { get => planeMarker; set => planeMarker = value; }
        public float RotSpeed { get => rotSpeed; set => rotSpeed = value; }
        public float Speed { get => speed; set => speed = value; }
        public float ChaseLenght { get => chaseLenght; set => chaseLenght = value; }
        public Vector3 MoverPoint { get => moverPoint; set => moverPoint = value; }
        public bool IsPlane { get => isPlane; set => isPlane = value; }
        public bool IsMover { get => isMover; set => isMover = value; }
        public float Transparency { get => transparency; set => transparency = value; }
        public float AngleX { get => angleX; set => angleX = value; }
        public float TimeStabilization { get => timeStabilization; set => timeStabilization = value; }
        public float AngleY { get => angleY; set => angleY = value; }
        #endregion // PUBLIC_VARIABLE

        #region PRIVATE_VARIABLE
        [SerializeField]
        private Vector3 moverPoint;
        private GameObject planeMarker;

        /// <summary>
        /// The intended trip time in seconds; GetSpeed divides by it, so it must not be zero.
        /// </summary>
        private float timeStabilization = 2f;

        private bool isMover = false;
        private bool isPlane = false;
        private bool isTurn = false;

        [SerializeField]
        private float chaseLenght = 5;

        [SerializeField]
        private float speed = 1;

        [SerializeField]
        private float rotSpeed = 1;

        /// <summary>
        /// Copied as-is into the plane material's color alpha when a move ends.
        /// </summary>
        [SerializeField]
        private float transparency = 255;

        private float angleX = 0f;
        private float angleY = 0f;

        Vector3 moveDelta;

        Vector3 startingPosition;

        float stopTime = 0f;
        float lastTime = 0f;
        #endregion // PRIVATE_VARIABLE

        // Use this for initialization
        void Start()
        {
            startingPosition = transform.position;
        }

        // Physics rule: if you want to change an object's position, use FixedUpdate instead of Update so the object's collider
        // can work on the object's movement
        void FixedUpdate()
        {
            // Setting IsMover to true starts a move toward the current MoverPoint at the current
            // Speed.
            if (!IsMover) return;
            // The arrival test uses local position; with ChaseLenght 5 the object snaps as soon as
            // it is closer than 5 units.
            if (Vector3.Distance(MoverPoint, transform.gameObject.transform.localPosition) < ChaseLenght)
            {
                // One extra rotation step runs only when this object is already at identity and
                // the child has exactly reached its target angle.
                if (transform.gameObject.transform.localRotation.Equals(Quaternion.Euler(Vector3.zero)) && isTurn == true)
                {
                    UpdateRotation();
                }
                transform.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
                transform.gameObject.transform.localPosition = MoverPoint;
                IsMover = false;
                // GetComponentInChildren also searches this object; enabling only turns the
                // component on, and its jump still waits for OnJump.
                if (GetComponentInChildren<JumpAnimalsUp>()) GetComponentInChildren<JumpAnimalsUp>().enabled = true;
                lastTime = 0f;
                if (isPlane)
                {
                    // Reading .material gives this renderer its own material instance, so only
                    // this plane's color changes.
                    Color color = PlaneMarker.GetComponent<MeshRenderer>().material.color;
                    color.a = Transparency;
                    PlaneMarker.GetComponent<MeshRenderer>().material.color = color;
                    if (MarkerManager.Instance.InstructionMarker) MarkerManager.Instance.ShowAndHideInstructionMarker();
                }
            }
            else
            {
                UpdateMotor((MoverPoint - transform.gameObject.transform.localPosition).normalized);
                UpdateRotation();
            }
        }

        public void GetSpeed()
        {
            // When the target is the origin the speed is scaled by 1000; for example distance 2
            // with TimeStabilization 2 gives 1000 instead of 1.
            if (MoverPoint == Vector3.zero)
                Speed = Vector3.Distance(MoverPoint, transform.gameObject.transform.localPosition) / TimeStabilization * 1000;
            else
                Speed = Vector3.Distance(MoverPoint, transform.gameObject.transform.localPosition) / TimeStabilization;
        }

        void UpdateMotor(Vector3 input)
        {
            // input is a unit vector, so each step moves Speed * deltaTime; for example Speed 1 at
            // a 0.02 s fixed step moves 0.02 units.
            moveDelta = input * Speed;
            // Translate defaults to self space, so the offset is applied along the object's own
            // axes.
            transform.Translate(moveDelta.x * Time.deltaTime, moveDelta.y * Time.deltaTime, moveDelta.z * Time.deltaTime);
        }

        void UpdateRotation()
        {
            // Slerp with t = RotSpeed * deltaTime eases toward identity; with RotSpeed 1 at 0.02 s
            // each step covers 2% of the remaining angle.
            transform.gameObject.transform.localRotation = Quaternion.Slerp(transform.gameObject.transform.localRotation, Quaternion.Euler(Vector3.zero), RotSpeed * Time.deltaTime);

            // The 180 added to AngleY turns the first child around, and a child at index 0 must
            // exist.
            Vector3 NewAngle = new Vector3(AngleX, 180 + AngleY, 0);
            transform.gameObject.transform.GetChild(0).transform.localRotation = Quaternion.Slerp(transform.gameObject.transform.GetChild(0).transform.localRotation, Quaternion.Euler(NewAngle), 3 * Time.deltaTime);
            // Quaternion.Equals compares components exactly, so isTurn becomes true only when the
            // Slerp lands exactly on the target.
            if (transform.gameObject.transform.GetChild(0).transform.localRotation.Equals(Quaternion.Euler(NewAngle))) isTurn = true;
        }
    }
}
