/*
 * Sends usage events to Firebase Analytics from one object that survives scene loads. Awake asks
 * Firebase to check and fix its dependencies in the background. Only if they are available does it
 * store the default app, raise the static FirebaseAvailable flag, start the engagement timer and
 * log an app-open event. The static Log methods can be called from anywhere and do nothing until
 * that flag is set, so events fired before setup finishes or after a failed check are dropped.
 * Focus changes measure how long each foreground stretch lasted.
 */
using System;
using Firebase.Analytics;
using UnityEngine;
using Firebase;

namespace LansaRen.ThePurgeAR
{
    public class Analytics : MonoBehaviour
    {

        public static FirebaseApp FirebaseApp;
        /// <summary>
        /// Set only by the dependency-check continuation and read by every logging call; it stays
        /// false if Firebase dependencies cannot be resolved.
        /// </summary>
        public static bool FirebaseAvailable;
        /// <summary>
        /// Time.time at which the current foreground stretch began, set when setup succeeds and
        /// again on each regained focus.
        /// </summary>
        float EngagementTime;

        void Awake()
        {
            // Keeps the object, and so the focus tracking, alive across scene changes.
            DontDestroyOnLoad(this);

            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                var dependencyStatus = task.Result;
                if (dependencyStatus == DependencyStatus.Available) {
                // Create and hold a reference to your FirebaseApp,
                // where app is a Firebase.FirebaseApp property of your application class.
                    FirebaseApp = FirebaseApp.DefaultInstance;
                    FirebaseAvailable = true;
                    EngagementTime = Time.time;
                    // Every event carries the app version and the UTC time formatted with the
                    // "R" (RFC 1123) pattern, which labels it GMT.
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen, new Parameter("app_version", Application.version), new Parameter("date", DateTime.UtcNow.ToString("R")));
                // Set a flag here to indicate whether Firebase is ready to use by your app.
                } else {
                    Debug.LogError(string.Format(
                    "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                    // Firebase Unity SDK is not safe to use here.
                }
            });
        }
       


        void Start()
        {

        }

        void Update()
        {
            
        }


        public static void LogPurgeNight(int purgeNumber)
        {
            if (FirebaseAvailable)
            {
                FirebaseAnalytics.LogEvent("purge_night_started", new Parameter("night", purgeNumber), new Parameter("app_version", Application.version), new Parameter("date", DateTime.Now.ToString("R")));
            }
        }

        public static void LogRoomScanComplete(float time)
        {
            if (FirebaseAvailable)
            {
                FirebaseAnalytics.LogEvent("floor_scan_complete", new Parameter("floor_scan_time", time), new Parameter("app_version", Application.version), new Parameter("date", DateTime.Now.ToString("R")));
            }
        }

        public static void LogWallScanStart()
        {
            if (FirebaseAvailable)
            {
                FirebaseAnalytics.LogEvent("wall_scan_started", new Parameter("app_version", Application.version), new Parameter("date", DateTime.Now.ToString("R")));
            }
        }

        public static void LogWallScanFinish(float time)
        {
            if (FirebaseAvailable)
            {
                FirebaseAnalytics.LogEvent("wall_scan_complete", new Parameter("wall_scan_time", time), new Parameter("app_version", Application.version), new Parameter("date", DateTime.Now.ToString("R")));
            }
        }

        void OnApplicationFocus(bool focus)
        {
            if (FirebaseAvailable)
            {
                // Regaining focus restarts the timer and losing it reports the elapsed stretch, so
                // each report covers one foreground period.
                if (focus)
                {
                    EngagementTime = Time.time;
                }
                else
                {
                    // Reports seconds since focus was last gained or setup finished; e.g. focus
                    // gained at 12 s and lost at 72 s logs 60.
                    FirebaseAnalytics.LogEvent("engagement_time", new Parameter("seconds", Time.time - EngagementTime), new Parameter("app_version", Application.version), new Parameter("date", DateTime.Now.ToString("R")));
                }
            }
        }


    }
}
