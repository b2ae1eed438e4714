/*
 * Plays one background music clip at a time on the required AudioSource and cross-fades between
 * clips. StartMusic either swaps the clip at once or stores the request in nextMusic and starts a
 * fade-out. Update calls CheckFade every frame. CheckFade lowers the volume, then stops the
 * source, loads the pending clip and fades it back in. The state field and nextMusic carry a
 * pending change from one frame to the next. normalVolume, read in Awake, is the level every fade
 * aims for.
 */
using UnityEngine;

namespace LansaRen.ThePurgeAR
{
    [RequireComponent(typeof(AudioSource))]
    public class MusicManager : MonoBehaviour
    {
        public enum AudioState
        {
            idle,
            playing,
            fadingOut,
            fadingIn
        }

        /// <summary>
        /// Only the two fading states make CheckFade do any work; a clip started directly by
        /// StartMusic sets the state to playing, so the next clip change fades.
        /// </summary>
        AudioState state;
        AudioSource audioSource;

        private MusicClip currentMusic;
        private MusicClip nextMusic;

        /// <summary>
        /// Volume set on the AudioSource before any fade changes it; fades and direct starts both
        /// return to this level.
        /// </summary>
        private float normalVolume;

        /// <summary>
        /// Length in seconds of each half of a transition, so a clip change takes 0.5 out plus 0.5
        /// in.
        /// </summary>
        private float fadeTime = 0.5f;
        private float fadeTimer;

        void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            audioSource.playOnAwake = false;

            normalVolume = audioSource.volume;

            state = AudioState.idle;
        }

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            CheckFade();
        }

        public void StartMusic(MusicClip music, bool immediateStart = false)
        {
            if (music == null || music.clip == null)
            {
                Debug.LogError("Command sent to start a music clip that is not set correctly.");
            }

            nextMusic = music;

            // When idle or forced, the new clip replaces the old one at once at full normalVolume,
            // with no fade.
            if (immediateStart || state == AudioState.idle)
            {
                audioSource.Stop();

                currentMusic = nextMusic;
                audioSource.clip = currentMusic.clip;
                audioSource.volume = normalVolume;
                audioSource.loop = currentMusic.looping;

                audioSource.Play();
                state = AudioState.playing;
            }
            else
            {
                // Otherwise the clip waits in nextMusic and CheckFade loads it when the fade-out
                // ends; a second call during the fade replaces the pending clip and restarts the
                // timer.
                state = AudioState.fadingOut;
                fadeTimer = 0;
            }
        }

        public void FadeOutMusic()
        {
            // A null nextMusic makes the fade end in the idle state instead of starting another
            // clip.
            nextMusic = null;
            state = AudioState.fadingOut;
            fadeTimer = 0;
        }

        public void PersistToNextScene()
        {
            // Unparenting comes first because DontDestroyOnLoad only keeps root objects alive
            // across scene loads.
            transform.parent = null;
            DontDestroyOnLoad(gameObject);
        }

        void CheckFade()
        {
            if (state == AudioState.idle || state == AudioState.playing)
            {
                return;
            }

            fadeTimer += Time.deltaTime;

            float newVolume;

            if (state == AudioState.fadingOut)
            {
                // Linear ramp: with normalVolume 0.8, a fade 0.25 seconds into 0.5 gives (1 - 0.5)
                // * 0.8 = 0.4; Clamp01 keeps it at 0 once the timer overshoots.
                newVolume = Mathf.Clamp01((1 - (fadeTimer / fadeTime)) * normalVolume);
            }
            else
            {
                newVolume = Mathf.Clamp01((fadeTimer / fadeTime) * normalVolume);
            }

            audioSource.volume = newVolume;


            // Once the timer passes fadeTime the transition half ends and the timer resets for the
            // next half.
            if (fadeTimer >= fadeTime)
            {
                fadeTimer = 0.0f;

                if (state == AudioState.fadingOut)
                {
                    audioSource.Stop();

                    if (nextMusic != null)
                    {
                        currentMusic = nextMusic;
                        nextMusic = null;
                        audioSource.clip = currentMusic.clip;
                        // Starts silent so the fadingIn branch ramps it up from 0 on the following
                        // frames.
                        audioSource.volume = 0;
                        audioSource.loop = currentMusic.looping;

                        state = AudioState.fadingIn;

                        audioSource.Play();
                    }
                    else
                    {
                        state = AudioState.idle;
                    }
                }
                else if (state == AudioState.fadingIn)
                {
                    state = AudioState.playing;
                }
            }
        }
    }
}
