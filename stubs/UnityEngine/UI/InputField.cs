// Stand-in for Unity's UnityEngine.UI.InputField, Dropdown, ScrollRect and Scrollbar: they keep their
// state and invoke their events' listeners for real; there is no keyboard and nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType
        {
            Standard = 0,
            Autocorrected = 1,
            IntegerNumber = 2,
            DecimalNumber = 3,
            Alphanumeric = 4,
            Name = 5,
            EmailAddress = 6,
            Password = 7,
            Pin = 8,
            Custom = 9,
        }

        public enum LineType
        {
            SingleLine = 0,
            MultiLineSubmit = 1,
            MultiLineNewline = 2,
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> {}

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> {}

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] LineType m_LineType;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;
        [NonSerialized] bool m_Focused;

        protected InputField() {}

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); SetText(m_Text, true); } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get { return m_Focused; } }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        /// <summary>
        /// Unity also filters the text by content type, such as digits only for IntegerNumber, and
        /// strips line breaks on a SingleLine field; this stub only trims to the character limit,
        /// so contentType and lineType are stored and, Password aside, have no effect.
        /// </summary>
        void SetText(string value, bool sendCallback)
        {
            string v = value ?? string.Empty;
            if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
                v = v.Substring(0, m_CharacterLimit);
            if (m_Text == v)
                return;
            m_Text = v;
            UpdateLabel();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
        }

        // The label shows the text (a password as asterisks); the placeholder shows while it is empty.
        void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = m_ContentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            m_Focused = false;
            base.OnDisable();
        }

        /// <summary>
        /// Unity defers focus to the next update, so isFocused turns true a frame later and a touch
        /// keyboard may open; here focus is set at once and there is no keyboard.
        /// </summary>
        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
                m_Focused = true;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused)
                return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            ActivateInputField();
        }

        /// <summary>
        /// Unity's OnSubmit only starts editing an unfocused field; this stub also ends the edit of
        /// a focused one, which invokes onEndEdit.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            if (m_Focused)
                DeactivateInputField();
            else
                ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData() {}
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> {}

        [SerializeField] Text m_CaptionText;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        protected Dropdown() {}

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        void Set(int value, bool sendCallback)
        {
            if (m_Options.Count == 0)
                return;
            int v = Mathf.Clamp(value, 0, m_Options.Count - 1);
            if (m_Value == v)
                return;
            m_Value = v;
            RefreshShownValue();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
            if (m_CaptionText != null)
                m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options)
                m_Options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (Sprite s in options)
                m_Options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        // The list that would open is not shown: nothing is drawn.
        public void Show() {}
        public void Hide() {}

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
        public virtual void OnSubmit(BaseEventData eventData) { Show(); }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> {}

        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        protected Scrollbar() {}

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            get { return m_Value; }
            set { SetValue(value, true); }
        }

        void SetValue(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v)
                return;
            m_Value = v;
            if (sendCallback)
                m_OnValueChanged.Invoke(v);
        }
    }

    // The content moves under the viewport as the game sets positions or velocity; the normalized
    // positions follow from the content's and the viewport's rects, as in the engine.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2,
        }

        public enum ScrollbarVisibility
        {
            Permanent = 0,
            AutoHide = 1,
            AutoHideAndExpandViewport = 2,
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> {}

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PointerStartLocalCursor;
        [NonSerialized] protected Vector2 m_ContentStartPosition = Vector2.zero;
        [NonSerialized] Vector2 m_PrevPosition;

        protected ScrollRect() {}

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        // The content's rect in the view's space.
        Rect ContentBoundsInView()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Matrix4x4 toView = viewRect.worldToLocalMatrix;
            Vector3 min = toView.MultiplyPoint3x4(corners[0]);
            Vector3 max = min;
            for (int i = 1; i < 4; i++)
            {
                Vector3 p = toView.MultiplyPoint3x4(corners[i]);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
                return 0f;
            Rect content = ContentBoundsInView();
            Rect view = viewRect.rect;
            float contentSize = content.size[axis];
            float viewSize = view.size[axis];
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                return view.min[axis] > content.min[axis] ? 1f : 0f;
            return (view.min[axis] - content.min[axis]) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
                return;
            Rect content = ContentBoundsInView();
            Rect view = viewRect.rect;
            float hidden = content.size[axis] - view.size[axis];
            float contentMin = view.min[axis] - value * hidden;
            float offset = contentMin - content.min[axis];
            Vector3 local = m_Content.localPosition;
            if (Mathf.Abs(offset) > 0.01f)
            {
                local[axis] += offset;
                m_Content.localPosition = local;
                Vector2 anchored = m_Content.anchoredPosition;
                anchored[axis] = local[axis];
                m_Content.anchoredPosition = anchored;
                m_Velocity[axis] = 0f;
            }
        }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
                return;
            m_PointerStartLocalCursor = eventData.position;
            m_ContentStartPosition = m_Content != null ? m_Content.anchoredPosition : Vector2.zero;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            m_Dragging = false;
        }

        /// <summary>
        /// Unity converts the pointer into the view's local space and keeps the content within its
        /// bounds according to movementType, with rubber-band resistance for Elastic; here the raw
        /// screen-pixel delta moves the content with no limit.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
                return;
            Vector2 delta = eventData.position - m_PointerStartLocalCursor;
            Vector2 position = m_ContentStartPosition + delta;
            if (!m_Horizontal)
                position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical)
                position.y = m_Content.anchoredPosition.y;
            m_Content.anchoredPosition = position;
        }

        /// <summary>
        /// Unity scrolls the content by the wheel delta times scrollSensitivity; here scroll input
        /// is ignored, so scrollSensitivity has no effect.
        /// </summary>
        public virtual void OnScroll(PointerEventData data) {}

        // Inertia: the content keeps moving at its velocity, which decays at the deceleration rate.
        protected virtual void LateUpdate()
        {
            if (m_Content == null)
                return;
            float dt = Time.unscaledDeltaTime;
            // Unlike Unity, dragging never sets velocity, so inertia only runs on a velocity the
            // game assigns; the content is never pulled or clamped back into view, so movementType
            // and elasticity are only stored, and the vertical scrollbar is never updated.
            if (!m_Dragging && m_Velocity != Vector2.zero)
            {
                if (m_Inertia)
                {
                    Vector2 position = m_Content.anchoredPosition;
                    for (int axis = 0; axis < 2; axis++)
                    {
                        if ((axis == 0 && !m_Horizontal) || (axis == 1 && !m_Vertical))
                        {
                            m_Velocity[axis] = 0f;
                            continue;
                        }
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1f)
                            m_Velocity[axis] = 0f;
                        position[axis] += m_Velocity[axis] * dt;
                    }
                    m_Content.anchoredPosition = position;
                }
                else
                {
                    m_Velocity = Vector2.zero;
                }
            }
            Vector2 now = m_Content.anchoredPosition;
            if (now != m_PrevPosition)
            {
                m_PrevPosition = now;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Content != null)
                m_PrevPosition = m_Content.anchoredPosition;
        }
    }
}
