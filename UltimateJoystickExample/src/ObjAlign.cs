/*
 * Every frame, including in the editor, sets this RectTransform's anchored x to X_Procent of the
 * reference width of the CanvasScaler on the object named StartCanvas, keeping y.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ObjAlign : MonoBehaviour
{
    public float X_Procent;
    private GameObject canvas;

    // Start is called before the first frame update
    void Start()
    {
    }

    void Update()
    {
        RectTransform _transform = GetComponent<RectTransform>();
        canvas = GameObject.Find("StartCanvas");
        CanvasScaler _canvasScaler = canvas.GetComponent<CanvasScaler>();
        _transform.anchoredPosition = new Vector2(_canvasScaler.referenceResolution.x * X_Procent, _transform.anchoredPosition.y);
    }
}
