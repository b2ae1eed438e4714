/*
 * Test harness that drives the first DefenseItem found in the scene through a purge one attack at
 * a time from UI buttons and shows the attack index in a text field. Start initializes the item
 * and begins the purge. AdvanceAttack steps it and flags the last of numAttacks. ResetAttack
 * repairs the item and starts over.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.ThePurgeAR
{
    public class AnimationTester : MonoBehaviour
    {
        public Text statusTextField;

        DefenseItem testedItem;

        int index;
        public int numAttacks = 4;

        void Awake()
        {
            // With several DefenseItems in the scene, which one is found is not defined.
            testedItem = FindObjectOfType<DefenseItem>();
        }

        // Use this for initialization
        void Start()
        {
            if (testedItem == null)
            {
                Debug.LogError("NO TEST ITEM ASSIGNED!");
                statusTextField.text = "NO TEST ITEM FOUND";
            }
            else
            {

                testedItem.TestInit();
                testedItem.BeginPurge();

                statusTextField.text = "CURRENT INDEX: " + 0;
            }
        }

        public void AdvanceAttack()
        {
            // The flag is true on the press made while index equals numAttacks-1, so with 4
            // attacks the fourth press passes true.
            testedItem.NextEvent(index == numAttacks - 1);
            index++;

            statusTextField.text = "CURRENT INDEX: " + index;
        }

        public void ResetAttack()
        {
            // Items without ActiveDefenseProperties cannot be repaired, so the reset does nothing
            // for them.
            if (!(testedItem.properties is ActiveDefenseProperties))
            {
                return;
            }

            ActiveDefenseProperties hurtableItem = (ActiveDefenseProperties)testedItem.properties;

            hurtableItem.RepairDefense();
            testedItem.TestResetAnimations();
            testedItem.BeginPurge();

            index = 0;

            statusTextField.text = "CURRENT INDEX: " + index;
           
        }
    }
}
