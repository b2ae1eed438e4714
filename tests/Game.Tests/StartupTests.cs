// Jobs 1 to 3, 18 (app open) and 26 to 28: the Startup and HowTo scenes driven through the Player's commands.
using System.IO;
using LansaRen.ThePurgeAR;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the Startup and HowTo scenes through Session commands on temporary data folders. The
    /// tests cover the storage and camera permission pop-ups, scene changes with their timing, the
    /// Startup context menus that edit the save and preferences, tune-in image caching, orientation
    /// layouts, and platform- or model-specific objects. Several tests reuse an earlier Session's
    /// DataPath to act as a later launch. Those earlier sessions are left undisposed, because
    /// Dispose deletes the folder.
    /// </summary>
    public class StartupTests
    {
        static string Scene() { return SceneManager.GetActiveScene().name; }

        [Fact]
        public void FirstLaunchAsksForStorageThenContinueOpensHowTo()
        {
            using Session s = new Session();
            // Logged as the engine starts in the Session constructor, before any command runs.
            Assert.True(s.Logged("analytics: app_open app_version=1.0"));
            s.Do("wait 0.1");
            Assert.Equal("STORAGE PERMISSIONS", s.Get<Text>("PopUpTitle").text);
            s.Do("click PopUpOkButton", "wait 0.1");
            Assert.True(s.Logged("permission android.permission.READ_EXTERNAL_STORAGE: granted"));
            string screen = s.Screen();
            Assert.Contains("LoadingImage: image purge_tunein_continuity_fallback", screen);
            Assert.Contains("MusicManager: playing music_startup_loop vol 1.00", screen);
            Assert.Contains("StartupCanvas: animator [trigger appear]", screen);
            s.Do("click ContinueButton");
            Assert.Contains("UIAudioManager: playing ui_buttonClick", s.Screen());
            // The switch to HowTo comes between 0.7 and 0.8 s after Continue.
            s.Do("wait 0.7");
            Assert.Equal("Startup", Scene());
            s.Do("wait 0.1");
            Assert.Equal("HowTo", Scene());
        }

        [Fact]
        public void DeniedStorageShowsTheToastAndQuits()
        {
            using Session s = new Session();
            // Denying before the pop-up is answered turns the OK into a refusal.
            s.Do("permissions deny", "wait 0.1", "click PopUpOkButton");
            Assert.True(s.Logged("toast: Please enable storage permissions to use this app."));
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void LaterLaunchSkipsThePopUpAndContextMenusEditTheSave()
        {
            Session first = new Session();
            first.Do("wait 0.1", "click PopUpOkButton", "wait 0.1");
            using Session s = new Session(first.DataPath);
            s.Do("wait 0.1");
            Assert.Null(s.Find("PopUpTitle"));
            Assert.Contains("StartupCanvas: animator [trigger appear]", s.Screen());
            // Setting the current purge to 3 also records 2 as the highest survived purge, as the
            // check below reads back from file.
            s.Do("send StartupCanvas SetCurrentPurge 3");
            // Clearing the in-memory copy forces LoadGameData to read the file.
            GameHistory.currentGameData = null;
            GameHistory.LoadGameData();
            Assert.Equal((3, 2), (GameHistory.currentGameData.currentPurge, GameHistory.currentGameData.highestSurvivedPurge));
            s.Do("send StartupCanvas DeleteGameSaves");
            Assert.False(File.Exists(s.DataPath + "/PurgeGameData.dat"));
            // Deleting the saves also resets the in-memory game to purge 1.
            Assert.Equal(1, GameHistory.currentGameData.currentPurge);
            // Set a key first so that its removal can be observed.
            PlayerPrefs.SetInt("HowTo", 1);
            s.Do("send StartupCanvas DeletePreferences");
            Assert.False(PlayerPrefs.HasKey("HowTo"));
        }

        [Fact]
        public void LaterLaunchAfterTheHowToGoesToMainAskingForTheCameraFirst()
        {
            Session first = new Session();
            // Stops before the camera OK, so the next launch still has to ask for the camera.
            first.Do("wait 0.1", "click PopUpOkButton", "wait 0.5", "click ContinueButton", "wait 1.4", "click HowToExitButton", "wait 0.3");
            using Session s = new Session(first.DataPath);
            s.Do("wait 0.1", "click ContinueButton", "wait 0.1");
            Assert.Equal("CAMERA PERMISSIONS", s.Get<Text>("PopUpTitle").text);
            s.Do("click PopUpOkButton", "wait 0.8");
            Assert.Equal("Main", Scene());
        }

        [Fact]
        public void TuneInFallsBackToTheBundledImageAndCachesIt()
        {
            using Session s = new Session();
            s.Do("frame", "click PopUpOkButton", "frame");
            Assert.True(s.Logged("Couldn't grab tune-in image from internet, using fallback"));
            Assert.True(DynamicTuneIn.ready);
            Texture2D texture = DynamicTuneIn.texture;
            Assert.Same(texture, s.Get<Image>("LoadingImage").sprite.texture);
            // The temporary loader object is gone once the image is set.
            Assert.Null(s.Find("DynamicTuneIn Image Loader"));
            Texture2D again = null;
            // A second Load hands back the cached texture through the callback without creating
            // another loader.
            DynamicTuneIn.Load(t => again = t);
            Assert.Same(texture, again);
            Assert.Null(s.Find("DynamicTuneIn Image Loader"));
        }

        [Fact]
        public void HowToExitAsksForTheCameraOnceThenMainActivates()
        {
            using Session s = new Session(start: false);
            s.Do("scene HowTo", "wait 0.4");
            Assert.Contains("HowTo: animator [trigger show]", s.Screen());
            // At 0.4 s the exit button is not interactable yet; by 0.5 s it is.
            Assert.Equal("button not interactable", s.Do("click HowToExitButton"));
            Assert.Equal("clicked HowToExitButton", s.Do("wait 0.1", "click HowToExitButton"));
            s.Do("wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt("HowTo"));
            Assert.Contains("trigger hide", s.Screen());
            Assert.Equal("CAMERA PERMISSIONS", s.Get<Text>("PopUpTitle").text);
            // The scene stays HowTo until the camera pop-up is confirmed.
            Assert.Equal("HowTo", Scene());
            s.Do("click PopUpOkButton");
            Assert.Equal("Main", Scene());
            Assert.True(s.Logged("permission android.permission.CAMERA: granted"));

            using Session again = new Session(s.DataPath, start: false);
            again.Do("scene HowTo", "wait 0.6", "click HowToExitButton", "wait 1");
            Assert.Equal("Main", Scene());
        }

        [Fact]
        public void TurningThePhoneShowsTheOtherCanvasWithTheSamePageOpen()
        {
            using Session s = new Session(start: false);
            s.Do("scene HowTo", "frame", "click HowToNextButton");
            Assert.NotNull(s.Find("PortraitLayout"));
            s.Do("orientation LandscapeLeft");
            Assert.Null(s.Find("PortraitLayout"));
            // The open page moves under the landscape layout, and page 1 stays absent.
            Assert.Equal(s.Find("LandscapeLayout").transform, s.Find("HowToPage2").transform.parent);
            Assert.Null(s.Find("HowToPage1"));
        }

        [Fact]
        public void PlatformAndPhoneModelSwitchStartupObjects()
        {
            using (Session s = new Session())
            {
                // With the default Session, Android-only objects and the model badge are present
                // and the desktop-only object is not.
                Assert.Equal((true, false, true), (s.Find("AndroidOnly") != null, s.Find("DesktopOnly") != null, s.Find("ModelBadge") != null));
            }
            using (Session tablet = new Session(model: "Acme Tablet 10"))
            {
                Assert.Null(tablet.Find("ModelBadge"));
            }
        }
    }
}
