/*
 * After a two-second delay, copies the target camera's aspect and field of view onto this object's
 * camera once, then matches the target's position and rotation on every late update.
 */
using System.Collections;
using UnityEngine;
namespace ArLib.ARSetup
{
  public class CopyCameraData : MonoBehaviour
  {
    public Camera targetCamera;
    private Camera _cam;
    bool isUpdate = false;
    IEnumerator Start ()
    {
      yield return new WaitForSeconds( 2 );
      _cam = gameObject.GetComponent<Camera>();

      _cam.aspect = targetCamera.aspect;
      _cam.fieldOfView = targetCamera.fieldOfView;
      isUpdate = true;
    }
    private void LateUpdate ()
    {
      // Skips tracking until Start has fetched _cam.
      if ( !isUpdate )
        return;
      _cam.transform.position = targetCamera.transform.position;
      _cam.transform.rotation = targetCamera.transform.rotation;

    }
  }
}
