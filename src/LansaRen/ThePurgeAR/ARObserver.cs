/*
 * Watches camera light estimates and device acceleration and pops up one warning at a time for a
 * blocked camera, low light, fast movement or an unfound wall. A single warningShown flag gates
 * every warning. Each popup is given CloseWarning as its callback, which clears the flag and lets
 * checks resume. Light checks run on each AR camera frame through a static subsystem event
 * subscribed in Awake and removed in OnDestroy, while acceleration is checked every Update.
 */
using UnityEngine;
using UnityEngine.XR.ARFoundation;

namespace LansaRen.ThePurgeAR
{
    public class ARObserver : MonoBehaviour
    {

        static ARObserver _instance;
        /// <summary>
        /// Set by the most recent Awake; WarningActive reads through it, so an observer must exist
        /// before it is read.
        /// </summary>
        public static ARObserver instance { get { return _instance; } }

        public float blockingBrightness = .1f;
        public float minimumBrightness = .2f;

        int lowLightCounter;
        int blockedCameraCounter;

        public float maxDeviceAcceleration = 1f;
        bool warningShown;

        public static bool WarningActive
        {
            get
            {
                return _instance.warningShown;
            }
        }

        void Awake()
        {
            _instance = this;
            ARSubsystemManager.cameraFrameReceived += EvaluateLightData;
        }



        void Update()
        {
            EvaluateDeviceAcceleration();
            
        }

        void OnDestroy()
        {
            ARSubsystemManager.cameraFrameReceived -= EvaluateLightData;
        }


        public void WallScanWarning()
        {
            if (warningShown)
                return;
            PopUpMessage.Show("CANNOT LOCATE WALL", "Try a wall with more details, such as a frame, pattern, or texture.", CloseWarning, false);
            warningShown = true;
        }

        public void CloseWarning()
        {
            warningShown = false;
        }

        void EvaluateLightData (ARCameraFrameEventArgs args)
        {
            // While a popup is open the counters are zeroed on every frame, so after closing it a
            // fresh run of dim frames is needed before another warning.
            if (warningShown)
            {
                blockedCameraCounter = 0;
                lowLightCounter = 0;
                return;
            }

            if (args.lightEstimation.averageBrightness.ToString() == string.Empty)
                return;
            
            // With the defaults, brightness below 0.1 counts as blocked, 0.1 up to 0.2 as low
            // light, and 0.2 or more clears both counters.
            if (args.lightEstimation.averageBrightness < blockingBrightness)
            {
                blockedCameraCounter++;
                // Fires on the 121st blocked frame since the last reset; low-light frames in
                // between do not reset this count, only a frame at or above minimumBrightness
                // does.
                if (blockedCameraCounter > 120)
                {
                    PopUpMessage.Show("CAMERA BLOCKED", "Looks like the camera may be blocked. Try moving your finger or adjusting the position of your device.", CloseWarning, false);
                    blockedCameraCounter = 0;
                    warningShown = true;
                }
            }
            else if (args.lightEstimation.averageBrightness < minimumBrightness)
            {
                lowLightCounter++;
                if (lowLightCounter > 120)
                {
                    PopUpMessage.Show("NOT ENOUGH LIGHT", "Too dark to scan. Try turning on the lights or moving to a well-lit area.", CloseWarning, false);
                    lowLightCounter = 0;
                    warningShown = true;
                }
            }
            else
            {
                blockedCameraCounter = 0;
                lowLightCounter = 0;
            }
        }


        void EvaluateDeviceAcceleration()
        {
            if (warningShown) return;

            // Compares each axis separately against the limit, and only in the positive direction.
            if (Input.acceleration.x > maxDeviceAcceleration || Input.acceleration.y > maxDeviceAcceleration || Input.acceleration.z > maxDeviceAcceleration)
            {
                PopUpMessage.Show("MOVEMENT TOO FAST", "Device moving too fast. Try moving it more slowly.", CloseWarning, false);
                warningShown = true;
            }
        }
    }
}
