// Stand-in for Unity's engine, not Unity itself: vectors, time, randomness, input, the
// application and the screen, with only the members that the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2( float fX, float fY )
		{
			x = fX;
			y = fY;
		}

		public static Vector2 zero { get { return new Vector2( 0.0f, 0.0f ); } }
		public static Vector2 one { get { return new Vector2( 1.0f, 1.0f ); } }

		public static Vector2 operator +( Vector2 a, Vector2 b ) { return new Vector2( a.x + b.x, a.y + b.y ); }
		public static Vector2 operator *( Vector2 a, float f ) { return new Vector2( a.x * f, a.y * f ); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3( float fX, float fY, float fZ )
		{
			x = fX;
			y = fY;
			z = fZ;
		}

		public static Vector3 zero { get { return new Vector3( 0.0f, 0.0f, 0.0f ); } }

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator *( Vector3 a, float f ) { return new Vector3( a.x * f, a.y * f, a.z * f ); }
	}

	/// <summary>
	/// Nothing here turns, so a rotation carries no value.
	/// </summary>
	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public static class Mathf
	{
		public static float Abs( float f ) { return System.Math.Abs( f ); }
	}

	/// <summary>
	/// The host sets deltaTime; time is the current frame's.
	/// </summary>
	public static class Time
	{
		public static float deltaTime;
		public static float time;
	}

	/// <summary>
	/// One generator for the whole run; setting seed starts it again, so a run can be repeated.
	/// </summary>
	public static class Random
	{
		private static int s_iSeed = System.Environment.TickCount;
		private static System.Random s_rRandom = new System.Random( s_iSeed );

		public static int seed
		{
			get { return s_iSeed; }
			set
			{
				s_iSeed = value;
				s_rRandom = new System.Random( value );
			}
		}

		public static int Range( int iMin, int iMax )
		{
			return s_rRandom.Next( iMin, iMax );
		}
	}

	public enum KeyCode
	{
		Return,
		Escape,
		Space
	}

	/// <summary>
	/// The host holds axis values and presses keys; a pressed key is down for the next frame only.
	/// </summary>
	public static class Input
	{
		private static readonly Dictionary< string, float > s_dictAxes = new Dictionary< string, float >();
		private static readonly HashSet< KeyCode > s_setKeysDown = new HashSet< KeyCode >();

		public static float GetAxis( string sAxis )
		{
			float fValue;
			return s_dictAxes.TryGetValue( sAxis, out fValue ) ? fValue : 0.0f;
		}

		public static bool anyKeyDown
		{
			get { return s_setKeysDown.Count > 0; }
		}

		public static bool GetKeyDown( KeyCode eKey )
		{
			return s_setKeysDown.Contains( eKey );
		}

		public static void SetAxis( string sAxis, float fValue )
		{
			s_dictAxes[ sAxis ] = fValue;
		}

		public static void ClearAxes()
		{
			s_dictAxes.Clear();
		}

		public static void PressKey( KeyCode eKey )
		{
			s_setKeysDown.Add( eKey );
		}

		internal static void EndFrame()
		{
			s_setKeysDown.Clear();
		}
	}

	public static class Application
	{
		/// <summary>
		/// The scene loads at the end of the current frame.
		/// </summary>
		public static void LoadLevel( string sName )
		{
			Engine.s_sPendingScene = sName;
		}

		public static void Quit()
		{
			Engine.HasQuit = true;
			Engine.Log( null, "quit" );
		}
	}

	public static class Screen
	{
		public static bool showCursor = true;
	}
}
