// Stand-in for Unity's engine, not Unity itself: animation, sound, particles, materials and UI.
// Nothing is drawn or played; each would-be effect prints one line (see Engine.Log).
namespace UnityEngine
{
	public class Animator : Component
	{
		public void SetTrigger( string sTrigger )
		{
			Engine.Log( this, "trigger " + sTrigger );
		}
	}

	/// <summary>
	/// A placeholder clip: a name and a length, with no sound data.
	/// </summary>
	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>
	/// Once played, time advances each frame and wraps at the clip's length.
	/// </summary>
	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1.0f;
		public float time;
		internal bool m_bPlaying;

		public void Play()
		{
			time = 0.0f;
			m_bPlaying = true;
			Engine.Log( this, "clip " + clip.name + " played" );
		}
	}

	public class ParticleEmitter : Component
	{
		public void Emit()
		{
			Engine.Log( this, "particles emitted" );
		}
	}

	public class Material : Object
	{
	}

	public class MeshRenderer : Component
	{
		public Material[] materials;
	}

	public class Sprite : Object
	{
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		private string m_sText;

		public string text
		{
			get { return m_sText; }
			set
			{
				m_sText = value;
				Engine.Log( this, "text \"" + value + "\"" );
			}
		}
	}

	public class Image : Component
	{
		private Sprite m_rSprite;

		/// <summary>
		/// Prints only when the sprite changes.
		/// </summary>
		public Sprite sprite
		{
			get { return m_rSprite; }
			set
			{
				if( value != m_rSprite )
				{
					Engine.Log( this, "sprite " + value.name );
				}
				m_rSprite = value;
			}
		}
	}
}
