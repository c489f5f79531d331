/*
 * Stand-in for UnityEngine.UI: Image, Text, RawImage, Button and CanvasScaler. A UI object's
 * transform is its RectTransform.
 */
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : Behaviour
    {
        private Image m_image;
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Unset, this gives the object's own Image; Unity gives the target graphic as an Image, or
        /// null.
        /// </summary>
        public Image image { get { return m_image != null ? m_image : GetComponent<Image>(); } set { m_image = value; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
