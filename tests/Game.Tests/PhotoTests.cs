// Job 15: photo mode (HUD camera, CameraPanel, ScreenshotButton, Screenshot and its preview), through the Player.
using System.IO;
using System.Linq;
using LansaRen.ThePurgeAR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.MenuTests;

namespace Game.Tests
{
    /// <summary>
    /// Exercises photo mode in Main: the camera button opens the CameraPanel, the shutter writes
    /// SharedImage.png to the data folder and shows a preview one frame later, and saving and
    /// sharing go through the storage permission with toasts and log lines. Closing the camera
    /// replays the HUD triggers. A denied permission saves nothing, and a purge that ends while the
    /// camera is open closes it. Prepared, PreparedViaStartup and Last come from MenuTests.
    /// </summary>
    public class PhotoTests
    {
        [Fact]
        public void ShutterCapturesAPreviewToSaveShareAndCloseThenTheHudReturns()
        {
            using Session s = Prepared();
            HUDPanel hud = s.Get<HUDPanel>("HUDPanel");
            s.Do("click CameraButton", "wait 0.5");
            Assert.True(hud.cameraActive);
            Assert.Equal("trigger showCamera", Last(s, "CameraPanel"));
            Assert.Contains("CameraTuneIn: image purge_tunein_continuity_fallback", s.Screen());

            // In the shutter frame the button is hidden and the PNG is already written at screen
            // size, while the preview is only created on the next frame.
            s.Do("click ShutterButton");
            Assert.Contains("UIAudioManager: playing ui_cameraShutter", s.Screen());
            Assert.Null(s.Find("ShutterButton"));
            string shared = Path.Combine(s.DataPath, "SharedImage.png");
            // The 1×1 texture is only a holder; LoadImage resizes it to the decoded PNG's size.
            Texture2D png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(shared)));
            Assert.Equal((Screen.width, Screen.height), (png.width, png.height));
            Assert.Null(s.Find("ScreenshotPreview(Clone)"));
            s.Do("frame");
            Assert.NotNull(s.Find("ShutterButton"));
            Assert.Equal(Screen.width, s.Get<RawImage>("ScreenshotImage").texture.width);

            s.Do("click SaveToGalleryButton", "click ShareButton");
            // The permission is logged once for saving and once for sharing.
            Assert.Equal(2, EngineHost.Log.Count(l => l.Contains("permission android.permission.WRITE_EXTERNAL_STORAGE: granted")));
            Assert.True(s.Logged("toast: Image saved successfully."));
            // Single requires exactly one file in the gallery folder, and that file must be
            // byte-for-byte the shared PNG.
            Assert.Equal(File.ReadAllBytes(shared), File.ReadAllBytes(Directory.GetFiles(Path.Combine(s.DataPath, "Gallery", "Screenshots")).Single()));
            Assert.True(s.Logged("share: " + s.DataPath + "/SharedImage.png"));
            s.Do("click ClosePreviewButton");
            Assert.Null(s.Find("ScreenshotPreview(Clone)"));

            s.Do("click CloseCameraButton", "wait 1");
            Assert.False(hud.cameraActive);
            Assert.Equal("trigger hideCamera", Last(s, "CameraPanel"));
            // The last three HUD triggers must come in this order once the camera closes.
            Assert.Equal(new[] { "trigger placementStatusShow", "trigger showHUD", "trigger cameraButtonShow" }, s.Get<Animator>("HUDPanel").history.TakeLast(3));
            Assert.True(s.Get<Button>("CameraButton").interactable);
        }

        [Fact]
        public void DeniedStorageToastsAndSavesNothing()
        {
            using Session s = Prepared();
            // With permissions denied before the shutter, saving shows the enable-permissions
            // toast and the Gallery folder is never created.
            s.Do("click CameraButton", "wait 0.5", "permissions deny", "click ShutterButton", "frame", "click SaveToGalleryButton");
            Assert.True(s.Logged("toast: Please enable storage permissions to save screenshots."));
            Assert.False(Directory.Exists(Path.Combine(s.DataPath, "Gallery")));
        }

        /// <summary>
        /// The purge is started with the camera open, and a 60 s wait, the length of a first purge,
        /// lets it run out. The game reaches Survive, logs the forced hide and closes the
        /// CameraPanel with no recorded exceptions.
        /// </summary>
        [Fact]
        public void APurgeEndingWhileTheCameraIsOpenForcesItShut()
        {
            using Session s = PreparedViaStartup();
            s.Place(0, 1, 4);
            s.Do("click CommenceButton", "wait 0.7", "click BeginPurgeButton", "wait 1", "click CameraButton", "wait 0.5");
            Assert.True(s.Get<HUDPanel>("HUDPanel").cameraActive);
            s.Do("wait 60");
            Assert.Equal(GameManager.States.Survive, GameManager.instance.gameState);
            Assert.True(s.Logged("FORCING CAMERA HIDE!"));
            Assert.Equal("trigger hideCamera", Last(s, "CameraPanel"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
