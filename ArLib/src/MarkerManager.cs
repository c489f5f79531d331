/*
 * A scene-wide singleton holding shared AR state: the cached UI and object asset bundles, lock
 * flags, UI panels and the day light found by tag. Awake publishes the instance through the static
 * Instance property, which MiniGameLoader and MoverScript read. The three ShowAndHide methods
 * start coroutines that play Show and then Hide animator triggers on a panel with fixed waits.
 * Flags make the instruction and statistics sequences end by deactivating their panels. The
 * magnet-not hint can repeat, but only after statistics has finished and not while it is already
 * playing.
 */
using UnityEngine;
using Vuforia;
using System.Collections;
using UnityEngine.UI;
namespace ArLib
{
    public class MarkerManager : MonoBehaviour
    {
        #region PUBLIC_VARIABLE
        /// <summary>
        /// Assigned in Awake, so when several instances exist the one that awoke last is the one
        /// returned.
        /// </summary>
        public static MarkerManager Instance { get; set; }
        public Light LightDay { get; set; }

        public AssetBundle AssetBundleUI { get => assetBundleUI; set => assetBundleUI = value; }
        public AssetBundle AssetBundleGO { get => assetBundleGO; set => assetBundleGO = value; }

        /// <summary>
        /// TheLock serializes bundle loading: MiniGameLoader.LoadAssetUI waits while it is true and
        /// holds it during a load.
        /// </summary>
        public bool TheLock { get => theLock; set => theLock = value; }

        public GameObject StabilizationGO { get => stabilizationGO; set => stabilizationGO = value; }
        public GameObject UiDeleteGO { get => uiDeleteGO; set => uiDeleteGO = value; }
        public GameObject InstructionMarker { get => instructionMarker; set => instructionMarker = value; }
        public bool TheLockMarker { get => theLockMarker; set => theLockMarker = value; }
        public GameObject UiBackGO { get => uiBackGO; set => uiBackGO = value; }
        public GameObject StatisticsPanel { get => statisticsPanel; set => statisticsPanel = value; }
        public GameObject MagnetNotPanel { get => magnetNotPanel; set => magnetNotPanel = value; }
        public float BackgroundFixSizeY { get => backgroundFixSizeY; set => backgroundFixSizeY = value; }
        #endregion // PUBLIC_VARIABLE

        #region PRIVATE_VARIABLE
        private AssetBundle assetBundleUI = null;
        private AssetBundle assetBundleGO = null;

        private bool theLock = false;
        private bool theLockMarker = false;

        private GameObject stabilizationGO;
        GameObject goLightDay;

        [SerializeField]
        private GameObject statisticsPanel;
        [SerializeField]
        private GameObject magnetNotPanel;

        [SerializeField]
        private GameObject uiDeleteGO;
        [SerializeField]
        private GameObject uiBackGO;

        private GameObject instructionMarker;
        private float backgroundFixSizeY;
        private bool isInstruction = false;
        private bool isStatistics = false;
        private bool isActive = false;
        #endregion // PRIVATE_VARIABLE


        void Awake()
        {
            // Requires an object tagged Light in the scene with a Light component on it.
            goLightDay = GameObject.FindGameObjectWithTag("Light");
            Instance = this;
            LightDay = goLightDay.GetComponent<Light>();
        }

        public void ShowAndHideInstructionMarker()
        {
            StartCoroutine(ShowInstructionMarker());
        }

        public void ShowAndHideStatisticsMarker()
        {
            StartCoroutine(ShowStatisticsMarker());
        }

        public void ShowAndHideNotmagnet()
        {
            StartCoroutine(ShowNotMarkerButton());
        }

        public IEnumerator ShowInstructionMarker()
        {
            if (isInstruction) yield break;
            // The whole sequence runs 1 + 0.5 + 1.2 + 0.3 = 3 seconds.
            Animator animator = InstructionMarker.GetComponent<Animator>();
            animator.SetTrigger("Show");
            yield return new WaitForSeconds(1f);
            animator.SetTrigger("Hide");
            yield return new WaitForSeconds(0.5f);
            // The label text is replaced between the two Show phases, so the second appearance
            // shows different text from the first.
            InstructionMarker.GetComponentInChildren<Text>().text = "Вращай";
            animator.SetTrigger("Show");
            yield return new WaitForSeconds(1.2f);
            animator.SetTrigger("Hide");
            yield return new WaitForSeconds(0.3f);
            // From here on, calls exit at once and the panel stays inactive.
            isInstruction = true;
            InstructionMarker.SetActive(false);
        }

        public IEnumerator ShowStatisticsMarker()
        {
            if (isStatistics) yield break;
            Animator animator = StatisticsPanel.GetComponent<Animator>();
            animator.SetTrigger("Show");
            yield return new WaitForSeconds(2.5f);
            animator.SetTrigger("Hide");
            yield return new WaitForSeconds(0.3f);
            isStatistics = true;
            StatisticsPanel.SetActive(false);
        }

        public IEnumerator ShowNotMarkerButton()
        {
            if (isActive) yield break;
            // The magnet-not hint stays suppressed until the statistics sequence has completed.
            if (!isStatistics) yield break;
            // The flag is set before the first wait, so overlapping calls exit until this run ends
            // 1.8 seconds later.
            isActive = true;
            Animator animator = MagnetNotPanel.GetComponent<Animator>();
            animator.SetTrigger("Show");
            yield return new WaitForSeconds(1.5f);
            animator.SetTrigger("Hide");
            yield return new WaitForSeconds(0.3f);
            isActive = false;
        }
    }
}
