using UnityEngine;
using System.Collections.Generic;

namespace LansaRen.ThePurgeAR
{
	/// <summary>
	/// Group of DefenseItems - set up to eventually allow devs to change available DefenseItems mid game.
	/// </summary>
	[CreateAssetMenu(fileName = "NewDefenseItemSet", menuName = "Defense Item Set")]
	public class DefenseItemSet : ScriptableObject
	{
		public List<DefenseItem> items = new List<DefenseItem>();
	}
}
