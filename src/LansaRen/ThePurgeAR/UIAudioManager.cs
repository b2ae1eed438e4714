/*
 * Plays short interface sounds from an assigned UIClipSet through one AudioSource, reached through
 * the static instance set in Awake. PlaySound cuts off whatever is playing and starts the matching
 * clip at once. QueueSound adds clips that CheckQueue, run from Update, plays one after another,
 * fading out the current sound first. FadeOut runs each frame while fading is set; when done it
 * stops the source and restores normalVolume so the next clip starts at full level. StopSound
 * fades the current clip if its type matches and drops queued clips of that type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LansaRen.ThePurgeAR
{
    [RequireComponent(typeof(AudioSource))]
    public class UIAudioManager : MonoBehaviour
    {
        public UIClipSet assignedClipSet;
        public UIClipType currentlyPlayingClipType;

        /// <summary>
        /// Holds the last manager to wake; a later one replaces it, and OnDestroy sets it back to
        /// null.
        /// </summary>
        private static UIAudioManager _instance;
        public static UIAudioManager instance
        {
            get
            {
                return _instance;
            }
        }

        AudioSource audioSource;

        private float normalVolume;

        private bool fading;
        private float fadeTime;
        private float fadeTimer;

        private UIClip currentClip;
        private List<UIClip> clipQueue = new List<UIClip>();

        public bool isPlaying { get { return audioSource.isPlaying; } }

        /// <summary>
        /// Read on every lookup, so assignedClipSet must be assigned before any sound is played or
        /// queued.
        /// </summary>
        List<UIClip> clipSet
        {
            get
            {
                return assignedClipSet.clipSet;
            }
        }

        void Awake()
        {
            _instance = this;

            audioSource = GetComponent<AudioSource>();
            audioSource.playOnAwake = false;

            normalVolume = audioSource.volume;
        }

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            FadeOut();

            CheckQueue();
        }

        void OnDestroy()
        {
            _instance = null;
        }

        public void PlaySound(UIClipType clipType)
        {
            // Any running fade is cancelled here so FadeOut cannot lower the new clip's volume.
            audioSource.Stop();
            fading = false;
            fadeTimer = 0.0f;

            // The first clip of the requested type wins; CheckQueue also plays queued clips by
            // type, so later duplicates in the set are never reached.
            UIClip clip = clipSet.Find(x => x.clipType == clipType);

            if (clip != null)
            {
                audioSource.clip = clip.clip;
                audioSource.loop = clip.looping;
                audioSource.volume = normalVolume;

                currentClip = clip;
                currentlyPlayingClipType = clipType;

                audioSource.Play();
            }
            else
            {
                Debug.Log("UI CLIP REQUESTED, NOT FOUND.");
            }
        }

        public void StopSound(UIClipType clipType)
        {
            // Only the clip last started through PlaySound is faded, and a fade already running is
            // left to finish.
            if (currentClip != null && currentClip.clipType == clipType)
            {
                if (!fading)
                {
                    FadeCurrentClip(0.5f);
                }
            }

            // Walks backwards so RemoveAt does not shift entries still to be checked.
            for (int i = clipQueue.Count; i > 0; i--)
            {
                if (clipQueue[i - 1].clipType == clipType)
                {
                    clipQueue.RemoveAt(i - 1);
                }
            }
        }   

        public void QueueSound(UIClipType clipType)
        {            
            // Unknown types are dropped without a log message, unlike PlaySound.
            UIClip clip = clipSet.Find(x => x.clipType == clipType);

            if (clip != null)
            {
                clipQueue.Add(clip);
            }
        }

        /// <summary>
        /// Takes at most one step per frame: wait for a running fade, fade out whatever is playing
        /// over 0.5 seconds, or play the head of the queue; a looping clip is therefore faded
        /// rather than waited for.
        /// </summary>
        void CheckQueue()
        {
            if (clipQueue.Count <= 0)
            {
                return;
            }

            if (fading)
            {
                return;
            }

            if (audioSource.isPlaying)
            {
                FadeCurrentClip(0.5f);
                return;
            }

            PlaySound(clipQueue[0].clipType);
            clipQueue.RemoveAt(0);
        }

        void FadeCurrentClip(float _fadeTime)
        {
            fadeTime = _fadeTime;
            fadeTimer = 0;
            fading = true;
        }
        void FadeOut()
        {
            if (!fading)
            {
                return;
            }

            fadeTimer += Time.deltaTime;

            // Linear fade: with normalVolume 1 and fadeTime 0.5, the volume is 0.5 after 0.25
            // seconds.
            float newVolume = Mathf.Clamp01( (1 - (fadeTimer / fadeTime)) * normalVolume);

            audioSource.volume = newVolume;

            if (fadeTimer >= fadeTime)
            {
                audioSource.Stop();
                // Volume is restored right after stopping so the next PlaySound is not silent.
                audioSource.volume = normalVolume;
                fading = false;
            }
        }
    }
}
