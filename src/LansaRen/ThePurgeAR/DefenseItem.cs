using Sirenix.OdinInspector;
using MonsterLove.StateMachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using UnityEngine.Experimental.XR;

namespace LansaRen.ThePurgeAR
{
    /// <summary>
    /// Defense data and methods that allows for changing of properties, animations, sounds. 
    /// Would NOT include programmatic changes such as LastingDefense.
    /// </summary>
    public class DefenseItem : MonoBehaviour
    {
        /// <summary>
        /// STATES
        /// Init - Initialization of values from DefenseProperties, generally when something placed. Exits to Placed.
        /// Placed - Object static in arena.
        /// Canceled - Non-interactive termination of the object.
        /// Moving - Single-touch moving object.
        /// Rotating - Two-touch rotating object. 
        /// Scaling - Two-touch scaling object.
        /// RotatingScaling - Two-touch rotating-and-scaling object.
        /// Purge - Object active during Purge mode.
        /// </summary>
        public enum States { Init, Placed, Canceled, Moving, Rotating, Scaling, RotatingScaling, Purge }
        private StateMachine<States> fsm;

        public DefenseProperties properties;
        private ARPlane plane;
        private DefenseItemWorldUI worldUI;

        private Transform modelParent;
        private Animator objectAnimator;
        private Animator uiAnimator;
        private bool damagedPlacement;

        private Quaternion startingRotation;
        private Vector3 originalTouchVector;
        private Vector3 baselineScale;
        private float startingScale;

        // only lasting defenses 
        private bool activeDefense;
        private int remainingHealth;
        private int animationIndex;
        private bool deathEventInProgress;

        // random sound variables
        private float randomSoundTimer;
        private float randomAnimationTimer;
        private List<AudioClip> randomSoundPlaylist = new List<AudioClip>();
        private int activeAnimationIndex;

        //UI references.
        private DefenseItemWorldUI uiPrefab;
        private Transform uiParent;

        void Awake()
        {
            //Every item needs its own UI.
            uiPrefab = Resources.Load<GameObject>("UI/DefenseItemWorldCanvas").GetComponent<DefenseItemWorldUI>();
            uiParent = transform.Find("UI");

            modelParent = transform.Find("Model");
            baselineScale = new Vector3(modelParent.localScale.x, modelParent.localScale.y, modelParent.localScale.z);

            objectAnimator = GetComponentInChildren<Animator>();
            if (objectAnimator == null)
            {
                objectAnimator = gameObject.AddComponent<Animator>();
            }
            fsm = StateMachine<States>.Initialize(this);
        }

        void Start() { }

        void Update() { }

        void Init_Enter()
        {
            if (properties is ActiveDefenseProperties)
            {
                activeDefense = true;
            }
            SetupUI();
            GetStartingHealth();
            fsm.ChangeState(States.Placed);
        }

        void Placed_Enter()
        {
            ChangeAnimation();
        }

        void Canceled_Enter()
        {
            Destroy(gameObject);
        }

        void Moving_Enter()
        {
            ChangeAnimation();
        }

        void Rotating_Enter()
        {
            uiAnimator.SetTrigger("rotationShow");
            ChangeAnimation();
        }

        void Rotating_Exit()
        {
            uiAnimator.SetTrigger("rotationHide");
        }

        void Scaling_Enter(){
        }

        void Scaling_Exit(){
        }

        void RotatingScaling_Enter()
        {
            uiAnimator.SetTrigger("rotationShow");
            ChangeAnimation();
        }

        void RotatingScaling_Exit()
        {
            uiAnimator.SetTrigger("rotationHide");
        }

        void Purge_Enter()
        {
            randomSoundTimer = 0.0f;

            // Start full-time animations. DON't LOOP HEALTH-BASED anims
            if (properties.purgeActiveAnimationLoop)
            {
                objectAnimator.SetInteger("active", 1);
            }
        }

        void Purge_Update()
        {
            CheckRandomSounds();
            CheckRandomAnimations();
        }

        /// <summary>
        /// Exiting purge mode. Fade out.
        /// </summary>
        void Purge_Exit()
        {
            objectAnimator.SetInteger("active", 0);
            FadeAudio();
        }

