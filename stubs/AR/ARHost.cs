// Stand-in for the phone's AR tracking service (engine and device; not rebuilt here): the host reports
// detected planes, the phone's pose and the camera's light level, and AR Foundation's objects follow them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Experimental.XR;

namespace UnityEngine.XR.ARFoundation
{
    public static class ARHost
    {
        /// <summary>Where the phone starts: walls are reported facing this point.</summary>
        public static readonly Vector3 StartPosition = new Vector3(0f, 1.4f, 0f);
        public const float StartPitch = 40f;
        public const float StartYaw = 0f;

        static readonly Dictionary<string, ARPlane> tracked = new Dictionary<string, ARPlane>();
        static readonly Dictionary<string, TrackableId> ids = new Dictionary<string, TrackableId>();
        static ulong nextId = 1;
        static Vector3 posePosition = StartPosition;
        static float posePitch = StartPitch;
        static float poseYaw = StartYaw;
        static float? lightLevel;

        /// <summary>
        /// A plane the phone detects (first report) or refines (later reports of the same id).
        /// Floor: horizontal at center.y, centred on center.x,z, width along X and height along Z.
        /// Wall: vertical, centred on center, its normal pointing horizontally toward the start
        /// position; its pose's X axis points up the wall and Z along it, so Size is (height, width).
        /// Returns the plane, or null when no enabled ARPlaneManager is there to detect it or the
        /// session is not tracking (as without the camera permission).
        /// </summary>
        public static ARPlane ReportPlane(string id, bool vertical, Vector3 center, float width, float height)
        {
            ARPlaneManager manager = Object.FindObjectOfType<ARPlaneManager>();
            if (manager == null || !manager.enabled || ARSubsystemManager.systemState != ARSystemState.SessionTracking)
            {
                return null;
            }
            ARSessionOrigin origin = manager.GetComponent<ARSessionOrigin>();
            if (origin == null)
            {
                origin = Object.FindObjectOfType<ARSessionOrigin>();
            }
            if (origin == null)
            {
                return null;
            }
            if (!ids.TryGetValue(id, out TrackableId trackableId))
            {
                trackableId = new TrackableId(nextId++, 0);
                ids[id] = trackableId;
            }
            Quaternion rotation = vertical ? WallRotation(center) : Quaternion.identity;
            Vector2 size = vertical ? new Vector2(height, width) : new Vector2(width, height);
            PlaneAlignment alignment = vertical ? PlaneAlignment.Vertical : PlaneAlignment.HorizontalUp;

            tracked.TryGetValue(id, out ARPlane plane);
            bool added = plane == null;
            if (added)
            {
                GameObject go = new GameObject("ARPlane " + id);
                go.transform.SetParent(origin.trackablesParent, false);
                plane = go.AddComponent<ARPlane>();
                tracked[id] = plane;
            }
            plane.transform.localPosition = center;
            plane.transform.localRotation = rotation;
            plane.boundedPlane = new BoundedPlane(trackableId, new Pose(center, rotation), size, alignment);
            if (added)
            {
                manager.RaiseAdded(plane);
            }
            else
            {
                manager.RaiseUpdated(plane);
                plane.RaiseUpdated();
            }
            return plane;
        }

        /// <summary>The phone loses a plane: planeRemoved and the plane's removed, then it is
        /// destroyed if destroyOnRemoval. False when no such plane is tracked.</summary>
        public static bool RemovePlane(string id)
        {
            if (!tracked.TryGetValue(id, out ARPlane plane))
            {
                return false;
            }
            tracked.Remove(id);
            if (plane == null)
            {
                return false;
            }
            ARPlaneManager manager = Object.FindObjectOfType<ARPlaneManager>();
            if (manager != null)
            {
                manager.RaiseRemoved(plane);
            }
            plane.RaiseRemoved();
            if (plane.destroyOnRemoval)
            {
                Object.Destroy(plane.gameObject);
            }
            return true;
        }

        /// <summary>The phone's position and aim in session space: pitch in degrees, positive
        /// looking down; yaw in degrees, 0 looking along +Z. Moves every AR camera now and any
        /// made later.</summary>
        public static void SetPose(Vector3 position, float pitch, float yaw)
        {
            posePosition = position;
            posePitch = pitch;
            poseYaw = yaw;
            foreach (ARSessionOrigin origin in Object.FindObjectsOfType<ARSessionOrigin>())
            {
                ApplyPose(origin);
            }
        }

        /// <summary>The camera's light estimate: while not null and a session runs, every frame
        /// raises ARSubsystemManager.cameraFrameReceived with it.</summary>
        public static void SetLight(float? brightness)
        {
            lightLevel = brightness;
            Hook();
        }

        /// <summary>Forgets planes, pose, light and the AR event subscribers (a fresh phone).</summary>
        public static void Reset()
        {
            tracked.Clear();
            ids.Clear();
            nextId = 1;
            posePosition = StartPosition;
            posePitch = StartPitch;
            poseYaw = StartYaw;
            lightLevel = null;
            ARSubsystemManager.Reset();
        }

        internal static void ApplyPose(ARSessionOrigin origin)
        {
            Camera camera = origin.camera;
            if (camera != null)
            {
                camera.transform.localPosition = posePosition;
                camera.transform.localRotation = Quaternion.Euler(posePitch, poseYaw, 0f);
            }
        }

        internal static IEnumerable<ARPlane> TrackedPlanes()
        {
            return tracked.Values.Where(p => p != null).ToList();
        }

        internal static void Hook()
        {
            EngineHost.FrameStarted -= OnFrame;
            EngineHost.FrameStarted += OnFrame;
        }

        /// <summary>Raises an AR event; a handler's exception is logged, as the engine does.</summary>
        internal static void Raise<T>(Action<T> handler, T args)
        {
            try
            {
                handler?.Invoke(args);
            }
            catch (Exception e)
            {
                EngineHost.Report(e);
            }
        }

        static void OnFrame()
        {
            if (lightLevel.HasValue && ARSubsystemManager.systemState == ARSystemState.SessionTracking)
            {
                ARSubsystemManager.RaiseCameraFrame(lightLevel);
            }
        }

        /// <summary>Up (the normal) toward the start position, X up the wall, Z along it.</summary>
        static Quaternion WallRotation(Vector3 center)
        {
            Vector3 toPhone = new Vector3(StartPosition.x - center.x, 0f, StartPosition.z - center.z);
            if (toPhone.sqrMagnitude < 1e-8f)
            {
                toPhone = Vector3.back;
            }
            float yaw = Mathf.Atan2(toPhone.x, toPhone.z) * Mathf.Rad2Deg + 90f;
            return Quaternion.Euler(0f, yaw, 90f);
        }
    }
}
