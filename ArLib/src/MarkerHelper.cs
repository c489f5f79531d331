/*
 * A per-marker settings component. A marker name and the plane and renderer flags are serialized
 * for the Inspector and exposed through read-write properties. The fixed-size-background flag and
 * the background plane field stay private with no accessor, and Start and OnDisable have empty
 * bodies.
 */
using Vuforia;
using UnityEngine;

namespace ArLib
{
    public class MarkerHelper : MonoBehaviour
    {
        #region PUBLIC_VARIABLE
        public string NameMarker
        {
            get { return nameMarker; }
            set { nameMarker = value; }
        }

        public bool IsPlane
        {
            get { return isPlane; }
            set { isPlane = value; }
        }

        public bool IsRenderer
        {
            get { return isRenderer; }
            set { isRenderer = value; }
        }
        #endregion // PUBLIC_VARIABLE

        #region PRIVATE_VARIABLE
        /// <summary>
        /// SerializeField keeps these private fields editable in the Inspector and saved with the
        /// scene.
        /// </summary>
        [SerializeField]
        private string nameMarker;

        [SerializeField]
        private bool isPlane;

        [SerializeField]
        private bool isRenderer;

        [SerializeField]
        private bool isFixSizeBackground = false;

        private GameObject BackgroundPlane;
        #endregion // PRIVATE_VARIABLE

        // Use this for initialization
        void Start()
        {

        }
        private void OnDisable()
        {
        }
    }
}
