/*
 * Abstract base for a loading screen that keeps its UI references and shows progress by scaling
 * the bar image along x from 0 to 1. Awake empties the bar. Start reads the "NewGame" PlayerPrefs
 * key to decide whether the privacy notice popup opens. Subclasses supply the two coroutines, set
 * isComplete and isPrivacyNotice, and call UpdateContainer. UpdateContainer then either fills the
 * bar and changes scene through LoadSceneGame, or switches the bar sprite and opens the internet
 * error popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ArLib.Xml;

namespace ArLib
{
    public abstract class PreLoader : MonoBehaviour
    {
        [SerializeField]
        private Image progressBarImage;
        [SerializeField]
        private Text texts;
        [SerializeField]
        private Sprite[] spriteUI;
        [SerializeField]
        private GameObject buttonReload;
        [SerializeField]
        private GameObject imagePopumErrorInternet;
        [SerializeField]
        private GameObject imagePrivacyNotice;
        [SerializeField]
        private GameObject imageUpdateApp;
        [SerializeField]
        private GameObject imageUpdateBundle;


        /// <summary>
        /// Each public property only reads or writes the serialized field of the same name, so
        /// other scripts can read or replace the references the Inspector assigns.
        /// </summary>
        public Image ProgressBarImage
        {
            get
            {
                return progressBarImage;
            }

            set
            {
                progressBarImage = value;
            }
        }

        public Text Texts
        {
            get
            {
                return texts;
            }

            set
            {
                texts = value;
            }
        }

        public Sprite[] SpriteUI
        {
            get
            {
                return spriteUI;
            }

            set
            {
                spriteUI = value;
            }
        }

        public GameObject ButtonReload
        {
            get
            {
                return buttonReload;
            }

            set
            {
                buttonReload = value;
            }
        }

        public GameObject ImagePopumErrorInternet
        {
            get
            {
                return imagePopumErrorInternet;
            }

            set
            {
                imagePopumErrorInternet = value;
            }
        }

        public GameObject ImagePrivacyNotice
        {
            get
            {
                return imagePrivacyNotice;
            }

            set
            {
                imagePrivacyNotice = value;
            }
        }

        public GameObject ImageUpdateApp
        {
            get
            {
                return imageUpdateApp;
            }

            set
            {
                imageUpdateApp = value;
            }
        }

        public GameObject ImageUpdateBundle
        {
            get
            {
                return imageUpdateBundle;
            }

            set
            {
                imageUpdateBundle = value;
            }
        }

        protected float ratio;

        protected string[] markerUrl;
        protected string[] markerName;
  
        protected bool isNewGame;        //프라이버시 노티스확인
        protected bool isPrivacyNotice;
        /// <summary>
        /// Start sets it to false; UpdateContainer and LoadSceneGame read it to choose between
        /// finishing and showing the error popup.
        /// </summary>
        protected bool isComplete;

        //data저장 경로
        protected string path;
        protected string pathTemp;
        protected string pathDataMarker;
        protected string pathDataMarkerXml;
        

        protected virtual void Awake()
        {
            // The bar fills by x scale, so a scale of 0 with "0%" shows an empty bar until
            // progress is drawn.
            Texts.text = "0%";
            ProgressBarImage.rectTransform.localScale = new Vector3(0, 1, 1);
        }

        protected virtual void Start()
        {
            isComplete = false;
            // When the key exists, its value is never read: the notice counts as accepted and the
            // game as not new.
            if (PlayerPrefs.HasKey("NewGame"))
            {
                isNewGame = false;
                isPrivacyNotice = true;
            }
            else
            {
                // GetInt on a missing key returns 0, which is not 1, so the privacy notice popup
                // opens and isPrivacyNotice stays false.
                int X = PlayerPrefs.GetInt("NewGame");
                Debug.Log(X);
                if (X != 1)
                {
                    isPrivacyNotice = false;
                    imagePrivacyNotice.SetActive(true);
                }
                else
                {
                    isPrivacyNotice = true;
                    isNewGame = false;
                }
            }
        }

        protected virtual void Update()
        {
        }

        //Scene to load
        protected virtual void LoadSceneGame()
        {
            // Loading needs both the accepted notice and a finished load; if either flag is false
            // the call does nothing.
            if (isPrivacyNotice)
            {
                //로드 완료시 메인으로 이동
                if (isComplete)
                {
                    SceneManager.LoadScene("main");
                }
            }
        }

        //Coroutine of request to RequestXmlVersionController Server
        protected abstract IEnumerator XmlVersionController();
        /// <summary>
        /// Nothing in this class starts either coroutine.
        /// </summary>
        protected abstract IEnumerator ErrorWWWLoad();

        //완료버튼 누르면 나올 화면
        protected virtual void UpdateContainer()
        {
            // On success the bar is set full with "100%" before LoadSceneGame, which still changes
            // scene only if isPrivacyNotice is true.
            if (isComplete)
            {
                Texts.text = "100%";
                ProgressBarImage.rectTransform.localScale = Vector3.one;
                LoadSceneGame();
            }
            else
            {
                Texts.text = "0%";
                // On failure the bar is also drawn at full width, but with spriteUI[1], so
                // spriteUI needs at least two entries; the text goes back to "0%".
                ProgressBarImage.rectTransform.localScale = Vector3.one;
                ProgressBarImage.sprite = spriteUI[1];
                ImagePopumErrorInternet.SetActive(true);
            }
        }
    }
}
