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
                var tpd = touch1.position - touch1.deltaPosition;
                var tdp = touch2.position - touch2.deltaPosition;

                var dpm = (tpd - tdp).magnitude;
                var dm = (touch1.position - touch2.position).magnitude;
                var dmd = dpm - dm;

                transform.localPosition += new Vector3(0, 0, dmd * ZoomSpeed);
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, Mathf.Clamp(transform.localPosition.z, 500f, 5500f));
            }
        }
    }
}
