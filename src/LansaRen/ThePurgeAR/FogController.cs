using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.ThePurgeAR
{
    /// <summary>
    /// Throw-away effects class that allows for some briefly enjoyable midpoint Impurity effects for testing.
    /// </summary>
    public class FogController : MonoBehaviour
    {
        public ParticleSystem particleSystem;
        public RawImage fogImage1;
        public RawImage fogImage2;
        public float fog1xSpeed = 0.2f;
        public float fog1ySpeed = 0.08f;
        public float fog2xSpeed = -0.05f;
        public float fog2ySpeed = 0.1f;

        Coroutine fogRoutine;
        Rect fogImage1uv;
        Rect fogImage2uv;
        Vector2 fogImage1offset;
        Vector2 fogImage2offset;
        Quaternion lastAttitude;

        void Awake()
        {

        }

        void Start()
        {

        }

        void Update()
        {

        }

        /// <summary>
        /// Particle effects help users understand when they're playing the game. Not only a cool effect, but something that makes it a little less obvious
        /// that we're only letting Impure FX begin with Purge-time.
        /// </summary>
        public void StartFog()
        {
            particleSystem.Play();
            fogRoutine = StartCoroutine(FogRoutine());
        }

	    public void StopFog(){
		    particleSystem.Stop();
		    StopCoroutine(fogRoutine);
	    }

	    IEnumerator FogRoutine(){
            Input.gyro.enabled = true;

            lastAttitude = Input.gyro.attitude; // container for rotation changes
		    fogImage2uv.height = fogImage1uv.height = fogImage2uv.width = fogImage1uv.width = 1;

            while (true)
            {
                Quaternion delta = Input.gyro.attitude * Quaternion.Inverse(lastAttitude);
                
                fogImage1offset.x += -Mathf.DeltaAngle(0, delta.eulerAngles.y) * 0.01f;
                fogImage1offset.y += Mathf.DeltaAngle(0, delta.eulerAngles.x) * 0.01f;
                
                fogImage2offset.x += -Mathf.DeltaAngle(0, delta.eulerAngles.y) * 0.5f * 0.01f;
                fogImage2offset.y += Mathf.DeltaAngle(0, delta.eulerAngles.x) * 0.5f * 0.01f;

                fogImage1uv.x = Time.time * fog1xSpeed + fogImage1offset.x;
                fogImage1uv.y = Time.time * fog1ySpeed + fogImage1offset.y;
                fogImage2uv.x = Time.time * fog2xSpeed + fogImage2offset.x;
                fogImage2uv.y = Time.time * fog2ySpeed + fogImage2offset.y;
                
                fogImage1.uvRect = fogImage1uv;
                fogImage2.uvRect = fogImage2uv;
                lastAttitude = Input.gyro.attitude;
			    yield return null;
            }
	    }
    }
}
