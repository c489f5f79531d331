/*
 * Turns Vuforia tracking-state changes into the visibility of this object's children. Start looks
 * up the TrackableBehaviour on the same GameObject and registers this instance, and Vuforia then
 * calls OnTrackableStateChanged. DETECTED, TRACKED and EXTENDED_TRACKED enable every Renderer,
 * Collider and Canvas under the object, and any other status disables them. Subclasses can
 * override Start and the two protected handlers.
 */
using UnityEngine;

namespace ArLib
{
    /// <summary>
    /// A custom handler that implements the ITrackableEventHandler interface.
    /// </summary>
    public class DefaultTrackableEventHandler : MonoBehaviour,
                                                Vuforia.ITrackableEventHandler
    {
        #region PROTECTED_MEMBER_VARIABLES
        /// <summary>
        /// Set in Start from the same GameObject, and null when none is attached there.
        /// </summary>
        protected Vuforia.TrackableBehaviour mTrackableBehaviour;
        #endregion // PROTECTED_MEMBER_VARIABLES

        #region UNTIY_MONOBEHAVIOUR_METHODS

        protected virtual void Start()
        {
            this.mTrackableBehaviour = GetComponent<Vuforia.TrackableBehaviour>();
            // Without a TrackableBehaviour nothing is registered, so this handler never receives
            // state callbacks.
            if (this.mTrackableBehaviour)
                this.mTrackableBehaviour.RegisterTrackableEventHandler(this);

        }

        #endregion // UNTIY_MONOBEHAVIOUR_METHODS

        #region PUBLIC_METHODS

        /// <summary>
        /// Implementation of the ITrackableEventHandler function called when the
        /// tracking state changes.
        /// </summary>
        public void OnTrackableStateChanged(
            Vuforia.TrackableBehaviour.Status previousStatus,
            Vuforia.TrackableBehaviour.Status newStatus)
        {
            if (newStatus == Vuforia.TrackableBehaviour.Status.DETECTED ||
                newStatus == Vuforia.TrackableBehaviour.Status.TRACKED ||
                newStatus == Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                // The log dereferences mTrackableBehaviour, which is non-null here because
                // callbacks only arrive after registration in Start.
                Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
                OnTrackingFound();
            }
            else if (previousStatus == Vuforia.TrackableBehaviour.Status.TRACKED &&
                     newStatus == Vuforia.TrackableBehaviour.Status.NOT_FOUND)
            {
                // Only the TRACKED to NOT_FOUND transition is logged as lost.
                Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
                OnTrackingLost();
            }
            else
            {
                // Every other transition, for example DETECTED to NOT_FOUND, also hides the
                // content but logs nothing.
                OnTrackingLost();
            }
        }

        #endregion // PUBLIC_METHODS

        #region PROTECTED_METHODS

        protected virtual void OnTrackingFound()
        {
            // Passing true includes components on inactive children, so content under disabled
            // objects is switched too and shows once those objects are activated.
            var rendererComponents = GetComponentsInChildren<Renderer>(true);
            var colliderComponents = GetComponentsInChildren<Collider>(true);
            var canvasComponents = GetComponentsInChildren<Canvas>(true);

            // Enable rendering:
            foreach (var component in rendererComponents)
                component.enabled = true;

            // Enable colliders:
            foreach (var component in colliderComponents)
                component.enabled = true;

            // Enable canvas':
            foreach (var component in canvasComponents)
                component.enabled = true;
        }

        /// <summary>
        /// Mirrors OnTrackingFound with the same three component queries, setting every result to
        /// disabled.
        /// </summary>
        protected virtual void OnTrackingLost()
        {
            var rendererComponents = GetComponentsInChildren<Renderer>(true);
            var colliderComponents = GetComponentsInChildren<Collider>(true);
            var canvasComponents = GetComponentsInChildren<Canvas>(true);

            // Disable rendering:
            foreach (var component in rendererComponents)
                component.enabled = false;

            // Disable colliders:
            foreach (var component in colliderComponents)
                component.enabled = false;

            // Disable canvas':
            foreach (var component in canvasComponents)
                component.enabled = false;
        }

        #endregion // PROTECTED_METHODS
    }
}
