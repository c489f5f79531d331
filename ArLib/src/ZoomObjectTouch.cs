/*
 * Pinch zoom: in each frame with exactly two touches it moves this object along its local z by how
 * much the distance between the fingers shrank, unless the MoverScript on the same object reports
 * IsMover.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ArLib
{
    public class ZoomObjectTouch : MonoBehaviour
    {
        float zoomSpeed = 0.8f;
        public float ZoomSpeed { get => zoomSpeed; set => zoomSpeed = value; }

        MoverScript moveScripts;
        // Use this for initialization
        void Start()
        {

            // MoverScript must be on this object, or Update fails on every frame.
            moveScripts = GetComponent<MoverScript>();
        }

        // Update is called once per frame
        void Update()
        {
            if (moveScripts.IsMover)
                return;
            processDrag();
        }

        void processDrag()
        {
            if (Input.touchCount == 2)
            {
                var touch1 = Input.GetTouch(0);
                var touch2 = Input.GetTouch(1);
                var touch1PrevPos = touch1.position - touch1.deltaPosition;
                var touch2PrevPos = touch2.position - touch2.deltaPosition;

                var prevTouchDeltaMag = (touch1PrevPos - touch2PrevPos).magnitude;
                var touchDeltaMag = (touch1.position - touch2.position).magnitude;
                // Fingers 300 px apart before and 200 now give 100, so z grows by 80 at speed 0.8;
                // spreading the fingers lowers z.
                var deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                transform.localPosition += new Vector3(0, 0, deltaMagnitudeDiff * ZoomSpeed);
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, Mathf.Clamp(transform.localPosition.z, 500f, 5500f));
            }
        }
    }
}
