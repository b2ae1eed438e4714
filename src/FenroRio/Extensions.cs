/*
 * Small extension methods: linear remapping of a float between ranges, a Color32 as RRGGBBAA hex
 * for rich-text colour tags, and reparenting a GameObject the way Transform.SetParent does (the
 * world position, rotation and scale are kept; callers set the local pose afterwards if needed).
 */
using UnityEngine;

namespace FenroRio
{
	public static class Extensions
	{
		/// <summary>
		/// Maps value linearly from the range from1..to1 onto from2..to2, without clamping; e.g.
		/// 0.25 remapped from 0..0.5 onto 0..1 gives 0.5.
		/// </summary>
		public static float Remap(this float value, float from1, float to1, float from2, float to2)
		{
			return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
		}

		/// <summary>
		/// Uppercase RRGGBBAA, e.g. opaque white gives "FFFFFFFF".
		/// </summary>
		public static string ToHex(this Color32 color)
		{
			return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
		}

		/// <summary>
		/// Makes parent's transform the parent of child's, keeping child's world pose.
		/// </summary>
		public static void SetParent(this GameObject child, GameObject parent)
		{
			child.transform.SetParent(parent.transform);
		}

		/// <summary>
		/// Makes parent the parent of child's transform, keeping child's world pose.
		/// </summary>
		public static void SetParent(this GameObject child, Transform parent)
		{
			child.transform.SetParent(parent);
		}
	}
}
