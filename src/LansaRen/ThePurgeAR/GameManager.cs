/*
 * Runs an AR home-defense game as a MonsterLove state machine over States, where the library binds
 * methods named State_Enter, State_Update and State_Exit by convention and IEnumerator versions
 * run as coroutines. Init loads save data, builds the current night and goes to RoomScan (via
 * WelcomeBack on later launches). RoomScan collects upward planes until their summed area is large
 * enough and keeps the largest as the floor. Preparation is the hub that UI calls leave for
 * Selection, Placement, WallScan, Menu or Purge. Purge plays a precomputed event list against a
 * timer and ends in Survive or Fail, and GoToNext reloads the save and returns to Preparation.
 * Touch input from outside is routed by the current state, and the placement flow shares
 * placementItem, adjustedItem, floorPlane, wallPlane and placedItems.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using MonsterLove.StateMachine;
using UnityEngine.SceneManagement;
using Unity.Collections;
using UnityEngine.Experimental.XR;
using FenroRio;

namespace LansaRen.ThePurgeAR
{
    /// <summary>
    /// The Animator receives the hideSceneBlocker trigger in Init_Enter, and the ARSession is
    /// fetched in Awake.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(ARSession))]
    
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so reads of instance made before this component wakes return null.
        /// </summary>
        private static GameManager _instance;
        public static GameManager instance { get { return _instance; } }
        /// <summary>
        /// Each value names a phase whose Enter, Update and Exit methods below are found by name.
        /// Permissions and GoToTitle have no handler here, and no ChangeState call in this class
        /// targets them.
        /// </summary>
        public enum States
        {
            Init,
            Permissions,
            WelcomeBack,
            RoomScan,
            Preparation,
            Selection,
            Placement,
            WallScan,
            Purge,
            Fail,
            Survive,
            GoToNext,
            GoToTitle,
            Menu
        }

        public delegate void RoomScanComplete();

        /// <summary>
        /// Created in Awake, so gameState and every ChangeState call depend on Awake having run
        /// first.
        /// </summary>
        StateMachine<States> fsm;
        public States gameState { get { return fsm.State; } }

        ARSession session;
        /// <summary>
        /// Static so other code can reach the session origin, and its trackablesParent, without a
        /// GameManager reference. It is reassigned on each Awake, including after a scene reload.
        /// </summary>
        static ARSessionOrigin sessionOrigin;
        public static ARSessionOrigin SessionOrigin { get { return sessionOrigin; } }
        ARPlaneManager planeManager;
        ARPointCloudManager pointCloudManager;
        ARPointCloudParticleVisualizer pointVisualizer;
        public PlanePlacementMarker planePlacementPrefab;
        public MeshRenderer groundShadowPlane;

        public AmbientSoundSystem ambientSoundSystem;
        public PurgeEventCalculator purgeEventCalculator;

        bool hasCameraPermissions = true;

        Animator animator;
        MusicManager musicManager;
        DefensesUnlockedPanel defensesUnlockedPanel;
        RoomScanPanel roomScanPanel;

        SelectionPanel selectionPanel;
        GameMenuPanel gameMenuPanel;
        HUDPanel hudPanel;
        PurgeConfirmationPanel purgeConfirmationPanel;
        QuitConfirmationPanel quitConfirmationPanel;
        SurvivedPanel survivedPanel;
        DiedPanel diedPanel;

        /// <summary>
        /// Per-night settings looked up by purgeNumber in PrepareForGame. The list grows at runtime
        /// when the save points past its last entry.
        /// </summary>
        public List<PurgeProperties> purgeSet = new List<PurgeProperties>();
        /// <summary>
        /// The night about to be played, read from the save. Nights survived are shown as
        /// purgeNumber - 1, so night 3 reports 2 survived.
        /// </summary>
        public int purgeNumber;
        int unlockedPurge;
        PurgeProperties currentPurge;
        List<PurgeEvent> currentPurgeEvents = new List<PurgeEvent>();
        /// <summary>
        /// Markers for candidate planes. PlacePlaneMarker fills the floor list only during RoomScan
        /// with upward planes, and the wall list only during WallScan with vertical planes. The
        /// wall list is not cleared between wall scans, which is why WallScan_Enter snapshots its
        /// count.
        /// </summary>
        List<PlanePlacementMarker> possibleFloorPlanes = new List<PlanePlacementMarker>();
        List<PlanePlacementMarker> possibleWallPlanes = new List<PlanePlacementMarker>();
        /// <summary>
        /// Index of the next PurgeEvent to fire. waveIndex is the highest wave whose breathing
        /// sound has started. Both are reset in PrepareForGame.
        /// </summary>
        int eventIndex;
        int waveIndex;
        float purgeTimeElapsed;
        public float PurgeTimeElapsed { get { return purgeTimeElapsed; } }
        /// <summary>
        /// Set when any computed event is a deathblow. While true, CheckPurgeEvents does not call
        /// SurvivedPurge on timeout, so the night has to end through another path such as Died.
        /// </summary>
        bool willDie;
        /// <summary>
        /// Defenses confirmed in the room. The count is compared with currentPurge.numberDefenses
        /// for readiness and the "x of y" displays.
        /// </summary>
        List<DefenseItem> placedItems = new List<DefenseItem>();
        /// <summary>
        /// Position in selectionPanel.itemSet.items of a newly unlocked defense, with 0 meaning
        /// nothing to announce. It is mirrored in the save through GameHistory.UpdateUnlockIndex.
        /// </summary>
        int unlockedItemIndex;

        HumanSounds humanSounds;

        public MusicClip preparationMusic;
        public MusicClip purgeMusic;
        /// <summary>
        /// placementItemPrefab is the prefab picked for a new defense. placementItem starts as that
        /// prefab's DefenseItem and is replaced by the spawned instance's component in
        /// SpawnPlacementItem. adjustedItem is an already placed defense being edited. Where both
        /// are set, confirm, cancel and move act on placementItem first.
        /// </summary>
        GameObject placementItemPrefab;
        DefenseItem placementItem;
        DefenseItem adjustedItem;

        FogController fogController;

        public RoomScanComplete roomScanComplete;
        /// <summary>
        /// Caches panels and managers. GetComponentInChildren finds those under this object and
        /// FindObjectOfType searches the whole scene. The screen is kept awake for the AR session,
        /// and OnDestroy restores the system setting.
        /// </summary>
        void Awake()
        {
            _instance = this;

            // Binds the state methods by name. It has to precede any ChangeState, and the first
            // ChangeState happens in Start.
            fsm = StateMachine<States>.Initialize(this);

            session = GetComponent<ARSession>();
            sessionOrigin = FindObjectOfType<ARSessionOrigin>();
            planeManager = FindObjectOfType<ARPlaneManager>();
            animator = GetComponent<Animator>();
            musicManager = FindObjectOfType<MusicManager>();
            roomScanPanel = FindObjectOfType<RoomScanPanel>();
            
            selectionPanel = GetComponentInChildren<SelectionPanel>();
            hudPanel = GetComponentInChildren<HUDPanel>();
            purgeConfirmationPanel = GetComponentInChildren<PurgeConfirmationPanel>();
            pointCloudManager = FindObjectOfType<ARPointCloudManager>();

            survivedPanel = FindObjectOfType<SurvivedPanel>();
            gameMenuPanel = GetComponentInChildren<GameMenuPanel>();
            diedPanel = FindObjectOfType<DiedPanel>();
            defensesUnlockedPanel = FindObjectOfType<DefensesUnlockedPanel>();
            quitConfirmationPanel = FindObjectOfType<QuitConfirmationPanel>();
            fogController = FindObjectOfType<FogController>();
            humanSounds = FindObjectOfType<HumanSounds>();
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        /// <summary>
        /// Entering Init from Start means every Awake in the scene has finished before Init_Enter
        /// uses the cached references.
        /// </summary>
        void Start()
        {
            fsm.ChangeState(States.Init);
        }

        // Update is called once per frame
        void Update()
        {
            
        }

        /// <summary>
        /// Removes the handlers added in Init_Enter. Without this, the static systemStateChanged
        /// event would keep calling a destroyed instance after the scene reloads in
        /// ConfirmCalibration or ExitGameConfirmed.
        /// </summary>
        void OnDestroy()
        {
            ARSubsystemManager.systemStateChanged -= OnSystemStateChanged;
            planeManager.planeAdded -= OnPlaneAdded;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        #region Initialization Phase
        /// <summary>
        /// Subscribes to AR events, hides the shadow plane until a floor exists, ensures save data
        /// is loaded, prepares night data and then picks the first scan path.
        /// </summary>
        void Init_Enter()
        {
            ARSubsystemManager.systemStateChanged += OnSystemStateChanged;
            planeManager.planeAdded += OnPlaneAdded;
            groundShadowPlane.gameObject.SetActive(false);

            // currentGameData is null when the main scene opens without an earlier load. In that
            // case it is loaded here and a warning is logged.
            if (GameHistory.currentGameData == null)
            {
                GameHistory.LoadGameData();
                Debug.LogWarning("Game save data loaded during main scene.");
            }



            PrepareForGame();

            animator.SetTrigger("hideSceneBlocker");

            // "HasLaunched" is 1 after any earlier launch, so returning players first see the
            // message about re-placing defenses. A first launch, or a reload after
            // ConfirmCalibration resets the flag to 0, goes straight to RoomScan and sets the
            // flag. Both paths end in RoomScan.
            if (PlayerPrefs.GetInt("HasLaunched") == 1)
            {
                fsm.ChangeState(States.WelcomeBack);
            }
            else
            {
                PlayerPrefs.SetInt("HasLaunched", 1);
                fsm.ChangeState(States.RoomScan);
            }
        }
        void Init_Exit()
        {

        }
        #endregion Initialization Phase
        #region Welcome Back Phase
        void WelcomeBack_Enter()
        {
            string title = "WELCOME BACK";
            string message = "We can't keep the placement of your defense objects between sessions.\nYour armory has stayed in the same condition, but you will need to\nre-place your defenses before you continue surviving upcoming Purges.";
            PopUpMessage.ShowWithNextButton(title, message, FinishWelcomeBack, false);
        }

        public void FinishWelcomeBack()
        {
            fsm.ChangeState(States.RoomScan);
        }
        #endregion Welcome Back Phase
        #region Room Scan Phase
        /// <summary>
        /// Resets the scan timer and shows the point cloud, then waits until the popup's callback
        /// clears waitingForRoomScanConfirmation before starting the scan panel and sound.
        /// </summary>
        IEnumerator RoomScan_Enter()
        {
            floorScanTimer = 0;
            ActivatePointCloud(true);
            // Set before the popup is shown so the loop below waits for this popup even if an
            // earlier scan left the flag false.
            waitingForRoomScanConfirmation = true;
            PopUpMessage.Show("SCAN YOUR FLOOR", "Find a floor that is not blank, then scan your floor by slowly walking around. The more space you scan, the better.", CompleteRoomScanEnter, false);

            while(waitingForRoomScanConfirmation)
            {
                yield return null;
            }

            roomScanPanel.StartRoomScan(DefenseLocation.floor);
            UIAudioManager.instance.QueueSound(UIClipType.scanning);
        }

        void CompleteRoomScanEnter()
        {
            waitingForRoomScanConfirmation = false;
        }

        /// <summary>
        /// Cleared only by CompleteRoomScanEnter, the popup callback passed in RoomScan_Enter.
        /// </summary>
        bool waitingForRoomScanConfirmation = true;
        /// <summary>
        /// Minimum summed area of candidate floor planes, in the squared units of the planes' Width
        /// and Height.
        /// </summary>
        const float requiredPlaneSize = 15f;
        /// <summary>
        /// Scan progress ratio, written each frame until the threshold is met. For example, 6 of
        /// area gives 0.4. It is only written while below the threshold, so it stays under 1.
        /// </summary>
        public static float roomScanAmount = 0f;

        /// <summary>
        /// Sums Width times Height over every floor candidate. The scan completes once the sum
        /// reaches 15 and more than 3 seconds have passed, and the single largest plane becomes
        /// floorPlane. Example: planes of 10 and 6 sum to 16, so after 3 s the 10-area plane is
        /// chosen.
        /// </summary>
        void RoomScan_Update()
        {
            floorScanTimer += Time.deltaTime;

            float planeSizes = 0f;
            foreach(PlanePlacementMarker ppm in possibleFloorPlanes)
            {
                planeSizes += ppm.arPlane.boundedPlane.Width * ppm.arPlane.boundedPlane.Height;
            }

            if (planeSizes >= requiredPlaneSize && floorScanTimer > 3)
            {
                Debug.Log("Floor detection complete");
                float planeAreaCompare = 0f;
                // Indexing entry 0 cannot fail here, because reaching the threshold requires at
                // least one plane.
                floorPlane = possibleFloorPlanes[0].arPlane;
                foreach (PlanePlacementMarker ppm in possibleFloorPlanes)
                {
                    float singlePlaneArea = ppm.arPlane.boundedPlane.Width * ppm.arPlane.boundedPlane.Height;
                    if ( singlePlaneArea > planeAreaCompare)
                    {
                        planeAreaCompare = singlePlaneArea;
                        floorPlane = ppm.arPlane;
                    }
                }

                fsm.ChangeState(States.Preparation);
            }
            else
            {
                roomScanAmount = planeSizes / requiredPlaneSize;
            }
            

        }

        ARPlane floorPlane;
        ARPlane wallPlane;

        /// <summary>
        /// Stops the point cloud and scanning sound, ends the scan panel and moves the fog under
        /// the trackables parent at the floor's position. After a 1 s wait it shows the shadow
        /// plane and logs how long the scan took.
        /// </summary>
        IEnumerator RoomScan_Exit()
        {
            ActivatePointCloud(false);
            UIAudioManager.instance.StopSound(UIClipType.scanning);
            roomScanPanel.EndRoomScan();
            fogController.transform.SetParent(sessionOrigin.trackablesParent);
            // Copying localPosition places the fog at the floor only while both share the same
            // parent transform.
            fogController.transform.localPosition = floorPlane.transform.localPosition;


            yield return new WaitForSeconds(1);
            groundShadowPlane.gameObject.SetActive(true);
            Analytics.LogRoomScanComplete(floorScanTimer);
        }
        /// <summary>
        /// Seconds counted by RoomScan_Update. It is reset in RoomScan_Enter and sent to Analytics
        /// on exit.
        /// </summary>
        float floorScanTimer = 0f;
        #endregion Room Scan Phase
        #region Preparation Phase
        /// <summary>
        /// Hub state entered after scanning, placement, selection, menu and each new night. It
        /// drops any in-progress placement references, then chooses between the unlock panel and
        /// the readiness HUD.
        /// </summary>
        void Preparation_Enter()
        {
            placementItem = null;
            placementItemPrefab = null;
            adjustedItem = null;

            // The panel gets the number of nights survived. For example, purgeNumber 4 passes 3.
            purgeConfirmationPanel.SetNumberOfPurges(purgeNumber - 1);

            // Returning from Menu closes the menu that Menu_Enter opened.
            if(fsm.LastState == States.Menu)
            {
                gameMenuPanel.ShowGameMenu(false);
            }

            // Runs once after the floor scan. It destroys the floor candidate markers and attaches
            // the shadow plane and ambient sound to the chosen floor.
            if(fsm.LastState == States.RoomScan)
            {
                CleanUpPlacementPlanes(possibleFloorPlanes);
                groundShadowPlane.gameObject.SetParent(floorPlane.gameObject);
                // Sits the shadow 0.01 units below the floor plane's origin, aligned with the
                // plane.
                groundShadowPlane.transform.localPosition = new Vector3(0, -0.01f, 0);
                groundShadowPlane.transform.localRotation = Quaternion.identity;
                groundShadowPlane.gameObject.SetActive(true);

                ambientSoundSystem.gameObject.SetParent(sessionOrigin.trackablesParent);
                ambientSoundSystem.transform.localPosition = floorPlane.transform.localPosition;
            }

            // A value above 0 means a defense was unlocked after the last survived night. The
            // panel is shown first, and the HUD choice is deferred to
            // CancelShowingDefensesUnlocked.
            if(unlockedItemIndex > 0)
            {
                defensesUnlockedPanel.ShowDefensesUnlockedPanel(true);
                UIAudioManager.instance.QueueSound(UIClipType.newDefenses);

            }
            else
            {
                // ReadyForPurge can also raise the "NOT SAFE ENOUGH" popup when every slot is
                // filled but too few defenses are active.
                if(ReadyForPurge())
                {
                    hudPanel.CommenceHUD();
                }
                else
                {
                    hudPanel.PreparationHUD();
                }
                
                selectionPanel.ShowPanel(false, 0);
            }

        }

        void Preparation_Exit()
        {

        }


        public void EnterPreparationMode()
        {
            fsm.ChangeState(States.Preparation);
        }

        /// <summary>
        /// Dismisses the unlock panel and clears the unlock index in memory and in the save, so the
        /// panel does not come back on the next Preparation or launch. The HUD is refreshed only if
        /// the game is still in Preparation.
        /// </summary>
        public void CancelShowingDefensesUnlocked()
        {
            
            unlockedItemIndex = 0;
            GameHistory.UpdateUnlockIndex(0);
            GameHistory.SaveGameData();
            if (fsm.State == States.Preparation)
            {
                if (ReadyForPurge())
                {
                    hudPanel.CommenceHUD();
                }
                else
                {
                    hudPanel.PreparationHUD();
                }
            }
        }

        #endregion Preparation Phase
        #region Selection Phase
        /// <summary>
        /// Opens the selection panel with the unlock index so it can point out the new defense,
        /// then clears and saves the index the same way the cancel path does.
        /// </summary>
        void Selection_Enter()
        {
            hudPanel.SelectionHUD();

            selectionPanel.ShowPanel(true, unlockedItemIndex);
            unlockedItemIndex = 0;
            GameHistory.UpdateUnlockIndex(0);
            GameHistory.SaveGameData();

        }

        void Selection_Update()
        {

        }

        /// <summary>
        /// The half-second wait delays the next state's Enter until this coroutine finishes, giving
        /// the panel time to hide.
        /// </summary>
        IEnumerator Selection_Exit()
        {
            selectionPanel.ShowPanel(false, 0);
            yield return new WaitForSeconds(.5f);
        }

        public void EnterSelectionMode()
        {
            fsm.ChangeState(States.Selection);
        }

        #endregion Selection Phase

        #region Placement Phase
        /// <summary>
        /// When PlaceItem set a prefab, or a wall was just picked, a new instance is spawned. When
        /// entered by tapping an existing item in Preparation, placementItem is null and
        /// adjustedItem is the one edited.
        /// </summary>
        void Placement_Enter()
        {
            if(placementItem != null)
            {
                SpawnPlacementItem();
            }
            hudPanel.PlacementHUD();
        }

        /// <summary>
        /// Clears the placement references so the next state starts with no item in hand, then
        /// waits half a second.
        /// </summary>
        IEnumerator Placement_Exit()
        {
            placementItem = null;
            placementItemPrefab = null;
            adjustedItem = null;
            yield return new WaitForSeconds(.5f);
        }

        /// <summary>
        /// Records the chosen prefab. In the editor the item is spawned and confirmed at once,
        /// without entering Placement, using whatever floorPlane or wallPlane currently hold. On
        /// device, floor items go straight to Placement because the floor was fixed during the room
        /// scan, while wall items go through WallScan first so a wall can be chosen.
        /// </summary>
        public void PlaceItem(GameObject _placementItem)
        {
            placementItemPrefab = _placementItem;
            // This is the prefab's component, not a scene instance. Its non-null value is what
            // tells Placement_Enter to spawn.
            placementItem = placementItemPrefab.GetComponent<DefenseItem>();

            if (Application.isEditor)
            {
                if (placementItem != null)
                {
                    SpawnPlacementItem();
                    ConfirmItemPlacement();
                }
                    
            }
            else
            {
                // On device the prefab must carry a DefenseItem, because properties is read here
                // without a null check.
                if(placementItem.properties.location == DefenseLocation.floor)
                {
                    fsm.ChangeState(States.Placement);
                }
                else
                {
                    fsm.ChangeState(States.WallScan);
                }
            }
            
            
        }

        /// <summary>
        /// A new item is added to placedItems and the counters on both panels are refreshed. An
        /// adjusted item is already in the list, so it is only finalized. Both paths return to
        /// Preparation.
        /// </summary>
        public void ConfirmItemPlacement()
        {
            if(placementItem != null)
            {
                placedItems.Add(placementItem);
                placementItem.ItemPlaced();
                selectionPanel.ItemPlaced(placementItem);
                selectionPanel.SetDefensePlacementStatus(placedItems.Count, currentPurge.numberDefenses);
                hudPanel.SetDefensePlacementStatus(placedItems.Count, currentPurge.numberDefenses);
            }
            else if(adjustedItem != null)
            {
                adjustedItem.ItemPlaced();
                
            }
            fsm.ChangeState(States.Preparation);
        }

        /// <summary>
        /// In Placement, the spawned instance is cancelled. In WallScan nothing has been spawned
        /// yet, so the reference is simply dropped. Cancelling an edit removes the adjusted item
        /// from placedItems and the panels instead of restoring it.
        /// </summary>
        public void CancelItemPlacement()
        {
            if (placementItem != null)
            {
                if (fsm.State == States.Placement)
                {
                    placementItem.ItemCancelled();
                }
                if(fsm.State == States.WallScan)
                {
                    placementItem = null;
                }
            }
            else if (adjustedItem != null)
            {
                placedItems.Remove(adjustedItem);
                selectionPanel.ItemsRemoved(new List<DefenseItem>() { adjustedItem });
                adjustedItem.ItemCancelled();
                selectionPanel.SetDefensePlacementStatus(placedItems.Count, currentPurge.numberDefenses);
                hudPanel.SetDefensePlacementStatus(placedItems.Count, currentPurge.numberDefenses);
            }
            fsm.ChangeState(States.Preparation);
        }
        #endregion Placement Phase

        #region Wall Scan Phase

        /// <summary>
        /// Number of wall planes known when this scan began. WallScan_Update compares against it to
        /// tell whether any new wall appeared.
        /// </summary>
        int initialWallPlaneCount;
        float wallScanTimer;
        /// <summary>
        /// True until the first wall-scan popup is confirmed, so the popup appears once per
        /// GameManager lifetime.
        /// </summary>
        bool firstWallScan = true;
        /// <summary>
        /// Logs the start and shows the popup on the first scan, waiting for confirmation. It then
        /// snapshots the wall count, reshows earlier wall markers so they can be reused, clears
        /// wallPlane so SelectPlane accepts a tap, and starts the point cloud, scan panel and
        /// sound.
        /// </summary>
        IEnumerator WallScan_Enter()
        {
            Analytics.LogWallScanStart();
            if(firstWallScan)
            {
                PopUpMessage.Show("SCAN A WALL", "Find a wall that is not blank and get close to it. Slowly move your device until a grid appears. Picture frames and posters work great.", ConfirmWallScanMessage, false);

            }

            // On later scans the flag is already false, so this loop exits immediately.
            while(firstWallScan)
            {
                yield return null;
            }

            initialWallPlaneCount = possibleWallPlanes.Count;

            ShowWallPlaneMarkers(true);

            wallPlane = null;
            hudPanel.WallScanHUD();

            ActivatePointCloud(true);
            roomScanPanel.StartRoomScan(DefenseLocation.wall);
            UIAudioManager.instance.QueueSound(UIClipType.scanning);

            wallScanTimer = 0;
        }

        void ConfirmWallScanMessage()
        {
            firstWallScan = false;
        }

        /// <summary>
        /// The timer advances only while no AR warning is shown. After 30 s with no wall beyond the
        /// entry snapshot, a warning is raised and the count restarts. Example: 2 walls at entry
        /// and still 2 at 30.1 s gives a warning and a timer of 0. Once a new wall appears, no
        /// further warnings fire during this scan.
        /// </summary>
        void WallScan_Update()
        {
            if (!ARObserver.WarningActive)
            {
                wallScanTimer += Time.deltaTime;
            }
            
            if(wallScanTimer > 30 && possibleWallPlanes.Count <= initialWallPlaneCount)
            {
                ARObserver.instance.WallScanWarning();
                wallScanTimer = 0;
            }
        }

        /// <summary>
        /// Hides the markers and point cloud and stops the sound. The scan panel is ended only when
        /// a wall was chosen, because the cancel path leaves wallPlane null. The logged time counts
        /// from the last warning reset.
        /// </summary>
        void WallScan_Exit()
        {
            ActivatePointCloud(false);
            ShowWallPlaneMarkers(false);
            
            if(wallPlane != null)
            {
                roomScanPanel.EndRoomScan();
            }
            UIAudioManager.instance.StopSound(UIClipType.scanning);
            Analytics.LogWallScanFinish(wallScanTimer);
        }

        #endregion Wall Scan Phase

        #region Menu Phase

        /// <summary>
        /// ExitMenuMode returns to Preparation, whose Enter closes this menu by checking LastState.
        /// </summary>
        void Menu_Enter()
        {
            gameMenuPanel.ShowGameMenu(true);
            hudPanel.HideHUD();
        }
        #endregion Menu Phase
        #region Purge Phase
        /// <summary>
        /// The event sequence is computed before anything else so willDie is known before the first
        /// Purge_Update. It then switches the UI, fog, ambience and music to the night and starts
        /// every placed defense.
        /// </summary>
        void Purge_Enter()
        {
            Analytics.LogPurgeNight(currentPurge.purgeNumber);
            DeterminePurgeSequence();
            purgeConfirmationPanel.ShowPurgeConfirmation(false);
            hudPanel.PurgeHUD();
            fogController.StartFog();

            ambientSoundSystem.Activate();
            

            if (musicManager != null)
            {
                musicManager.StartMusic(purgeMusic, false);
            }

            foreach (DefenseItem item in placedItems)
            {
                item.BeginPurge();
            }

        }
        /// <summary>
        /// Time is advanced before events are checked, so events compare against this frame's
        /// elapsed time.
        /// </summary>
        void Purge_Update()
        {
            UpdatePurgeTime();
            CheckPurgeEvents();
        }

        void Purge_Exit()
        {
            if (musicManager != null)
            {
                musicManager.FadeOutMusic();
            }
            ambientSoundSystem.Stop();
        }

        public void BeginPurge()
        {
            fsm.ChangeState(States.Purge);
        }

        #endregion Purge Phase
        #region End Purge Phase
        /// <summary>
        /// Closes any open quit prompt, shows the win and saves progress. UpdatePurgeCounts reports
        /// whether an unlock happened. The unlocked item is the one whose unlockPurge equals the
        /// new highest survived night. Placed items are refreshed and kept for the next night.
        /// </summary>
        void Survive_Enter()
        {
            if(quitConfirmationPanel.isActive)
            {
                quitConfirmationPanel.ShowQuitConfirmationPanel(false);
            }
            hudPanel.CompletePurge(true);

            humanSounds.StopSounds();

            survivedPanel.ShowSurvivedPanel(currentPurge.purgeNumber);
            UIAudioManager.instance.QueueSound(UIClipType.survived);
            bool unlock = GameHistory.UpdatePurgeCounts(purgeSet.Count);
            if (unlock)
            {
                // FindIndex gives -1 when no item matches. Any result not above 0 is kept in
                // memory as 0, meaning nothing to announce.
                int itemIndex = selectionPanel.itemSet.items.FindIndex(x => x.properties.unlockPurge == GameHistory.currentGameData.highestSurvivedPurge);
                if (itemIndex > 0)
                {
                    unlockedItemIndex = itemIndex;
                } else
                {
                    unlockedItemIndex = 0;
                }
                GameHistory.UpdateUnlockIndex(itemIndex);
            }
            else
            {
                GameHistory.UpdateUnlockIndex(0);
            }

            GameHistory.UpdateItemStats(selectionPanel.itemSet);
            GameHistory.SaveGameData();

            foreach(DefenseItem item in placedItems)
            {
                item.RefreshItem();
            }
            fogController.StopFog();
        }

        /// <summary>
        /// A death resets progress and item damage in the save and repairs every active defense in
        /// the item set. It also destroys the placed objects and empties the list, so the next
        /// night starts with nothing placed.
        /// </summary>
        void Fail_Enter()
        {
            if (quitConfirmationPanel.isActive)
            {
                quitConfirmationPanel.ShowQuitConfirmationPanel(false);
            }
            diedPanel.ShowDiedPanel(currentPurge.purgeNumber);
            hudPanel.CompletePurge(false);
            UIAudioManager.instance.QueueSound(UIClipType.died);
            GameHistory.ClearPurgeCount();
            GameHistory.ClearItemDamage();
            GameHistory.SaveGameData();

            foreach (DefenseItem item in selectionPanel.itemSet.items)
            {
                if (item.properties is ActiveDefenseProperties)
                {
                    // The cast cannot fail, because the is check above guarantees the type.
                    ActiveDefenseProperties activeDefense = (ActiveDefenseProperties)item.properties;
                    activeDefense.RepairDefense();
                }
            }

            foreach (DefenseItem item in placedItems)
            {
                Destroy(item.gameObject);
            }
            placedItems.Clear();
            fogController.StopFog();

            humanSounds.StopSounds();
        }

        /// <summary>
        /// Reloads the save that Survive or Fail just wrote. PrepareForGame(false) keeps
        /// placedItems, which is already empty after Fail and still holds the surviving defenses
        /// after Survive. The matching result panel is hidden, then the game returns to
        /// Preparation.
        /// </summary>
        void GoToNext_Enter()
        {
            GameHistory.LoadGameData();
            if(fsm.LastState == States.Fail)
            {
                PrepareForGame(false);
                diedPanel.HideDiedPanel();
            }
            if(fsm.LastState == States.Survive)
            {
                PrepareForGame(false);
                survivedPanel.HideSurvivedPanel();
            }
            selectionPanel.ReinitializeDefenseItems();
            fsm.ChangeState(States.Preparation);
        }
        #endregion End Purge Phase

        #region Prepping for Purge

        /// <summary>
        /// Shows the start-night prompt and hides the HUD. NotReadyForPurge backs out of the
        /// prompt, and BeginPurge goes ahead.
        /// </summary>
        public void PurgeConfirmation()
        {
            purgeConfirmationPanel.ShowPurgeConfirmation(true);
            UIAudioManager.instance.QueueSound(UIClipType.alert);
            hudPanel.HideHUD();
        }

        public void NotReadyForPurge()
        {
            purgeConfirmationPanel.ShowPurgeConfirmation(false);
            hudPanel.CommenceHUD();
        }

        public void RequestCalibration ()
        {
            PopUpMessage.Show("ARE YOU SURE?", "All placed items will be cleared and you will have to scan the room again.", ConfirmCalibration, true);
        }

        /// <summary>
        /// Resetting HasLaunched to 0 makes the reloaded scene skip the welcome message and start a
        /// fresh room scan. The reload destroys this object, so OnDestroy unsubscribes the AR
        /// events.
        /// </summary>
        public void ConfirmCalibration ()
        {
            UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            PlayerPrefs.SetInt("HasLaunched", 0);

            SceneManager.LoadScene("Main");
        }

        /// <summary>
        /// Tells the selection panel that every placed item is gone and empties the list, so both
        /// counters show 0 of numberDefenses before returning to Preparation.
        /// </summary>
        public void ClearAllItems()
        {
            selectionPanel.ItemsRemoved(placedItems);
            placedItems.Clear();
            selectionPanel.SetDefensePlacementStatus(placedItems.Count, currentPurge.numberDefenses);
            hudPanel.SetDefensePlacementStatus(placedItems.Count, currentPurge.numberDefenses);
            fsm.ChangeState(States.Preparation);
        }

        public void SurvivedPurge()
        {
            fsm.ChangeState(States.Survive);
        }

        public void Died()
        {
            fsm.ChangeState(States.Fail);
        }

        /// <summary>
        /// newGame is true only from Init_Enter, where any leftover placements are cleared.
        /// GoToNext passes false to keep them. The method reads the current night and highest
        /// survived night from the save, finds or creates the night's settings, loads item stats
        /// and the unlock index, and resets the purge counters and HUD.
        /// </summary>
        void PrepareForGame(bool newGame = true)
        {
            if (newGame)
            {
                placedItems.Clear();
            }

            if (musicManager != null)
            {
                musicManager.StartMusic(preparationMusic, false);
            }

            purgeNumber = GameHistory.currentGameData.currentPurge;
            unlockedPurge = GameHistory.currentGameData.highestSurvivedPurge;
            currentPurge = purgeSet.Find(x => x.purgeNumber == purgeNumber);

            // When the save points past the configured nights, the last entry's values are copied
            // under the new number and appended so later lookups find it. Example: nights 1 to 10
            // configured and the save at 12 gives night 12 with night 10's settings. purgeSet must
            // not be empty here.
            if (currentPurge == null)
            {
                PurgeProperties lastPurge = purgeSet[purgeSet.Count - 1];
                PurgeProperties extraPurge = new PurgeProperties();
                extraPurge.purgeNumber = purgeNumber;
                extraPurge.attackPoints = lastPurge.attackPoints;
                extraPurge.maxAttackPoints = lastPurge.maxAttackPoints;
                extraPurge.minRoundAttackPoints = lastPurge.minRoundAttackPoints;
                extraPurge.numberDefenses = lastPurge.numberDefenses;
                extraPurge.minActiveDefenses = lastPurge.minActiveDefenses;
                extraPurge.purgeTime = lastPurge.purgeTime;
                currentPurge = extraPurge;
                purgeSet.Add(extraPurge);
            }

            GameHistory.GetItemStats(selectionPanel.itemSet);
            unlockedItemIndex = GameHistory.currentGameData.unlockIndex;

            eventIndex = 0;
            waveIndex = 0;
            // Resetting these means the next Purge starts at time zero with its first event.
            purgeTimeElapsed = 0f;

            hudPanel.SetPurgeSurvivedNumber(purgeNumber - 1);
            hudPanel.SetPurgeNightNumber(purgeNumber);
            selectionPanel.SetDefensePlacementStatus(placedItems.Count, currentPurge.numberDefenses);
            hudPanel.SetDefensePlacementStatus(placedItems.Count, currentPurge.numberDefenses);
            // The timer shows the full night length before it starts counting down.
            hudPanel.UpdateTimerText(currentPurge.purgeTime);
            ambientSoundSystem.Restart();
        }
        #endregion Prepping for Purge
        #region THE REST
        public void EditItem()
        {

        }

        public void ExitGameInitialize()
        {
            quitConfirmationPanel.ShowQuitConfirmationPanel(true);
        }

        public void ExitGameConfirmed()
        {
            // Loads the first scene in the build settings.
            SceneManager.LoadScene(0);
        }


        public void EnterCameraMode()
        {
            
        }

        public void ExitCameraMode()
        {
            
        }

        public void EnterMenuMode()
        {
            fsm.ChangeState(States.Menu);
        }

        public void ExitMenuMode()
        {
            fsm.ChangeState(States.Preparation);
        }

        public void GoToNextPurge()
        {
            fsm.ChangeState(States.GoToNext);
        }

        /// <summary>
        /// Goes to Selection, whose Enter passes the unlock index to the panel.
        /// </summary>
        public void ShowUnlockedDefenses()
        {
            fsm.ChangeState(States.Selection);
        }
        #endregion
        #region Defense Item and placement
        /// <summary>
        /// Ready requires exactly numberDefenses placed and at least minActiveDefenses of them
        /// active. Example: 5 slots with a minimum of 3 active, 5 placed with 2 active, shows the
        /// popup asking for 1 more and returns false. With fewer than 5 placed it returns false
        /// without a popup.
        /// </summary>
        public bool ReadyForPurge()
        {
            bool ready = false;
            if (MaxItemsPlaced())
            {
                // A defense counts as active when its properties are ActiveDefenseProperties.
                List<DefenseItem> activeDefenses = placedItems.FindAll(x => x.properties is ActiveDefenseProperties);
                if (activeDefenses.Count >= currentPurge.minActiveDefenses)
                {
                    ready = true;
                } else
                {
                    int defensesNeeded = currentPurge.minActiveDefenses - activeDefenses.Count;
                    PopUpMessage.Show("NOT SAFE ENOUGH", "Try swapping out some of your decorative items for stronger defenses. You still need " + defensesNeeded + " more defenses that will actively protect you!", OKnotEnoughDefenses, false);
                }
            }
            return ready;
        }

        public bool MaxItemsPlaced()
        {
            bool maxed = false;
            // Equality rather than a greater-than-or-equal check, so a count above the limit does
            // not count as maxed.
            if (placedItems.Count == currentPurge.numberDefenses)
            {
                maxed = true;
            }
            return maxed;
        }

        /// <summary>
        /// Matches on the properties reference, so any placed instance sharing the same properties
        /// object counts as placed.
        /// </summary>
        public bool ItemPlaced(DefenseItem _item)
        {
            DefenseItem matchingItem = placedItems.Find(x => x.properties == _item.properties);
            if(matchingItem == null)
            {
                return false;
            }
            return true;
        }

        void OKnotEnoughDefenses()
        {

        }
        #endregion

        #region AR Foundation Tracking and Plane Detection

        public void OnSystemStateChanged(ARSystemStateChangedEventArgs args)
        {

        }

        /// <summary>
        /// Markers are made only during the two scan states. destroyOnRemoval = false keeps the
        /// plane's GameObject alive if tracking drops it, so stored floorPlane and wallPlane
        /// references stay usable.
        /// </summary>
        public void OnPlaneAdded(ARPlaneAddedEventArgs args)
        {
            if (fsm.State == States.RoomScan || fsm.State == States.WallScan)
            {
                args.plane.destroyOnRemoval = false;
                PlacePlaneMarker(args.plane);
            }
        }

        /// <summary>
        /// Finds the visualizer lazily. If none exists, the method returns before touching the
        /// point cloud manager, so the manager is toggled only when a visualizer is found.
        /// </summary>
        void ActivatePointCloud(bool activate)
        {
            if(pointVisualizer == null)
            {
                pointVisualizer = FindObjectOfType<ARPointCloudParticleVisualizer>();
                if (pointVisualizer == null)
                {
                    return;
                }
            }

            if (activate)
            {
                pointVisualizer.enabled = true;
            }
            else
            {
                pointVisualizer.enabled = false;
            }

            pointCloudManager.enabled = activate;
        }

        /// <summary>
        /// Keeps only upward planes during RoomScan and vertical planes during WallScan, and
        /// ignores any other orientation. Because the wall list is never cleared, PlaneFound fires
        /// only for the first wall found across all scans.
        /// </summary>
        void PlacePlaneMarker(ARPlane plane)
        {
            GameObject planeMarkerObj;
            PlanePlacementMarker planeMarkerComponent = null;
            if(fsm.State == States.RoomScan)
            {
                if (plane.boundedPlane.Alignment == PlaneAlignment.HorizontalUp)
                {
                    planeMarkerObj = Instantiate(planePlacementPrefab.gameObject, sessionOrigin.trackablesParent);
                    planeMarkerComponent = planeMarkerObj.GetComponent<PlanePlacementMarker>();
                    possibleFloorPlanes.Add(planeMarkerComponent);
                }
            }
            if (fsm.State == States.WallScan)
            {
                if (plane.boundedPlane.Alignment == PlaneAlignment.Vertical)
                {
                    planeMarkerObj = Instantiate(planePlacementPrefab.gameObject, sessionOrigin.trackablesParent);
                    planeMarkerComponent = planeMarkerObj.GetComponent<PlanePlacementMarker>();
                    possibleWallPlanes.Add(planeMarkerComponent);

                    if(possibleWallPlanes.Count == 1)
                    {
                        roomScanPanel.PlaneFound();
                    }
                }
            }
            
            if(planeMarkerComponent != null)
            {
                planeMarkerComponent.InitializePlaneMarker(plane);
            }
            
        }
        #endregion
        #region Touch Click Control

        /// <summary>
        /// Single taps do nothing in RoomScan and Purge. In WallScan a tap picks a wall. In
        /// Placement it reselects the item in hand. In Preparation, unless the HUD camera is
        /// active, tapping a placed defense makes it adjustedItem and enters Placement to edit it.
        /// </summary>
        public void RegisterSingleTouch(Vector2 screenPoint)
        {
            switch(fsm.State)
            {
                case States.RoomScan:
                    break;
                case States.WallScan:
                    SelectPlane(screenPoint, DefenseLocation.wall);
                    break;
                case States.Placement:
                    SelectItem(screenPoint);
                    break;
                case States.Preparation:
                    if(hudPanel.cameraActive)
                    {
                        
                    } else
                    {
                        if(SelectItem(screenPoint))
                        {
                            fsm.ChangeState(States.Placement);
                        }
                    }

                    break;

                case States.Purge:
                    break;
            }
        }

        public void RegisterTouchMovement(Vector2 screenPoint, Vector2 deltaPosition)
        {
            switch(fsm.State)
            {
                case States.Placement:
                    ItemMovement(screenPoint);
                    break;
            }
            
        }

        /// <summary>
        /// Releasing the touch deselects whichever item was being dragged.
        /// </summary>
        public void RegisterSingleTouchEnd()
        {
            switch (fsm.State)
            {
                case States.Placement:
                    if (placementItem != null)
                    {
                        placementItem.SelectItem(false);
                    }
                    if (adjustedItem != null)
                    {
                        adjustedItem.SelectItem(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts two-finger mode on one item, preferring the new item over the adjusted one. The
        /// end and motion handlers below act on both if both are set.
        /// </summary>
        public void RegisterDoubleTouch(Vector2 touchVector)
        {
            switch (fsm.State)
            {
                case States.Placement:
                    if (placementItem != null)
                    {
                        placementItem.TwoTouchModeSelector(true, touchVector);
                    } else if(adjustedItem != null)
                    {
                        adjustedItem.TwoTouchModeSelector(true, touchVector);
                    }
                    break;

            }
        }

        public void RegisterDoubleTouchEnd()
        {
            switch (fsm.State)
            {
                case States.Placement:
                    if (placementItem != null)
                    {
                        placementItem.TwoTouchModeSelector(false, new Vector2());
                    }
                    if (adjustedItem != null)
                    {
                        adjustedItem.TwoTouchModeSelector(false, new Vector2());
                    }
                    break;

            }
        }

        public void RegisterDoubleTouchMotion(Vector2 currentTouchVector)
        {
            switch (fsm.State)
            {
                case States.Placement:
                    if (placementItem != null)
                    {
                        placementItem.RotateItem(currentTouchVector);
                        placementItem.ScaleItem(currentTouchVector);
                        
                    }
                    if (adjustedItem != null)
                    {
                        adjustedItem.RotateItem(currentTouchVector);
                        adjustedItem.ScaleItem(currentTouchVector);
                    }
                    break;
            }
        }

        /// <summary>
        /// Raycasts against plane bounds and uses only the first hit, matching its trackableId
        /// against the marker list. A wall is accepted only while wallPlane is null, so the first
        /// valid tap wins and Placement spawns the item on it.
        /// </summary>
        void SelectPlane(Vector2 screenPoint, DefenseLocation location)
        {
            List<ARRaycastHit> hitResults = Utilities.CameraTrackablesHits(sessionOrigin, screenPoint, TrackableType.PlaneWithinBounds);

            if (location == DefenseLocation.floor)
            {
                if (hitResults.Count > 0 && floorPlane == null)
                {
                    PlanePlacementMarker touchedFloor = possibleFloorPlanes.Find(x => x.trackableID == hitResults[0].trackableId);
                    floorPlane = touchedFloor != null ? touchedFloor.arPlane : null;
                    if (floorPlane == null)
                    {
                        Debug.LogError("Touched plane not on list!?");
                    }
                    else
                    {
                        fsm.ChangeState(States.Preparation);
                    }
                }
            }
            if(location == DefenseLocation.wall)
            {
                if (hitResults.Count > 0 && wallPlane == null)
                {
                    PlanePlacementMarker touchedWall = possibleWallPlanes.Find(x => x.trackableID == hitResults[0].trackableId);
                    wallPlane = touchedWall != null ? touchedWall.arPlane : null;
                    if (wallPlane == null)
                    {
                        Debug.LogError("Touched plane not on list!?");
                    }
                    else
                    {
                        UIAudioManager.instance.PlaySound(UIClipType.placeObjectWall);
                        fsm.ChangeState(States.Placement);
                    }
                }
            }
            
        }

        /// <summary>
        /// Entries that Unity reports as destroyed are skipped. The list itself is not emptied.
        /// </summary>
        void CleanUpPlacementPlanes(List<PlanePlacementMarker> planeMarkers)
        {
            foreach(PlanePlacementMarker ppm in planeMarkers)
            {
                if(ppm != null)
                {
                    ppm.DestroyPlaneMarker();
                }
            }
            
        }

        void ShowWallPlaneMarkers(bool show)
        {
            foreach(PlanePlacementMarker ppm in possibleWallPlanes)
            {
                ppm.ShowPlaneMarker(show);
            }
        }

        /// <summary>
        /// Spawns under the trackables parent so the item moves with AR space, and replaces
        /// placementItem with the instance's component. The item is attached to the floor or wall
        /// according to its location.
        /// </summary>
        void SpawnPlacementItem()
        {
            GameObject spawnedItem = Instantiate(placementItemPrefab, sessionOrigin.trackablesParent);
            placementItem = spawnedItem.GetComponent<DefenseItem>();
            if (placementItem.properties.location == DefenseLocation.floor)
            {
                placementItem.InitializePlacement(floorPlane);
            }
            else
            {
                placementItem.InitializePlacement(wallPlane);
            }
        }


        /// <summary>
        /// Physics raycast from the main camera, resolving the hit to a DefenseItem on that object
        /// or any parent. The item in hand is reselected. In Preparation with no new item, the
        /// touched defense becomes adjustedItem.
        /// </summary>
        bool SelectItem(Vector2 screenPoint)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(screenPoint);
            bool didTouch = Physics.Raycast(ray, out hit);
            if (didTouch)
            {
                DefenseItem touchedItem = hit.collider.gameObject.GetComponentInParent<DefenseItem>();
                if(touchedItem != null)
                {
                    if(touchedItem == placementItem || touchedItem == adjustedItem)
                    {
                        touchedItem.SelectItem(true);
                        
                    }
                    else if (fsm.State == States.Preparation && placementItem == null)
                    {
                        adjustedItem = touchedItem;
                        touchedItem.SelectItem(true);
                    }
                }
            }
            // Returns true whenever the ray hit any DefenseItem, even one that was not selected.
            // The && keeps hit from being read when nothing was struck.
            return didTouch && hit.collider.gameObject.GetComponentInParent<DefenseItem>() != null;
        }


        void ItemMovement(Vector2 screenPoint)
        {
            if(placementItem != null)
            {
                placementItem.MoveItem(screenPoint);
            }
            else if(adjustedItem != null)
            {
                adjustedItem.MoveItem(screenPoint);
            }
        }
        #endregion Touch Click Control
        #region Purge Control

        /// <summary>
        /// Remaining time is floored for display. For example, 60 - 12.4 gives 47. After timeout,
        /// FloorToInt rounds toward negative infinity, so -0.3 shows as -1.
        /// </summary>
        void UpdatePurgeTime()
        {
            purgeTimeElapsed += Time.deltaTime;
            float time = currentPurge.purgeTime - purgeTimeElapsed;
            
            hudPanel.UpdateTimerText(Mathf.FloorToInt(time));
        }

        /// <summary>
        /// The calculator builds the whole night up front from the placed defenses and the night's
        /// settings, and its list replaces the old one. willDie is fixed here for the rest of the
        /// night.
        /// </summary>
        void DeterminePurgeSequence()
        {
            currentPurgeEvents.Clear();
            currentPurgeEvents = purgeEventCalculator.GetPurgeEventSequence(placedItems, currentPurge);

            Debug.Log("Purge Events in GameManager:");
            foreach (PurgeEvent p in currentPurgeEvents)
            {
                Debug.Log(p.itemAffected + ":" + p.eventTime);
            }

            willDie = currentPurgeEvents.Exists(x => x.deathblow == true);
            Debug.Log("PURGE CALCULATIONS COMPLETE");
        }
        
        /// <summary>
        /// Runs every Purge frame. It handles the timeout win and plays a heartbeat in the last 5
        /// seconds, then fires at most one event per frame in list order, so two events due in the
        /// same frame fire on consecutive frames.
        /// </summary>
        void CheckPurgeEvents()
        {
            if(!willDie && purgeTimeElapsed > currentPurge.purgeTime)
            {
                SurvivedPurge();
            }

            if(currentPurge.purgeTime - purgeTimeElapsed <= 5)
            {
                humanSounds.PlayHeartBeat(5.1f);
            }

            if(eventIndex < currentPurgeEvents.Count)
            {
                if(purgeTimeElapsed >= currentPurgeEvents[eventIndex].eventTime)
                {
                    PurgeEvent purgeEvent = currentPurgeEvents[eventIndex];
                    // The affected defense is told whether this event is the killing blow.
                    purgeEvent.itemAffected.NextEvent(currentPurgeEvents[eventIndex].deathblow);
                    eventIndex++;
                    // waveIndex advances by one step when an event belongs to a later wave.
                    // Breathing then lasts from that wave's first to last event plus 3 s. Example:
                    // events at 20, 24 and 29 give 29 - 20 + 3 = 12 s, and a wave with no events
                    // gives 3 s.
                    if(waveIndex < purgeEvent.waveIndex)
                    {
                        waveIndex++;

                        List<PurgeEvent> waveEvents = currentPurgeEvents.FindAll(x => x.waveIndex == waveIndex);
                        float waveTime = 3;
                        if(waveEvents.Count > 0)
                        {
                            waveTime = waveEvents[waveEvents.Count - 1].eventTime - waveEvents[0].eventTime + 3;
                        }
                        
                        humanSounds.PlayHeavyBreathing(waveTime);
                    }
                }
            }

            
        }



        #endregion Purge Control

    }
}
