// Stand-in for Unity's AR Foundation package (engine; not rebuilt here): session, session origin, plane
// manager, planes, raycasts against planes and the subsystem events, fed by the host's reports (ARHost).
using System;
using System.Collections.Generic;
using UnityEngine.Experimental.XR;

namespace UnityEngine.XR.ARFoundation
{
    public enum ARSystemState
    {
        None,
        Ready,
        SessionTracking
    }

    public struct ARSystemStateChangedEventArgs
    {
        public ARSystemStateChangedEventArgs(ARSystemState state)
        {
            this.state = state;
        }

        public ARSystemState state { get; }
    }

    public struct LightEstimationData
    {
        /// <summary>0 (dark) to 1 (bright); null when the frame has no estimate.</summary>
        public float? averageBrightness { get; set; }
    }

    public struct ARCameraFrameEventArgs
    {
        public LightEstimationData lightEstimation { get; set; }
    }

    /// <summary>The AR service's session-wide events.</summary>
    public static class ARSubsystemManager
    {
        public static event Action<ARCameraFrameEventArgs> cameraFrameReceived;
        public static event Action<ARSystemStateChangedEventArgs> systemStateChanged;

        public static ARSystemState systemState { get; private set; }

        internal static void RaiseCameraFrame(float? brightness)
        {
            ARCameraFrameEventArgs args = new ARCameraFrameEventArgs();
            args.lightEstimation = new LightEstimationData { averageBrightness = brightness };
            ARHost.Raise(cameraFrameReceived, args);
        }

        internal static void SetState(ARSystemState state)
        {
            if (state == systemState)
            {
                return;
            }
            systemState = state;
            ARHost.Raise(systemStateChanged, new ARSystemStateChangedEventArgs(state));
        }

        internal static void Reset()
        {
            cameraFrameReceived = null;
            systemStateChanged = null;
            systemState = ARSystemState.None;
        }
    }

    /// <summary>The AR session: tracking runs while it is enabled on an active object.</summary>
    public class ARSession : MonoBehaviour
    {
        const string CameraPermission = "android.permission.CAMERA";

        /// <summary>The phone's AR service asks for the camera when the session starts; it tracks only with it.</summary>
        void OnEnable()
        {
            ARHost.Hook();
            bool granted = AndroidPermissionsManager.IsPermissionGranted(CameraPermission);
            if (!granted)
            {
                AndroidPermissionsManager.RequestPermission(new[] { CameraPermission }, new AndroidPermissionCallback(p => granted = true, null));
            }
            ARSubsystemManager.SetState(granted ? ARSystemState.SessionTracking : ARSystemState.Ready);
        }

        void OnDisable()
        {
            ARSubsystemManager.SetState(ARSystemState.Ready);
        }
    }

    /// <summary>
    /// Session space's place in the scene: its camera child follows the phone's pose and detected
    /// planes are made under trackablesParent.
    /// </summary>
    public class ARSessionOrigin : MonoBehaviour
    {
        [SerializeField] Camera m_Camera;
        Transform m_TrackablesParent;

        public Camera camera
        {
            get
            {
                if (m_Camera == null)
                {
                    m_Camera = GetComponentInChildren<Camera>(true);
                }
                return m_Camera;
            }
            set { m_Camera = value; }
        }

        public Transform trackablesParent
        {
            get
            {
                if (m_TrackablesParent == null)
                {
                    m_TrackablesParent = new GameObject("Trackables").transform;
                    m_TrackablesParent.SetParent(transform, false);
                    m_TrackablesParent.localPosition = Vector3.zero;
                    m_TrackablesParent.localRotation = Quaternion.identity;
                    m_TrackablesParent.localScale = Vector3.one;
                }
                return m_TrackablesParent;
            }
        }

        void Awake()
        {
            ARHost.ApplyPose(this);
        }

