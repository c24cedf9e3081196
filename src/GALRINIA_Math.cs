/*
 * Easing curves for t in 0..1, plus linear interpolation that does not clamp t.
 */
using UnityEngine;

public static class GALRINIA_Math
{
	public static class Interpolation
	{
		public static class Time
		{
			public static float OutQuadratic( float t )
			{
				// Equals 1 - (1 - t)², so t = 0.5 gives 0.75.
				return 2*t- (t*t);
			}
			
			public static float OutCubic( float t )
			{
				float t2 = t * t;
				float t3 = t2 * t;
				// Equals 1 - (1 - t)³, so t = 0.5 gives 0.875.
				return t3-3*t2+3*t;
			}
			
			public static float InQuadratic( float t )
			{
				return t * t;
			}
			
			public static float InCubic( float t )
			{
				return t * t * t;
			}
		}
		
		public static Vector3 Vector3UncappedLerp( Vector3 rFromVec, Vector3 rToVec, float t )
		{
			// A t outside 0..1 extrapolates: from 0 to 10 at t = 1.5 gives 15.
			return (rFromVec) * (1.0f - t) + (rToVec) * t;
		}
		
		public static Vector2 Vector2UncappedLerp( Vector2 rFromVec, Vector2 rToVec, float t )
		{
			return (rFromVec) * (1.0f - t) + (rToVec) * t;
		}
		
		public static float FloatUncappedLerp( float fFrom, float fTo, float t )
		{
			return (fFrom) * (1.0f - t) + (fTo) * t;
		}
	}
	
	public static bool IsPowerOfTwo( int x )
	{
		// A power of two has one set bit, and x - 1 clears it and sets all lower bits. So 8 & 7 =
		// 0, while 6 & 5 = 4.
		return (x != 0) && ((x & (x - 1)) == 0);
	}
}
