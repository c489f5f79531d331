/*
 * Keeps this RectTransform sized to fractions w and h of its parent and placed at one of nine
 * alignments within it. Update checks the size each frame and recomputes size and position only
 * when they differ from the target.
 */
using UnityEngine;

public class RelativeSize : MonoBehaviour
{
	public SpriteAlignment aligment;
	public float w = 1.0f;
	public float h = 1.0f;

	void Start()
	{

	}

	void Update()
	{
		if (!CheckSize())
		{
			SetSize();
			SetPosition();
		}
	}

	private void SetPosition()
	{
		Vector2 parentSize = gameObject.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta;
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		Vector2 v = rt.anchoredPosition;

		// y is negated so positions run downward from the parent's top; e.g. parent 800x600 with
		// w=h=0.5 gives a 400x300 child, and BottomRight places its centre at (600, -450).
		switch (aligment)
		{
			case SpriteAlignment.Center:
				v.x = parentSize.x / 2f;
				v.y = -parentSize.y / 2f;
				break;
			case SpriteAlignment.BottomCenter:
				v.x = (parentSize.x) / 2f;
				v.y = -(parentSize.y - rt.sizeDelta.y / 2f);
				break;
			case SpriteAlignment.BottomLeft:
				v.x = rt.sizeDelta.x / 2f;
				v.y = -(parentSize.y - rt.sizeDelta.y / 2f);
				break;
			case SpriteAlignment.BottomRight:
				v.x = parentSize.x - rt.sizeDelta.x / 2f;
				v.y = -(parentSize.y - rt.sizeDelta.y / 2f);
				break;
			case SpriteAlignment.LeftCenter:
				v.x = rt.sizeDelta.x / 2f;
				v.y = -parentSize.y / 2f;
				break;
			case SpriteAlignment.RightCenter:
				v.x = parentSize.x - rt.sizeDelta.x / 2f;
				v.y = -parentSize.y / 2f;
				break;
			case SpriteAlignment.TopCenter:
				v.x = parentSize.x / 2f;
				v.y = -(rt.sizeDelta.y / 2f);
				break;
			case SpriteAlignment.TopLeft:
				v.x = rt.sizeDelta.x / 2f;
				v.y = -(rt.sizeDelta.y / 2f);
				break;
			case SpriteAlignment.TopRight:
				v.x = parentSize.x - rt.sizeDelta.x / 2f;
				v.y = -(rt.sizeDelta.y / 2f);
				break;
			// Any other alignment, such as Custom, leaves the position unchanged.
			default:
				break;
		}
		rt.anchoredPosition = v;

	}

	private void SetSize()
	{
		Vector2 parentSize = gameObject.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta;
		parentSize.x *= w;
		parentSize.y *= h;
		gameObject.GetComponent<RectTransform>().sizeDelta = parentSize;
	}

	private bool CheckSize()
	{
		Vector2 parentSize = gameObject.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta;
		Vector2 size = gameObject.GetComponent<RectTransform>().sizeDelta;
		parentSize.x *= w;
		parentSize.y *= h;
		// Unity's Vector2 inequality tolerates tiny float differences, so near matches count as
		// equal.
		if (parentSize != size)
			return false;
		return true;
	}
}
