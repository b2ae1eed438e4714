/*
 * Captures the whole screen into a texture and PNG bytes held in static fields, writes the PNG to
 * a fixed file under persistent data through a scheduled job, and shows a preview prefab whose
 * RawImage displays the captured texture. Capture must run before ShowPreview, because the
 * instance on the preview reads pictureTexture in Awake when the prefab is instantiated.
 * LateUpdate on a live instance completes the pending write and releases the job's native buffers.
 * Share sends the written file, while SaveToGallery hands the in-memory PNG bytes to the gallery,
 * asking for Android storage permission first when it is not yet granted.
 */
using System;
using System.IO;
using System.Text;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.UI;

namespace FenroRio
{
	[RequireComponent(typeof(RawImage))]
	public class Screenshot : MonoBehaviour
	{
		/// <summary>
		/// Shared by every instance: Capture fills these, and the preview's Awake and SendToGallery
		/// read them.
		/// </summary>
		private static byte[] pictureData;
		private static Texture2D pictureTexture;
		/// <summary>
		/// Destroyed objects compare equal to null in Unity, so after ClosePreview this tests as
		/// null and ShowPreview can open a new preview.
		/// </summary>
		private static GameObject previewCanvas;

		/// <summary>
		/// Static so that LateUpdate on an instance can complete the job scheduled by the static
		/// Capture and dispose its buffers.
		/// </summary>
		private static ScreenshotJob screenshotJob;
		private static JobHandle screenshotJobHandle;

		private static Action<string> ci;

		/// <summary>
		/// Writes pictureData to the path whose UTF-8 bytes are held in picturePath, away from the
		/// main thread.
		/// </summary>
		public struct ScreenshotJob : IJob
		{
			public NativeArray<byte> picturePath; // The target buffer for picturePath
        	public NativeArray<byte> pictureData; // The target buffer for pictureData
			public void Execute()
			{
            	var path = Encoding.UTF8.GetString(picturePath.ToArray());
				File.WriteAllBytes(path, pictureData.ToArray());
			}
		}

		private static string sharedImagePath
		{
			get => Application.persistentDataPath + "/SharedImage.png";
		}

		/// <summary>
		/// Runs when the preview prefab is instantiated, so the preview shows whatever the latest
		/// Capture stored.
		/// </summary>
		private void Awake()
		{
			GetComponent<RawImage>().texture = pictureTexture;
		}

		public void Share(string message = "")
		{
			// Shares the PNG file written by ScreenshotJob, not the in-memory pictureData.
			new NativeShare().AddFile(sharedImagePath)
			.SetText(message)
			.Share();
		}


		public void SaveToGallery()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				const string write_external_storage = "android.permission.WRITE_EXTERNAL_STORAGE";

				// If the user has already accepted screenshot storage permissions
				if (AndroidPermissionsManager.IsPermissionGranted(write_external_storage))
				{
					SendToGallery(); // Save the image to the gallery
				}
				else // Request screenshot storage permissions
				{
					AndroidPermissionsManager.RequestPermission(new[] { write_external_storage }, new AndroidPermissionCallback
					(
						(string grantedPermission) =>  SendToGallery(), // Save the image to the gallery if all permissions are granted
						(string deniedPermission) => AndroidToastMessage.ShowMessage("Please enable storage permissions to save screenshots.")
					));
				}
			}
			else // On other platforms, just attempt to save the image.
			{
				SendToGallery();
			}
		}

		public void Close()
		{
			ClosePreview();
		}

		public static void Capture()
		{
			// Create a picture-sized Texture2D
			Texture2D screenImage = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

			// Read the screen contents into the Texture2D
			Rect regionToRead = new Rect(0, 0, Screen.width, Screen.height);
			// ReadPixels copies from the active render target; ScreenshotButton calls Capture
			// after WaitForEndOfFrame so the frame is fully drawn, and Apply uploads the pixels so
			// the RawImage can show them.
			screenImage.ReadPixels(regionToRead, 0, 0, false);
			screenImage.Apply();
			// The previous capture's texture is released so captures don't pile up in memory.
			if (pictureTexture != null) Destroy(pictureTexture);
			pictureTexture = screenImage;

			// Create a png
			pictureData = screenImage.EncodeToPNG();

			// A job from an earlier capture that no LateUpdate has finished yet is finished here.
			screenshotJobHandle.Complete();
			if (screenshotJob.pictureData.IsCreated) screenshotJob.pictureData.Dispose();
			if (screenshotJob.picturePath.IsCreated) screenshotJob.picturePath.Dispose();

			screenshotJob = new ScreenshotJob();

			// A scheduled job can't use Temp buffers; TempJob ones live until LateUpdate disposes them.
			screenshotJob.pictureData = new NativeArray<byte>(pictureData, Allocator.TempJob);

			// UTF-8 can take several bytes for one character, so the buffer is sized by the byte
			// count, and CopyFrom needs the two lengths to match exactly.
			screenshotJob.picturePath = new NativeArray<byte>(Encoding.UTF8.GetByteCount(sharedImagePath), Allocator.TempJob);
			screenshotJob.picturePath.CopyFrom(Encoding.UTF8.GetBytes(sharedImagePath));

			// Schedule the job
			screenshotJobHandle = screenshotJob.Schedule();
		}

		private void LateUpdate()
		{
			// Complete blocks until the file write has finished, so the buffers are disposed only
			// after the job has stopped reading them.
			screenshotJobHandle.Complete();
			
			if (screenshotJob.pictureData.IsCreated) screenshotJob.pictureData.Dispose();
			if (screenshotJob.picturePath.IsCreated) screenshotJob.picturePath.Dispose();
		}
		public static void ShowPreview()
		{
			if (previewCanvas == null)
			{
				if (pictureTexture != null)
				{
					GameObject previewPrefab = Resources.Load<GameObject>("ScreenshotPreview");
					if (previewPrefab == null) Debug.LogError("Please create a prefab under the Resources folder that is a copy of 'ScreenshotPreview - Template' that is named 'ScreenshotPreview'.");
					previewCanvas = Instantiate(previewPrefab);
				}
				else
				{
					Debug.LogError("No Screenshot to Preview");
				}
			}
			else
			{
				Debug.LogError("Already previewing a screenshot");
			}
		}

		public static void ClosePreview()
		{
			Destroy(previewCanvas);
		}

		private void SendToGallery()
		{
			// Saves the in-memory PNG to a Screenshots album under a name carrying the current
			// local time; ImageSaved receives the outcome.
			NativeGallery.SaveImageToGallery(pictureData, "Screenshots", $"PurgeARScreenShot{DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss")}.png", ImageSaved);
		}

		private void ImageSaved(string message)
		{
			// A null message is treated as success and replaced; any other text is shown
			// unchanged.
			if (message == null) message = "Image saved successfully.";
			AndroidToastMessage.ShowMessage(message);
		}
	}
}
