/*
 * Hides and shows chosen interface objects around a screenshot so they stay out of the captured
 * image, running the steps in a coroutine on this component. The coroutine waits for the end of
 * the frame before Capture so the hidden state has been drawn, then waits one more frame before
 * opening the preview and restoring the objects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FenroRio
{
	public class ScreenshotButton : MonoBehaviour
	{
		public GameObject[] enableOnScreenshot;
		public GameObject[] disableOnScreenshot;

		public void TakeScreenshot()
		{
			StartCoroutine(TakeScreenshotRoutine());
		}

		private void HideGUI()
		{
			foreach (var item in disableOnScreenshot)
			{
				if(item == gameObject)
				{
					Debug.LogError("Skipping disabling " + gameObject.name + " because that object has this script attached!  Disabling this object would freeze the script during the TakeScreenshotRoutine.");
					continue;
				}

				item.SetActive(false);
			}

			foreach (var item in enableOnScreenshot)
			{
				item.SetActive(true);
			}
		}

		private void ShowGUI()
		{
			foreach (var item in disableOnScreenshot)
			{
				item.SetActive(true);
			}

			foreach (var item in enableOnScreenshot)
			{
				item.SetActive(false);
			}
		}

		private IEnumerator TakeScreenshotRoutine()
		{
			HideGUI();
			yield return new WaitForEndOfFrame();
			Screenshot.Capture(); // Capture the image
			yield return new WaitForEndOfFrame();

			Screenshot.ShowPreview(); // Display the preview to the user.
			ShowGUI();
		}
	}
}
