/*
 * Tints this object's material pale blue at start, or red or green on call; without a MeshRenderer
 * nothing happens.
 */
using UnityEngine;

public class RC_Change_Color : MonoBehaviour
{
	void Start()
  {
	  ColorBlue();
	}

	public void ColorRed()
	{
        if (GetComponent<MeshRenderer>())
        {
            // The material property gives this renderer its own copy, so a material shared with
            // other objects stays unchanged.
            GetComponent<MeshRenderer>().material.color = new Color32(255, 150, 150, 255);
        }
	}
	public void ColorGreen()
	{
        if (GetComponent<MeshRenderer>())
        {
            GetComponent<MeshRenderer>().material.color = new Color32(150, 255, 150, 255);
        }
	}
    public void ColorBlue()
    {
        if (GetComponent<MeshRenderer>())
        {
            GetComponent<MeshRenderer>().material.color = new Color32(150, 150, 255, 255);
        }
    }
}
