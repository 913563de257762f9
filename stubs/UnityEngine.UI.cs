// Stand-in for Unity's UI components (UnityEngine.UI): the state the scripts set and read.
// Nothing is drawn; the start (play/) prints the texts that changed.
using UnityStub;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;   // whether it catches a tap (play/ tells what lies on top)
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        string value = string.Empty;

        public string text
        {
            get { return value; }
            set
            {
                if (this.value == value) return;
                this.value = value ?? string.Empty;
                Engine.MarkChanged();
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public void SetNativeSize() { }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class InputField : Selectable
    {
        string value = string.Empty;
        public int characterLimit;

        public string text
        {
            get { return value; }
            set
            {
                value = value ?? string.Empty;
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                this.value = value;
                Engine.MarkChanged();
            }
        }

        public void ActivateInputField() { }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