        /// <summary>
        /// FSM Function - Places the object in a initial location from plane and initializes other dfefense properties.
        /// </summary>
        /// <param name="_plane"></param>
        public void InitializePlacement(ARPlane _plane)
        {
            // allows for debug testing in editor
            if (!Application.isEditor)
            {
                this.plane = _plane;

                // position object on point touched on detected plane
                bool successfulPlacement = false;
                TrackableType trackableType = TrackableType.PlaneWithinInfinity;
                Vector2 screenPoint = new Vector2(Screen.width/2, Screen.height/2);
                List<ARRaycastHit> touchPlaneHits = Utilities.CameraTrackablesHits(GameManager.SessionOrigin, screenPoint, trackableType);

                // Find out if this plane is in the hit list from the screen point
                if (touchPlaneHits.Count > 0)
                {
                    ARRaycastHit hit = touchPlaneHits.Find(x => x.trackableId == plane.boundedPlane.Id);
                    try
                    {
                        successfulPlacement = hit.trackableId == plane.boundedPlane.Id;
                        transform.localPosition = hit.pose.position + properties.placementOffset;
                        transform.localRotation = Quaternion.Euler(0, plane.boundedPlane.Pose.rotation.eulerAngles.y - 90, 0);
                    }
                    catch
                    {
                        successfulPlacement = false;
                        Debug.Log("Failed plane hit in an extraordinary circumstance. Placing with other means.");
                    }
                }
                
                // Not on designated plane.
                if (!successfulPlacement)
                {
                    // No matching plane. Must place objects on already placed wall.
                    if (properties.location == DefenseLocation.wall)
                    {
                        transform.localPosition = plane.boundedPlane.Pose.position;
                        
                    }
                    // No matching plane. Object will just be placed forward of user.
                    else
                    {
                        transform.position = new Vector3(Camera.main.transform.position.x + Camera.main.transform.forward.x, GameManager.SessionOrigin.transform.position.y + plane.boundedPlane.Center.y, Camera.main.transform.position.z + Camera.main.transform.forward.z);
                    }
                    transform.localRotation = Quaternion.Euler(0, plane.boundedPlane.Pose.rotation.eulerAngles.y - 90, 0);
                }

                if(properties.location == DefenseLocation.wall)
                {
                    // For walls object needs to face inward unless it was placed in a VERY weird spot.
                    Vector3 cornerDir = transform.forward.normalized;
                    Vector3 cameraDir = (Camera.main.transform.position - transform.position).normalized;
                    float dot = Vector3.Dot(cornerDir, cameraDir);

                    if (dot < 0)
                    {
                        transform.localRotation = Quaternion.Euler(0, transform.localRotation.eulerAngles.y + 180, 0);
                    }
                }
                else
                {
                    Vector3 cameraDirection = new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z) - transform.position;
                    transform.rotation = Quaternion.LookRotation(cameraDirection, transform.up);
                }
            }
            else
            {
                // editor testing
                int defenseItemCount = FindObjectsOfType<DefenseItem>().Length;
                transform.localPosition = new Vector3(-2 + (2 * ((defenseItemCount % 3) - 1)), 1.5f - (1.5f * Mathf.Floor(defenseItemCount/3.0f)), 5);
                transform.LookAt(Camera.main.transform);
            }

            fsm.ChangeState(States.Init);
        }

        /// <summary>
        /// FSM Function - Item accepted by user for battle. Now placed.
        /// </summary>
        public void ItemPlaced()
        {
            fsm.ChangeState(States.Placed);
        }

        /// <summary>
        /// FSM Function - Called from canceling of placement. Eliminate prefab.
        /// </summary>
        public void ItemCancelled()
        {
            fsm.ChangeState(States.Canceled);
        }

        /// <summary>
        /// FSM Function - Enters movement mode. Must happen in PLACED state.
        /// </summary>
        /// <param name="select"></param>
        public void SelectItem(bool select)
        {
            if (select && fsm.State == States.Placed)
            {
                fsm.ChangeState(States.Moving);
            }
            else
            {
               fsm.ChangeState(States.Placed);
            }
        }

        /// <summary>
        /// FSM Function - potentionally necessary if saved defense defined in another state had changes during catalog menu phase
        /// Returns item to placed state, but also gets refreshed data
        /// </summary>
        public void RefreshItem()
        {
            GetStartingHealth();
            randomSoundTimer = 0f;
            randomAnimationTimer = 0f;
            activeAnimationIndex = 0;
            objectAnimator.SetInteger("active", 0);
            fsm.ChangeState(States.Placed);
        }

