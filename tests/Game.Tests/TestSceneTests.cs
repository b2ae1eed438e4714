// Jobs 21 to 23 and 30: the test scenes (PurgeEventTester, AnimationTester, TuneInGraphicTest) driven through the Player's commands.
using System.Linq;
using FenroRio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Loads the test scenes directly with start false and checks them through their on-screen
    /// texts, animator histories and transforms. The tests cover the random event table, stepping
    /// attacks in the animation tester, the tune-in image size, and the editor-only player
    /// controller with its cursor lock. The event table is random, so that test repeats the
    /// generation until a deathblow row appears.
    /// </summary>
    public class TestSceneTests
    {
        static string[] Lines(Session s, string name)
        {
            // Drops the last element, which is empty when the text ends in a newline. For example,
            // "A\nB\n" gives A and B.
            string[] lines = s.Get<Text>(name).text.Split('\n');
            return lines.Take(lines.Length - 1).ToArray();
        }

        [Fact]
        public void RandomEventSetFillsTheTableAndMarksTheDeathblow()
        {
            using Session s = new Session(start: false);
            s.Do("scene PurgeEventTester");
            // The event set is random. Up to 40 tries are made until some row is marked with an X.
            for (int i = 0; i < 40 && !s.Get<Text>("EventDeathblows").text.Contains("X"); i++)
            {
                s.Do("send PurgeEventTester TestRandomEventSet");
            }
            Assert.Equal("ITEM INFO:\nBarricade 10\nAlarm Bell 6\nFamily Photo\n", s.Get<Text>("ItemInfo").text);
            Assert.Equal("PURGE PROPERTIES\n3:  AP: 14  max AP: 6", s.Get<Text>("PurgeInfo").text);
            string[] names = Lines(s, "EventItems");
            int[] times = Lines(s, "EventTimes").Select(int.Parse).ToArray();
            string[] deathblows = Lines(s, "EventDeathblows");
            Assert.Equal(names.Length, times.Length);
            Assert.Equal(names.Length, deathblows.Length);
            Assert.All(names, n => Assert.Contains(n, new[] { "Barricade", "Alarm Bell" }));
            Assert.All(times, t => Assert.InRange(t, 1, 90));
            // Exactly one row is marked, and it is the last Alarm Bell row.
            Assert.Equal(new[] { System.Array.LastIndexOf(names, "Alarm Bell") },
                Enumerable.Range(0, deathblows.Length).Where(i => deathblows[i] == "X"));
        }

        [Fact]
        public void AdvanceStepsTheAttacksToADeathblowAndResetStartsOver()
        {
            using Session s = new Session(start: false);
            s.Do("scene AnimationTester", "frame");
            Text status = s.Get<Text>("StatusText");
            Animator model = s.Get<Animator>("Model");
            Assert.Equal("CURRENT INDEX: 0", status.text);
            // Each Advance sets the attack to i. After 1.6 s the damage step follows for attacks 1
            // to 3, while the fourth leaves attack=4 as the last entry.
            for (int i = 1; i <= 4; i++)
            {
                s.Do("click AdvanceButton");
                Assert.Equal("CURRENT INDEX: " + i, status.text);
                Assert.Equal("int attack=" + i, model.history.Last());
                Assert.Contains("Barricade: playing barricade_attack_" + i, s.Screen());
                s.Do("wait 1.6");
                Assert.Equal(i < 4 ? "int damage=" + i : "int attack=4", model.history.Last());
            }
            s.Do("click ResetButton");
            // Reset returns the index to 0 and fires the static trigger; the next Advance starts
            // again at attack 1.
            Assert.Equal(("CURRENT INDEX: 0", "trigger static"), (status.text, model.history.Last()));
            s.Do("click AdvanceButton");
            Assert.Equal(("CURRENT INDEX: 1", "int attack=1"), (status.text, model.history.Last()));
            s.Do("wait 1.6");
            Assert.Equal("int damage=1", model.history.Last());
        }

        [Fact]
        public void LoadImageShowsTheTuneInAtItsOwnSize()
        {
            using Session s = new Session(start: false);
            s.Do("scene TuneInGraphicTest", "click LoadImageButton", "frame");
            RawImage image = s.Get<RawImage>("TuneInImage");
            Assert.Contains("TuneInImage: texture purge_tunein_continuity_fallback", s.Screen());
            // The image is sized to the texture's own pixel size.
            Assert.Equal(new Vector2(image.texture.width, image.texture.height), image.rectTransform.sizeDelta);
        }

        [Fact]
        public void EditorPlayerLooksAndWalksWithTheCursorLocked()
        {
            using Session s = new Session(editor: true, start: false);
            s.Do("scene AnimationTester", "frame");
            Transform body = s.Find("EditorPlayer").transform, eyes = s.Find("Camera").transform;
            // Before the cursor is locked, mouse movement does not turn the body.
            s.Do("axis Mouse X 10", "axis Mouse X 0");
            Assert.Equal(0f, body.rotation.eulerAngles.y, 3);
            s.Do("key BackQuote");
            Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
            s.Do("axis Mouse X 30", "axis Mouse X 0", "axis Mouse Y 10", "axis Mouse Y 0");
            // Mouse X turns the body by 30 degrees of yaw, and Mouse Y pitches only the camera by
            // 10 degrees.
            Assert.Equal(30f, body.rotation.eulerAngles.y, 3);
            Assert.Equal(10f, eyes.rotation.eulerAngles.x, 3);
            s.Do("axis Vertical 1", "axis Vertical 0", "key LeftShift hold", "axis Horizontal 1", "axis Horizontal 0");
            // The expected spot is the local offset (2, 0, 1) turned by the 30-degree yaw, plus
            // (0, 0, -2) in world space; the position must match within 0.001.
            Vector3 walked = Quaternion.Euler(0, 30, 0) * new Vector3(2, 0, 1) + new Vector3(0, 0, -2);
            Assert.True((body.position - walked).magnitude < 1e-3f, body.position + " vs " + walked);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void OutsideTheEditorThePlayerLeavesAndTheCameraStays()
        {
            using Session s = new Session(start: false);
            s.Do("scene AnimationTester", "frame");
            // Without the editor flag, EditorPlayer is removed and the camera is left unparented
            // as Camera.main, with no exceptions logged.
            Assert.Null(s.Find("EditorPlayer"));
            Camera camera = s.Get<Camera>("Camera");
            Assert.Equal((camera, (Transform)null), (Camera.main, camera.transform.parent));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
