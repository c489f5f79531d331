/*
 * Keeps the picture that its camera last rendered on this object's material, so the model does not
 * go blank while its cameras are switched off.
 */
using UnityEngine;

public class RC_Get_Texture : MonoBehaviour
{
	public Camera renderCamera;

	public void GetRenderTextureStabilization()
	{
		RenderTexture renderTexture = renderCamera.targetTexture;
		Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height);
		RenderTexture.active = renderTexture;
		texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
		texture.Apply();
		RenderTexture.active = null;
		GetComponent<Renderer>().material.mainTexture = texture;
	}
}