        /// <summary>
        /// FSM Function - UI Event from moving an object and the device.
        /// </summary>
        /// <param name="screenPoint"></param>
        public void MoveItem(Vector2 screenPoint)
        {
            if (fsm.State != States.Moving) return;
            
            TrackableType trackableType = TrackableType.Planes;
            List<ARRaycastHit> touchPlaneHits = Utilities.CameraTrackablesHits(GameManager.SessionOrigin, screenPoint, trackableType);
            var hit = touchPlaneHits.Find(x => x.trackableId == plane.boundedPlane.Id);

            if (hit.trackableId != plane.boundedPlane.Id)
            {
                Debug.Log("User touching screen not intersecting with plane.");
                return;
            }

            transform.localPosition = hit.pose.position;
        }

        /// <summary>
        /// FSM Function - selects item for rotation in two-touch
        /// </summary>
        /// <param name="activate"></param>
        /// <param name="touchVector"></param>
        public void TwoTouchModeSelector(bool activate, Vector2 touchVector = new Vector2())
        {
            if (!properties.allowRotation && !properties.allowScaling) return;
            if (!activate)
            {
                fsm.ChangeState(States.Placed);
            }
            else
            {
                originalTouchVector = touchVector.normalized;
                startingRotation = transform.localRotation;
                originalTouchVector = touchVector;
                startingScale = modelParent.localScale.x;

                if(properties.allowRotation && properties.allowScaling){
                    fsm.ChangeState(States.RotatingScaling);
                }else if(properties.allowScaling){
                    fsm.ChangeState(States.Scaling);
                }else if(properties.allowRotation){
                    fsm.ChangeState(States.Rotating);
                }
            }
        }

        /// <summary>
        /// FSM Function - Rotate Item when in two touch rotation mode
        /// </summary>
        /// <param name="currentTouchVector"></param>
        public void RotateItem(Vector2 currentTouchVector)
        {
            if (fsm.State != States.Rotating && fsm.State != States.RotatingScaling) return;
            Vector3 normalTouch = currentTouchVector.normalized;
            //Horizontal Plane
            if (properties.location == DefenseLocation.floor)
            {
                transform.localRotation = Quaternion.FromToRotation(new Vector3(originalTouchVector.x, 0, originalTouchVector.y), new Vector3(normalTouch.x, 0, normalTouch.y)) * startingRotation;
            }
            //Vertical Plane
            else
            {
                transform.localRotation = Quaternion.FromToRotation(new Vector3(0, originalTouchVector.x, originalTouchVector.y), new Vector3(0, normalTouch.x, normalTouch.y)) * startingRotation;
            }
        }

        /// <summary>
        /// FSM Function - Scale Item in two touch mode.
        /// </summary>
        /// <param name="currentTouchVector"></param>
        public void ScaleItem(Vector2 currentTouchVector)
        {
            if (fsm.State != States.Scaling && fsm.State != States.RotatingScaling) return;
            float scale = currentTouchVector.magnitude / originalTouchVector.magnitude;
            modelParent.transform.localScale = Mathf.Clamp(startingScale * scale, baselineScale.x * 0.8f, baselineScale.x * 1.2f) * Vector3.one;
        }

        /// <summary>
        /// FSM Function - In purge-mode.
        /// </summary>
        public void BeginPurge()
        {
            fsm.ChangeState(States.Purge);
        }

        /// <summary>
        /// FSM Function - Applies the next damage event to an active defense.
        /// </summary>
        /// <param name="deathblow"></param>
        public void NextEvent(bool deathblow)
        {
            //Sanity check.
            if (!activeDefense) return;

            ActiveDefenseProperties ad = (ActiveDefenseProperties)properties;
            remainingHealth -= ad.damageRate;
            if (deathblow) deathEventInProgress = true;
            ChangeAnimation();
        }

        /// <summary>
        /// Directly triggered - Used to test spawn functionality.
        /// </summary>
        public void TestInit()
        {
            fsm.ChangeState(States.Init);
        }

        /// <summary>
        /// Directly triggered - Used to test health state changes.
        /// </summary>
        public void TestResetAnimations()
        {
            animationIndex = 0;
            deathEventInProgress = false;
            objectAnimator.SetTrigger("static");
        }

