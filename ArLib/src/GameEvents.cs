/*
 * An Inspector-configured event hub for one mini-game. It holds flags for up to four joysticks and
 * events for enable and disable, manual start and finish, and the click, down and up of four
 * buttons, with on and off sprites for each button. MiniGameLoader.UnloadAll invokes disable
 * before it destroys the children. Messages go through a delegate stored by SetMessageAction,
 * which ShowMessage forwards to, while CloseMessage raises messageClose.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace ArLib
{
    public class GameEvents : MonoBehaviour
    {
        public bool NeedJoystic = true;
        public bool NeedSecondJoystic = false;
        public bool NeedThirdJoystic = false;
        public bool NeedFourthJoystic = false;

        /// <summary>
        /// Every event is created at field initialization, so Invoke can be called without a null
        /// check even if nothing was wired in the Inspector.
        /// </summary>
        public Button.ButtonClickedEvent ManualStartButton = new Button.ButtonClickedEvent();
        public Button.ButtonClickedEvent ManualFinishButton = new Button.ButtonClickedEvent();

        public UnityEvent enable = new UnityEvent();
        public UnityEvent disable = new UnityEvent();

        public Button.ButtonClickedEvent buttonClick = new Button.ButtonClickedEvent();
        public UnityEvent buttonDown = new UnityEvent();
        public UnityEvent buttonUp = new UnityEvent();

        public Button.ButtonClickedEvent secondButtonClick = new Button.ButtonClickedEvent();
        public UnityEvent secondButtonDown = new UnityEvent();
        public UnityEvent secondButtonUp = new UnityEvent();

        public Button.ButtonClickedEvent thirdButtonClick = new Button.ButtonClickedEvent();
        public UnityEvent thirdButtonDown = new UnityEvent();
        public UnityEvent thirdButtonUp = new UnityEvent();

        public Button.ButtonClickedEvent fourthButtonClick = new Button.ButtonClickedEvent();
        public UnityEvent fourthButtonDown = new UnityEvent();
        public UnityEvent fourthButtonUp = new UnityEvent();

        public UnityEvent messageClose = new UnityEvent();

        public Sprite buttonOnImg;
        public Sprite buttonOffImg;
        public Sprite secondButtonOnImg;
        public Sprite secondButtonOffImg;
        public Sprite thirdButtonOnImg;
        public Sprite thirdButtonOffImg;
        public Sprite fourthButtonOnImg;
        public Sprite fourthButtonOffImg;

        /// <summary>
        /// Null until SetMessageAction is called, and private, so it can only be replaced through
        /// that method.
        /// </summary>
        private UnityAction<Texture2D, Texture2D, Button.ButtonClickedEvent> messageShow;
        public Camera MainCamera;

        /// <summary>
        /// Each call replaces the previous action, and passing null turns ShowMessage into a no-op.
        /// </summary>
        public virtual void SetMessageAction(UnityAction<Texture2D, Texture2D, Button.ButtonClickedEvent> messageAction)
        {
            messageShow = messageAction;
        }

        public virtual void ShowMessage(Texture2D message, Texture2D button, Button.ButtonClickedEvent callback)
        {
            // With no action set the message is dropped silently, and the callback is never handed
            // on or invoked.
            if (messageShow != null) messageShow(message, button, callback);
        }

        public virtual void CloseMessage()
        {
            messageClose.Invoke();
        }
    }
}
