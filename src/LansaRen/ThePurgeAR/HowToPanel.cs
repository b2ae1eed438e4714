/*
 * Drives the how-to panel through Init, Shown and Hidden states with an Animator. In the menu
 * scene it preloads Main without activating it and shows the panel at once. When the player exits,
 * it checks camera permission, waits for the warning popup to be accepted, then lets Main
 * activate. Inside Main the panel stays in Init until ShowHowTo is called, and hiding only plays
 * the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MonsterLove.StateMachine;

namespace LansaRen.ThePurgeAR
{
    [RequireComponent(typeof(Animator))]
    public class HowToPanel : MonoBehaviour
    {
        public enum States
        {
            Init,
            Hidden,
            Shown
        }


        /// <summary>
        /// StateMachine calls the State_Enter methods below by name on each ChangeState; the
        /// IEnumerator versions run as coroutines.
        /// </summary>
        StateMachine<States> fsm;



        public Button exitButton;
        bool inGame;
        AsyncOperation asyncSceneLoad;
        Animator animator;
        bool waitingOnPermissionWarning;

        void Awake()
        {

            fsm = StateMachine<States>.Initialize(this);
            // inGame and animator must be set before ChangeState, since Init_Enter reads inGame
            // and may go straight to Shown, which uses animator.
            if (SceneManager.GetActiveScene().name == "Main")
                inGame = true;
            animator = GetComponent<Animator>();
            fsm.ChangeState(States.Init);
        }

        void Start()
        {
            if (!inGame)
            {
                asyncSceneLoad = SceneManager.LoadSceneAsync("Main");
                asyncSceneLoad.allowSceneActivation = false;
            }
        }

        void Update()
        {
            
        }

        void Init_Enter()
        {
            if (!inGame)
            {                
                fsm.ChangeState(States.Shown);
            }
        }
        IEnumerator Hidden_Enter()
        {
            animator.SetTrigger("hide");
            if (!inGame)
            {
                if (!AndroidPermissionsManager.IsPermissionGranted("android.permission.CAMERA"))
                {
                    // Set before the popup appears so the loop below waits until
                    // AcceptCameraWarning clears it; with permission already granted the flag
                    // stays false and Main activates at once.
                    waitingOnPermissionWarning = true;
                    PopUpMessage.Show("CAMERA PERMISSIONS", "We're about to ask you for permission to use your camera. The camera is required to use augmented reality.", AcceptCameraWarning, false);
                }
                while(waitingOnPermissionWarning)
                {
                    yield return null;
                }
                asyncSceneLoad.allowSceneActivation = true;
            }
            
        }
        IEnumerator Shown_Enter()
        {
            animator.SetTrigger("show");
            // Exit stays non-interactable for half a second while the show animation plays.
            yield return new WaitForSeconds(.5f);
            Utilities.MakeButtonsInteractable(exitButton, true);
        }

        public void ShowHowTo()
        {
            fsm.ChangeState(States.Shown);
        }
        public void ExitButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            // Made non-interactable before the state change so repeated taps cannot re-enter
            // Hidden.
            Utilities.MakeButtonsInteractable(exitButton, false);
            fsm.ChangeState(States.Hidden);
        }


        public void AcceptCameraWarning()
        {
            waitingOnPermissionWarning = false;
        }

    }
}
