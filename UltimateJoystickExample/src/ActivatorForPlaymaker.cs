/*
 * Public methods that turn a given GameObject on or off.
 */
using UnityEngine;

public class ActivatorForPlaymaker : MonoBehaviour
{

    public void DeactivateObject(GameObject obj)
    {
        obj.SetActive(false);
    }

    public void ActivateObject(GameObject obj)
    {
        obj.SetActive(true);
    }

}
