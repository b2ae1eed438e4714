/*
 * Runs the dialog that asks the player to begin a purge. ShowPurgeConfirmation moves the state
 * machine between Active and Hidden, and each state fires a show or hide animator trigger. The two
 * buttons play a click and then tell the game manager either to begin or that the player is not
 * ready. SetNumberOfPurges fills the count label with a singular or plural word.
 */
using UnityEngine;
using UnityEngine.UI;
using MonsterLove.StateMachine;

namespace LansaRen.ThePurgeAR
{
    public class PurgeConfirmationPanel : MonoBehaviour
    {
        public enum States
        {
            Init,
            Active,
            Hidden
        }

        StateMachine<States> fsm;

        public Animator animator;
        public Text purgeCountTextField;

        void Awake()
        {
            fsm = StateMachine<States>.Initialize(this);
        }
        
        void Start()
        {
            
        }
        
        void Update()
        {
            
        }

        void Init_Enter()
        {
            
        }

        void Active_Enter()
        {
            animator.SetTrigger("showPurgeConfirmation");
        }

        void Hidden_Enter()
        {
            // Hiding directly after Init fires no trigger, so no exit animation plays before the
            // dialog has been shown.
            if(fsm.LastState != States.Init)
            {
                animator.SetTrigger("hidePurgeConfirmation");
            }
        }

        public void BeginPurgeButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            GameManager.instance.BeginPurge();
        }

        public void NotYetButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            GameManager.instance.NotReadyForPurge();
        }

        public void ShowPurgeConfirmation(bool show)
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

        public void SetNumberOfPurges(int number)
        {
            string text = number.ToString();
            // For example, 1 gives "1 PURGE" and 4 gives "4 PURGES".
            if(number == 1)
            {
                text += " PURGE";
            }
            else
            {
                text += " PURGES";
            }
            purgeCountTextField.text = text;
        }
    }
}
