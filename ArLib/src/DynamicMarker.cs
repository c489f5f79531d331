/*
 * Loads a Vuforia data set from the persistent data folder at runtime, activates it and fits out
 * each newly created trackable object with caller-chosen components and a scaled copy of an
 * augmentation prefab; DestroyDataSets removes every active data set together with its trackables.
 * LoadDataSet reads DataPathName, which Start builds, so Start has to have run first. Subclasses
 * pick the components through the type arguments and may override ErrorLoadDataSet.
 */
using Vuforia;
using System;
using System.Linq;
using UnityEngine;
namespace ArLib
{
    public class DynamicMarker : MonoBehaviour
    {

        #region PUBLIC_MEMBER_VARIABLES
        public string DataSetNamed
        {
            get { return dataSetNamed; }
            set { dataSetNamed = value; }
        }

        public GameObject AugmentationObject
        {
            get { return augmentationObject; }
            set { augmentationObject = value; }
        }

        public string DataPathName
        {
            get { return dataPathName; }
            set { dataPathName = value; }
        }
        #endregion //PUBLIC_MEMBER_VARIABLES



        #region PRIVATE_MEMBER_VARIABLES

        [SerializeField]
        private string dataSetNamed = "";

        [SerializeField]
        private GameObject augmentationObject = null;

        private string dataPathName;

        #endregion // PRIVATE_MEMBER_VARIABLES

        #region MONOBEHAVIOR_METHODS

        /// <summary>
        /// For example, persistentDataPath "/data" and DataSetNamed "Set.xml" give "/data/Set.xml";
        /// an override that skips base.Start leaves the path null.
        /// </summary>
        protected virtual void Start()
        {
            DataPathName = Application.persistentDataPath + "/" + DataSetNamed;
        }

        #endregion // MONOBEHAVIOR_METHODS

        #region PRIVATE_METHODS

        /// <summary>
        /// U and TurnOffBehaviour go on every new trackable object, TS on those whose target name
        /// contains "3DMS", and T on all others.
        /// </summary>
        protected void LoadDataSet<T, TS, U>()
            where T : Component
            where TS : Component
            where U : Component
        {
            var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            DataSet dataSet = objectTracker.CreateDataSet();


            // STORAGE_ABSOLUTE makes Vuforia read DataPathName as a full file path.
            if (dataSet.Load(DataPathName, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
            {
                // Vuforia activates a data set only while the object tracker is stopped.
                objectTracker.Stop();

                if (!objectTracker.ActivateDataSet(dataSet))
                {
                    Debug.Log("<color=yellow>Failed to Activate DataSet: " + DataPathName + "</color>");
                }

                if (!objectTracker.Start())
                {
                    Debug.Log("<color=yellow>Tracker Failed to Start.</color>");
                }

                var trackables = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();

                foreach (var trackable in trackables)
                {
                    // "New Game Object" is Unity's name for an unnamed GameObject; such objects
                    // count as made for this data set, and renaming them to their target name
                    // makes later calls skip them.
                    if (trackable.name == "New Game Object")
                    {
                        var isTreckablePlane = trackable.TrackableName.Contains("3DMS");
                        trackable.gameObject.name = trackable.TrackableName;

                        trackable.gameObject.AddComponent<U>();
                        trackable.gameObject.AddComponent<TurnOffBehaviour>();
                        if (isTreckablePlane)
                            trackable.gameObject.AddComponent<TS>();
                        else
                            trackable.gameObject.AddComponent<T>();

                        if (AugmentationObject != null)
                        {
                            var augmentation = GameObject.Instantiate(AugmentationObject);
                            // Setting parent keeps the world pose, so the local position, rotation
                            // and scale are reset after it; a scale of 0.005 shrinks the copy 200
                            // times relative to the target.
                            augmentation.transform.parent = trackable.gameObject.transform;
                            augmentation.transform.localPosition = new Vector3(0f, 0f, 0f);
                            augmentation.transform.localRotation = Quaternion.identity;
                            augmentation.transform.localScale = new Vector3(0.005f, 0.005f, 0.005f);
                            augmentation.gameObject.SetActive(true);
                        }
                        else
                        {
                            Debug.Log("<color=yellow>Warning: No augmentation object specified for: " + trackable.TrackableName + "</color>");
                        }
                    }
                }
            }
            else
            {
                ErrorLoadDataSet();
            }
        }

        protected void DestroyDataSets()
        {
            //get the image tracker:
            var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            // Copied to a list first, since deactivating and destroying data sets changes the
            // active set.
            var listDataSet = objectTracker.GetActiveDataSets().ToList();

            // The tracker stays stopped after this method returns.
            objectTracker.Stop();

            for (int i = 0; i < listDataSet.Count; i++)
            {
                //destroy all trackables
                var stateManager = TrackerManager.Instance.GetStateManager();
                // Fetched again for each data set, because the previous pass destroyed some
                // behaviours.
                var listTrackable = stateManager.GetTrackableBehaviours().ToList();

                foreach (var trackable in listTrackable)
                {
                    if (listDataSet[i].Contains(trackable.Trackable))
                    {
                        //Destroys all the child gameobjects and the script itself of the TrackableBehaviour
                        stateManager.DestroyTrackableBehavioursForTrackable(trackable.Trackable, true);
                    }
                }

                //deactive and destroys dataset
                objectTracker.DeactivateDataSet(listDataSet[i]);
                // false: the trackable behaviours were already destroyed above.
                objectTracker.DestroyDataSet(listDataSet[i], false);
            }
        }

        protected virtual void ErrorLoadDataSet()
        {
            Debug.LogError("<color=yellow>Failed to load dataset: '" + DataPathName + "'</color>");
        }
        #endregion // PRIVATE_METHODS
    }
}
