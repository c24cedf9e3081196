/*
 * Keeps one persistent scene controller: Awake registers it as the static instance, hides the
 * cursor and finds its child metronome, Start then loads the menu level, and Escape quits.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public class WAH_SceneManager : MonoBehaviour {

	private static WAH_SceneManager m_rInstance = null;
	public static WAH_SceneManager Instance { get { return m_rInstance; } }
	public GALRINIA_Metronome Metronome = null;

	public Int32 NumPlayers = 1;


	private void Awake()
	{
		m_rInstance = this;
		Screen.showCursor = false;
		Metronome = gameObject.FindInChildrenAs<GALRINIA_Metronome>("Metronome");

		// Without this, loading "menu" in Start would destroy this object and its metronome.
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		Application.LoadLevel( "menu" );
	}	

	private void Update()
	{
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			Application.Quit();
		}
	}
}
