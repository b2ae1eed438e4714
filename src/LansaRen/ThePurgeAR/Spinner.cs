/*
 * Rotates its object about the local Z axis by speed degrees per second, using deltaTime; a
 * negative speed reverses it.
 */
using UnityEngine;

namespace LansaRen.ThePurgeAR
{
    public class Spinner : MonoBehaviour
    {
        public float speed;

        void Awake()
        {
        
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            transform.Rotate(new Vector3(0f, 0f, speed * Time.deltaTime));
        }
    }
}
