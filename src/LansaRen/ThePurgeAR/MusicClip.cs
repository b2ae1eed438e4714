/*
 * Asset that pairs one music AudioClip with whether MusicManager loops it.
 */
using UnityEngine;

namespace LansaRen.ThePurgeAR
{
    [CreateAssetMenu(fileName = "NewMusicClip", menuName = "Audio Item/New Music Clip")]
    public class MusicClip : ScriptableObject
    {
        public AudioClip clip;
        public bool looping;
    }
}
