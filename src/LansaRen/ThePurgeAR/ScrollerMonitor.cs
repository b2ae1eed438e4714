using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace LansaRen.ThePurgeAR
{
    public class ScrollerMonitor : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Handles sound effects for scrolling
        /// </summary>
        ScrollRect scrollRect;
        float scrollDisp = 0;
        float scrollClickThreshold = 0.01f;
        Vector2 lastV2;

        void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
            scrollRect.onValueChanged.AddListener(Scrolling);
            lastV2 = new Vector2(999, 999);
        }

        public void Update()
        {
        }

        public void OnBeginDrag(PointerEventData e)
        {

        }

        public void OnDrag(PointerEventData eventData)
        {

        }

        public void OnEndDrag(PointerEventData e)
        {
        }

        void Scrolling(Vector2 v2)
        {
            if (lastV2.x == 999)
            {
                lastV2 = v2;
                return;
            }

            float yDisp = Mathf.Abs(v2.y - lastV2.y);

            scrollDisp += yDisp;

            if (scrollDisp > scrollClickThreshold)
            {
                if(this.transform.position.x < 3000)
                {
                    scrollDisp -= scrollClickThreshold;
                    UIAudioManager.instance.PlaySound(UIClipType.scrollTray);
                }
            }

            lastV2 = v2;
        }

    }
}
