// Job 12: progress and item damage kept from one run of the Player to the next on one data folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LansaRen.ThePurgeAR;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Runs the built Player as a separate process three times on one temporary data folder,
    /// checking that a survived purge and item damage outlast a process restart. Player sends a
    /// command script on standard input and returns everything printed, and Shown and Badges pick
    /// values out of that text with regexes. Each run depends on the save left by the run before
    /// it. Between the second and third runs, an in-process Session rewrites the save through
    /// GameHistory to show that renaming a saved item drops the saved damage.
    /// </summary>
    public class RestartTests
    {
        /// <summary>
        /// Same steps as Session.ThroughStartupToMain, written as one newline-separated script for
        /// a separate process.
        /// </summary>
        const string ToMain = "wait 0.1\nclick PopUpOkButton\nwait 0.5\nclick ContinueButton\nwait 1.4\nclick HowToExitButton\nwait 0.3\nclick PopUpOkButton\nwait 0.5\n";
        /// <summary>
        /// Steps for a later launch: it skips the storage pop-up and how-to exit that ToMain
        /// clicks, and keeps Continue and the camera OK.
        /// </summary>
        const string BackToMain = "wait 0.6\nclick ContinueButton\nwait 1.4\nclick PopUpOkButton\nwait 0.1\n";
        /// <summary>
        /// Same steps as Session.ScanFloor; it leaves the game in preparation, ready for placing
        /// items.
        /// </summary>
        const string ScanFloor = "click PopUpOkButton\nwait 1.1\nplane f1 floor 0 0 1.7 4 4\nwait 3.5\n";

        /// <summary>Runs the built Player as its own process on the data folder; returns what it printed.</summary>
        static string Player(string data, string commands)
        {
            // Redirecting both streams requires UseShellExecute to be false.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(data);
            using Process player = Process.Start(start);
            // The trailing quit ends the Player after the script, and closing stdin marks the end
            // of input.
            player.StandardInput.Write(commands + "quit\n");
            player.StandardInput.Close();
            // Reading all output before waiting avoids a stall when the Player fills the output
            // pipe while the test is still waiting for it to exit.
            string output = player.StandardOutput.ReadToEnd();
            // A Player that does not exit within 60 seconds fails the test instead of hanging it.
            Assert.True(player.WaitForExit(60000));
            return output;
        }

        /// <summary>
        /// Returns the quoted text after the first "&gt; name: " in the output, for example 1:15
        /// from &gt; TimerText: "1:15", or an empty string if nothing matches.
        /// </summary>
        static string Shown(string output, string name)
        {
            return Regex.Match(output, "> " + name + ": \"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>The tray's damage badges of the three starting active items, as the Player shows them.</summary>
        static string[] Badges(string output)
        {
            // Takes the first three StatusIcon image names in the order they were printed.
            return Regex.Matches(output, "> StatusIcon: image (\\w+)").Select(m => m.Groups[1].Value).Take(3).ToArray();
        }

        [Fact]
        public void ProgressAndDamageOutliveThePlayerAndAnotherItemSetsDamageIsDropped()
        {
            // All three runs share this folder; the Session below deletes it when disposed.
            string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            // Places items 0, 1 and 4 of the set, each turned into the PlaceCommands lines with
            // their newlines.
            string place = string.Concat(new[] { 0, 1, 4 }.SelectMany(Session.PlaceCommands).Select(line => line + "\n"));
            string first = Player(data, ToMain + ScanFloor + place + "click CommenceButton\nwait 0.7\nclick BeginPurgeButton\nwait 61\nshow\n");
            Assert.Contains("> SurvivedPurgeCountText: \"1 PURGE\"", first);
            // Reads each item's damage from lines of the form "] Barricade: [...] damage: N";
            // int.Parse throws if the line is missing.
            int[] damage = new[] { "Barricade", "Guard Dog" }.Select(n => int.Parse(Regex.Match(first, "\\] " + n + ":\\s+\\[[^]]*\\] damage: (\\d+)").Groups[1].Value)).ToArray();
            Assert.Equal(5, damage.Sum());

            string second = Player(data, BackToMain + ScanFloor + "show\n");
            Assert.Contains("Verifying item set.", second);
            Assert.DoesNotContain("No saved game data found.", second);
            // One survived purge means the next one is purge 2.
            Assert.Equal(new[] { "ATTACK 2", "1 PURGE", "1:15" }, new[] { "CurrentPurgeText", "PurgeSurvivedText", "TimerText" }.Select(n => Shown(second, n)));
            // A damage below 2 shows damage_none, anything higher shows damage_medium, and the
            // third badge is expected to be damage_none. For example, damages 1 and 4 give none,
            // medium, none.
            Assert.Equal(damage.Select(d => d < 2 ? "damage_none" : "damage_medium").Append("damage_none"), Badges(second));

            using Session s = new Session(data, start: false);
            GameHistory.LoadGameData();
            // Renaming the first saved item is expected to clear every badge while the purge
            // progress stays.
            GameHistory.currentGameData.itemData[0].name = "OldBarricade";
            GameHistory.SaveGameData();
            string third = Player(data, BackToMain + ScanFloor + "show\n");
            Assert.Equal(new[] { "ATTACK 2", "1 PURGE" }, new[] { "CurrentPurgeText", "PurgeSurvivedText" }.Select(n => Shown(third, n)));
            Assert.Equal(new[] { "damage_none", "damage_none", "damage_none" }, Badges(third));
        }
    }
}