        /// <summary>
        /// Directly triggered - Used to test animation changes.
        /// </summary>
        public void TestChangeAnimations()
        {
            ChangeAnimation();
        }

        /// <summary>
        /// State Machine should call function to switch between animations
        /// </summary>
        private void ChangeAnimation()
        {
            // Safety check
            if (objectAnimator == null || objectAnimator.runtimeAnimatorController == null)
                return;

            // Set animator to appropriate state
            switch (fsm.State)
            {
                case States.Init:
                    if (!damagedPlacement) objectAnimator.SetTrigger("static");
                    break;
                case States.Placed:
                    if (!damagedPlacement)
                    {
                        PlayIdleLoop();
                        objectAnimator.SetTrigger("idle");
                    }
                    break;
                case States.Moving:
                    if (!damagedPlacement)
                    {
                        PlayIdleLoop();
                        objectAnimator.SetTrigger("static");
                    }
                    break;
                case States.Rotating:
                    if (!damagedPlacement)
                    {
                        PlayIdleLoop();
                        objectAnimator.SetTrigger("static");
                    }
                    break;
                case States.Purge:
                    PurgeAnimations();
                    break;
                default:
                    Debug.Log("Animation not set right in DefenseItem.cs");
                    break;
            }
        }

        /// <summary>
        /// FSM Function - Plays animations potentially in sequence.
        /// </summary>
        private void PurgeAnimations()
        {
            if (!activeDefense) return;

            animationIndex++;
            worldUI.UpdateDebugText(animationIndex.ToString());
            objectAnimator.SetInteger("attack", animationIndex);

            //Play a sound
            ActiveDefenseProperties ad = (ActiveDefenseProperties)properties;
            if (ad.attackAudioClips.Count > 0)
            {
                AudioSource source = GetItemAudioSource();
                source.Stop();
                if (animationIndex <= ad.attackAudioClips.Count)
                {
                    source.clip = ad.attackAudioClips[animationIndex - 1];
                    source.volume = 1;
                    source.loop = false;
                    source.Play();
                }
                else
                {
                    Debug.LogError("MISSING ATTACK ANIMATION SOUND FOR " + properties.displayName + " attack #" + animationIndex);
                }
            }
            Handheld.Vibrate();

            StartCoroutine(WaitForDamageAnimation());
        }

        private void CheckRandomAnimations()
        {
            if (!properties.randomActiveAnimations) return;
            randomAnimationTimer += Time.deltaTime;
            if(randomAnimationTimer > 22.0f){
                randomAnimationTimer = 0f;
                if (Random.Range(0, 2) == 0) return;
                PlayNextActiveAnimation();
            }
        }

        private void PlayNextActiveAnimation(){
            activeAnimationIndex++;
            objectAnimator.SetInteger("active", activeAnimationIndex);
            //Play a sound
            AudioSource source = GetItemAudioSource();
            source.Stop();
            if (activeAnimationIndex <= properties.activeAudioClips.Count)
            {
                source.clip = properties.activeAudioClips[activeAnimationIndex - 1];
                source.loop = false;
                source.volume = 1;
                source.Play();
            }
            else
            {
                Debug.LogError("MISSING ACTIVE ANIMATION SOUND FOR " + properties.displayName + " attack #" + animationIndex);
            }
        }

        /// <summary>
        /// Called via Update to determine whether a sound is to be played
        /// </summary>
        private void CheckRandomSounds()
        {
            if (properties.randomSounds.Count == 0) return;

            randomSoundTimer += Time.deltaTime;
            if (randomSoundTimer > 10.0f)
            {
                randomSoundTimer = 0f;
                if (Random.Range(0, 2) == 0) return;
                PlayRandomSound();
            }
        }

        /// <summary>
        /// Picks a random sound and plays it.
        /// </summary>
        [ContextMenu("TestRandomSound")]
        private void PlayRandomSound()
        {
            AudioSource source = GetItemAudioSource();

            // no funny stacking of random sound effects
            if (source.isPlaying) return;

            //Create playlist
            if (randomSoundPlaylist.Count == 0)
            {
                foreach (AudioClip clip in properties.randomSounds)
                {
                    randomSoundPlaylist.Add(clip);
                }
                Utilities.ShuffleList(randomSoundPlaylist);
            }

            source.clip = randomSoundPlaylist[0];
            source.loop = false;
            source.minDistance = 0.25f;
            source.volume = 1f;
            source.Play();

            randomSoundPlaylist.RemoveAt(0);
        }

