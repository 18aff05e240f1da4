// Stand-in for the Unity engine's UI: it holds the state that the game sets and reads, and draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        // The pivot is taken to be the centre, so the rect is centred on the transform.
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour { }

    public class Font : Object
    {
        internal Font() { }
    }

    public class TextAsset : Object
    {
        internal TextAsset() { }
        public string text { get; internal set; } = "";
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct TextGenerationSettings { }

    public struct UIVertex
    {
        public Vector3 position;
    }

    // Lays out no glyphs: nothing is drawn, so there are no vertices.
    public class TextGenerator
    {
        internal TextGenerator() { }
        public IList<UIVertex> verts { get; } = Array.Empty<UIVertex>();
        public bool Populate(string str, TextGenerationSettings settings) => true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        internal readonly List<UIVertex> vertices = new List<UIVertex>();

        internal VertexHelper() { }
        public void Clear() => vertices.Clear();
        public void AddUIVertexQuad(UIVertex[] verts) => vertices.AddRange(verts);
    }

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        Material m_Material;

        public Color color { get; set; } = new Color(1, 1, 1, 1);
        public RectTransform rectTransform => transform as RectTransform;

        public Material material
        {
            get => m_Material ??= new Material();
            set => m_Material = value;
        }

        /// <summary>
        /// Returns the point unchanged; Unity snaps it to the canvas's pixel grid when
        /// pixel-perfect rendering is on.
        /// </summary>
        public Vector2 PixelAdjustPoint(Vector2 point) => point;
        public virtual void SetLayoutDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        protected string m_Text = "";
        protected bool m_DisableFontTextureRebuiltCallback;

        public virtual string text
        {
            get => m_Text;
            set { if (m_Text != (value ?? "")) { m_Text = value ?? ""; SetLayoutDirty(); } }
        }

        public Font font { get; set; }
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public TextGenerator cachedTextGenerator { get; } = new TextGenerator();
        /// <summary>
        /// Fixed at 1 in this stub; Unity derives it from the canvas's scale factor.
        /// </summary>
        public float pixelsPerUnit => 1f;

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings();

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            int i = (int)anchor;
            return new Vector2(i % 3 * 0.5f, 1 - i / 3 * 0.5f);
        }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic { }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        float m_Value;
        // The range starts at the engine's default, 0 to 1; a scene or prefab may set the maximum.
        [SerializeField] float m_MaxValue = 1f;

        public float value
        {
            get => m_Value;
            // The minimum is fixed at 0 here; Unity clamps between the slider's minValue and
            // maxValue.
            set => m_Value = Math.Clamp(value, 0f, m_MaxValue);
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public float verticalNormalizedPosition { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class HorizontalOrVerticalLayoutGroup : MonoBehaviour
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing in this stub; Unity queues that rect's layout to be rebuilt.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
