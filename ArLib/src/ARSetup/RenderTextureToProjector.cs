/*
 * Sizes a point-filtered render texture from the screen, points this object's camera at it, and
 * hands it to the projector material as _ShadowTex.
 */
using UnityEngine;

namespace ArLib.ARSetup
{
  public class RenderTextureToProjector : MonoBehaviour
  {
    public RenderTexture _texture;
    public Projector _projector;
    public Camera cameraAr;
    private void Start ()
    {
      #region override
      Vector2 renderTextureSize = Vector2.zero;
      float heightScale = ( float )Screen.height / ( float )Screen.width;
      // Width steps down to 2048, 1024 or 512 by screen width and height keeps the screen ratio,
      // so 1920x1080 gives 1024 by 576.
      if ( Screen.width > 2048 )
      {
        renderTextureSize.x = 2048;
        renderTextureSize.y = 2048 * heightScale;
      }
      else if ( Screen.width > 1024 )
      {
        renderTextureSize.x = 1024;
        renderTextureSize.y = 1024 * heightScale;
      }
      else
      {
        renderTextureSize.x = 512;
        renderTextureSize.y = 512 * heightScale;
      }
      Debug.Log( renderTextureSize );
      #endregion
      _texture = new RenderTexture( ( int )renderTextureSize.x , ( int )renderTextureSize.y , 0 );
      _texture.filterMode = FilterMode.Point;
      gameObject.GetComponent<Camera>().targetTexture = cameraAr.targetTexture;
      // Overwrites the assignment above, so the camera renders into _texture.
      gameObject.GetComponent<Camera>().targetTexture = _texture;
      _projector.material.SetTexture( "_ShadowTex" , _texture );
    }
  }
}
