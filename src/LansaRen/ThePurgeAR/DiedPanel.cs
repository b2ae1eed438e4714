/*
 * Runs the death screen. ShowDiedPanel writes the attack number into the label (3 becomes "ATTACK
 * 3") and enters Active, which fires showDied; HideDiedPanel fires hideDied. No state is entered
 * at startup, so neither trigger fires until one of these methods is called. Try again asks the
 * game manager to go to the next purge.
 */
using UnityEngine;
using UnityEngine.UI;
using MonsterLove.StateMachine;

namespace LansaRen.ThePurgeAR
{
    public class DiedPanel : MonoBehaviour
    {
        public enum States
        {
            Init,
            Active,
            Hidden
        }

        StateMachine<States> fsm;

        public Animator animator;
        public Text purgeNightCounterTextField;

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

        void Active_Enter()
        {
            Debug.Log("Death screen activated.");
            animator.SetTrigger("showDied");
        }

        void Hidden_Enter()
        {
            animator.SetTrigger("hideDied");
        }

        public void ShowDiedPanel(int purgeNumber)
        {
            Debug.Log("Death screen called.");
            purgeNightCounterTextField.text = "ATTACK " + purgeNumber.ToString();
            fsm.ChangeState(States.Active);
        }

        public void HideDiedPanel()
        {
            fsm.ChangeState(States.Hidden);
        }

        public void TryAgainButton()
        {
            GameManager.instance.GoToNextPurge();
        }
    }
}
