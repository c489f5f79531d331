/*
 * Turns the object once about its local up axis by targetAngle degrees, at rotationSpeed degrees
 * per second, when Rotate is called. isRot is never cleared, so any later call does nothing.
 */
using System.Collections;
using UnityEngine;

namespace ArLib
{
    public class RotateAnimals : MonoBehaviour
    {
        public float rotationSpeed = 100f;
        public float targetAngle = 90f;
        private bool isStart = false;
        private bool isRot = false;

        IEnumerator RotateMeNow()
        {
            float currentAngle = 0f;
            while (true)
            {
                float step = rotationSpeed * Time.deltaTime;
                // The last step is clipped so the total lands exactly on targetAngle: at 100
                // degrees per second with 0.4 s frames the steps are 40, 40, then 10, for 90.
                if (currentAngle + step > targetAngle)
                {
                    step = targetAngle - currentAngle;
                    transform.Rotate(Vector3.up, step);
                    break;
                }
                currentAngle += step;
                transform.Rotate(Vector3.up, step);
                yield return null;
            }
        }

        private void Update()
        {
            if (isStart)
            {
                // Because the coroutine starts from Update, the turn begins on the first frame
                // after Rotate is called.
                StartCoroutine(RotateMeNow());
                isStart = false;
                isRot = true;
            }
        }

        public void Rotate()
        {
            if(!isRot)
                isStart = true;
        }
    }
}
