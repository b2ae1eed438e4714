/*
 * Shows timed log messages on this object's Text component, with the newest on top and each
 * coloured by rich-text tags. The static Log methods add to the instance that most recently ran
 * Awake, and are ignored when there is none. Each frame, Update counts down every message's timer
 * and collects the expired ones, removing them at the start of the next frame so the list is never
 * changed while it is being iterated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenroRio
{
	public class DebugText : MonoBehaviour
	{
		static DebugText instance;
		private Text textObj;

		private List<Message> messages = new List<Message>();
		List<Message> removeMessages = new List<Message>();

		private string _textBuffer;

		class Message
		{
			public string text;
			public float displayTimer;
			public Color32 textColor;

			public Message(string newText, float timer)
			{
				text = newText;
				displayTimer = timer;
				textColor = Color.white;
			}

			public Message(string newText, float timer, Color color)
			{
				text = newText;
				displayTimer = timer;
				textColor = color;
			}

			public string GetRichText()
			{
				string result = string.Empty;

				result += "<color=#" + textColor.ToHex() + ">";
				result += text;
				result += "</color>";

				return result;
			}
		}
		private void Awake()
		{
			instance = this;
			textObj = GetComponent<Text>();
		}
		void Start()
		{

		}

		void Update()
		{
			foreach (var item in removeMessages)
			{
				messages.Remove(item);
			}
			if (removeMessages.Count > 0) removeMessages.Clear();

			foreach (var item in messages)
			{
				item.displayTimer -= Time.deltaTime;

				if (item.displayTimer < 0)
				{
					removeMessages.Add(item);
				}
			}

			SetText();
		}

		/// <summary>
		/// With the default display time of 0 a message shows for one frame: the first Update takes
		/// its timer below zero, and the next Update removes it before redrawing.
		/// </summary>
		public static void Log(object message, float displayTime = 0)
		{
			if (instance != null) instance.messages.Add(new Message(message.ToString(), displayTime, Color.white));
		}

		public static void Log(object message, Color textColor, float displayTime = 0)
		{
			if (instance != null) instance.messages.Add(new Message(message.ToString(), displayTime, textColor));
		}

		public static void LogError(object message, float displayTime = 0)
		{
			if (instance != null) instance.messages.Add(new Message(message.ToString(), displayTime, Color.red));
		}

		void SetText()
		{
			if (messages.Count == 0)
			{
				textObj.text = string.Empty;
				return;
			}

			_textBuffer = string.Empty;

			for (int i = messages.Count - 1; i >= 0; i--)
			{
				_textBuffer += messages[i].GetRichText() + "\n";
			}

			textObj.text = _textBuffer;
		}
	}
}
