// Job 19: music from Startup into Main with its cross-fade; interface sounds played, queued and stopped.
using System.Collections.Generic;
using System.Linq;
using LansaRen.ThePurgeAR;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Follows the music manager from Startup through HowTo into Main, sampling its clip and volume
    /// once per frame across the cross-fade. A second test drives UIAudioManager through send
    /// commands and direct calls and checks the timing of its fades. Both use an in-process
    /// Session, so the assertions read live component state between commands.
    /// </summary>
    public class SoundTests
    {
        [Fact]
        public void StartupMusicPersistsAndCrossFadesIntoPreparation()
        {
            using Session s = new Session();
            // Granting storage first lets Startup bring up its MusicManager.
            s.Do("wait 0.1", "click PopUpOkButton", "wait 0.1");
            MusicManager music = s.Get<MusicManager>("MusicManager");
            s.Do("click ContinueButton", "wait 0.8");
            Assert.Equal("HowTo", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The same instance after the scene change shows it was carried over rather than
            // recreated.
            Assert.Same(music, s.Get<MusicManager>("MusicManager"));
            AudioSource source = music.GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            s.Do("wait 0.6", "click HowToExitButton", "wait 0.3", "click PopUpOkButton");
            var heard = new List<(string clip, float volume)>();
            for (int i = 0; i < 75; i++)
            {
                s.Do("frame");
                heard.Add((source.clip.name, source.volume));
            }
            Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Each clip has about 15 frames below full volume, one group for the fade-out and one
            // for the fade-in; the last sample must be the new clip at full volume.
            Assert.InRange(heard.Count(h => h.clip == "music_startup_loop" && h.volume < 1), 14, 16);
            Assert.InRange(heard.Count(h => h.clip == "music_preparation" && h.volume < 1), 14, 16);
            Assert.Equal(("music_preparation", 1f), heard.Last());
        }

        [Fact]
        public void QueuedSoundsFadeOutTheOneBeforeAndStopSoundFadesItsClip()
        {
            using Session s = new Session();
            AudioSource source = s.Get<AudioSource>("UIAudioManager");
            s.Do("send UIAudioManager QueueSound scanning", "frame");
            Assert.Equal("ui_scanning", source.clip.name);
            s.Do("send UIAudioManager QueueSound alert", "wait 0.25");
            // A quarter second after queueing, the old clip is still playing at half volume,
            // rounded to one decimal; by 0.6 s the queued clip has taken over at full volume.
            Assert.Equal(("ui_scanning", 0.5f), (source.clip.name, (float)System.Math.Round(source.volume, 1)));
            s.Do("wait 0.35");
            Assert.Equal(("ui_alert", 1f), (source.clip.name, source.volume));
            s.Do("send UIAudioManager PlaySound scanning", "send UIAudioManager StopSound scanning", "wait 0.25");
            Assert.Equal(("ui_scanning", 0.5f), (source.clip.name, (float)System.Math.Round(source.volume, 1)));
            s.Do("wait 0.3");
            Assert.False(source.isPlaying);
            // Direct calls skip the command layer. A queued sound that is stopped straight away
            // must not be playing 0.1 s later.
            UIAudioManager.instance.QueueSound(UIClipType.alert);
            UIAudioManager.instance.StopSound(UIClipType.alert);
            s.Do("wait 0.1");
            Assert.False(source.isPlaying);
        }
    }
}
