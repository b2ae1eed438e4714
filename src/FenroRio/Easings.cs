/*
 * Easing curves for animating a value over a normalized time p from 0 to 1.
 */
namespace FenroRio
{
	public static class Easings
	{
		/// <summary>
		/// Starts fast and slows into the end: 0 at p = 0, 1 at p = 1, following (p - 1)^3 + 1.
		/// </summary>
		public static float CubicEaseOut(float p)
		{
			float f = p - 1f;
			return f * f * f + 1f;
		}
	}
}
