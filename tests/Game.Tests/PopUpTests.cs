// Job 20: the PopUpTest scene's inspector buttons, sent through the Player.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Loads the PopUpTest scene, where "send PopUpTest &lt;method&gt;" calls the method that an
    /// inspector button would call, then checks the pop-up's title, buttons, fades and callback log
    /// line.
    /// </summary>
    public class PopUpTests
    {
        [Fact]
        public void PopUpFadesInAndOkRunsTheCallback()
        {
            using Session s = new Session(start: false);
            // Half a second in, the backdrop alpha is between 0.15 and 0.35, and after 1.1 s it
            // has settled at 0.5. The OK callback logs "Pop Up Complete!", and the title fades
            // over about a second before it is removed.
            s.Do("scene PopUpTest", "send PopUpTest TestMessage", "wait 0.5");
            Assert.Equal("Message Title", s.Get<Text>("PopUpTitle").text);
            // A plain message has no cancel button.
            Assert.Null(s.Find("PopUpCancelButton"));
            Assert.InRange(s.Get<Image>("PopUpBackdrop").color.a, 0.15f, 0.35f);
            s.Do("wait 0.6");
            Assert.Equal(0.5f, s.Get<Image>("PopUpBackdrop").color.a, 3);
            s.Do("click PopUpOkButton", "wait 0.5");
            Assert.True(s.Logged("Pop Up Complete!"));
            Assert.InRange(s.Get<Text>("PopUpTitle").color.a, 0.3f, 0.7f);
            s.Do("wait 0.6");
            Assert.Null(s.Find("PopUpTitle"));
        }

        [Fact]
        public void CancelClosesWithoutTheCallback()
        {
            using Session s = new Session(start: false);
            // Cancel closes the pop-up without running the OK callback, so the completion line
            // never appears.
            s.Do("scene PopUpTest", "send PopUpTest TestMessageWithCancel", "wait 1.1");
            Assert.Equal("clicked PopUpCancelButton", s.Do("click PopUpCancelButton"));
            s.Do("wait 1.1");
            Assert.Null(s.Find("PopUpTitle"));
            Assert.False(s.Logged("Pop Up Complete!"));
        }

        [Fact]
        public void OtherInspectorButtonsShowTheirMessages()
        {
            using Session s = new Session(start: false);
            // This test message labels its button OK, where Main's welcome-back pop-up uses NEXT.
            s.Do("scene PopUpTest", "send PopUpTest WelcomeBackTest");
            Assert.Equal("WELCOME BACK", s.Get<Text>("PopUpTitle").text);
            Assert.Equal("OK", s.Find("PopUpOkButton").GetComponentInChildren<Text>().text);
        }
    }
}
