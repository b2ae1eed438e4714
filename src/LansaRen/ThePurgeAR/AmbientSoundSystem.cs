/*
 * Plays ambient purge sounds on a pool of audio sources, driven by a MonsterLove state machine.
 * Entering Active fills the pending clip list and starts the sirens clip on a random source. Each
 * Active frame then waits until GameManager's purge time passes a randomly spaced checkpoint,
 * rolls whether to play, finds an idle source and plays a random pending clip on it. The
 * checkpoint is shared state: Init sets it and each check moves it forward. Stop fades every
 * source out, and Restart returns to Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MonsterLove.StateMachine;

namespace LansaRen.ThePurgeAR
{
    public class AmbientSoundSystem : MonoBehaviour
    {

        public enum States
        {
            Init,
            Active,
            Pause,
            Stop
        }

        StateMachine<States> fsm;



        public AmbientClipSet clipSet;
        public AmbientClip purgeSirensClip;        
        /// <summary>
        /// Purge time, in GameManager's PurgeTimeElapsed units, at which the next play roll
        /// happens.
        /// </summary>
        float nextTimeCheck;
        public List<AudioSource> audioSources = new List<AudioSource>();
        public float baseTimeCheckInterval = 10f;
        public float deltaTimeCheckInterval = 5f;

        List<AmbientClip> unplayedClips = new List<AmbientClip>();

        void Awake()
        {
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

            nextTimeCheck = DetermineTimeCheck();
        }

        
        void Active_Enter()
        {
            RefreshUnplayedClips();
            PlayStartingClip();
        }


        void Active_Update()
        {
            CheckSoundStarts();
        }


        void Stop_Enter()
        {
            foreach (var source in audioSources)
            {
                StartCoroutine(FadeSource(source));
            }
        }
        

        public void Activate()
        {
            fsm.ChangeState(States.Active);
        }

        public void Pause()
        {
            
        }

        public void Stop()
        {
            fsm.ChangeState(States.Stop);
        }
        public void Restart()
        {
            fsm.ChangeState(States.Init);
        }

        void PlayStartingClip()
        {
            var sourceIndex = Random.Range(0, audioSources.Count);
            audioSources[sourceIndex].clip = purgeSirensClip.clip;
            audioSources[sourceIndex].volume = purgeSirensClip.volume;
            audioSources[sourceIndex].Play();

        }

        void CheckSoundStarts()
        {
            if (nextTimeCheck > GameManager.instance.PurgeTimeElapsed)
            {
                return;
            }
            // The range is -1.5 to 1, so only the top 1 of 2.5 yields a sound: about a 40% chance
            // per check.
            bool soundPlays = Random.Range(-1.5f, 1f) > 0;
            // The next checkpoint is set whether or not a sound plays, so a lost roll waits a full
            // interval.
            nextTimeCheck = DetermineTimeCheck();
            if (!soundPlays)
            {
                return;
            }


            // Scans every source once, starting at a random index and wrapping; e.g. with 4
            // sources starting at 2 it tries 2, 3, 0, 1 and keeps the first idle one.
            var sourceIndex = Random.Range(0, audioSources.Count);
            AudioSource source = null;
            bool checkingForOpenSource = true;
            int counter = 0;
            while (checkingForOpenSource)
            {

                if (!audioSources[sourceIndex].isPlaying)
                {
                    source = audioSources[sourceIndex];
                    checkingForOpenSource = false;
                }
                sourceIndex++;
                if (sourceIndex >= audioSources.Count)
                {
                    sourceIndex = 0;
                }
                counter++;
                if (counter >= audioSources.Count)
                    checkingForOpenSource = false;
            }
            // When all sources are busy this check is skipped, not retried.
            if (source == null) return;

            if (unplayedClips.Count == 0)
                RefreshUnplayedClips();
            var clip = unplayedClips[Random.Range(0, unplayedClips.Count)];
            unplayedClips.Remove(clip);

            source.clip = clip.clip;
            source.volume = clip.volume;
            source.Play();

        }

        float DetermineTimeCheck()
        {
            // With the defaults 10 and 5, a check at elapsed 30 schedules the next one between 35
            // and 45.
            return GameManager.instance.PurgeTimeElapsed + baseTimeCheckInterval + Random.Range(-1f, 1f) * deltaTimeCheckInterval;
        }


        /// <summary>
        /// Refills the pending list with every clip in the set.
        /// </summary>
        void RefreshUnplayedClips()
        {
            unplayedClips.Clear();
            foreach(var clip in clipSet.clipSet)
            {
                unplayedClips.Add(clip);
            }
        }

        IEnumerator FadeSource (AudioSource source)
        {
            var fadeTime = 1f;
            var startingVolume = source.volume;
            float timer = 0f;
            // Over the one-second fade the Lerp reaches exactly 0 once timer reaches fadeTime,
            // which ends the loop.
            while (source.volume > 0)
            {
                timer += Time.deltaTime;
                source.volume = Mathf.Lerp(startingVolume, 0f, timer / fadeTime);
                yield return null;
            }
            source.Stop();
            // Leaves the stopped source at full volume; each clip sets its own volume when played.
            source.volume = 1f;
        }
    }


}
