/*
 * Shows and hides the credits screen by firing show and hide triggers on the Animator on the same
 * GameObject. Awake fetches that Animator, so it must run before either public method is called.
 */
using UnityEngine;

namespace LansaRen.ThePurgeAR
{
    public class CreditsPanel : MonoBehaviour
    {
        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }
        
        void Start()
        {
            
        }
        
        void Update()
        {
            
        }
        
        public void ShowCreditsScreen()
        {
            animator.SetTrigger("show");
        }

        public void ExitButton()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            animator.SetTrigger("hide");
        }
    }
}
