/*
 * Activates this object's first child only when the device orientation is one of the ticked ones,
 * checking at Start and whenever the RectTransform changes size, in edit mode as well. The most
 * recently shown instance is kept in a static field; when another instance becomes visible, the
 * active states of its child tree are copied from that instance's first child, so switching
 * layouts keeps the same panels open.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

namespace FenroRio
{
    [ExecuteInEditMode]
    public class OrientationActivator : UIBehaviour
    {
        public bool portrait;
        public bool portraitUpsideDown;
        public bool landscapeLeft;
        public bool landscapeRight;

        private static Transform lastActiveCanvas;
        private float ScreenWidth;
        private float ScreenHeight;


        protected override void Start()
        {
            OnRectTransformDimensionsChange();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            GameObject activeRoot = transform.GetChild(0).gameObject;

            activeRoot.SetActive(
                Input.deviceOrientation == DeviceOrientation.Portrait && portrait
                || Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown && portraitUpsideDown
                || Input.deviceOrientation == DeviceOrientation.LandscapeLeft && landscapeLeft
                || Input.deviceOrientation == DeviceOrientation.LandscapeRight && landscapeRight
            );

            #region intervenes with active game object

            if (transform.GetChild(0).gameObject.activeSelf)
            {
                if (lastActiveCanvas != gameObject && lastActiveCanvas != null)
                {
                    MatchActiveChildGameObjects(transform.GetChild(0), lastActiveCanvas.GetChild(0));
                }
                lastActiveCanvas = transform;
            }

            #endregion

        }

        /// <summary>
        /// Copies activeSelf child by child, matching by name and recursing at each level, but only
        /// where both parents have the same number of children; a child with no namesake in
        /// matchObj keeps its state.
        /// </summary>
        private void MatchActiveChildGameObjects(Transform targetObj, Transform matchObj)
        {
            if (targetObj.childCount == matchObj.childCount)
            {
                for (int ii = 0; ii < targetObj.childCount; ii++)
                {
                    if (matchObj.Find(targetObj.GetChild(ii).name) != null)
                    {
                        targetObj.GetChild(ii).gameObject.SetActive(matchObj.Find(targetObj.GetChild(ii).name).gameObject.activeSelf);
                        MatchActiveChildGameObjects(targetObj.GetChild(ii), matchObj.Find(targetObj.GetChild(ii).name));
                    }

                }
            }
        }

    }
}
