/*
 * Every frame, including in the editor, resizes this object's RectTransform to a square whose
 * sides equal the reference width of a CanvasScaler on it or a parent. With a reference resolution
 * of 1080 by 1920 the rect becomes 1080 by 1080. Without a CanvasScaler nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

[ExecuteInEditMode]
public class ImageFit : MonoBehaviour
{
    GameObject canvas;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        RectTransform rt = GetComponent<RectTransform>();
        GameObject parent = gameObject.transform.parent.gameObject;

        CanvasScaler scaler =  null;

        while(scaler == null)
        {
            scaler = gameObject.GetComponentInParent<CanvasScaler>();

            if (parent.transform.parent != null)
            {
                parent = parent.transform.parent.gameObject;
            }
            else
            {
                break;
            }
        }

        if (scaler == null)
        {
            return;
        }

        rt.sizeDelta = new Vector2(scaler.referenceResolution.x, scaler.referenceResolution.x);
    }
}
