/*
 * Reveals or hides the panel's image by animating the _Cutoff float on paintSwipe's material one
 * frame at a time. Subclasses must set paintSwipeMaterial before StartSwipe or HideSwipe runs,
 * because the coroutine writes to it. Forward moves cutoff from 1.0 down to 0.006, and backward
 * moves it from 0.006 up to 1.0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.ThePurgeAR
{
    public class PaintSwipePanel : MonoBehaviour
    {
        public Image paintSwipe;
        protected Animator paintSwipePanelAnimator;
        protected Material paintSwipeMaterial;

        public void StartSwipe()
        {
            StartCoroutine(PaintSwipe(true));
        }

        public void HideSwipe()
        {
            StartCoroutine(PaintSwipe(false));
        }

        protected virtual IEnumerator PaintSwipe(bool forward = true)
        {
            float min = 0.006f;
            float max = 1.0f;
            float cutoff = min;
            // At 1.2 units per second, the full sweep of about 0.994 takes roughly 0.83 seconds.
            float swipeSpeed = 1.2f;

            if(forward)
            {
                cutoff = max;
                while(cutoff > min)
                {
                    cutoff -= (Time.deltaTime*swipeSpeed);
                    // Clamping makes the last value written land exactly on the end point instead
                    // of going past it.
                    if(cutoff < min)
                    {
                        cutoff = min;
                    }
                    paintSwipeMaterial.SetFloat("_Cutoff", cutoff);
                    yield return null;
                }
            }
            else
            {
                while(cutoff < max)
                {
                    cutoff += (Time.deltaTime*swipeSpeed);
                    if(cutoff > max)
                    {
                        cutoff = max;
                    }
                    paintSwipeMaterial.SetFloat("_Cutoff", cutoff);
                    yield return null;
                }
            }
        }
    }
}
