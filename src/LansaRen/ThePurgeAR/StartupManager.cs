/*
 * Runs the startup screen as a state machine. Init loads preferences, the save and the dynamic
 * loading image. Idle starts the music, begins loading the next scene in the background and plays
 * the appear animation. GoToNext is entered from the continue button; it keeps the music alive and
 * lets the loaded scene activate. Start first checks Android storage permission; without it, a
 * pop-up is shown, and accepting it requests the permission. Only a grant moves on to Init, and a
 * denial quits. The state machine finds the Init_Enter-style methods by their naming pattern.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MonsterLove.StateMachine;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using UnityEngine.EventSystems;
using FenroRio;


namespace LansaRen.ThePurgeAR
{
    [RequireComponent(typeof(Animator))]
    public class StartupManager : MonoBehaviour
    {
        public enum States { Init, Idle, GoToNext }
        /// <summary>
        /// Initialized in Awake, so states can change from Start onwards.
        /// </summary>
        StateMachine<States> fsm;

        public MusicClip startupMusicLoop;

        public Image dynamicLoadingImage;
        /// <summary>
        /// Replaced by the LoadingText preference when one is stored.
        /// </summary>
        private string dynamicText = "Can You Survive?";

        public PopUpMessage storagePermissionPopUp;
        private string STORAGE_PERMISSION = "android.permission.READ_EXTERNAL_STORAGE";


        Animator animator;

        MusicManager musicManager;

        /// <summary>
        /// Chooses the next scene, Main or HowTo, and whether the camera prompt can appear.
        /// </summary>
        bool skipHowTo;

        /// <summary>
        /// Started in Idle_Enter with activation held back and released in GoToNext_Enter, so Idle
        /// must run before GoToNext.
        /// </summary>
        AsyncOperation asyncSceneLoad;

        bool waitingOnPermissionWarning;

        void Awake()
        {
            InitializeAnalytics();

            fsm = StateMachine<States>.Initialize(this);
            animator = GetComponent<Animator>();
        }

        private void InitializeAnalytics()
        {
            // The Analytics component is added when the object is built, before any other startup
            // step.
            new GameObject("Analytics", typeof(Analytics));
        }

        void Start()
        {
            if (!AndroidPermissionsManager.IsPermissionGranted(STORAGE_PERMISSION))
            {
                waitingOnPermissionWarning = true;
                storagePermissionPopUp.gameObject.SetActive(true);
                storagePermissionPopUp.FadeOut(true, false);
                storagePermissionPopUp.Set("STORAGE PERMISSIONS", "This app requires the use of expansion files.  We're about to ask you for permission to read these files.", AcceptStorageWarning, false);

                storagePermissionPopUp.FadeIn();
                
                // Init is not entered here; the granted callback in AcceptStorageWarning enters
                // it.
                return;
            }

            fsm.ChangeState(States.Init);
        }

        private void AcceptStorageWarning()
        {
            // Granted enters Init; denied shows a toast and quits, so startup never continues
            // without storage permission.
            AndroidPermissionsManager.RequestPermission(new [] { STORAGE_PERMISSION }, new AndroidPermissionCallback(
                grantedPermission =>
                {
                    fsm.ChangeState(States.Init);
                },
                deniedPermission =>
                {
                    AndroidToastMessage.ShowMessage("Please enable storage permissions to use this app.");
                    Application.Quit();
                }));
        }

        void Update()
        {

        }

        IEnumerator Init_Enter()
        {
            LoadPreferences();
            LoadSavedData();            

            DynamicTuneIn.Load(DynamicImageLoaded);

            // Idle is entered only once DynamicTuneIn reports ready, checked once per frame.
            while (!DynamicTuneIn.ready)
            {
                yield return null;
            }

            fsm.ChangeState(States.Idle);
        }

        void DynamicImageLoaded(Texture2D tex)
        {
            // Wraps the whole texture in a sprite pivoted at its centre.
            dynamicLoadingImage.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        void Idle_Enter()
        {
            // Music is optional; without a MusicManager in the scene, startup goes on silently.
            musicManager = FindObjectOfType<MusicManager>();

            if (musicManager != null)
            {
                musicManager.StartMusic(startupMusicLoop);
            }

            // Loading starts here so the next scene is prepared while the startup screen is shown.
            StartSceneLoad();

            StartupAnimation();

            
        }

        void Idle_Exit()
        {
            ExitAnimation();
        }

        IEnumerator GoToNext_Enter()
        {            
            if (musicManager != null)
            {
                musicManager.PersistToNextScene();
            }

            // The camera prompt appears only when going straight to Main without the permission;
            // the coroutine then waits until AcceptCameraWarning clears the flag.
            if (skipHowTo && !AndroidPermissionsManager.IsPermissionGranted("android.permission.CAMERA"))
            {
                waitingOnPermissionWarning = true;
                PopUpMessage.Show("CAMERA PERMISSIONS", "We're about to ask you for permission to use your camera. The camera is required to use augmented reality.", AcceptCameraWarning, false);
                
                while(waitingOnPermissionWarning)
                {
                    yield return null;
                }
            }

            // wait a short time to see the screen
            yield return new WaitForSeconds(0.75f);           
            // Releases the load held in StartSceneLoad; the scene switches once loading completes.
            asyncSceneLoad.allowSceneActivation = true;
        }        

        public void ContinueButton()
        {
            // Ignores presses outside Idle, so GoToNext is entered only once.
            if (fsm.State != States.Idle)
            {
                return;
            }
            // Needs a UIAudioManager in the scene, since instance is used without a null check.
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            fsm.ChangeState(States.GoToNext);
        }

        public void AcceptCameraWarning()
        {
            waitingOnPermissionWarning = false;
        }

        void LoadPreferences()
        {
            // GetInt returns 0 when HowTo is absent, which reads as not skipping.
            skipHowTo = PlayerPrefs.GetInt("HowTo") != 0;

            if (PlayerPrefs.HasKey("LoadingText"))
            {
                dynamicText = PlayerPrefs.GetString("LoadingText");
            }


        }

        void LoadSavedData()
        {
            GameHistory.LoadGameData();
        }


        void StartupAnimation()
        {
            animator.SetTrigger("appear");
        }

        void ExitAnimation()
        {
            animator.SetTrigger("hide");
        }

        void StartSceneLoad()
        {
            if (skipHowTo)
            {
                asyncSceneLoad = SceneManager.LoadSceneAsync("Main");
            }
            else
            {
                asyncSceneLoad = SceneManager.LoadSceneAsync("HowTo");
            }

            // Holding activation keeps the scene from switching until GoToNext_Enter sets this to
            // true.
            asyncSceneLoad.allowSceneActivation = false;
        }

        [ContextMenu("DeletePreferences")]
        public void DeletePreferences()
        {
            // Removes every PlayerPrefs key, including HowTo and LoadingText.
            PlayerPrefs.DeleteAll();
        }

        [ContextMenu("DeleteGameSave")]
        public void DeleteGameSaves()
        {
            GameHistory.DeleteGameData();
            // Reloading at once recreates empty GameData, since DeleteGameData left it null.
            LoadSavedData();
        }

        public void SetCurrentPurge(int purgeNum)
        {
            // Saved immediately, unlike the GameHistory setters alone.
            GameHistory.SetCurrentPurge(purgeNum);
            GameHistory.SaveGameData();
        }
    }
}
