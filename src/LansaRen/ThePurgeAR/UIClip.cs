/*
 * Interface sound asset: the AudioClip, whether it loops, and the type UIAudioManager matches.
 */
using UnityEngine;

namespace LansaRen.ThePurgeAR
{
    [CreateAssetMenu(fileName = "NewUIClip", menuName = "Audio Item/New UI Clip")]
    public class UIClip : ScriptableObject
    {
        public AudioClip clip;
        public bool looping;
        public UIClipType clipType;
    } 
}
