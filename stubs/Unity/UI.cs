// Stand-in for Unity UI (UnityEngine.UI) and TextMesh Pro (TMPro): the components keep their state
// (text, sprite, fill, colour, interactable) for the game's code to set and the host to read; a
// button's click is its onClick.Invoke(). Nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class ContentSizeFitter : Behaviour { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36;
        /// <summary>A monospace estimate: half the font size a character.</summary>
        public float preferredWidth => (text ?? "").Length * fontSize / 2;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = "";
    }
}
