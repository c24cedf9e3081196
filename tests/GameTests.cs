/*
 * Drives the game through Example.Boot and Example.RunLine and checks what it prints and which
 * objects are live. Each test resets the engine, fixes the random seed, captures standard output
 * and boots again, so Run can return only what one input line printed. Board cells use x and y,
 * which are world x and z.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game as the example runs it: its scenes, the stand-in's frames, and input lines.
/// </summary>
public class GameTests : IDisposable
{
	private readonly TextWriter m_rConsole = Console.Out;
	private readonly StringWriter m_rOutput = new StringWriter();

	public GameTests()
	{
		Engine.Reset();
		// A fixed seed repeats the board, gem and enemy placement on every run.
		UnityEngine.Random.seed = 4;
		Console.SetOut( m_rOutput );
		Example.Boot();
	}

	public void Dispose()
	{
		Console.SetOut( m_rConsole );
	}

	/// <summary>
	/// Runs one input line and returns what it printed.
	/// </summary>
	private string Run( string sLine )
	{
		StringBuilder rPrinted = m_rOutput.GetStringBuilder();
		int iStart = rPrinted.Length;
		Example.RunLine( sLine );
		return rPrinted.ToString( iStart, rPrinted.Length - iStart );
	}

	/// <summary>
	/// The first frame loads the menu. Each extra player is one frame pushing Vertical=-1 followed
	/// by one released frame, so the next push counts again. Space loads the game at the end of its
	/// frame, and 51 intro frames are enough for the player to be live.
	/// </summary>
	private void StartGame( int iPlayers )
	{
		Run( "1" );
		for( int i = 1; i < iPlayers; i++ )
		{
			Run( "1 Vertical=-1" );
			Run( "1" );
		}
		Run( "1 Space" );
		Run( "51" );
	}

	/// <summary>
	/// Takes the first component of type T on each live object and drops objects that have none.
	/// </summary>
	private static List< T > Live< T >() where T : Component
	{
		return Engine.Live.Select( rObj => rObj.GetComponent< T >() ).Where( rComp => rComp != null ).ToList();
	}

	private static WAH_BoardVis Board
	{
		get { return Live< WAH_BoardVis >().Single(); }
	}

	/// <summary>
	/// Scans column by column, x outer and y inner, so lists taken from an unchanged board compare
	/// equal.
	/// </summary>
	private static List< (int x, int y) > Cells( Func< int, int, bool > rTest )
	{
		List< (int x, int y) > listCells = new List< (int x, int y) >();
		WAH_BoardVis rBoard = Board;
		for( int x = 0; x < rBoard.Width; x++ )
		{
			for( int y = 0; y < rBoard.Height; y++ )
			{
				if( rTest( x, y ) )
				{
					listCells.Add( (x, y) );
				}
			}
		}
		return listCells;
	}

	private static (int x, int y) PlayerCell()
	{
		return Cells( Board.CheckPlayer ).Single();
	}

	private static (int x, int y) GemCell()
	{
		Vector3 vPos = Engine.Live.Single( rObj => rObj.name == "Gem(Clone)" ).transform.localPosition;
		return ((int)vPos.x, (int)vPos.z);
	}

	/// <summary>
	/// The axis that takes player 0 a step toward vTo: up lowers y, right raises x.
	/// </summary>
	private static string Toward( (int x, int y) vTo )
	{
		(int x, int y) vFrom = PlayerCell();
		// x is closed before y, and "" means already there, which Run turns into a plain frame.
		// From (2, 3) to (2, 5), x is equal and 3 < 5, so the result is Vertical0=-1.
		return vFrom.x < vTo.x ? "Horizontal0=1" : vFrom.x > vTo.x ? "Horizontal0=-1" : vFrom.y < vTo.y ? "Vertical0=-1" : vFrom.y > vTo.y ? "Vertical0=1" : "";
	}

	/// <summary>
	/// Reset showed the cursor, so the false here comes from loading the boot scene. Nothing may
	/// print after the quit line, although five frames were asked for.
	/// </summary>
	[Fact]
	public void BootHidesTheCursorOpensTheMenuKeepsItsManagerAndQuitsOnEscape()
	{
		WAH_SceneManager rManager = WAH_SceneManager.Instance;
		Assert.False( Screen.showCursor );
		Assert.Contains( "scene menu loaded", Run( "1" ) );
		Assert.Single( Live< WAH_MenuVis >() );
		Run( "1 Space" );
		Assert.Single( Live< WAH_BoardVis >() );
		Assert.Same( rManager, Live< WAH_SceneManager >().Single() );
		Assert.Same( rManager.Metronome, Live< GALRINIA_Metronome >().Single() );
		Assert.EndsWith( ": quit\n", Run( "5 Escape" ) );
		Assert.True( Engine.HasQuit );
	}

	/// <summary>
	/// Five frames held count as one push, giving 2. Six pushes stop at 6, one Vertical=1 push
	/// lowers it to 5, and six more stop at 1.
	/// </summary>
	[Fact]
	public void MenuCountsOnePlayerPerPushWithinOneToSixAndAnyKeyStartsTheGame()
	{
		Run( "1" );
		Run( "5 Vertical=-1" );
		Assert.Equal( 2, WAH_SceneManager.Instance.NumPlayers );
		for( int i = 0; i < 6; i++ )
		{
			Run( "1" );
			Run( "1 Vertical=-1" );
		}
		Assert.Equal( 6, WAH_SceneManager.Instance.NumPlayers );
		Run( "1" );
		Run( "1 Vertical=1" );
		Assert.Equal( "5", Live< WAH_MenuVis >().Single().NumPlayersText.text );
		for( int i = 0; i < 6; i++ )
		{
			Run( "1" );
			Run( "1 Vertical=1" );
		}
		Assert.Equal( 1, WAH_SceneManager.Instance.NumPlayers );
		Assert.Equal( "1", Live< WAH_MenuVis >().Single().NumPlayersText.text );
		Assert.Contains( "scene game loaded", Run( "1 Return" ) );
	}

	[Fact]
	public void GameBuildsItsBoardAndAfterTheIntroBringsPlayerEnemiesAndTheBeat()
	{
		Run( "1" );
		Run( "1 Space" );
		WAH_BoardVis rBoard = Board;
		Assert.Equal( rBoard.Width * rBoard.Height, Live< WAH_TileVis >().Count );
		Assert.Equal( "Score: 0", rBoard.ScoreText.text );
		// 49 frames after the load the player is not yet live; 2 more bring it.
		Run( "49" );
		Assert.Empty( Live< WAH_PlayerVis >() );
		Run( "2" );
		Assert.Single( Live< WAH_PlayerVis >() );
		Assert.Equal( rBoard.NumEnemies, Live< WAH_EnemyVis >().Count );
		Assert.Equal( typeof( GALRINIA_Metronome_PlayingState ), WAH_SceneManager.Instance.Metronome.CurrentState );
	}

	/// <summary>
	/// Axis names carry the player index. Disagreement, or one idle player, gives no total, while
	/// each display keeps its own player's sprite. Display 2, past the two players, stays inactive.
	/// </summary>
	[Fact]
	public void PlayersThatAgreeGiveTheirDirectionAndAnyDisagreementGivesNone()
	{
		StartGame( 2 );
		Image[] vDisplays = Board.DirDisplays;
		Assert.Matches( "DirDisplay0 .*: trigger Changed", Run( "2 Vertical0=1 Vertical1=1" ) );
		Assert.Equal( WAH_InputCollector.UpInput, WAH_InputCollector.Instance.CurrentTotalInput );
		Assert.Equal( "up", vDisplays[ 1 ].sprite.name );
		Run( "2 Vertical0=1 Horizontal1=1" );
		Assert.Equal( WAH_InputCollector.NoInput, WAH_InputCollector.Instance.CurrentTotalInput );
		Assert.Equal( new[] { "up", "right" }, new[] { vDisplays[ 0 ].sprite.name, vDisplays[ 1 ].sprite.name } );
		Run( "2 Horizontal0=-1" );
		Assert.Equal( WAH_InputCollector.NoInput, WAH_InputCollector.Instance.CurrentTotalInput );
		Assert.False( vDisplays[ 2 ].gameObject.activeInHierarchy );
	}

	[Fact]
	public void PlayerStepsOnTheBeatTheWayTheInputSaysAndNotWhileMoving()
	{
		StartGame( 1 );
		(int x, int y) vLast = PlayerCell();
		Run( "100" );
		Assert.Equal( vLast, PlayerCell() );

		// Walking toward the far half leaves room for several steps. With a height of 8, y = 2
		// gives 2 < 4 and steps of +1, made by Vertical0=-1.
		int iStep = vLast.y < Board.Height / 2 ? 1 : -1;
		List< int > listStepFrames = new List< int >();
		for( int iFrame = 0; iFrame < 200; iFrame++ )
		{
			Run( iStep > 0 ? "1 Vertical0=-1" : "1 Vertical0=1" );
			(int x, int y) vNow = PlayerCell();
			if( vNow != vLast )
			{
				Assert.Equal( (vLast.x, vLast.y + iStep), vNow );
				vLast = vNow;
				listStepFrames.Add( iFrame );
			}
		}
		Assert.True( listStepFrames.Count >= 3 );
		float fMoveFrames = Live< WAH_PlayerVis >().Single().MovementDuration / Time.deltaTime;
		// Each step frame is paired with the one before it. With deltaTime at 0.02, a duration of
		// 0.3 seconds would need gaps of at least 15 frames.
		Assert.All( listStepFrames.Skip( 1 ).Zip( listStepFrames ), vPair => Assert.True( vPair.First - vPair.Second >= fMoveFrames ) );
	}

	[Fact]
	public void EnemiesNeverStepOffTheBoardOrOntoFallenTilesEachOtherOrTheGem()
	{
		StartGame( 1 );
		WAH_BoardVis rBoard = Board;
		// Up to MaxEnemies enemies among many fallen tiles.
		for( int i = 0; i < 300; i++ )
		{
			rBoard.DropATile();
			rBoard.SpawnNewEnemy();
		}
		List< (int x, int y) > listStart = Cells( rBoard.CheckEnemy );
		for( int iFrame = 0; iFrame < 2000; iFrame++ )
		{
			// The gem is put beside an enemy, where it could be stepped onto.
			(int x, int y) vGem;
			// Rerolled until one of the four neighbouring cells holds an enemy.
			do
			{
				rBoard.InstantiateNewGem();
				vGem = GemCell();
			}
			while( !new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }.Any( vStep => rBoard.CheckEnemy( vGem.x + vStep.Item1, vGem.y + vStep.Item2 ) ) );
			Run( "1" );
			List< (int x, int y) > listCells = Cells( rBoard.CheckEnemy );
			Assert.Equal( rBoard.NumEnemies, listCells.Count );
			Assert.DoesNotContain( listCells, vCell => rBoard.CheckFall( vCell.x, vCell.y ) || vCell == vGem );
		}
		Assert.NotEqual( listStart, Cells( rBoard.CheckEnemy ) );
	}

	[Fact]
	public void ReachingTheGemScoresMovesItDropsATileAndEveryFifthPointAddsAnEnemy()
	{
		StartGame( 1 );
		WAH_BoardVis rBoard = Board;
		for( int iScore = 1; iScore <= 5; iScore++ )
		{
			(int x, int y) vGem = GemCell();
			for( int iFrame = 0; iFrame < 3000 && rBoard.ScoreText.text != "Score: " + iScore; iFrame++ )
			{
				Run( "1 " + Toward( vGem ) );
			}
			Assert.Equal( "Score: " + iScore, rBoard.ScoreText.text );
			Assert.NotEqual( vGem, GemCell() );
			// One fallen tile per point so far, and the enemy count stays 4 until the fifth point
			// adds one.
			Assert.Equal( iScore, Live< WAH_TileVis >().Count( rTile => rTile.Fallen ) );
			Assert.Equal( iScore < 5 ? 4 : 5, Live< WAH_EnemyVis >().Count );
		}
	}

	[Fact]
	public void SteppingOffTheBoardFallsAndAnyKeyReturnsToTheMenuForACleanNewGame()
	{
		// The pool is static; the count before the game is what it must fall back to once the game
		// scene is gone.
		int iAllocated = GALRINIA_Message.Pool.NumAllocatedObjects;
		StartGame( 1 );
		string sPrinted = "";
		for( int i = 0; i < 2000 && !sPrinted.Contains( "GameOverText" ); i++ )
		{
			sPrinted = Run( "1 Vertical0=1" );
		}
		Assert.Matches( @"Player\(Clone\).*: trigger Fall\n.*GameOverText.*: trigger Enter", sPrinted );
		Assert.Single( Live< WAH_BoardVis >() );
		// The key comes on a beat (every 50 frames at 60 BPM), when the board has a message still
		// waiting; it goes back to the pool.
		while( GALRINIA_Message.Pool.NumAllocatedObjects == iAllocated )
		{
			Run( "1" );
		}
		// The wait ends on a beat frame, so 49 more frames put the Space frame on the next beat,
		// 50 frames later.
		Run( "49" );
		Assert.Contains( "scene menu loaded", Run( "1 Space" ) );
		Assert.Empty( Live< WAH_TileVis >() );
		Assert.Equal( iAllocated, GALRINIA_Message.Pool.NumAllocatedObjects );

		// A second game must start clean: a full board, a zero score, four enemies and a player
		// that moves.
		Run( "1 Space" );
		Run( "51" );
		Assert.Equal( Board.Width * Board.Height, Live< WAH_TileVis >().Count );
		Assert.Equal( "Score: 0", Board.ScoreText.text );
		Assert.Equal( 4, Live< WAH_EnemyVis >().Count );
		(int x, int y) vStart = PlayerCell();
		Run( vStart.y < Board.Height / 2 ? "60 Vertical0=-1" : "60 Vertical0=1" );
		Assert.NotEqual( vStart, PlayerCell() );
	}

	[Fact]
	public void SteppingOntoAFallenTileFallsAndOntoAnEnemyExplodes()
	{
		StartGame( 1 );
		(int x, int y) vPlayer = PlayerCell();
		// Steps toward y - 1 unless the player is on row 0, so the dropped tile is on the board.
		int iStep = vPlayer.y > 0 ? -1 : 1;
		Live< WAH_TileVis >().Single( rTile => rTile.transform.localPosition.x == vPlayer.x && rTile.transform.localPosition.z == vPlayer.y + iStep ).Fall();
		Assert.Matches( @"Player\(Clone\).*: trigger Fall\n", Run( iStep < 0 ? "60 Vertical0=1" : "60 Vertical0=-1" ) );

		Run( "1 Space" );
		Run( "1 Space" );
		Run( "51" );
		string sPrinted = "";
		for( int i = 0; i < 5000 && !sPrinted.Contains( "GameOverText" ); i++ )
		{
			vPlayer = PlayerCell();
			// Chases the nearest enemy by Manhattan distance, recomputed each frame, until the
			// game-over text shows.
			sPrinted = Run( "1 " + Toward( Cells( Board.CheckEnemy ).OrderBy( vCell => Math.Abs( vCell.x - vPlayer.x ) + Math.Abs( vCell.y - vPlayer.y ) ).First() ) );
		}
		Assert.Matches( @"Player\(Clone\).*: trigger Explode\n.*GameOverText.*: trigger Enter", sPrinted );
	}
}
