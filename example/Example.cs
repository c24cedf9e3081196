// Stands in for Unity's player and the game's scene files, not a part of the game: it makes the
// prefabs, registers the boot, menu and game scenes with the engine stand-in, loads the first one
// and runs frames from standard input. Art and sound are blank placeholders named after their
// fields.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Example
{
	public static void Main()
	{
		Boot();
		string sLine;
		while( !Engine.HasQuit && (sLine = Console.ReadLine()) != null )
		{
			RunLine( sLine );
		}
	}

	public static void Boot()
	{
		Time.deltaTime = 0.02f;

		// Prefabs: made before any scene, so they are assets.
		GameObject rTile = new GameObject( "Tile" );
		rTile.AddComponent< WAH_TileVis >();
		rTile.AddComponent< Animator >();

		GameObject rPlayer = new GameObject( "Player" );
		WAH_PlayerVis rPlayerVis = rPlayer.AddComponent< WAH_PlayerVis >();
		rPlayerVis.FSMActive = true;
		rPlayerVis.StepsClip = Placeholder< AudioClip >( "StepsClip" );
		rPlayerVis.FallClip = Placeholder< AudioClip >( "FallClip" );
		rPlayerVis.ExplodeClip = Placeholder< AudioClip >( "ExplodeClip" );
		rPlayer.AddComponent< Animator >();
		rPlayer.AddComponent< AudioSource >();

		GameObject rEnemy = new GameObject( "Enemy" );
		rEnemy.AddComponent< WAH_EnemyVis >().FSMActive = true;
		rEnemy.AddComponent< Animator >();

		GameObject rGem = new GameObject( "Gem" );

		Engine.AddScene( "boot", () =>
		{
			GameObject rManager = new GameObject( "SceneManager" );
			rManager.AddComponent< WAH_SceneManager >();
			GameObject rMetronome = new GameObject( "Metronome" );
			rMetronome.transform.parent = rManager.transform;
			rMetronome.AddComponent< GALRINIA_Metronome >().FSMActive = true;
		} );

		Engine.AddScene( "menu", () =>
		{
			GameObject rMenu = new GameObject( "Menu" );
			rMenu.AddComponent< AudioSource >().clip = Placeholder< AudioClip >( "BlipClip" );
			rMenu.AddComponent< WAH_MenuVis >().NumPlayersText = new GameObject( "NumPlayersText" ).AddComponent< Text >();
		} );

		Engine.AddScene( "game", () =>
		{
			GameObject rBoardObj = new GameObject( "Board" );
			rBoardObj.AddComponent< AudioSource >();
			WAH_BoardVis rBoard = rBoardObj.AddComponent< WAH_BoardVis >();
			// With an FSM but no state, the board's inbox would throw, so only the inbox is on.
			rBoard.MessageHandlerActive = true;
			rBoard.TilePrefab = rTile.transform;
			rBoard.PlayerPrefab = rPlayer.transform;
			rBoard.EnemyPrefab = rEnemy.transform;
			rBoard.GemPrefab = rGem.transform;
			rBoard.EnterClip = Placeholder< AudioClip >( "EnterClip" );
			rBoard.GemClip = Placeholder< AudioClip >( "GemClip" );
			rBoard.CameraClip = Placeholder< AudioClip >( "CameraClip" );
			rBoard.ScoreText = new GameObject( "ScoreText" ).AddComponent< Text >();
			GameObject rGameOver = new GameObject( "GameOverText" );
			rBoard.GameOverText = rGameOver.AddComponent< Text >();
			rGameOver.AddComponent< Animator >();
			rBoard.DirDisplays = new Image[ 6 ];
			for( int i = 0; i < rBoard.DirDisplays.Length; i++ )
			{
				GameObject rDisplay = new GameObject( "DirDisplay" + i );
				rBoard.DirDisplays[ i ] = rDisplay.AddComponent< Image >();
				rDisplay.AddComponent< Animator >();
			}
			rBoard.DirDisplaySprites = new Sprite[]
			{
				Placeholder< Sprite >( "none" ), Placeholder< Sprite >( "up" ), Placeholder< Sprite >( "right" ),
				Placeholder< Sprite >( "down" ), Placeholder< Sprite >( "left" )
			};
			rBoard.GemTakenEmitter = new GameObject( "GemTakenEmitter" ).AddComponent< ParticleEmitter >();

			new GameObject( "InputCollector" ).AddComponent< WAH_InputCollector >();
		} );

		Engine.LoadScene( "boot" );
	}

	/// <summary>
	/// "[N] [Axis=value ...] [Key ...]": N frames (1 if left out) with those axes held and those
	/// keys pressed in the first of them.
	/// </summary>
	public static void RunLine( string sLine )
	{
		int iFrames = 1;
		Input.ClearAxes();
		foreach( string sWord in sLine.Split( ' ', StringSplitOptions.RemoveEmptyEntries ) )
		{
			string[] vParts = sWord.Split( '=' );
			if( vParts.Length == 2 )
			{
				Input.SetAxis( vParts[ 0 ], float.Parse( vParts[ 1 ], CultureInfo.InvariantCulture ) );
			}
			else if( char.IsDigit( sWord[ 0 ] ) )
			{
				iFrames = int.Parse( sWord );
			}
			else
			{
				Input.PressKey( Enum.Parse< KeyCode >( sWord ) );
			}
		}

		for( int i = 0; i < iFrames && !Engine.HasQuit; i++ )
		{
			Engine.Frame();
		}
	}

	private static T Placeholder< T >( string sName ) where T : UnityEngine.Object, new()
	{
		T rAsset = new T();
		rAsset.name = sName;
		return rAsset;
	}
}
