// Jobs 13 and 14: the game menu with its panels, calibration, and quitting to the title, through the Player.
using System.Linq;
using LansaRen.ThePurgeAR;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Checks the in-game menu, its panels, recalibration and quitting to the title, mostly by
    /// reading the trigger history of each panel's Animator. Prepared loads Main directly and scans
    /// the floor, while PreparedViaStartup walks the full route from Startup so that objects
    /// created there exist. ScenesLoaded counts scene-load log lines, so a test can show that a
    /// panel opened without loading a scene. PhotoTests imports these helpers with using static.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Returns the newest trigger recorded on the named Animator; LINQ Last throws if no
        /// trigger has been recorded yet.
        /// </summary>
        internal static string Last(Session s, string name) { return s.Get<Animator>(name).history.Last(); }

        /// <summary>Main started on its own, floor scanned, in preparation.</summary>
        internal static Session Prepared()
        {
            Session s = new Session(start: false);
            s.Do("scene Main", "wait 0.5");
            s.ScanFloor();
            return s;
        }

        /// <summary>As a person gets there: Startup, storage OK, Continue, how-to, camera OK, then the floor scan.</summary>
        internal static Session PreparedViaStartup()
        {
            Session s = new Session();
            s.ThroughStartupToMain();
            s.ScanFloor();
            return s;
        }

        /// <summary>
        /// Each scene load writes a log line containing "] scene: ", so the count rises by one per
        /// load.
        /// </summary>
        static int ScenesLoaded() { return UnityEngine.EngineHost.Log.Count(l => l.Contains("] scene: ")); }

        /// <summary>
        /// The About panel's two external links each ask LEAVING GAME first and, once OK is
        /// clicked, log the URL they open, in click order.
        /// </summary>
        [Fact]
        public void MenuOpensAboutCreditsAndHowToThenCloses()
        {
            using Session s = Prepared();
            s.Do("click MenuButton");
            Assert.Equal(GameManager.States.Menu, GameManager.instance.gameState);
            Assert.Equal("trigger showMenu", Last(s, "GameMenuPanel"));

            s.Do("click AboutButton");
            Assert.Equal("trigger show", Last(s, "AboutPanel"));
            Assert.True(s.Get<Button>("FullEpisodesButton").interactable); // the machine's clock is past the release date
            s.Do("click LearnMoreButton");
            Assert.Equal("LEAVING GAME", s.Get<Text>("PopUpTitle").text);
            s.Do("click PopUpOkButton", "wait 1.1", "click FullEpisodesButton");
            Assert.Equal("LEAVING GAME", s.Get<Text>("PopUpTitle").text);
            s.Do("click PopUpOkButton", "wait 1.1", "click AboutExitButton");
            // Each log line is cut from its "open" onward, so the time prefix is dropped before
            // comparing.
            Assert.Equal(new[] { "open url: http://www.broadcaster.example/show", "open url: http://www.broadcaster.example/show/episodes" },
                UnityEngine.EngineHost.Log.Where(l => l.Contains("open url:")).Select(l => l.Substring(l.IndexOf("open"))));
            Assert.Equal("trigger hide", Last(s, "AboutPanel"));

            s.Do("click CreditsButton");
            Assert.Equal("trigger show", Last(s, "CreditsPanel"));
            s.Do("click CreditsExitButton");
            Assert.Equal("trigger hide", Last(s, "CreditsPanel"));

            // Taking the scene count before How To and comparing it afterwards shows the How To
            // panel opens without loading a scene.
            int scenes = ScenesLoaded();
            s.Do("click HowToButton", "wait 0.5");
            Assert.Equal("trigger show", Last(s, "HowToPanel"));
            s.Do("click HowToExitButton", "wait 1");
            Assert.Equal("trigger hide", Last(s, "HowToPanel"));
            Assert.Equal(scenes, ScenesLoaded());

            s.Do("click CloseMenuButton");
            Assert.Equal(GameManager.States.Preparation, GameManager.instance.gameState);
            Assert.Equal("trigger hideMenu", Last(s, "GameMenuPanel"));
        }

        /// <summary>
        /// Confirming recalibration reloads Main. GameManager.instance is a new object afterwards,
        /// and it starts in RoomScan with the floor-scan pop-up.
        /// </summary>
        [Fact]
        public void CalibrateAsksThenReloadsMainWithANewFloorScan()
        {
            using Session s = Prepared();
            GameManager before = GameManager.instance;
            s.Do("click MenuButton", "click CalibrateButton");
            Assert.Equal("ARE YOU SURE?", s.Get<Text>("PopUpTitle").text);
            s.Do("click PopUpOkButton", "wait 1.1");
            Assert.NotSame(before, GameManager.instance);
            Assert.Equal(GameManager.States.RoomScan, GameManager.instance.gameState);
            Assert.Equal("SCAN YOUR FLOOR", s.Get<Text>("PopUpTitle").text); // not WELCOME BACK: HasLaunched was cleared
        }

        /// <summary>
        /// After 0.9 s the quit panel is shown and the swipe material's _Cutoff reads 0.006; No
        /// hides the panel and returns the cutoff to 1, leaving the scene on Main. Yes loads build
        /// index 0. Unity's == reports destroyed objects as null, so the two null checks show the
        /// music and analytics objects found earlier survived the load.
        /// </summary>
        [Fact]
        public void ExitAsksNoHidesYesReturnsToTheTitleKeepingMusicAndAnalytics()
        {
            using Session s = PreparedViaStartup();
            MusicManager music = Object.FindObjectOfType<MusicManager>();
            Analytics analytics = Object.FindObjectOfType<Analytics>();
            Material swipe = s.Get<Image>("QuitSwipe").material;
            s.Do("click HUDExitButton", "wait 0.9");
            Assert.Equal(("trigger show", 0.006f), (Last(s, "QuitConfirmationPanel"), swipe.GetFloat("_Cutoff")));
            s.Do("click NoQuitButton", "wait 0.9");
            Assert.Equal(("trigger hide", 1f), (Last(s, "QuitConfirmationPanel"), swipe.GetFloat("_Cutoff")));
            Assert.Equal("Main", SceneManager.GetActiveScene().name);

            s.Do("click HUDExitButton", "click YesQuitButton", "wait 0.5");
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Assert.False(music == null);
            Assert.False(analytics == null);
            Assert.Contains("MusicManager: playing music_startup_loop", s.Screen());
        }
    }
}
