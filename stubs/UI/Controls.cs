// Stand-in for Unity's UI controls (engine; not rebuilt here): Button, ScrollRect and
// VerticalLayoutGroup. Positions are screen pixels (an overlay canvas at scale 1) and every
// RectTransform's position is its centre.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : UIBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual bool IsInteractable() { return m_Interactable; }
    }

    /// <summary>
    /// Scrolls its content within its own rectangle. The normalized position is where the content
    /// stands in its travel (Unity's formula: 0 = bottom/left end, 1 = top/right end); setting it
    /// moves the content, and onValueChanged fires in LateUpdate whenever the content has moved,
    /// by a setter or by code moving the content itself.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector3 m_PrevPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }

        float Size(RectTransform r, int axis) { return (axis == 0 ? r.sizeDelta.x * r.lossyScale.x : r.sizeDelta.y * r.lossyScale.y); }
        float Min(RectTransform r, int axis) { return (axis == 0 ? r.position.x : r.position.y) - Size(r, axis) / 2; }

        float GetNormalized(int axis)
        {
            RectTransform view = (RectTransform)transform;
            if (m_Content == null) return 0;
            float range = Size(m_Content, axis) - Size(view, axis);
            if (range <= 0.001f) return Min(view, axis) > Min(m_Content, axis) ? 1 : 0;
            return (Min(view, axis) - Min(m_Content, axis)) / range;
        }

        void SetNormalized(int axis, float value)
        {
            RectTransform view = (RectTransform)transform;
            if (m_Content == null) return;
            float range = Mathf.Max(0, Size(m_Content, axis) - Size(view, axis));
            float centre = Min(view, axis) - value * range + Size(m_Content, axis) / 2;
            Vector3 p = m_Content.position;
            if (axis == 0) p.x = centre; else p.y = centre;
            m_Content.position = p;
        }

        protected override void OnEnable()
        {
            if (m_Content != null) m_PrevPosition = m_Content.position;
        }

        /// <summary>Lays out the content first, as the engine rebuilds layout before a scroll rect reports a change.</summary>
        void LateUpdate()
        {
            if (m_Content == null) return;
            VerticalLayoutGroup layout = m_Content.GetComponent<VerticalLayoutGroup>();
            if (layout != null) layout.Layout();
            if (m_Content.position == m_PrevPosition) return;
            m_PrevPosition = m_Content.position;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }

    /// <summary>
    /// Stacks its active children top to bottom, spacing apart, from its own top edge, and sizes its
    /// own height to fit them keeping that top edge (the scene's layout group and content size
    /// fitter). Only the children's local y is set; x and z are theirs. Runs on enable and in LateUpdate.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] private float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        protected override void OnEnable() { Layout(); }
        void LateUpdate() { Layout(); }

        internal void Layout()
        {
            List<Transform> children = new List<Transform>();
            float total = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                total += (children.Count > 0 ? m_Spacing : 0) + Height(child);
                children.Add(child);
            }
            // Grows and shrinks downwards: its top edge stays where it is, as with a top pivot.
            RectTransform own = (RectTransform)transform;
            float grow = total - own.sizeDelta.y;
            if (grow != 0)
            {
                own.sizeDelta = new Vector2(own.sizeDelta.x, total);
                own.localPosition -= new Vector3(0, grow / 2, 0);
            }
            float y = total / 2;
            foreach (Transform child in children)
            {
                float h = Height(child);
                Vector3 p = child.localPosition;
                p.y = y - h / 2;
                child.localPosition = p;
                y -= h + m_Spacing;
            }
        }

        static float Height(Transform t) { return t is RectTransform r ? r.sizeDelta.y * r.localScale.y : 0; }
    }
}
