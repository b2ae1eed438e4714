/*
 * Fetches a promotional tune-in image once and shares it through a static texture. Load passes the
 * cached texture to its callback at once; otherwise it creates a persistent loader object whose
 * Awake starts the download coroutine. The coroutine tries the web copy with a three-second
 * timeout and falls back to a bundled Resources image. It then sets ready, invokes the stored
 * callbacks and destroys its loader object. A Load while a download runs only adds its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace LansaRen.ThePurgeAR
{
    public class DynamicTuneIn : MonoBehaviour
    {


        const string textureWebAddress = @"https://assets.tvshow.example/ar/purge_tunein_continuity.png";

        public static Texture2D texture { get; private set; }
        /// <summary>
        /// Held statically because the loader instance is created after Load stores it; it is
        /// invoked when the download coroutine ends.
        /// </summary>
        static Action<Texture2D> OnLoaded;

        /// <summary>
        /// True only when either the download or the fallback produced a texture.
        /// </summary>
        public static bool ready { get; private set; }

        void Awake()
        {
            StartCoroutine(DownloadDynamicImage());
        }

        public static void Load(Action<Texture2D> OnLoaded = null)
        {
            if (texture != null)
            {
                if (OnLoaded != null)
                    OnLoaded.Invoke(texture);
                return;
            }


            // A download already under way hands its texture to this callback too.
            DynamicTuneIn.OnLoaded += OnLoaded;
            if (FindObjectOfType<DynamicTuneIn>() != null) return;

            GameObject go = new GameObject("DynamicTuneIn Image Loader");
            // Keeps the loader alive if the scene changes mid-download.
            DontDestroyOnLoad(go);
            go.AddComponent<DynamicTuneIn>();
        }

        IEnumerator DownloadDynamicImage()
        {
            Debug.Log("DOWNLOADED DYNAMIC TUNE IN IMAGE");
            var downloadTimer = Time.time;
            using (UnityWebRequest www = UnityWebRequest.Get(textureWebAddress))
            {
                www.timeout = 3; //Given in seconds

                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError || www.error == "Request timeout")
                {
                    Debug.Log(www.error);
                }
                else
                {
                    // Placeholder size; LoadImage resizes the texture to the decoded image.
                    Texture2D cTex = new Texture2D(2, 2);
                    if (cTex.LoadImage(www.downloadHandler.data))
                        texture = cTex;
                }
            }
            // Reached after a failed request and also when nothing was stored, so the fallback is
            // used only when no downloaded texture exists.
            if (texture == null)
            {
                Debug.LogError("Couldn't grab tune-in image from internet, using fallback");
                texture = Resources.Load<Texture2D>("purge_tunein_continuity_fallback");
            }
            downloadTimer = Time.time - downloadTimer;
            Debug.Log("DOWNLOAD TIME: " + downloadTimer);
            ready = texture != null;
            // Runs even if both sources failed, in which case the callback receives null.
            if (OnLoaded != null)
                OnLoaded.Invoke(texture);
            OnLoaded = null;

            Destroy(gameObject);
        }


    }
}
