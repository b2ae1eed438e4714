/*
 * On Awake, activates setEnabled and deactivates setDisabled, but only when the app runs on the
 * chosen platform; on any other platform nothing changes.
 */
using UnityEngine;

namespace FenroRio
{
	public class SetEnabledOnPlatform : MonoBehaviour
	{
		public RuntimePlatform platform;

		public GameObject[] setEnabled;
		public GameObject[] setDisabled;

		private void Awake()
		{
			if(Application.platform == platform)
			{
				foreach (var item in setEnabled)
				{
					item.SetActive(true);
				}

				foreach (var item in setDisabled)
				{
					item.SetActive(false);
				}
			}
		}
	}
}
