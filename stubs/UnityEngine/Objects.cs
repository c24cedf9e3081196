// Stand-in for Unity's engine, not Unity itself: the object model (Object, GameObject, Component,
// MonoBehaviour, Transform) with only the members that the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>
		/// Copies the original's whole GameObject, puts the copy live at vPosition, runs Awake on it
		/// and returns the copy's counterpart of rOriginal.
		/// </summary>
		public static Object Instantiate( Object rOriginal, Vector3 vPosition, Quaternion qRotation )
		{
			Dictionary< Object, Object > dictCopies = new Dictionary< Object, Object >();
			GameObject rSource = rOriginal as GameObject ?? ((Component)rOriginal).gameObject;
			GameObject rCopy = Engine.Copy( rSource, dictCopies );
			rCopy.name = rSource.name + "(Clone)";
			rCopy.transform.localPosition = vPosition;
			Engine.Enliven( rCopy );
			return dictCopies[ rOriginal ];
		}

		public static void DontDestroyOnLoad( Object rTarget )
		{
			(rTarget as GameObject ?? ((Component)rTarget).gameObject).m_bKept = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List< Component > m_listComponents = new List< Component >();
		internal bool m_bLive;
		internal bool m_bKept;
		internal bool m_bActive = true;

		/// <summary>
		/// Made while a scene builds, the object belongs to that scene; otherwise it is a prefab.
		/// </summary>
		public GameObject( string sName = "GameObject" )
		{
			name = sName;
			transform = AddComponent< Transform >();
			if( Engine.Building )
			{
				Engine.Enliven( this );
			}
		}

		public Transform transform { get; private set; }

		public bool activeInHierarchy
		{
			get { return m_bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive( bool bActive )
		{
			m_bActive = bActive;
		}

		public T GetComponent< T >() where T : Component
		{
			foreach( Component rComp in m_listComponents )
			{
				if( rComp is T rFound )
				{
					return rFound;
				}
			}
			return null;
		}

		public T AddComponent< T >() where T : Component
		{
			return (T)AddComponent( typeof( T ) );
		}

		internal Component AddComponent( System.Type rType )
		{
			Component rComp = (Component)System.Activator.CreateInstance( rType );
			rComp.gameObject = this;
			m_listComponents.Add( rComp );
			if( m_bLive )
			{
				Engine.Awaken( rComp );
			}
			return rComp;
		}
	}

	public class Component : Object
	{
		internal bool m_bStarted;

		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent< T >() where T : Component
		{
			return gameObject.GetComponent< T >();
		}
	}

	public class MonoBehaviour : Component
	{
	}

	public class Transform : Component
	{
		private Transform m_rParent;
		private readonly List< Transform > m_listChildren = new List< Transform >();

		public Vector3 localPosition;

		public Transform parent
		{
			get { return m_rParent; }
			set
			{
				if( m_rParent != null )
				{
					m_rParent.m_listChildren.Remove( this );
				}
				m_rParent = value;
				if( value != null )
				{
					value.m_listChildren.Add( this );
				}
			}
		}

		public int childCount
		{
			get { return m_listChildren.Count; }
		}

		public Transform GetChild( int iIdx )
		{
			return m_listChildren[ iIdx ];
		}
	}
}
