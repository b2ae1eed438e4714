/*
 * Inspector buttons, drawn by Odin's Button attribute, that open sample pop-ups through
 * PopUpMessage.Show so their layout can be checked without playing through the game. Every button
 * passes OkayClicked as the callback. TestMessageWithCancel differs from TestMessage only in
 * passing true as the last argument.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace LansaRen.ThePurgeAR
{
    public class PopUpTest : MonoBehaviour
    {
        [Button(ButtonSizes.Small)]
        void TestMessage()
        {
            PopUpMessage.Show("Message Title", "Hey guys! This is the lorem ipsum filler goodness text for the body of this pop up!", OkayClicked, false);
        }

        [Button(ButtonSizes.Small)]
        void TestMessageWithCancel()
        {
            PopUpMessage.Show("Message Title", "Hey guys! This is the lorem ipsum filler goodness text for the body of this pop up!", OkayClicked, true);
        }

        [Button(ButtonSizes.Small)]
        void WelcomeBackTest()
        {
            PopUpMessage.Show("WELCOME BACK", "We can't keep the placement of your defense objects between sessions. Your armory has stayed in the same condition, but you will need to re-place your defenses before you continue surviving upcoming Purges.", OkayClicked, false);
        }

        [Button(ButtonSizes.Small)]
        void CameraTest()
        {
            PopUpMessage.Show("WE NEED TO USE YOUR CAMERA", "In order to use Augmented Reality we need to access your camera. After pressing 'OK' we will ask you for permission and you need to select 'yes' in order to continue. We won't store any of this information.", OkayClicked, false);
        }

        /// <summary>
        /// Logs a message to confirm that the pop-up's callback ran.
        /// </summary>
        void OkayClicked()
        {
            Debug.Log("Pop Up Complete!");
        }
    }
}
