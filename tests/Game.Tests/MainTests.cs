// Jobs 4 to 8 and 16 to 18: the Main scene driven through the Player's commands.
using System.Linq;
using LansaRen.ThePurgeAR;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the Main scene through Session commands (scene loads, clicks, waits, simulated AR
    /// planes, phone poses, touches, light and acceleration readings) and checks the resulting UI
    /// text, game state, object positions and log lines. Each test builds its own Session in a
    /// using declaration, so it is disposed when the test method ends. Commands run in the order
    /// given. Pop-ups must be answered before the steps behind them take effect, and the waits
    /// after clicks give fades, tray slides and placements time to finish before anything is read.
    /// </summary>
    public class MainTests
    {
        /// <summary>
        /// Reads the string a named Text component currently shows, so assertions compare exactly
        /// what is on screen, rich-text colour tags included.
        /// </summary>
        static string Text(Session s, string name) { return s.Get<Text>(name).text; }

        /// <summary>Main on a fresh data folder; through Startup when analytics are wanted (it persists from there).</summary>
        static Session LoadMainOnFreshData(bool viaStartup = false)
        {
            // The flag is passed straight to the Session constructor; the tests that assert on
            // analytics log lines pass true.
            Session s = new Session(start: viaStartup);
            // The half-second wait after loading gives Main's start-up time to open its first
            // pop-up before a test reads it.
            s.Do("scene Main", "wait 0.5");
            return s;
        }

        /// <summary>Opens the tray and chooses its K-th item (set order); ends in Placement or WallScan.</summary>
        static void Choose(Session s, int k)
        {
            // The index is pasted into an indexed object name, so k = 2 clicks
            // "DefenseItemButton[2]". Each 0.6 s wait lets the tray slide open, or lets the chosen
            // item appear, before the caller inspects the scene.
            s.Do("click DefensesButton", "wait 0.6", "click DefenseItemButton[" + k + "]", "wait 0.6");
        }

        /// <summary>
        /// The expected percentages equal the summed products of each plane command's last two
        /// numbers, divided by 15: 2·2 = 4 gives 4/15 ≈ 27%, and adding 3·2.5 = 7.5 gives 11.5/15 ≈
        /// 77%. The third plane pushes the total past 100%, and the four-second wait lets the
        /// completion text and the HUD's fresh-game values appear.
        /// </summary>
        [Fact]
        public void FirstLaunchScansTheFloorIntoPreparation()
        {
            using Session s = LoadMainOnFreshData(viaStartup: true);
            Assert.Equal("SCAN YOUR FLOOR", Text(s, "PopUpTitle"));
            // The 1.1 s wait lets the pop-up fade out before planes are fed in; "frame" advances
            // one frame so the status text is refreshed from the new plane.
            s.Do("click PopUpOkButton", "wait 1.1", "plane f1 floor 0 0 1.7 2 2", "frame");
            Assert.Contains("<color=#FF7D02>27%</color> SCAN COMPLETE", Text(s, "RoomScanStatusText"));
            s.Do("plane f2 floor 0 0 5 3 2.5", "frame");
            Assert.Contains("<color=#77F602>77%</color>", Text(s, "RoomScanStatusText"));
            s.Do("plane f3 floor 3 0 2 2 2", "wait 4");
            Assert.Equal("ROOM SCAN COMPLETE", Text(s, "RoomScanStatusText"));
            Assert.Equal(new[] { "0/3 OBJECTS PLACED", "ATTACK 1", "0 PURGES", "1:00" },
                new[] { Text(s, "PlacementStatusText"), Text(s, "CurrentPurgeText"), Text(s, "PurgeSurvivedText"), Text(s, "TimerText") });
            // The ground shadow ends up parented to f2, the plane whose last two numbers give the
            // biggest product of the three.
            Assert.Equal(s.Find("ARPlane f2").transform, s.Find("GroundShadowPlane").transform.parent);
            Assert.Null(s.Find("PlanePlacementMarker(Clone)"));
            Assert.True(s.Logged("analytics: floor_scan_complete floor_scan_time="));
        }

        /// <summary>
        /// A plane that arrives while the scan pop-up is still open is not counted, so the status
        /// text stays empty. Once OK is clicked, the same 4·5 plane reads 133% (20/15) at 2.9 s and
        /// is complete by 3.2 s. The logged scan time of 3.0 is therefore measured from the click,
        /// not from the plane's arrival four seconds earlier.
        /// </summary>
        [Fact]
        public void FloorScanStartsOnlyOnceTheScanPopUpIsAnswered()
        {
            using Session s = LoadMainOnFreshData(viaStartup: true);
            s.Do("plane f0 floor 0 0 1.7 4 5", "wait 4");
            Assert.Equal(("SCAN YOUR FLOOR", ""), (Text(s, "PopUpTitle"), Text(s, "RoomScanStatusText")));
            s.Do("click PopUpOkButton", "wait 2.9");
            Assert.Contains("133%", Text(s, "RoomScanStatusText"));
            s.Do("wait 0.3");
            Assert.Equal("ROOM SCAN COMPLETE", Text(s, "RoomScanStatusText"));
            s.Do("wait 1");
            Assert.True(s.Logged("analytics: floor_scan_complete floor_scan_time=3.0"));
        }

        /// <summary>
        /// The load inside LoadMainOnFreshData counts as a launch, so loading Main a second time
        /// greets with WELCOME BACK. Its button reads NEXT and leads on to the floor-scan pop-up.
        /// </summary>
        [Fact]
        public void LaterLaunchWelcomesBackFirst()
        {
            using Session s = LoadMainOnFreshData();
            s.Do("scene Main", "wait 0.5");
            Assert.Equal("WELCOME BACK", Text(s, "PopUpTitle"));
            Assert.Equal("NEXT", s.Find("PopUpOkButton").GetComponentInChildren<Text>().text);
            s.Do("click PopUpOkButton", "frame");
            Assert.Equal("SCAN YOUR FLOOR", Text(s, "PopUpTitle"));
        }

        [Fact]
        public void TrayShowsLocksDamageAndClearsAll()
        {
            using Session s = new Session(start: false);
            // Loading first gives GameHistory a current record for the setters to change. Saving
            // last writes purge 2 and item 0's six points of damage to the data folder before Main
            // loads and reads them.
            GameHistory.LoadGameData();
            GameHistory.SetCurrentPurge(2);
            ((ActiveDefenseProperties)Assets.ItemSet.items[0].properties).DamageDefense(6);
            GameHistory.UpdateItemStats(Assets.ItemSet);
            GameHistory.SaveGameData();
            s.Do("scene Main", "wait 0.5");
            s.ScanFloor();
            s.Place(1);
            s.Do("click DefensesButton", "wait 0.6");
            // Expected badge sprite for each of the eight tray entries in set order; null means
            // the entry's StatusIconPanel is inactive.
            string[] badges = { "damage_max", "damage_none", "damage_none", null, null, null, "damage_none", "lock" };
            for (int k = 0; k < 8; k++)
            {
                GameObject entry = s.Find("DefenseItemPanel(Clone)[" + k + "]");
                // The badge counts only when its panel is active, so an entry with a hidden panel
                // yields null and matches a null expectation.
                Image badge = entry.transform.Find("StatusIconPanel").gameObject.activeSelf ? entry.transform.Find("StatusIconPanel/StatusIcon").GetComponent<Image>() : null;
                Assert.Equal(badges[k], badge?.sprite.name);
                // Only entry 1, already placed, and entry 7, locked, have a button that cannot be
                // clicked.
                Assert.Equal(k != 1 && k != 7, entry.GetComponentInChildren<Button>().interactable);
            }
            // The icon of the placed entry is dimmed to a quarter alpha; the third argument is the
            // comparison precision in decimal places.
            Assert.Equal(0.25f, s.Get<DefenseItemPanel>("DefenseItemPanel(Clone)[1]").itemIcon.color.a, 3);
            // Purge 2 allows four objects where a fresh game allows three, so one placed item
            // reads 1/4 and the text goes on to ask for more.
            Assert.StartsWith("1/4 OBJECTS PLACED\n<size=25><color=#FF0>ADD MORE", Text(s, "TrayStatusText"));
            s.Do("click ClearAllButton", "wait 0.1");
            Assert.Equal("ARE YOU SURE?", Text(s, "PopUpTitle"));
            s.Do("click PopUpOkButton", "wait 0.1");
            Assert.Null(s.Find("GuardDog(Clone)"));
            Assert.Equal("0/4 OBJECTS PLACED", Text(s, "PlacementStatusText"));
            // EngineHost.Exceptions must stay empty, so Clear All and the tray rebuild ran without
            // any recorded exception.
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>
        /// Ticked stops the UI audio source first, so a playing scroll clip afterwards can only
        /// come from the command just run.
        /// </summary>
        [Fact]
        public void TrayScrollsWithSoundAndBackgroundTapClosesIt()
        {
            using Session s = LoadMainOnFreshData();
            s.ScanFloor();
            AudioSource ui = s.Get<AudioSource>("UIAudioManager");
            bool Ticked(string line) { ui.Stop(); s.Do(line); return ui.isPlaying && ui.clip.name == "ui_scrollTray"; }
            s.Do("click DefensesButton", "wait 0.6");
            Assert.Equal("ui_defenseTrayOpen", ui.clip.name);
            // Scrolling to 0.996 and then 0.992 plays no tick, while 0.988 and 0.938 each play
            // ui_scrollTray.
            Assert.Equal(new[] { false, false, true, true }, new[] { "0.996", "0.992", "0.988", "0.938" }.Select(y => Ticked("scroll DefenseTray " + y)));
            // Do returns what received the input; here a tap outside the tray lands on the HUD
            // panel, which closes the tray.
            Assert.Equal("pointer down on HUDPanel", s.Do("click HUDPanel"));
            s.Do("wait 0.6");
            Assert.False(Ticked("scroll DefenseTray 0.5"));
            Assert.Equal(GameManager.States.Preparation, GameManager.instance.gameState);
            // With the tray closed, scrolling no longer ticks, the game stays in Preparation and
            // the first item button is disabled.
            Assert.False(s.Get<Button>("DefenseItemButton").interactable);
        }

        /// <summary>
        /// The item first appears 1.668 m ahead on the floor (y = 0), and a 200-pixel drag moves it
        /// sideways while it stays on the floor. The two-finger gesture turns the line between the
        /// fingers from horizontal, (400, 0), to (400, 400), which is the 45° turn expected. The
        /// model scale is then expected at 1.2.
        /// </summary>
        [Fact]
        public void FloorItemMovesTurnsScalesAndIsPlaced()
        {
            using Session s = LoadMainOnFreshData();
            s.ScanFloor();
            Choose(s, 0);
            Transform item = s.Find("Barricade(Clone)").transform;
            Assert.Equal(1.668f, item.position.z, 2);
            Assert.Equal(0f, item.position.y, 3);
            s.Do("touch 540 960 began", "touch 740 960 moved", "touch 740 960 ended");
            Assert.True(item.position.x > 0.2f);
            Assert.Equal(0f, item.position.y, 3);
            Quaternion before = item.rotation;
            s.Do("touch2 340 960 740 960 began", "touch2 340 760 740 1160 moved", "touch2 340 760 740 1160 ended");
            Assert.Equal(45f, Quaternion.Angle(before, item.rotation), 1);
            Assert.Equal(1.2f, item.Find("Model").localScale.x, 3);
            // Confirming takes the count to 1/3 and dims that item's icon in the tray.
            s.Do("click PlacementConfirmButton", "wait 1.6");
            Assert.Equal("1/3 OBJECTS PLACED", Text(s, "PlacementStatusText"));
            Assert.Equal(0.25f, s.Get<DefenseItemPanel>("DefenseItemPanel(Clone)").itemIcon.color.a, 3);
        }

        /// <summary>
        /// The wall plane is ahead of the phone, yet the floor item lands on the floor at (2, 0,
        /// 1), below and in front of a phone posed at x = 2, rather than on the wall.
        /// </summary>
        [Fact]
        public void FloorItemChosenFacingAWallLandsOnTheFloorInFrontOfThePhone()
        {
            using Session s = LoadMainOnFreshData();
            s.ScanFloor();
            s.Do("plane w1 wall 2 1 3 4 3", "pose 2 1.4 0 0 0");
            Choose(s, 0);
            Assert.True((s.Find("Barricade(Clone)").transform.position - new Vector3(2, 0, 1)).magnitude < 0.001f);
        }

        /// <summary>
        /// Touching the placed item at screen centre reselects it and puts the game back into
        /// Placement; Cancel then deletes it rather than restoring it, so the count returns to 0/3.
        /// </summary>
        [Fact]
        public void APlacedItemIsSelectedAgainAndCancelRemovesIt()
        {
            using Session s = LoadMainOnFreshData();
            s.ScanFloor();
            s.Place(4);
            s.Do("touch 540 960 began", "wait 0.1");
            Assert.Equal(GameManager.States.Placement, GameManager.instance.gameState);
            s.Do("click PlacementCancelButton", "wait 1.1");
            Assert.Null(s.Find("LuckyPlant(Clone)"));
            Assert.Equal("0/3 OBJECTS PLACED", Text(s, "PlacementStatusText"));
        }

        /// <summary>
        /// After the phone is pitched by −10 and the finger moves low on the screen, the touch ray
        /// misses the item's plane. The item keeps its position, and the miss is written to the
        /// log.
        /// </summary>
        [Fact]
        public void AFingerOffTheItemsPlaneLeavesItWhereItIs()
        {
            using Session s = LoadMainOnFreshData();
            s.ScanFloor();
            Choose(s, 0);
            Vector3 start = s.Find("Barricade(Clone)").transform.position;
            s.Do("touch 540 960 began", "pose 0 1.4 0 -10 0", "touch 540 1500 moved");
            Assert.Equal(start, s.Find("Barricade(Clone)").transform.position);
            Assert.True(s.Logged("User touching screen not intersecting with plane."));
        }

        /// <summary>
        /// Item 2 needs a wall, so choosing it opens the wall-scan pop-up and prompts instead of
        /// placing it. With the phone at (0, 1.4, 0) looking ahead, a centre tap puts the bell
        /// where that line meets the wall plane 3 m away, at (0, 1.4, 3). Its forward vector points
        /// back toward the phone (dot with back &gt; 0.99).
        /// </summary>
        [Fact]
        public void WallItemIsPlacedOnAScannedWallFacingThePhone()
        {
            using Session s = LoadMainOnFreshData(viaStartup: true);
            s.ScanFloor();
            Choose(s, 2);
            Assert.Equal("SCAN A WALL", Text(s, "PopUpTitle"));
            s.Do("click PopUpOkButton", "wait 1.1");
            Assert.Equal("GET CLOSE TO A WALL THAT IS NOT BLANK", Text(s, "RoomScanStatusText"));
            s.Do("plane w1 wall 0 1.2 3 3 2.5", "frame");
            Assert.Equal("TAP TO PLACE THIS ITEM", Text(s, "RoomScanStatusText"));
            s.Do("pose 0 1.4 0 0 0", "touch 540 960 began", "wait 0.6");
            Transform item = s.Find("AlarmBell(Clone)").transform;
            Assert.True((item.position - new Vector3(0, 1.4f, 3)).magnitude < 0.001f);
            Assert.True(Vector3.Dot(item.forward, Vector3.back) > 0.99f);
            Assert.Equal("WALL SCAN COMPLETE", Text(s, "RoomScanStatusText"));
            s.Do("click PlacementConfirmButton", "wait 1.6");
            Assert.Equal("1/3 OBJECTS PLACED", Text(s, "PlacementStatusText"));
            Assert.True(s.Logged("analytics: wall_scan_started") && s.Logged("analytics: wall_scan_complete wall_scan_time="));
        }

        /// <summary>
        /// The warning appears once 30 s pass without a wall after the pop-up is answered. Exiting
        /// the scan returns to Preparation. Choosing the wall item again goes straight to the
        /// status prompt without a second pop-up.
        /// </summary>
        [Fact]
        public void WallScanWarnsAfterThirtySecondsAndExitCancels()
        {
            using Session s = LoadMainOnFreshData();
            s.ScanFloor();
            Choose(s, 3);
            s.Do("click PopUpOkButton", "wait 30.1");
            Assert.Equal("CANNOT LOCATE WALL", Text(s, "PopUpTitle"));
            s.Do("click PopUpOkButton", "wait 1.1", "click ExitWallScanButton", "wait 0.6");
            Assert.Equal("SCAN CANCELLED", Text(s, "RoomScanStatusText"));
            Assert.Equal(GameManager.States.Preparation, GameManager.instance.gameState);
            Choose(s, 3);
            Assert.Null(s.Find("PopUpTitle"));
            Assert.Equal("GET CLOSE TO A WALL THAT IS NOT BLANK", Text(s, "RoomScanStatusText"));
        }

        /// <summary>
        /// Items 0, 4 and the wall item 3 fill three placements, yet confirming raises NOT SAFE
        /// ENOUGH asking for one more defence, so the wall item does not count toward that
        /// requirement.
        /// </summary>
        [Fact]
        public void TooFewActiveDefensesIsNotSafeEnough()
        {
            using Session s = LoadMainOnFreshData();
            s.ScanFloor();
            s.Place(0, 4);
            Choose(s, 3);
            s.Do("click PopUpOkButton", "wait 1.1", "plane w1 wall 0 1.2 3 3 2.5", "pose 0 1.4 0 0 0", "touch 540 960 began", "wait 0.6", "click PlacementConfirmButton", "wait 0.6");
            Assert.Equal("NOT SAFE ENOUGH", Text(s, "PopUpTitle"));
            Assert.Contains("You still need 1 more defenses", Text(s, "PopUpBody"));
        }

        /// <summary>
        /// Placing 0, 1 and 4 fires the commence button's show trigger. Not Yet hides the
        /// confirmation panel and leaves Preparation with the menu button usable again.
        /// </summary>
        [Fact]
        public void CommenceAsksToBeginAndNotYetReturns()
        {
            using Session s = LoadMainOnFreshData();
            s.ScanFloor();
            s.Place(0, 1, 4);
            Assert.Contains("trigger commenceButtonShow", s.Screen());
            s.Do("click CommenceButton", "frame");
            Assert.Equal("0 PURGES", Text(s, "PurgeCountText"));
            Assert.Contains("PurgeConfirmationPanel: animator [trigger showPurgeConfirmation]", s.Screen());
            s.Do("click NotYetButton", "wait 0.7");
            Assert.Contains("trigger hidePurgeConfirmation", s.Screen());
            Assert.Equal(GameManager.States.Preparation, GameManager.instance.gameState);
            Assert.True(s.Get<Button>("MenuButton").interactable);
        }

        /// <summary>
        /// A light level of 0.05 held for 4.1 s raises CAMERA BLOCKED. A fast movement during that
        /// pop-up does not replace it; its warning appears only after the first pop-up is
        /// dismissed. At 0.15 the light is no longer blocked but still triggers NOT ENOUGH LIGHT
        /// after 4.1 s.
        /// </summary>
        [Fact]
        public void ObserverWarnsOneAtATime()
        {
            using Session s = LoadMainOnFreshData();
            s.Do("click PopUpOkButton", "wait 1.1", "light 0.05", "wait 4.1");
            Assert.Equal("CAMERA BLOCKED", Text(s, "PopUpTitle"));
            s.Do("accel 2 0 0", "frame");
            Assert.Equal("CAMERA BLOCKED", Text(s, "PopUpTitle"));
            s.Do("light 0.15", "click PopUpOkButton", "frame");
            Assert.Equal("MOVEMENT TOO FAST", Text(s, "PopUpTitle"));
            s.Do("accel 0 -1 0", "click PopUpOkButton", "wait 4.1");
            Assert.Equal("NOT ENOUGH LIGHT", Text(s, "PopUpTitle"));
        }

        /// <summary>
        /// Moving plane f1 by 0.5 raises nothing, while a further jump to x = 2 raises TRACKING
        /// WARNING. Accepting the warning and then RE-CALIBRATE? starts a fresh floor scan.
        /// Removing a plane afterwards is written to the log.
        /// </summary>
        [Fact]
        public void TrackingJumpOffersRecalibration()
        {
            using Session s = LoadMainOnFreshData();
            s.Do("click PopUpOkButton", "wait 1.1", "plane f1 floor 0 0 1.7 2 2", "plane f1 floor 0.5 0 1.7 2 2");
            Assert.Null(s.Find("PopUpTitle"));
            s.Do("plane f1 floor 2 0 1.7 2 2");
            Assert.Equal("TRACKING WARNING", Text(s, "PopUpTitle"));
            s.Do("click PopUpOkButton", "frame");
            Assert.Equal("RE-CALIBRATE?", Text(s, "PopUpTitle"));
            s.Do("click PopUpOkButton", "wait 0.5");
            Assert.Equal("SCAN YOUR FLOOR", Text(s, "PopUpTitle"));
            s.Do("click PopUpOkButton", "wait 1.1", "plane f9 floor 0 0 1.7 2 2", "plane f9 remove");
            Assert.True(s.Logged("Plane Removed"));
        }
    }
}
