/*
 * Runs the notice that announces newly unlocked defenses, building on PaintSwipePanel. Awake fills
 * the inherited animator and swipe-material fields and sets up the state machine, and Start enters
 * an empty Init state. ShowDefensesUnlockedPanel switches between Active and Hidden, and each
 * state fires its own animator trigger. Both buttons hide the panel and report to the game
 * manager: one cancels, and the other asks to see the unlocked items.
 */
using UnityEngine;
using MonsterLove.StateMachine;

namespace LansaRen.ThePurgeAR
{
    public class DefensesUnlockedPanel : PaintSwipePanel
    {
        public enum States
        {
            Init,
            Active,
            Hidden
        }

        StateMachine<States> fsm;
        
        void Awake()
        {
            paintSwipePanelAnimator = GetComponent<Animator>();
            // The base class's swipe coroutine writes _Cutoff to this material, so it has to be
            // set before StartSwipe or HideSwipe is called.
            paintSwipeMaterial = paintSwipe.material;
            fsm = StateMachine<States>.Initialize(this);
        }

        void Start()
        {
            fsm.ChangeState(States.Init);
        }

        void Init_Enter()
        {
            
        }
        
        void Active_Enter()
        {
            paintSwipePanelAnimator.SetTrigger("show");
        }

        void Hidden_Enter()
        {
            paintSwipePanelAnimator.SetTrigger("hide");
        }

        public void ShowDefensesUnlockedPanel(bool show)
        {
            if(show)
            {
                fsm.ChangeState(States.Active);
            }
            else
            {
                fsm.ChangeState(States.Hidden);
            }
        }

        public void ExitDefensesUnlockedPanelButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            ShowDefensesUnlockedPanel(false);

            GameManager.instance.CancelShowingDefensesUnlocked();
        }

        public void SeeThemNowButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            GameManager.instance.ShowUnlockedDefenses();

            ShowDefensesUnlockedPanel(false);
        }
    }
}
