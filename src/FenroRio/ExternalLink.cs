/*
 * Opens a given link through Application.OpenURL and is meant to be wired to a UI button event,
 * with the link passed as its string argument; the empty lifecycle methods do nothing.
 */
using UnityEngine;

namespace FenroRio
{
	/// <summary>
	/// just drop this script onto any object, then drag a button on there, then select the function in the button and the object and add a string 
	/// pasting the link in will also show what the button does in the inspector
	/// </summary>
	public class ExternalLink : MonoBehaviour
	{

		void Awake()
		{

		}

		void Start()
		{

		}

		void Update()
		{

		}

		public void GoToURL(string url)
		{
			Application.OpenURL(url);
		}
	}
}
