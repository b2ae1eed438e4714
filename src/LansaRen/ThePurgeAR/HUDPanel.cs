/*
 * Mirrors the game flow with a ten-state machine. Public methods named after each phase switch the
 * state, and each state's enter and exit handlers show or hide groups of animated elements, the
 * camera button and button interactivity. Many handlers check LastState, so they hide only what
 * the previous state had shown. The panel's own Image works as a switchable touch catcher: a
 * background tap either leaves item selection or brings back the purge overlay. During a purge the
 * overlay hides itself after five seconds. Button handlers pass their presses on to the game
 * manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MonsterLove.StateMachine;

namespace LansaRen.ThePurgeAR
{
    public class HUDPanel : MonoBehaviour, IPointerDownHandler
    {
        public enum States
        {
            Init,
            Hidden,
            FloorScan,
            Preparation,
            WallScan,
            Selection,
            Placement,
            Commence,
            Purge,
            Camera
        }

        StateMachine<States> fsm;
        
        public Animator animator;

        public Button cameraButton;
        public Button defensesButton;
        public Button menuButton;

        public Text purgeSurvivedText;
        public Text currentPurgeText;
        public Text statusText;
        public Text timerText;
        public Animator defensesButtonAnimator;

        /// <summary>
        /// Holds only the defenses and menu buttons; ShowCameraButton controls the camera button
        /// separately.
        /// </summary>
        private List<Button> buttons;
        private Image backgroundImage;
        /// <summary>
        /// Always matches whether the background image catches taps; OnPointerDown does nothing
        /// while this is false.
        /// </summary>
        private bool backgroundTouch;
        
        private CameraPanel cameraPanel;

        /// <summary>
        /// Together with purgeHUDTimer, this tracks whether the purge overlay is up and for how
        /// long. Purge_Update hides the overlay once the timer reaches five seconds.
        /// </summary>
        private bool purgeHUDVisible = false;
        private float purgeHUDTimer = 0f;

        /// <summary>
        /// Makes the defenses button flash only on the first Preparation entry in this panel's
        /// lifetime.
        /// </summary>
        private bool firstSession = true;

        /// <summary>
        /// True only while the HUD state is Camera, whatever game phase was active when the camera
        /// was opened.
        /// </summary>
        public bool cameraActive
        {
            get
            {
                return fsm.State == States.Camera;
            }
        }

        void Awake()
        {
            fsm = StateMachine<States>.Initialize(this);
            buttons = new List<Button>()
            {
                defensesButton,
                menuButton,
            };
            // The Image on this same object is the background that catches taps when touch
            // detection is on.
            backgroundImage = GetComponent<Image>();
            backgroundTouch = false;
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
            // Touch detection starts off, so no tap reaches OnPointerDown until a later state
            // turns it on.
            ActivateBackgroundTouchDetection(false);
        }

        void Hidden_Enter()
        {
            Utilities.MakeButtonsInteractable(buttons, false);
            ShowPreparationHUD(false);
            UIAudioManager.instance.QueueSound(UIClipType.uiHide);
            // Placement status is hidden only when coming from Preparation, and the camera button
            // only when coming from Commence; other earlier states leave both as they were.
            if(fsm.LastState == States.Preparation)
            {
                ShowPlacementStatus(false);
            }
            if(fsm.LastState == States.Commence)
            {
                ShowCameraButton(false);
            }
        }

        void FloorScan_Enter()
        {
            ShowPreparationHUD(false);
            ShowCameraButton(false);
            ShowPlacementStatus(false);
        }

        IEnumerator Preparation_Enter()
        {
            // When returning from Placement, the placement controls animate out for half a second
            // before the preparation elements appear.
            if(fsm.LastState == States.Placement)
            {
                animator.SetTrigger("hidePlacement");
                yield return new WaitForSeconds(0.5f);
            }
            
            ShowPlacementStatus(true);
            ShowPreparationHUD(true);
            ShowCameraButton(true);
            UIAudioManager.instance.QueueSound(UIClipType.uiShow);
            // The buttons become interactable only after this second half-second wait, so they
            // stay disabled while the show animation plays.
            yield return new WaitForSeconds(0.5f);
            if(firstSession)
            {
                defensesButtonAnimator.SetTrigger("flash");
                firstSession = false;
            }
            Utilities.MakeButtonsInteractable(buttons, true);
        }
        
        IEnumerator Selection_Enter()
        {
            Utilities.MakeButtonsInteractable(buttons, false);
            ShowPreparationHUD(false);
            ShowCameraButton(false);
            ShowPlacementStatus(false);
            // Touch detection turns on only after the hide animations, so a tap made while they
            // play is not treated as a background tap.
            yield return new WaitForSeconds(0.5f);
            ActivateBackgroundTouchDetection(true);
        }

        void Selection_Exit()
        {
            // However Selection is left, the background catcher is turned off again.
            ActivateBackgroundTouchDetection(false);
        }

        void WallScan_Enter()
        {
            ActivateBackgroundTouchDetection(false);
        }

        void Placement_Enter()
        {
            // When coming from Commence or Preparation, the preparation HUD, the camera button and
            // button interactivity are taken down first. From any other state only the placement
            // trigger fires.
            if(fsm.LastState == States.Commence || fsm.LastState == States.Preparation)
            {
                Utilities.MakeButtonsInteractable(buttons, false);
                ShowPreparationHUD(false);
                ShowCameraButton(false);
                if(fsm.LastState == States.Preparation)
                {
                    ShowPlacementStatus(false);
                }
            }
            animator.SetTrigger("showPlacement");
        }
        
        IEnumerator Commence_Enter()
        {
            // Coming from Placement animates the placement controls out; coming from Preparation
            // hides the placement status instead.
            if(fsm.LastState == States.Placement)
            {
                animator.SetTrigger("hidePlacement");
            }
            if(fsm.LastState == States.Preparation)
            {
                ShowPlacementStatus(false);
            }
            ShowPreparationHUD(true);
            ShowCameraButton(true);
            // Resetting the opposite trigger first stops a commenceButtonHide left queued by an
            // earlier exit from firing after this show. Commence_Exit does the same in reverse.
            animator.ResetTrigger("commenceButtonHide");
            animator.SetTrigger("commenceButtonShow");
            yield return new WaitForSeconds(0.6f);
            // Only the menu button is passed here, so the defenses button keeps whatever
            // interactivity the earlier states left it with.
            Utilities.MakeButtonsInteractable(menuButton, true);
        }

        void Commence_Exit()
        {
            animator.ResetTrigger("commenceButtonShow");
            animator.SetTrigger("commenceButtonHide");
        }

        void Purge_Enter()
        {
            ShowPreparationHUD(false);
            ShowPurgeHUD();
        }

        void Purge_Update()
        {
            // The timer counts only while the overlay is visible, and ShowPurgeHUD resets it to
            // zero. For example, if the overlay hides at 5 s and a tap at 8 s brings it back, it
            // stays up until about 13 s.
            if(purgeHUDVisible)
            {
                purgeHUDTimer += Time.deltaTime;
                if(purgeHUDTimer >= 5f)
                {
                    HidePurgeHUD();
                }
            }
        }

        void Purge_Exit()
        {
            // Leaving Purge hides the overlay with touch detection off, so background taps stop
            // when the purge state ends.
            HidePurgeHUD(false);
        }

        void Camera_Enter()
        {
            // The panel is looked up on every entry and kept, so CompletePurge can force it shut
            // later.
            cameraPanel = FindObjectOfType<CameraPanel>();
            cameraPanel.ShowCamera();
            UIAudioManager.instance.QueueSound(UIClipType.cameraOpen);
            // These checks read the game manager's state, not LastState. Only in the Preparation
            // phase are the preparation HUD and camera button hidden, and the placement status is
            // hidden too unless the game is ready for a purge.
            if(GameManager.instance.gameState == GameManager.States.Preparation)
            {
                ShowPreparationHUD(false);
                ShowCameraButton(false);
                if(!GameManager.instance.ReadyForPurge())
                {
                    ShowPlacementStatus(false);
                }
            }
            if(GameManager.instance.gameState == GameManager.States.Purge)
            {
                // Nothing here for now...
            }
        }

        private void Camera_Exit()
        {
            UIAudioManager.instance.QueueSound(UIClipType.cameraClose);
        }

        public void HideHUD()
        {
            fsm.ChangeState(States.Hidden);
        }

        public void FloorScanHUD()
        {
            fsm.ChangeState(States.FloorScan);
        }
        
        public void PreparationHUD()
        {
            fsm.ChangeState(States.Preparation);
        }

        public void SelectionHUD()
        {
            fsm.ChangeState(States.Selection);
        }

        public void PlacementHUD()
        {
            fsm.ChangeState(States.Placement);
        }

        public void WallScanHUD()
        {
            fsm.ChangeState(States.WallScan);
        }

        public void CommenceHUD()
        {
            fsm.ChangeState(States.Commence);
        }

        public void PurgeHUD()
        {
            fsm.ChangeState(States.Purge);
        }

        public void HidePurgeHUD(bool activateTouchDetection = true)
        {
            // The guard stops repeated calls from firing the hide triggers again, but touch
            // detection is set on every call. By default it turns on, so a tap can bring the
            // overlay back.
            if(purgeHUDVisible)
            {
                ShowPurgeHUDAnimation(false);
                ShowCameraButton(false);
                purgeHUDVisible = false;
            }
        
            ActivateBackgroundTouchDetection(activateTouchDetection);
        }
        
        public void CompletePurge(bool activateTouchDetection = true)
        {
            // Close the camera first
            if(fsm.State == States.Camera)
            {
                // cameraPanel is set only in Camera_Enter, which must have run for the state to be
                // Camera.
                cameraPanel.ForceHide();
            }
            // Then hide the purge HUD
            HidePurgeHUD(activateTouchDetection);
        }

        public void ShowPurgeHUD()
        {
            if(purgeHUDVisible == false)
            {
                ShowPurgeHUDAnimation(true);
                ShowCameraButton(true);
                purgeHUDTimer = 0f;
                // While the overlay is up, background taps are off; they come back when
                // HidePurgeHUD runs.
                ActivateBackgroundTouchDetection(false);
                purgeHUDVisible = true;
            }
        }

        public void CameraButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            fsm.ChangeState(States.Camera);
        }

        public void CloseCamera()
        {
            // Picks the HUD state that matches the game phase. In Preparation, being ready for a
            // purge chooses Commence over Preparation. Any phase not listed here hides the HUD.
            switch(GameManager.instance.gameState)
            {
                case GameManager.States.Placement:
                    fsm.ChangeState(States.Placement);
                    break;
                case GameManager.States.Preparation:
                    if(GameManager.instance.ReadyForPurge())
                    {
                        fsm.ChangeState(States.Commence);
                    }
                    else
                    {
                        fsm.ChangeState(States.Preparation);
                    }
                    break;
                case GameManager.States.Purge:
                    fsm.ChangeState(States.Purge);
                    break;
                case GameManager.States.WallScan:
                    fsm.ChangeState(States.WallScan);
                    break;
                default:
                    fsm.ChangeState(States.Hidden);
                    break;
            }
        }

        public void MenuButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            GameManager.instance.EnterMenuMode();
        }

        public void ExitButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            GameManager.instance.ExitGameInitialize();
        }

        public void DefensesButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            GameManager.instance.EnterSelectionMode();
        }

        public void PlacementConfirmedButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            GameManager.instance.ConfirmItemPlacement();
        }

        public void PlacementCancelledButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.clearObject);
            GameManager.instance.CancelItemPlacement();
        }

        public void CommenceButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            GameManager.instance.PurgeConfirmation();
        }

        public void SetPurgeSurvivedNumber(int number)
        {
            string text = number.ToString();
            // The singular is used only for exactly 1: 1 gives "1 PURGE", while 0 and 2 give "0
            // PURGES" and "2 PURGES".
            if(number == 1)
            {
                text += " PURGE";
            }
            else
            {
                text += " PURGES";
            }
            purgeSurvivedText.text = text;
        }

        public void SetPurgeNightNumber(int number)
        {
            currentPurgeText.text = "ATTACK " + number.ToString();
        }
        
        public void SetDefensePlacementStatus(int placed, int needed)
        {
            // For example, 3 placed out of 5 needed shows "3/5 OBJECTS PLACED".
            statusText.text = placed + "/" + needed + " OBJECTS PLACED";
        }
        
        public void UpdateTimerText(int timeRemaining)
        {
            // For example, 125 s gives 125/60 ≈ 2.08, floored to 2 minutes, and 125 − 120 leaves 5
            // seconds, shown as "2:05". A negative time shows "0:00". Minutes are capped at 99, so
            // 7000 s shows "99:59".
            int minutesRemaining = Mathf.Clamp(Mathf.FloorToInt(timeRemaining / 60f), 0, 99);
            int secondsRemaining = Mathf.Clamp(Mathf.RoundToInt(timeRemaining - (minutesRemaining*60)), 0, 60); // clamp to 60 and change to 59 to avoid 0:60 at end of countdown
            
            if(secondsRemaining == 60)
            {
                secondsRemaining = 59;
            }
            
            timerText.text = minutesRemaining + ":" + secondsRemaining.ToString("00");
        }

        public void OnPointerDown(PointerEventData e)
        {
            // Runs only while the background image is a raycast target. The Selection game phase
            // is checked first; during a purge a tap calls ShowPurgeHUD, which does nothing if the
            // overlay is already visible.
            if(backgroundTouch)
            {
                if(GameManager.instance.gameState == GameManager.States.Selection)
                {
                    GameManager.instance.EnterPreparationMode();
                }
                else if(fsm.State == States.Purge)
                {
                    ShowPurgeHUD();
                }   
            }
        }

        void ActivateBackgroundTouchDetection(bool activate)
        {
            backgroundTouch = activate;
            // The flag, the image's visibility and its raycast target always change together.
            backgroundImage.enabled = activate;
            backgroundImage.raycastTarget = activate;
        }

        void ShowCameraButton(bool show)
        {
            if(show)
            {
                // Each show or hide helper resets the opposite trigger before setting its own, so
                // only the latest request stays queued in the animator when calls come in quick
                // succession.
                animator.ResetTrigger("cameraButtonHide");
                animator.SetTrigger("cameraButtonShow");
                // The camera button's interactivity follows its animation and is separate from the
                // buttons list.
                cameraButton.interactable = true;
            }
            else
            {
                animator.ResetTrigger("cameraButtonShow");
                animator.SetTrigger("cameraButtonHide");
                cameraButton.interactable = false;
            }
        }

        void ShowPurgeHUDAnimation(bool show)
        {
            if(show)
            {
                animator.ResetTrigger("hidePurgeHUD");
                animator.SetTrigger("showPurgeHUD");
            }
            else
            {
                animator.ResetTrigger("showPurgeHUD");
                animator.SetTrigger("hidePurgeHUD");
            }
        }

        void ShowPreparationHUD(bool show)
        {
            if(show)
            {
                animator.ResetTrigger("hideHUD");
                animator.SetTrigger("showHUD");   
            }
            else
            {
                animator.ResetTrigger("showHUD");
                animator.SetTrigger("hideHUD");
            }
        }
        
        void ShowPlacementStatus(bool show)
        {
            if(show)
            {
                animator.ResetTrigger("placementStatusHide");
                animator.SetTrigger("placementStatusShow");
            }
            else
            {
                animator.ResetTrigger("placementStatusShow");
                animator.SetTrigger("placementStatusHide");
            }
        }
    }
}
