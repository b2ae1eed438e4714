/*
 * Runs the world-space controls for a defense item that is being placed. InitializeItemUI stores
 * the item and enters Init. Init scales the rotation image from the item's properties and moves on
 * to Place, whose per-frame update calls Billboard. The confirm and cancel handlers play a click
 * and write a log line. The debug text field is optional and becomes visible only when text is
 * pushed to it.
 */
using UnityEngine;
using MonsterLove.StateMachine;
using UnityEngine.UI;

namespace LansaRen.ThePurgeAR
{
    public class DefenseItemWorldUI : MonoBehaviour
    {
        public enum States
        {
            Init,
            Place,
            Confirm,
            Cancel
        }

        StateMachine<States> fsm;

        public Text debugTextField;
        public Image rotationImage;

        private DefenseItem defenseItem;

        void Awake()
        {
            // This binds the state methods by name, but no state is entered until InitializeItemUI
            // runs.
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
            SetRotationImageScale();
            
            fsm.ChangeState(States.Place);
        }

        void Place_Enter()
        {
            
        }
        
        void Place_Update()
        {
            Billboard();
        }

        public void InitializeItemUI(DefenseItem _item)
        {
            defenseItem = _item;
            
            fsm.ChangeState(States.Init);
        }

        public void ConfirmButton()
        {
            Debug.Log("CONFIRM BUTTON");
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
        }

        public void CancelButton()
        {
            Debug.Log("CANCEL BUTTON");
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
        }

        public void UpdateDebugText(string newText)
        {
            if(debugTextField != null)
            {
                debugTextField.gameObject.SetActive(true);
                debugTextField.text = newText;
            }
        }

        private void Billboard()
        {
        }

        private void SetRotationImageScale()
        {
            // Relies on defenseItem, which is set only by InitializeItemUI before Init is entered.
            // A rotationIconScale of 2 doubles the image on all three axes.
            rotationImage.transform.localScale = Vector3.one * defenseItem.properties.rotationIconScale;
        }
    }
}