        /// <summary>
        /// The camera's ray through a screen point against every tracked plane: PlaneWithinBounds
        /// (and PlaneWithinPolygon, the same rectangle here) hits inside the plane's rectangle,
        /// PlaneWithinInfinity anywhere on its plane. One hit a plane, nearest first, posed on the
        /// plane with the plane's rotation.
        /// </summary>
        public bool Raycast(Vector2 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypeMask = TrackableType.All)
        {
            hitResults.Clear();
            Camera cam = camera;
            if (cam == null)
            {
                return false;
            }
            Ray ray = cam.ScreenPointToRay(screenPoint);
            bool bounded = (trackableTypeMask & (TrackableType.PlaneWithinBounds | TrackableType.PlaneWithinPolygon)) != 0;
            bool infinite = (trackableTypeMask & TrackableType.PlaneWithinInfinity) != 0;
            foreach (ARPlane plane in ARHost.TrackedPlanes())
            {
                Transform t = plane.transform;
                Vector3 normal = t.up;
                float facing = Vector3.Dot(ray.direction, normal);
                if (Mathf.Abs(facing) < 1e-6f)
                {
                    continue;
                }
                float distance = Vector3.Dot(t.position - ray.origin, normal) / facing;
                if (distance < 0f)
                {
                    continue;
                }
                Vector3 point = ray.GetPoint(distance);
                Vector3 local = Quaternion.Inverse(t.rotation) * (point - t.position);
                Vector2 size = plane.boundedPlane.Size;
                bool inside = Mathf.Abs(local.x) <= size.x * 0.5f && Mathf.Abs(local.z) <= size.y * 0.5f;
                if (infinite || (bounded && inside))
                {
                    hitResults.Add(new ARRaycastHit(plane.boundedPlane.Id, new Pose(point, t.rotation), distance));
                }
            }
            hitResults.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hitResults.Count > 0;
        }
    }

    public struct ARRaycastHit
    {
        internal ARRaycastHit(TrackableId trackableId, Pose pose, float distance)
        {
            this.trackableId = trackableId;
            this.pose = pose;
            this.distance = distance;
        }

        public TrackableId trackableId { get; }
        /// <summary>Where the ray meets the trackable, in world space.</summary>
        public Pose pose { get; }
        /// <summary>From the camera's near plane, in metres.</summary>
        public float distance { get; }
    }

    public struct ARPlaneAddedEventArgs
    {
        public ARPlaneAddedEventArgs(ARPlane plane) { this.plane = plane; }
        public ARPlane plane { get; }
    }

    public struct ARPlaneUpdatedEventArgs
    {
        public ARPlaneUpdatedEventArgs(ARPlane plane) { this.plane = plane; }
        public ARPlane plane { get; }
    }

    public struct ARPlaneRemovedEventArgs
    {
        public ARPlaneRemovedEventArgs(ARPlane plane) { this.plane = plane; }
        public ARPlane plane { get; }
    }

    /// <summary>Detects planes (while enabled) and raises their life-cycle events.</summary>
    [RequireComponent(typeof(ARSessionOrigin))]
    public class ARPlaneManager : MonoBehaviour
    {
        public event Action<ARPlaneAddedEventArgs> planeAdded;
        public event Action<ARPlaneUpdatedEventArgs> planeUpdated;
        public event Action<ARPlaneRemovedEventArgs> planeRemoved;

        internal void RaiseAdded(ARPlane plane) { ARHost.Raise(planeAdded, new ARPlaneAddedEventArgs(plane)); }
        internal void RaiseUpdated(ARPlane plane) { ARHost.Raise(planeUpdated, new ARPlaneUpdatedEventArgs(plane)); }
        internal void RaiseRemoved(ARPlane plane) { ARHost.Raise(planeRemoved, new ARPlaneRemovedEventArgs(plane)); }
    }

    /// <summary>
    /// A detected plane. Its transform holds the plane's pose (transform.up is the normal) and
    /// boundedPlane the latest report.
    /// </summary>
    public sealed class ARPlane : MonoBehaviour
    {
        [SerializeField] bool m_DestroyOnRemoval = true;

        public BoundedPlane boundedPlane { get; internal set; }

        /// <summary>Whether removal destroys the plane's object.</summary>
        public bool destroyOnRemoval
        {
            get { return m_DestroyOnRemoval; }
            set { m_DestroyOnRemoval = value; }
        }

        public event Action<ARPlane> updated;
        public event Action<ARPlane> removed;

        internal void RaiseUpdated() { ARHost.Raise(updated, this); }
        internal void RaiseRemoved() { ARHost.Raise(removed, this); }
    }

    /// <summary>Point-cloud detection; nothing is detected here.</summary>
    public class ARPointCloudManager : MonoBehaviour
    {
    }

    /// <summary>Draws the point cloud as particles; nothing is drawn here.</summary>
    public class ARPointCloudParticleVisualizer : MonoBehaviour
    {
    }
}
