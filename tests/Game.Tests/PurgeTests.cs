// Jobs 9 to 11 and part of 18: purge night, surviving it, dying in it; through Startup into Main, as
// a purge that ends needs the music manager Startup hands on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LansaRen.ThePurgeAR;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Plays purge nights from a fresh launch through Startup into Main, then steps frame by frame,
    /// recording the timer, playing clips, each item's "attack" animator counter and the timed log
    /// lines. These are matched against GameManager's private event list, which Events reads by
    /// reflection. Save writes a record before launch as a previous run would, and Begin returns
    /// the time of the begin click so event times can be compared.
    /// </summary>
    public class PurgeTests
    {
        static string Text(Session s, string name) { return s.Get<Text>(name).text; }

        /// <summary>
        /// Returns the clip of the first playing AudioSource on the named object, or null when the
        /// object is missing or nothing plays.
        /// </summary>
        static string Playing(Session s, string name)
        {
            AudioSource source = s.Find(name)?.GetComponents<AudioSource>().FirstOrDefault(a => a.isPlaying);
            return source?.clip.name;
        }

        /// <summary>
        /// The latest show or hide trigger of the purge overlay, or null if neither has fired.
        /// </summary>
        static string Overlay(Session s)
        {
            return s.Get<Animator>("HUDPanel").history.LastOrDefault(h => h == "trigger showPurgeHUD" || h == "trigger hidePurgeHUD");
        }

        static int Damage(int item)
        {
            ActiveDefenseProperties p = (ActiveDefenseProperties)Assets.ItemSet.items[item].properties;
            return p.naturalDefensePoints - p.CurrentHealth();
        }

        /// <summary>Game times of the log lines containing text.</summary>
        static List<float> LogTimes(string text)
        {
            // Log lines start with "[time]", so the text between the first character and the first
            // ']' is parsed culture-independently: "[12.5] vibrate" gives 12.5.
            return EngineHost.Log.Where(l => l.Contains(text)).Select(l => float.Parse(l.Substring(1, l.IndexOf(']') - 1), CultureInfo.InvariantCulture)).ToList();
        }

        static List<PurgeEvent> Events()
        {
            // Reflection reads the private field off the current GameManager; the same list object
            // is returned, not a copy made here.
            return (List<PurgeEvent>)typeof(GameManager).GetField("currentPurgeEvents", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.instance);
        }

        /// <summary>Writes a save as an earlier run would have: purge reached and damage per item of the set.</summary>
        static void Save(int purge, params (int item, int damage)[] damage)
        {
            GameHistory.LoadGameData();
            GameHistory.SetCurrentPurge(purge);
            foreach (var (item, points) in damage) ((ActiveDefenseProperties)Assets.ItemSet.items[item].properties).DamageDefense(points);
            GameHistory.UpdateItemStats(Assets.ItemSet);
            GameHistory.SaveGameData();
        }

        /// <summary>From a fresh launch through Startup and HowTo into Main, floor scanned, items placed, the purge begun; returns its start time.</summary>
        static float Begin(Session s, params int[] items)
        {
            // The session was created with start: false, so EngineHost.Start runs here before the
            // walk through Startup.
            EngineHost.Start();
            s.ThroughStartupToMain();
            s.ScanFloor();
            s.Place(items);
            s.Do("click CommenceButton", "wait 0.7");
            // The start time is taken just before the click, so event times count from it.
            float t0 = Time.time;
            Assert.Equal("clicked BeginPurgeButton", s.Do("click BeginPurgeButton"));
            return t0;
        }

        static void WaitUntil(Session s, float time)
        {
            while (Time.time < time - 0.001f) s.Do("frame");
        }

        [Fact]
        public void PurgeNightAttacksOnTimeWithMusicFogSirensBreathingAndHeartbeat()
        {
            using Session s = new Session(start: false);
            // A first purge with items 0, 1 and 4 logs 5 adjusted attack points, and those points
            // are already taken from items 0 and 1 at the start. Sirens and fog start at once, and
            // purge music and the moving fog follow within a second. The overlay hides by 5.1 s,
            // and a tap brings it back.
            float t0 = Begin(s, 0, 1, 4);
            Assert.True(s.Logged("analytics: purge_night_started night=1"));
            Assert.True(s.Logged("IP for Purge: 1") && s.Logged("Adjusted AP: 5"));
            Assert.Equal(5, Damage(0) + Damage(1));
            Assert.Equal("ambient_purge_sirens", Playing(s, "AmbientSoundSystem"));
            Assert.True(s.Get<ParticleSystem>("FogParticles").isPlaying);
            float fogX = s.Get<RawImage>("FogImage1").uvRect.x;
            s.Do("wait 1");
            Assert.Equal("music_purge", Playing(s, "MusicManager"));
            Assert.NotEqual(fogX, s.Get<RawImage>("FogImage1").uvRect.x);
            Assert.Equal("trigger showPurgeHUD", Overlay(s));

            WaitUntil(s, t0 + 5.1f);
            Assert.Equal("trigger hidePurgeHUD", Overlay(s));
            Assert.Equal("pointer down on HUDPanel", s.Do("click HUDPanel"));
            Assert.Equal("trigger showPurgeHUD", Overlay(s));

            List<PurgeEvent> events = Events();
            Assert.NotEmpty(events);
            var seconds = new List<int>();
            var breathing = new List<float>();
            var heartbeat = new List<float>();
            var attacks = new List<(float time, DefenseItem item, int attack, string clip)>();
            float longestAttackSound = 0;
            while (Time.time < t0 + 59.9f)
            {
                // Each affected item's attack counter is recorded before the frame, so any item
                // whose counter changes during the frame is logged as one attack.
                var before = events.Select(e => e.itemAffected).Distinct().ToDictionary(i => i, i => i.GetComponentInChildren<Animator>().GetInteger("attack"));
                s.Do("frame");
                // Skips the first two characters of the timer, so "0:45" gives 45.
                int left = int.Parse(Text(s, "TimerText").Substring(2));
                // LastOrDefault(-1) returns -1 on the empty list, so each distinct second is added
                // once.
                if (seconds.LastOrDefault(-1) != left) seconds.Add(left);
                string human = Playing(s, "HumanSounds");
                if (human == "human_heavy_breathing") breathing.Add(Time.time - t0);
                if (human == "human_heartbeat") heartbeat.Add(Time.time - t0);
                foreach (DefenseItem item in before.Keys.Where(i => i.GetComponentInChildren<Animator>().GetInteger("attack") != before[i]))
                {
                    attacks.Add((Time.time - t0, item, item.GetComponentInChildren<Animator>().GetInteger("attack"), Playing(s, item.name)));
                }
                // Tracks how long the barricade's attack clip keeps playing after its latest
                // attack began.
                if (Playing(s, "Barricade(Clone)")?.StartsWith("barricade_attack_") == true)
                {
                    longestAttackSound = Math.Max(longestAttackSound, Time.time - t0 - attacks.Last(a => a.item.name == "Barricade(Clone)").time);
                }
            }
            // The seconds must count down one by one to zero without gaps or repeats.
            Assert.Equal(Enumerable.Range(0, seconds[0] + 1).Reverse(), seconds);
            Assert.Equal(events.Count, attacks.Count);
            for (int i = 0; i < events.Count; i++)
            {
                // Each attack happens within 0.1 s of its event, on the same item, with a counter
                // equal to that item's events so far. Barricade clips are numbered by that
                // counter.
                Assert.Equal(events[i].eventTime, attacks[i].time, 0.1f);
                Assert.Same(events[i].itemAffected, attacks[i].item);
                Assert.Equal(events.Take(i + 1).Count(e => e.itemAffected == attacks[i].item), attacks[i].attack);
                if (attacks[i].item.name == "Barricade(Clone)") Assert.Equal("barricade_attack_" + attacks[i].attack, attacks[i].clip);
            }
            Assert.InRange(longestAttackSound, 1.4f, 1.5f);
            List<float> vibrations = LogTimes("] vibrate");
            Assert.Equal(events.Count, vibrations.Count);
            // Each event produces one vibration at the start time plus its event time.
            for (int i = 0; i < events.Count; i++) Assert.Equal(t0 + events[i].eventTime, vibrations[i], 0.1f);
            // Every wave starting before 54 s brings breathing within 1.7 s. Breathing never
            // starts before the first attack, and the heartbeat begins between 55 and 58.6 s.
            foreach (var wave in events.GroupBy(e => e.waveIndex).Select(g => g.First().eventTime).Where(t => t < 54))
            {
                Assert.Contains(breathing, t => t >= wave && t < wave + 1.7f);
            }
            Assert.True(breathing.Min() >= events[0].eventTime);
            Assert.InRange(heartbeat.Min(), 55f, 58.6f);
        }

        [Fact]
        public void ASoundAskedForWhileTheLastFadesOutPlaysWhenTheFadeEnds()
        {
            using Session s = new Session(start: false);
            s.Do("scene Main", "frame");
            HumanSounds human = s.Get<HumanSounds>("HumanSounds");
            human.PlayHeavyBreathing(3f);
            s.Do("wait 0.5");
            // The second breathing request comes mid-fade; 1.2 s later it plays at full volume,
            // and the heartbeat requested later does the same.
            human.StopSounds();
            s.Do("wait 0.5");
            human.PlayHeavyBreathing(1f);
            s.Do("wait 1.2");
            Assert.Equal(("human_heavy_breathing", 1f), (Playing(s, "HumanSounds"), s.Get<AudioSource>("HumanSounds").volume));
            s.Do("wait 1.2");
            human.PlayHeartBeat(5.1f);
            s.Do("wait 1.5");
            Assert.Equal(("human_heartbeat", 1f), (Playing(s, "HumanSounds"), s.Get<AudioSource>("HumanSounds").volume));
        }

        [Fact]
        public void SurvivingSavesProgressAndNextPurgeShowsTheUnlockedClockInTheTray()
        {
            using Session s = new Session(start: false);
            float t0 = Begin(s, 0, 1, 4);
            // At exactly 60 s the state is still Purge; the survival screen, save and fog stop
            // follow within two frames.
            WaitUntil(s, t0 + 60f);
            Assert.Equal(GameManager.States.Purge, GameManager.instance.gameState);
            s.Do("frame", "frame");
            Assert.Equal("1 PURGE", Text(s, "SurvivedPurgeCountText"));
            Assert.Equal("trigger showSurvived", s.Get<Animator>("SurvivedPanel").history.Last());
            Assert.False(s.Get<ParticleSystem>("FogParticles").isPlaying);
            float fogX = s.Get<RawImage>("FogImage1").uvRect.x;
            GameHistory.LoadGameData();
            GameData saved = GameHistory.currentGameData;
            // Progress saves as purge 2, highest 1 and unlock index 5, and the saved item damage
            // matches the items' current damage.
            Assert.Equal((2, 1, 5), (saved.currentPurge, saved.highestSurvivedPurge, saved.unlockIndex));
            Assert.Equal(new[] { Damage(0), Damage(1) }, saved.itemData.Take(2).Select(d => d.itemDamage));
            Assert.Equal(5, Damage(0) + Damage(1));

            // The next purge keeps the three placed items, allows four objects and lasts 1:15. The
            // fog's uvRect stays where it stopped, and the unlock panel is shown.
            s.Do("click NextPurgeButton", "wait 1");
            Assert.Equal(GameManager.States.Preparation, GameManager.instance.gameState);
            Assert.Equal(fogX, s.Get<RawImage>("FogImage1").uvRect.x);
            Assert.Equal("trigger hideSurvived", s.Get<Animator>("SurvivedPanel").history.Last());
            Assert.Equal("trigger show", s.Get<Animator>("DefensesUnlockedPanel").history.Last());
            Assert.Equal(new[] { "ATTACK 2", "1 PURGE", "3/4 OBJECTS PLACED", "1:15" },
                new[] { Text(s, "CurrentPurgeText"), Text(s, "PurgeSurvivedText"), Text(s, "PlacementStatusText"), Text(s, "TimerText") });
            Assert.NotNull(s.Find("Barricade(Clone)"));
            Assert.NotNull(s.Find("GuardDog(Clone)"));
            Assert.NotNull(s.Find("LuckyPlant(Clone)"));

            // See Them Now opens the tray in Selection with the clock's entry centred near y =
            // 960, within a pixel. Its button is usable, and the unlock index is saved back to 0.
            s.Do("click SeeThemNowButton", "wait 2");
            Assert.Equal("trigger hide", s.Get<Animator>("DefensesUnlockedPanel").history.Last());
            Assert.Equal(GameManager.States.Selection, GameManager.instance.gameState);
            Assert.Equal(TraySlide.Shown, s.Find("DefenseTray").transform.position.x);
            GameObject clock = s.Find("DefenseItemPanel(Clone)[5]");
            Assert.Equal("icon_GrandfatherClock", clock.GetComponentInChildren<Image>().sprite.name);
            Assert.Equal(960f, clock.transform.position.y, 1f);
            Assert.True(clock.GetComponentInChildren<Button>().interactable);
            GameHistory.LoadGameData();
            Assert.Equal(0, GameHistory.currentGameData.unlockIndex);
        }

        [Fact]
        public void AnUnlockStillShownAtTheNextLaunchIsClosedWithTheOtherButton()
        {
            using Session s = new Session(start: false);
            // A saved unlock index of 5 makes the unlock panel reappear after the floor scan.
            // Closing it leaves the tray hidden and also clears the index.
            Save(2);
            GameHistory.UpdateUnlockIndex(5);
            GameHistory.SaveGameData();
            s.Do("scene Main", "wait 0.5");
            s.ScanFloor();
            Assert.Equal("trigger show", s.Get<Animator>("DefensesUnlockedPanel").history.Last());
            s.Do("click CloseDefensesUnlockedButton", "wait 1.1");
            Assert.Equal("trigger hide", s.Get<Animator>("DefensesUnlockedPanel").history.Last());
            Assert.Equal(GameManager.States.Preparation, GameManager.instance.gameState);
            Assert.True(s.Get<Button>("DefensesButton").interactable);
            Assert.Equal(TraySlide.Hidden, s.Find("DefenseTray").transform.position.x);
            GameHistory.LoadGameData();
            Assert.Equal(0, GameHistory.currentGameData.unlockIndex);
        }

        [Fact]
        public void ADeathblowEndsInTheDeathScreenAndStartsOverAtPurgeOne()
        {
            using Session s = new Session(start: false);
            // These are the same earlier damages that always produce a deathblow in the rule
            // tests. First throws if none is present.
            Save(2, (0, 8), (1, 6));
            float t0 = Begin(s, 0, 1, 4, 5);
            List<PurgeEvent> events = Events();
            PurgeEvent blow = events.First(e => e.deathblow);
            Animator model = blow.itemAffected.GetComponentInChildren<Animator>();
            int attack = model.GetInteger("attack");
            Assert.True(attack > 0);
            // By 2.9 s after the blow, the model's counter has risen by one while the state is
            // still Purge, and 0.3 s later it is Fail.
            WaitUntil(s, t0 + blow.eventTime + 2.9f);
            Assert.Equal(attack + 1, model.GetInteger("attack"));
            Assert.Equal(GameManager.States.Purge, GameManager.instance.gameState);
            s.Do("wait 0.3");
            Assert.Equal(GameManager.States.Fail, GameManager.instance.gameState);
            // The died screen reports attack 2, fog and placed items are gone, damage is cleared,
            // and the save is reset to purge 1 with no item data. Try Again shows the fresh-game
            // HUD.
            Assert.Equal("ATTACK 2", Text(s, "DiedAttackText"));
            Assert.Equal("trigger showDied", s.Get<Animator>("DiedPanel").history.Last());
            Assert.Equal("ui_died", Playing(s, "UIAudioManager"));
            Assert.False(s.Get<ParticleSystem>("FogParticles").isPlaying);
            Assert.Null(s.Find("Barricade(Clone)"));
            Assert.Null(s.Find("GrandfatherClock(Clone)"));
            Assert.Equal(0, Damage(0) + Damage(1));
            GameHistory.LoadGameData();
            Assert.Equal((1, 1), (GameHistory.currentGameData.currentPurge, GameHistory.currentGameData.highestSurvivedPurge));
            Assert.Empty(GameHistory.currentGameData.itemData);

            s.Do("click TryAgainButton", "wait 1.1");
            Assert.Equal("trigger hideDied", s.Get<Animator>("DiedPanel").history.Last());
            Assert.Equal(GameManager.States.Preparation, GameManager.instance.gameState);
            Assert.Equal(new[] { "ATTACK 1", "0 PURGES", "0/3 OBJECTS PLACED", "1:00" },
                new[] { Text(s, "CurrentPurgeText"), Text(s, "PurgeSurvivedText"), Text(s, "PlacementStatusText"), Text(s, "TimerText") });
        }

        [Fact]
        public void TheClockChimesOnlyAtItsTwentyTwoSecondRolls()
        {
            using Session s = new Session(start: false);
            UnityEngine.Random.InitState(4); // with this seed the clock's rolls at 22, 44 and 66 s give no, yes, yes
            Save(2);
            // Saving at purge 2 makes the clock, item 5, available to place. The loop runs to 67
            // s, past the third roll.
            float t0 = Begin(s, 0, 1, 4, 5);
            DefenseItem clock = s.Get<DefenseItem>("GrandfatherClock(Clone)");
            var chimes = new List<(float time, string clip)>();
            while (Time.time < t0 + 67f)
            {
                string before = Playing(s, "GrandfatherClock(Clone)");
                s.Do("frame");
                string now = Playing(s, "GrandfatherClock(Clone)");
                // A chime is recorded whenever a clip starts or changes on the clock, with its
                // time rounded to the second.
                if (now != null && now != before) chimes.Add((Time.time - t0, now));
            }
            Assert.False(s.Logged("MISSING ACTIVE ANIMATION SOUND"));
            // The clock's active counter reaches 2, one per chime.
            Assert.Equal(2, clock.GetComponentInChildren<Animator>().GetInteger("active"));
            Assert.Equal(new[] { (44f, "grandfather_clock_chime_1"), (66f, "grandfather_clock_chime_2") }, chimes.Select(c => ((float)Math.Round(c.time), c.clip)));
        }

        [Fact]
        public void LosingFocusLogsTheEngagementSeconds()
        {
            using Session s = new Session();
            // The engagement seconds count from focus on to focus off, about 3 s, not from the
            // start of the session.
            s.Do("wait 1", "focus on", "wait 3");
            s.Do("focus off");
            Assert.True(s.Logged("analytics: engagement_time seconds=3.03"));
        }
    }
}
