/*
 * Writes one stored preference from inspector text, at Awake, at Start, or only when other code
 * calls SetPref (Script mode). The value string is parsed to the chosen type, so a Float or Int
 * value that is not a number makes the parse throw before anything is stored.
 */
using System.Globalization;
using UnityEngine;

// COMPONENT SCRIPT: Can be added to GameObject
public class SetPlayerPref : MonoBehaviour
{
	public enum SetPrefMode { Awake, Start, Script }
	public SetPrefMode setPrefMode;

	public enum PlayerPrefType { Float, Int, String }
	public PlayerPrefType playerPrefType;

	public string playerPrefKey;
	public string playerPrefValue;

	void Awake()
	{
		if (setPrefMode == SetPrefMode.Awake) SetPref();
	}

	void Start()
	{
		if (setPrefMode == SetPrefMode.Start) SetPref();
	}

	public void SetPref()
	{
		switch (playerPrefType)
		{
			case PlayerPrefType.Float:
				PlayerPrefs.SetFloat(playerPrefKey, float.Parse(playerPrefValue, CultureInfo.InvariantCulture));
				break;

			case PlayerPrefType.Int:
				PlayerPrefs.SetInt(playerPrefKey, int.Parse(playerPrefValue));
				break;

			case PlayerPrefType.String:
				PlayerPrefs.SetString(playerPrefKey, playerPrefValue);
				break;
		}
	}
}
