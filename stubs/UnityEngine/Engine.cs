// Stand-in for Unity's engine, not Unity itself: the host's side of it. The host registers a
// builder per scene, loads the first scene and runs frames; where Unity would draw or play, one
// line is printed to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly Dictionary< string, Action > s_dictScenes = new Dictionary< string, Action >();
		private static readonly Dictionary< (Type, string), MethodInfo > s_dictMessages = new Dictionary< (Type, string), MethodInfo >();
		private static readonly List< GameObject > s_listLive = new List< GameObject >();
		// Components made while a builder runs; they wake once it returns.
		private static List< Component > s_listToAwake;
		internal static string s_sPendingScene;

		public static IReadOnlyList< GameObject > Live
		{
			get { return s_listLive; }
		}

		public static bool HasQuit { get; internal set; }

		internal static bool Building
		{
			get { return s_listToAwake != null; }
		}

		public static void AddScene( string sName, Action rBuilder )
		{
			s_dictScenes[ sName ] = rBuilder;
		}

		/// <summary>
		/// Destroys every live object not kept by DontDestroyOnLoad, then builds the scene and wakes
		/// what it made, in creation order.
		/// </summary>
		public static void LoadScene( string sName )
		{
			foreach( GameObject rObj in s_listLive.ToArray() )
			{
				if( rObj.transform.parent == null && !rObj.m_bKept )
				{
					Destroy( rObj );
				}
			}

			s_listToAwake = new List< Component >();
			s_dictScenes[ sName ]();
			List< Component > listNew = s_listToAwake;
			s_listToAwake = null;

			Log( null, "scene " + sName + " loaded" );
			foreach( Component rComp in listNew )
			{
				Send( rComp, "Awake" );
			}
		}

		/// <summary>
		/// One frame: Start where not yet started, Update on every active live object, audio advances,
		/// and a pending LoadLevel runs.
		/// </summary>
		public static void Frame()
		{
			Time.time += Time.deltaTime;
			List< Component > listComps = new List< Component >();
			foreach( GameObject rObj in s_listLive )
			{
				if( rObj.activeInHierarchy )
				{
					listComps.AddRange( rObj.m_listComponents );
				}
			}

			foreach( Component rComp in listComps )
			{
				if( !rComp.m_bStarted )
				{
					rComp.m_bStarted = true;
					Send( rComp, "Start" );
				}
			}
			foreach( Component rComp in listComps )
			{
				Send( rComp, "Update" );
			}
			foreach( Component rComp in listComps )
			{
				AudioSource rSource = rComp as AudioSource;
				if( rSource != null && rSource.m_bPlaying )
				{
					rSource.time = rSource.clip.length > 0.0f ? (rSource.time + Time.deltaTime) % rSource.clip.length : 0.0f;
				}
			}
			Input.EndFrame();

			if( s_sPendingScene != null )
			{
				string sScene = s_sPendingScene;
				s_sPendingScene = null;
				LoadScene( sScene );
			}
		}

		/// <summary>
		/// Forgets every scene and object, and clears time and input, so one process can start anew.
		/// </summary>
		public static void Reset()
		{
			s_dictScenes.Clear();
			s_listLive.Clear();
			s_sPendingScene = null;
			HasQuit = false;
			Time.time = 0.0f;
			Input.ClearAxes();
			Input.EndFrame();
			Screen.showCursor = true;
		}

		internal static GameObject Copy( GameObject rSource, Dictionary< Object, Object > dictCopies )
		{
			GameObject rCopy = new GameObject( rSource.name );
			rCopy.SetActive( rSource.m_bActive );
			dictCopies[ rSource ] = rCopy;
			dictCopies[ rSource.transform ] = rCopy.transform;

			foreach( Component rComp in rSource.m_listComponents )
			{
				if( !(rComp is Transform) )
				{
					dictCopies[ rComp ] = rCopy.AddComponent( rComp.GetType() );
				}
			}
			for( int i = 0; i < rSource.transform.childCount; i++ )
			{
				Copy( rSource.transform.GetChild( i ).gameObject, dictCopies ).transform.parent = rCopy.transform;
			}

			// As a scene file keeps them, public fields are copied, each pointing at the new objects.
			foreach( Component rComp in rSource.m_listComponents )
			{
				foreach( FieldInfo rField in rComp.GetType().GetFields( BindingFlags.Public | BindingFlags.Instance ) )
				{
					object rValue = rField.GetValue( rComp );
					if( rValue is Object rRef && dictCopies.ContainsKey( rRef ) )
					{
						rValue = dictCopies[ rRef ];
					}
					rField.SetValue( dictCopies[ rComp ], rValue );
				}
			}
			return rCopy;
		}

		internal static void Enliven( GameObject rObj )
		{
			rObj.m_bLive = true;
			s_listLive.Add( rObj );
			foreach( Component rComp in rObj.m_listComponents.ToArray() )
			{
				Awaken( rComp );
			}
			for( int i = 0; i < rObj.transform.childCount; i++ )
			{
				Enliven( rObj.transform.GetChild( i ).gameObject );
			}
		}

		internal static void Awaken( Component rComp )
		{
			if( Building )
			{
				s_listToAwake.Add( rComp );
			}
			else
			{
				Send( rComp, "Awake" );
			}
		}

		private static void Destroy( GameObject rObj )
		{
			for( int i = 0; i < rObj.transform.childCount; i++ )
			{
				Destroy( rObj.transform.GetChild( i ).gameObject );
			}
			rObj.m_bLive = false;
			s_listLive.Remove( rObj );
			foreach( Component rComp in rObj.m_listComponents )
			{
				Send( rComp, "OnDestroy" );
			}
		}

		/// <summary>
		/// Calls a MonoBehaviour's message by name, public or private, declared at any level.
		/// </summary>
		private static void Send( Component rComp, string sMessage )
		{
			Type rType = rComp.GetType();
			if( !s_dictMessages.TryGetValue( (rType, sMessage), out MethodInfo rMethod ) )
			{
				for( Type rLevel = rType; rMethod == null && typeof( MonoBehaviour ).IsAssignableFrom( rLevel ); rLevel = rLevel.BaseType )
				{
					rMethod = rLevel.GetMethod( sMessage, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null );
				}
				s_dictMessages[ (rType, sMessage) ] = rMethod;
			}
			if( rMethod != null )
			{
				rMethod.Invoke( rComp, BindingFlags.DoNotWrapExceptions, null, null, null );
			}
		}

		/// <summary>
		/// Prints what Unity would draw or play: the frame's time, the object's name and position,
		/// and what happened.
		/// </summary>
		internal static void Log( Component rWho, string sWhat )
		{
			string sWhere = "";
			if( rWho != null )
			{
				Vector3 vPos = Vector3.zero;
				for( Transform rLevel = rWho.transform; rLevel != null; rLevel = rLevel.parent )
				{
					vPos = vPos + rLevel.localPosition;
				}
				sWhere = string.Format( CultureInfo.InvariantCulture, " {0} ({1:F2}, {2:F2}, {3:F2})", rWho.name, vPos.x, vPos.y, vPos.z );
			}
			Console.WriteLine( string.Format( CultureInfo.InvariantCulture, "{0,7:F2}{1}: {2}", Time.time, sWhere, sWhat ) );
		}
	}
}
