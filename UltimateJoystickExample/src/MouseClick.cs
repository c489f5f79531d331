/*
 * Reports whether a left mouse release or any finished touch happened this frame, and where; the
 * mouse release is checked first, so it wins over touches.
 */
using UnityEngine;

public class MouseClick : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public bool GetClick()
    {
        if (Input.GetMouseButtonUp(0))
        {
            return true;
        }
        else
        {
            // The first touch found in the Ended phase counts as the click, even when several end
            // together.
            for (int i = 0; i < Input.touches.Length; i++)
            {
                if (Input.touches[i].phase == TouchPhase.Ended)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public Vector3 GetClickPoint()
    {
        if (Input.GetMouseButtonUp(0))
        {
            return Input.mousePosition;
        }
        else
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                if (Input.touches[i].phase == TouchPhase.Ended)
                {
                    return Input.touches[i].position;
                }
            }
            // Zero also means no release this frame, so callers can check GetClick first.
            return Vector3.zero;
        }
    }
}
