/*
 * Runs the photo overlay with a three-state machine. Awake enters Init, which drops straight to
 * Hidden, and later calls switch between Shown and Hidden by firing animator triggers. The first
 * Hidden entry plays no hide animation, so the overlay starts hidden silently. The close button
 * also tells the HUD panel to leave its camera state, while ForceHide changes only this panel.
 * Awake also asks DynamicTuneIn for a texture and turns it into the dynamicTuneIn image's sprite.
 */
using System.Collections;
using System.Collections.Generic;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace LansaRen.ThePurgeAR
{
    public class CameraPanel : MonoBehaviour
    {
        public enum States
        {
            Init,
            Hidden,
            Shown
        }

        StateMachine<States> fsm;

        public Animator animator;

        public Button closeCameraButton;
        public Button shutterButton;

        public Image dynamicTuneIn;

        private List<Button> buttons;

        /// <summary>
        /// Stays true until the first Hidden entry, so the Init-to-Hidden step during Awake skips
        /// the hide trigger.
        /// </summary>
        private bool initialHide = true;

        void Awake()
        {
            fsm = StateMachine<States>.Initialize(this);
            buttons = new List<Button>()
            {
                closeCameraButton,
                shutterButton 
            };
            fsm.ChangeState(States.Init);
            
            // The sprite spans the whole texture and has its pivot at the centre (0.5, 0.5).
            DynamicTuneIn.Load(tex => { dynamicTuneIn.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); });
        }
        
        void Start()
        {
            
        }
        
        void Update()
        {
            
        }

        void Init_Enter()
        {
            fsm.ChangeState(States.Hidden);
        }

        private void Hidden_Enter()
        {
            if(!initialHide)
            {
                // Clearing a pending showCamera first keeps it from firing after this hide.
                animator.ResetTrigger("showCamera");
                animator.SetTrigger("hideCamera");
            }
            
            initialHide = false;
        }

        IEnumerator Shown_Enter()
        {
            animator.SetTrigger("showCamera");
            yield return new WaitForSeconds(0.5f);
        }

        public void ShowCamera()
        {
            fsm.ChangeState(States.Shown);
        }

        public void CloseButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            fsm.ChangeState(States.Hidden);
            FindObjectOfType<HUDPanel>().CloseCamera();
        }
        
        public void CameraButtonSounds()
        {
            UIAudioManager.instance.PlaySound(UIClipType.cameraShutter);
        }

        public void ForceHide()
        {
            Debug.Log("FORCING CAMERA HIDE!");
            fsm.ChangeState(States.Hidden);
        }
    }
}
