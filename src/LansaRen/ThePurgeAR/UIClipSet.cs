/*
 * Asset listing the UIClip entries that UIAudioManager searches by type; earlier entries win.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LansaRen.ThePurgeAR
{
    [CreateAssetMenu(fileName = "NewUIClipSet", menuName = "Audio Set/New UI Clip Set")]
    public class UIClipSet : ScriptableObject
    {
        public List<UIClip> clipSet = new List<UIClip>();
    }
}
