using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace LansaRen.ThePurgeAR
{
    /// <summary>
    /// Player work paper for accessing defense animations, sounds, touch vector.
    /// Defenses will override with their own classes that contain further properties and functions if necessary.
    /// </summary>
    public class DefenseProperties : ScriptableObject
    {
        public string displayName;
        public string description;

        public Sprite icon;

        // Purge battle at which this item unlocks.
        public int unlockPurge;

        // sets up natural orientation based on wall or floor placement
        public DefenseLocation location;
        public Vector3 placementOffset;

        // Scaling / Rotation allowed by location.
        public bool allowRotation => location == DefenseLocation.floor;
        public bool allowScaling => true;
        [ShowIf("allowRotation", true)]
        public float rotationIconScale = 1f;

        //animations and sounds - ie. a clocktower chiming a tune at regular intervals regardless of whether it's a usable battle defense
        public bool randomActiveAnimations;

        public bool interactiveActiveAnimations;

        // Loops the active animation for the whole Purge.
        public bool purgeActiveAnimationLoop;

        public AudioClip idleAudioLoop;

        public List<AudioClip> randomSounds = new List<AudioClip>();

        public List<AudioClip> activeAudioClips = new List<AudioClip>();


    }
}
