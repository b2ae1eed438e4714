/*
 * Runs the in-game menu overlay. Its state machine starts in Init, drops straight to Hidden, and
 * then ShowGameMenu toggles it between Hidden and Shown. The first Hidden entry fires no trigger,
 * so the menu plays no hide animation at startup. Each button plays a click and then hands off:
 * close and calibrate go to the game manager, while about, how-to and credits find their panel in
 * the scene and open it directly.
 */
using System.Collections;
using System.Collections.Generic;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.ThePurgeAR
{
    public class GameMenuPanel : MonoBehaviour
    {
        public enum States
        {
            Init,
            Hidden,
            Shown
        }

        StateMachine<States> fsm;

        public Animator animator;

        public Button closeButton;
        public Button aboutButton;
        public Button howToButton;
        public Button calibrateButton;
        public Button creditsButton;

        private List<Button> buttons;

        /// <summary>
        /// Cleared on the first Hidden entry, which happens during Awake when Init falls through.
        /// </summary>
        private bool initialHide = true;

        void Awake()
        {
            fsm = StateMachine<States>.Initialize(this);
            buttons = new List<Button>()
            {
                closeButton,
                aboutButton,
                howToButton,
                calibrateButton,
                creditsButton
            };
            fsm.ChangeState(States.Init);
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
        
        void Hidden_Enter()
        {
            if(!initialHide)
            {
                animator.SetTrigger("hideMenu");
            }
            
            initialHide = false;
        }

        IEnumerator Shown_Enter()
        {
            animator.SetTrigger("showMenu");
            // The wait only keeps the Shown_Enter coroutine open; no step follows it.
            yield return new WaitForSeconds(1.0f);
        }

        public void ShowGameMenu(bool show)
        {
            if(show)
            {
                fsm.ChangeState(States.Shown);
            }
            else
            {
                fsm.ChangeState(States.Hidden);
            }
        }

        public void CloseMenuButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            // The menu does not hide itself here; closing is left to the game manager's
            // ExitMenuMode.
            GameManager.instance.ExitMenuMode();
        }

        public void AboutButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            // Each press searches the scene for the panel instead of keeping a stored reference.
            FindObjectOfType<AboutPanel>().ShowAboutScreen();
        }

        public void HowToButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            FindObjectOfType<HowToPanel>().ShowHowTo();
        }

        public void CalibrateButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            GameManager.instance.RequestCalibration();
        }

        public void CreditsButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            FindObjectOfType<CreditsPanel>().ShowCreditsScreen();
        }
    }
}
