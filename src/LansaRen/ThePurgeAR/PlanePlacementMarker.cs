using UnityEngine;
using UnityEngine.XR.ARFoundation;
using Sirenix.OdinInspector;
using MonsterLove.StateMachine;
using UnityEngine.XR;
using UnityEngine.Experimental.XR;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace LansaRen.ThePurgeAR
{
    public class PlanePlacementMarker : MonoBehaviour
    {
        public enum States
        {
            Init,
            Shown,
            Hidden,
            Selected,
            Destroy
        }
        StateMachine<States> fsm;

        enum PlanePurpose
        {
            roomScan,
            wallScan
        }

        public Renderer floorPlaneRenderer;
        public Renderer wallPlaneRenderer;

        [HideInInspector]
        public ARPlane arPlane; //The Associated AR Plane in the scene
        PlaneAlignment planeAlignment;
        PlanePurpose purpose;
        Material material;
		
		
		public TrackableId trackableID { get {return arPlane.boundedPlane.Id;} }

        float baseAlpha = 0;
        float fadeSpeed = 2f;

        Quaternion nextRotation;
        Vector3 nextPosition;
        Vector3 nextScale;
        private void Awake()
        {
            fsm = StateMachine<States>.Initialize(this);
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        private void OnDestroy()
        {
            arPlane.updated -= OnPlaneUpdated;
            arPlane.removed -= OnPlaneRemoved;
            Destroy(material);
            material = null;
        }

        void Init_Enter()
        {
            ActivateMarker();
        }

        void Init_Update()
        {

        }

        void Shown_Enter()
        {

        }

        void Shown_Update()
        {
            if(material.color.a < baseAlpha)
            {
                FadeAlpha();
            }

            CheckForSubsumption();
            PositionUpdate();
            ScaleUpdate();
        }

        void Hidden_Enter()
        {

        }

        void Hidden_Update()
        {
            if(material.color.a > 0)
            {
                FadeAlpha();
            }
        }

        void Destroy_Enter()
        {

        }

        void Destroy_Update()
        {
            FadeAlpha();
        }

        public void InitializePlaneMarker(ARPlane _arPlane)
        {
            arPlane = _arPlane;

            fsm.ChangeState(States.Init);
        }

        public void OnPlaneUpdated(ARPlane plane)
        {
            nextPosition = arPlane.transform.position;
            nextScale = new Vector3(arPlane.boundedPlane.Size.x, 1, arPlane.boundedPlane.Size.y);
        }

        public void OnPlaneRemoved(ARPlane plane)
        {
            Debug.Log("PLANE REMOVED!");
        }

        public void DestroyPlaneMarker()
        {
            fsm.ChangeState(States.Destroy);
        }

        public void ShowPlaneMarker(bool show)
        {
            if (show)
            {
                fsm.ChangeState(States.Shown);
            }
            else
            {
                fsm.ChangeState(States.Hidden);
            }
        }

        void ActivateMarker()
        {
            transform.position = arPlane.transform.position;
            transform.rotation = arPlane.transform.rotation;

            planeAlignment = arPlane.boundedPlane.Alignment;

            if (planeAlignment == PlaneAlignment.HorizontalUp)
            {
                floorPlaneRenderer.gameObject.SetActive(true);
                wallPlaneRenderer.gameObject.SetActive(false);

                transform.rotation = arPlane.transform.rotation;

                material = floorPlaneRenderer.material;
            }
            else
            {
                floorPlaneRenderer.gameObject.SetActive(false);
                wallPlaneRenderer.gameObject.SetActive(true);

                transform.rotation = Quaternion.Euler(0, arPlane.transform.rotation.eulerAngles.y, arPlane.transform.rotation.eulerAngles.z);
                material = wallPlaneRenderer.material;
            }

            if (GameManager.instance.gameState == GameManager.States.RoomScan)
            {
                purpose = PlanePurpose.roomScan;
            }
            else
            {
                purpose = PlanePurpose.wallScan;   
            }

            baseAlpha = material.color.a;

            material.color = new Color(material.color.r, material.color.g, material.color.b, 0);

            transform.localScale = new Vector3(arPlane.boundedPlane.Size.x, 1, arPlane.boundedPlane.Size.y);
            // Until the plane's first update the marker holds where it starts.
            nextPosition = transform.position;
            nextScale = transform.localScale;

            arPlane.updated += OnPlaneUpdated;
			arPlane.removed += OnPlaneRemoved;

            fsm.ChangeState(States.Shown);
        }

        void CheckForSubsumption()
        {
            //Left over from subsumption indicator
        }

        void RotationUpdate()
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, nextRotation, 0.125f);
        }

        void PositionUpdate()
        {
            transform.position = Vector3.MoveTowards(transform.position, nextPosition, Time.deltaTime * 0.025f);
        }

        void ScaleUpdate()
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, nextScale, 0.0125f);
            material.SetTextureScale("_MainTex", new Vector2(transform.localScale.x, transform.localScale.z));
        }

        void FadeAlpha()
        {
            if (fsm.State == States.Shown)
            {
                if(wallPlaneRenderer.gameObject.activeInHierarchy && wallPlaneRenderer.enabled == false)
                {
                    wallPlaneRenderer.enabled = true;
                }

                if(floorPlaneRenderer.gameObject.activeInHierarchy && floorPlaneRenderer.enabled == false)
                {
                    floorPlaneRenderer.enabled = true;
                }

                float newAlpha = material.color.a + (Time.deltaTime * fadeSpeed);
                material.color = new Color(material.color.r, material.color.g, material.color.b, newAlpha);

                if (newAlpha >= baseAlpha)
                {
                    material.color = new Color(material.color.r, material.color.g, material.color.b, baseAlpha);
                }
            }

            if (fsm.State == States.Destroy || fsm.State == States.Hidden)
            {
                float newAlpha = material.color.a - (Time.deltaTime * fadeSpeed);
                material.color = new Color(material.color.r, material.color.g, material.color.b, newAlpha);

                if (newAlpha <= 0)
                {
                    material.color = new Color(material.color.r, material.color.g, material.color.b, 0);

                    if(wallPlaneRenderer.gameObject.activeInHierarchy && wallPlaneRenderer.enabled == true)
                    {
                        wallPlaneRenderer.enabled = false;
                    }

                    if(floorPlaneRenderer.gameObject.activeInHierarchy && floorPlaneRenderer.enabled == true)
                    {
                        floorPlaneRenderer.enabled = false;
                    }

                    //This should only happen for destroy - shown and hidden will handle the mesh renderer otherwise
                    if (fsm.State == States.Destroy)
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }
    }
}