        private void PlayIdleLoop()
        {
            AudioSource source = GetItemAudioSource();
            if (source.isPlaying || properties.idleAudioLoop == null || animationIndex > 0) return;

            source.clip = properties.idleAudioLoop;
            source.loop = true;
            source.volume = 1f;
            source.Play();
        }

        /// <summary>
        /// One UI per item. Handles icon, debug text, rotation button display, and calls back regarding rotation events.
        /// </summary>
        private void SetupUI()
        {
            GameObject uiGameObject = Instantiate(uiPrefab, uiParent).gameObject;
            worldUI = uiGameObject.GetComponent<DefenseItemWorldUI>();
            worldUI.InitializeItemUI(this);
            uiAnimator = worldUI.GetComponent<Animator>();

            // Flip UI for walls
            if (properties.location == DefenseLocation.wall)
            {
                uiAnimator.gameObject.transform.rotation = Quaternion.FromToRotation(uiAnimator.gameObject.transform.up, uiAnimator.gameObject.transform.right);
            }
        }

        /// <summary>
        /// Used to get item to same health point it was before, in case it was placed on top of PurgePlayer that had already taken damage.
        /// Cannot simply get remainingHealth since variable earlier in the script's prefab instantiation.
        /// </summary>
        private void GetStartingHealth()
        {
            if (!activeDefense) return;

            ActiveDefenseProperties ad = (ActiveDefenseProperties)properties;
            remainingHealth = ad.CurrentHealth();
            animationIndex = (ad.naturalDefensePoints - remainingHealth) / ad.damageRate;
            worldUI.UpdateDebugText(animationIndex.ToString());
            
            if (animationIndex > 0)
            {
                objectAnimator.SetInteger("damage", animationIndex);
                objectAnimator.SetInteger("attack", animationIndex);
                damagedPlacement = true;
            }
            else
                damagedPlacement = false;
        }

        /// <summary>
        /// Waits for the damage animation, then continues with death animations if a death blow landed.
        /// </summary>
        /// <returns>The for damage animation.</returns>
        private IEnumerator WaitForDamageAnimation()
        {
            yield return new WaitForEndOfFrame();
            float clipLength = objectAnimator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);

            if (deathEventInProgress)
            {
                yield return new WaitForEndOfFrame();
                clipLength = objectAnimator.GetCurrentAnimatorStateInfo(0).length;
                StartCoroutine(WaitForDeath(clipLength));
            }
            else
            {
                objectAnimator.SetInteger("damage", animationIndex);
            }

        }

        /// <summary>
        /// Waits for the death animation, then reports the death.
        /// </summary>
        /// <returns>The for death.</returns>
        /// <param name="waitTime">Wait time.</param>
        private IEnumerator WaitForDeath(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            if (GameManager.instance != null)
            {
                GameManager.instance.Died();
            }
        }

        /// <summary>
        /// Begins fade.
        /// </summary>
        private void FadeAudio()
        {
            AudioSource source = GetItemAudioSource();
            if (source.isPlaying)
                StartCoroutine(FadeRoutine(source));
        }

        /// <summary>
        /// Fades out any still-playing loop audio.
        /// </summary>
        /// <returns>Nothing.</returns>
        /// <param name="source">The audio source.</param>
        private IEnumerator FadeRoutine(AudioSource source)
        {
            float fadeTimer = 0f;
            float dur = 1f;
            while (source.volume > 0)
            {
                fadeTimer += Time.deltaTime;
                source.volume = Mathf.Clamp(((dur - fadeTimer) / dur), 0, 1);
                yield return null;
            }
            source.Stop();
            source.volume = 1;
            yield break;
        }



        /// <summary>
        /// Gets the item's audio source, setting one up if missing.
        /// </summary>
        /// <returns>The item audio source.</returns>
        private AudioSource GetItemAudioSource()
        {
            AudioSource source = GetComponentInChildren<AudioSource>();
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                source.loop = false;
                source.playOnAwake = false;
                source.spatialBlend = 1;
            }
            return source;
        }
    }
}
