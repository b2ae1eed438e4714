/*
 * Scrolls the defense item list so that a chosen child ends up at mid-screen height, easing the
 * container over 0.75 seconds. GoToIndex uses a static reference to the last instance that ran
 * Awake, and calls are ignored while none exists.
 */
using System.Collections;
using System.Collections.Generic;
using FenroRio;
using Sirenix.OdinInspector;
using UnityEngine;

namespace LansaRen.ThePurgeAR
{
    public class DefenseItemContentScroller : MonoBehaviour
    {
        static DefenseItemContentScroller instance;

        const float transitionTime = 0.75f;
        
        void Awake()
        {
            instance = this;
        }

        public static void GoToIndex(int index)
        {
            if(instance != null)
            {
                instance.StartCoroutine(instance.GoToIndexRoutine(index));
            }
        }

        IEnumerator GoToIndexRoutine(int index)
        {
            // Child 0 is never a target, so index maps to child index+1 and is clamped to
            // 0..childCount-2. With 5 children, index 9 becomes 3 and targets child 4.
            index = Mathf.Clamp(index, 0, transform.childCount - 2);
            
            Transform targetObj = transform.GetChild(index+1);
            
            // This is how far the target's y must move to sit at half the screen height; the whole
            // container moves by that amount.
            float disp = Screen.height * 0.5f - targetObj.position.y;

            float startY = transform.position.y;
            float targetY = transform.position.y + disp;

            float alpha = 0f;
            Vector3 pos = transform.position;
            while(alpha < 1f)
            {
                pos.y = Mathf.Lerp(startY, targetY, Easings.CubicEaseOut(alpha));
                transform.position = pos;

                alpha += Time.deltaTime / transitionTime;
                yield return null;
            }

            // The loop can stop with alpha just under 1, so the exact target is written at the
            // end.
            pos.y = targetY;
            transform.position = pos;
        }
        
        [SerializeField]
        private int testIndex;
        
        [Button(ButtonSizes.Small)]
        void TestGoToIndex()
        {
            GoToIndex(testIndex);
        }
    }
}
