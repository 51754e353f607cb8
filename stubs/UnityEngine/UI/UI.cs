// Stand-in for Unity's UI components (UnityEngine.UI) and Canvas/CanvasGroup (UnityEngine), written
// for this project: they hold what is set on them; nothing is drawn. A Button's click comes from
// OnPointerClick; a ScrollRect moves its content by its velocity each frame.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
    }

    /// <summary>
    /// This only holds the settings; unlike Unity's, it does not place its children in cells.
    /// </summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing = Vector2.zero;
        public int constraintCount = 2;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMat;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        public bool raycastTarget = true;

        public static Material defaultGraphicMaterial { get { return defaultMat ?? (defaultMat = new Material { name = "Default UI Material" }); } }
        protected static readonly Texture2D s_WhiteTexture = new Texture2D();

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material ?? defaultGraphicMaterial; } set { m_Material = value; } }
        public virtual Texture mainTexture { get { return s_WhiteTexture; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual void SetNativeSize() { }

        protected void SetSize(float w, float h)
        {
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(w, h);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite overrideSprite { get { return m_OverrideSprite ?? sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        public override Texture mainTexture
        {
            get
            {
                Sprite s = overrideSprite;
                if (s != null) return s.texture;
                return material != defaultGraphicMaterial && material.mainTexture != null ? material.mainTexture : s_WhiteTexture;
            }
        }
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            // The sprite rect is used in pixels as is; Unity's Image divides it by its
            // pixelsPerUnit, which is the sprite's value over the canvas's reference value.
            if (s != null) SetSize(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);

        public override Texture mainTexture { get { return texture ?? s_WhiteTexture; } }
        public override void SetNativeSize()
        {
            if (texture != null) SetSize(texture.width * uvRect.width, texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint }

        public Transition transition = Transition.ColorTint;
        public bool interactable = true;

        // Off when it or a CanvasGroup above it (up to one ignoring its parents) is not interactable.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
        }
        internal override void CopiedFrom(Component original, System.Collections.Generic.Dictionary<Object, Object> map)
        {
            onClick = ((Button)original).onClick.Copy<ButtonClickedEvent>();
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public Graphic placeholder;
        public Text textComponent;

        // Shown through textComponent, like Unity's.
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; if (textComponent != null) textComponent.text = m_Text; }
        }
    }

    // The content is taken as anchored at the view's top-left: normalized position 0 (left) / 1 (top)
    // is anchoredPosition 0, and 1 (right) / 0 (bottom) scrolls the whole hidden part.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public float elasticity = 0.1f;
        /// <summary>
        /// Nothing here handles dragging, so velocity changes only when it is set from outside;
        /// Unity's ScrollRect also sets it from drag movement.
        /// </summary>
        public Vector2 velocity;

        RectTransform view { get { return viewport != null ? viewport : (RectTransform)transform; } }
        Vector2 Hidden() { return content.rect.size - view.rect.size; }

        public float horizontalNormalizedPosition
        {
            get { float h = Hidden().x; return content == null || h <= 0 ? 0f : -content.anchoredPosition.x / h; }
            set { float h = Hidden().x; if (h > 0) content.anchoredPosition = new Vector2(-value * h, content.anchoredPosition.y); }
        }

        // Inertia: the content moves by velocity and slows by decelerationRate per second; out of
        // the scroll range, Clamped stops at its edge and Elastic comes back within elasticity seconds.
        protected virtual void LateUpdate()
        {
            if (content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (!horizontal) velocity.x = 0;
            if (!vertical) velocity.y = 0;
            if (inertia && velocity.sqrMagnitude > 1f)
            {
                content.anchoredPosition += velocity * dt;
                velocity *= Mathf.Pow(decelerationRate, dt);
            }
            else velocity = Vector2.zero;
            if (movementType != MovementType.Unrestricted)
            {
                Vector2 h = Vector2.Max(Hidden(), Vector2.zero), p = content.anchoredPosition;
                Vector2 c = new Vector2(Mathf.Clamp(p.x, -h.x, 0), Mathf.Clamp(p.y, 0, h.y));
                // Elastic return here is a linear Lerp of dt/elasticity each frame: with 0.02 s
                // and 0.1, a fifth of the gap closes per frame. Unity eases back with SmoothDamp
                // and uses elasticity as its smooth time.
                content.anchoredPosition = movementType == MovementType.Clamped ? c : Vector2.Lerp(p, c, dt / elasticity);
            }
        }
    }
}
