/*
 * Drives a Rigidbody with first-person mouse look and keyboard walking for testing in the editor.
 * Yaw turns the body through MoveRotation while pitch turns only the child camera, so walking
 * stays level along the body's facing. The backquote key toggles cursor lock, and mouse look works
 * only while the cursor is locked. With editorOnly set outside the editor, the camera is detached
 * before the player is destroyed, so the scene keeps its camera.
 */
using UnityEngine;

namespace FenroRio
{
    public class TestEditorPlayer : MonoBehaviour
    {
        public bool editorOnly = true;
        public float rotationSensitivity = 1;
        public float movementSpeed = 1;

        private Rigidbody rb;
        private Transform eyes;
        private Vector3 prevMousePosition;
        private Vector3 rotationVelocity;

        void Awake()
        {
            eyes = GetComponentInChildren<Camera>().transform;

            if(editorOnly && !Application.isEditor)
            {
                eyes.parent = null;
                Destroy(gameObject);
                return;
            }

            rb = GetComponent<Rigidbody>();
        }

        void Start()
        {
            
        }
        
        void Update()
        {
            // Pressing it while unlocked locks and hides the cursor; pressing it in any other lock
            // state unlocks and shows it.
            if (Input.GetKeyDown(KeyCode.BackQuote)) SetMouseLock(Cursor.lockState == CursorLockMode.None);
            
            RotatePlayer();
            MovePlayer();
		}

        private void RotatePlayer()
        {
            if (Cursor.lockState == CursorLockMode.Locked)
            {
                rotationVelocity.x = Input.GetAxis("Mouse Y");
                rotationVelocity.y = Input.GetAxis("Mouse X");
                RotatePlayerByAmount(rotationVelocity * rotationSensitivity);
            }
        }

        private void RotatePlayerByAmount(Vector3 amount)
        {
            rb.MoveRotation(rb.rotation * Quaternion.Euler(0, amount.y, 0));
            eyes.rotation *= Quaternion.Euler(amount.x, 0, 0);
        }

        private void MovePlayer()
        {
            // The input axes give a local direction with components from -1 to 1, rotated into
            // world space by the body's yaw. Example: Vertical 1, movementSpeed 1 and Left Shift
            // held move the body 2 units forward in one Update.
            MovePlayerByAmount(rb.rotation * new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")) * movementSpeed * (Input.GetKey(KeyCode.LeftShift) ? 2 : 1));
        }

        private void MovePlayerByAmount(Vector3 amount)
        {
            rb.MovePosition(rb.position + amount);
        }

        private void SetMouseLock(bool enabled)
        {
            Cursor.visible = !enabled;
            Cursor.lockState = enabled ? CursorLockMode.Locked : CursorLockMode.None;
        }
    }
}
