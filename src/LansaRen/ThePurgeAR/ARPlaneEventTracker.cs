/*
 * Watches AR plane updates and warns the player when a tracked plane jumps too far between
 * updates, offering to recalibrate. Each new plane gets a PlaneData component recording its
 * position. Every update compares the plane's current position with that record, then overwrites
 * it. The warning popup's callback opens a second popup whose confirmation asks GameManager to
 * recalibrate.
 */
using UnityEngine;
using UnityEngine.XR.ARFoundation;

namespace LansaRen.ThePurgeAR
{
    public class ARPlaneEventTracker : MonoBehaviour
    {
        ARPlaneManager planeManager;

        public static float planeDisplacementThreshold = 1f;

        void Awake()
        {
            // Uses the first ARPlaneManager found in the scene; the handlers are attached once
            // here.
            planeManager = FindObjectOfType<ARPlaneManager>();
            planeManager.planeAdded += OnPlaneAdded;
            planeManager.planeUpdated += OnPlaneUpdated;
            planeManager.planeRemoved += OnPlaneRemoved;
        }

        void Start()
        {

        }

        void Update()
        {
            
        }

        void OnPlaneUpdated(ARPlaneUpdatedEventArgs args)
        {
            // Distance in world units between where the plane was at its previous event and where
            // it is now.
            var disp = (args.plane.GetComponent<PlaneData>().position - args.plane.transform.position).magnitude;
            // With the default threshold of 1, drifts of 0.6 per update never warn because the
            // record is refreshed each time; only a single jump above 1 does.
            if (disp > planeDisplacementThreshold)
            {
                Debug.Log("Plane Updated\nPlane Disp = " + disp.ToString());
                PopUpMessage.Show("TRACKING WARNING", "Environment tracking has become a bit unstable.  You may need to re-calibrate.\n-Consider moving to an area with more light.\n-Tracking is better on surfaces with more detail, like textured carpets.",
                    RequestRecalibration, true);
            }
            // Refreshed even after a warning, so the next comparison starts from the new position.
            args.plane.GetComponent<PlaneData>().position = args.plane.transform.position;
        }

        void OnPlaneAdded(ARPlaneAddedEventArgs args)
        {
            Debug.Log("Plane Added");
            // The update handler reads this component, so planeAdded must have run for a plane
            // before its updates.
            var data = args.plane.gameObject.AddComponent<PlaneData>();
            data.plane = args.plane;
            data.position = args.plane.transform.position;
        }

        void OnPlaneRemoved(ARPlaneRemovedEventArgs args)
        {
            Debug.Log("Plane Removed");
        }


        void RequestRecalibration()
        {
            PopUpMessage.Show("RE-CALIBRATE?", "Would you like to re-calibrate now?\nAll placed items will be cleared and you will have to scan the room again.", () => { GameManager.instance.ConfirmCalibration(); }, true);
        }

        public class PlaneData : MonoBehaviour
        {
            public ARPlane plane;
            public Vector3 position;
        }
    }
}
