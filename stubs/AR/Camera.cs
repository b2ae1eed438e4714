// Stand-in for Unity's Camera (engine; not rebuilt here): nothing is drawn; the main-camera lookup
// and screen rays of a perspective camera covering the whole Screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float NearClipPlane = 0.3f;

        [SerializeField] float m_FieldOfView = 60f;

        /// <summary>The first enabled camera on an active object of the loaded scenes.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The ray from the near plane through a screen pixel (0,0 bottom left), along the camera's
        /// forward axis with its vertical field of view over Screen.width x Screen.height.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * tan * aspect,
                (2f * position.y / Screen.height - 1f) * tan, 1f);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * (local * NearClipPlane), rotation * local);
        }
    }
}
