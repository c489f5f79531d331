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
      Vector2 getRenderTextureSize = Vector2.zero;
      float getHeightScale = ( float )Screen.height / ( float )Screen.width;
      if ( Screen.width > 2048 )
      {
        getRenderTextureSize.x = 2048;
        getRenderTextureSize.y = 2048 * getHeightScale;
      }
      else if ( Screen.width > 1024 )
      {
        getRenderTextureSize.x = 1024;
        getRenderTextureSize.y = 1024 * getHeightScale;
      }
      else
      {
        getRenderTextureSize.x = 512;
        getRenderTextureSize.y = 512 * getHeightScale;
      }
      Debug.Log( getRenderTextureSize );
      #endregion
      _texture = new RenderTexture( ( int )getRenderTextureSize.x , ( int )getRenderTextureSize.y , 0 );
      _texture.filterMode = FilterMode.Point;
      gameObject.GetComponent<Camera>().targetTexture = cameraAr.targetTexture;
      gameObject.GetComponent<Camera>().targetTexture = _texture;
      _projector.material.SetTexture( "_ShadowTex" , _texture );
    }
  }
}
