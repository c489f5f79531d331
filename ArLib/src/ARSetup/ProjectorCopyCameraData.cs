/*
 * After a one-second delay, sets this object's Projector aspect ratio and field of view from the
 * target camera, once only.
 */
using System.Collections;
using UnityEngine;
namespace ArLib.ARSetup
{
  public class ProjectorCopyCameraData : MonoBehaviour
  {
    public Camera targetCamera;
    IEnumerator Start ()
    {
      yield return new WaitForSeconds( 1 );

      Projector _projector = gameObject.GetComponent<Projector>();
      _projector.aspectRatio = targetCamera.aspect;
      _projector.fieldOfView = targetCamera.fieldOfView ;
    }
  }
}
