using UnityEngine;
namespace ArLib
{
    public class LoadAnimationScript : MonoBehaviour
    {
        public float speed = 100;
        // Use this for initialization
        void Start()
        {
            AppManager.LoaderImage = gameObject;
            gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            transform.Rotate(new Vector3(0, 0, Time.deltaTime * speed));
        }
    }
}
