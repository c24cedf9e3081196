/*
 * Checks the GALRINIA library on its own: the object pool, the state machine, messages and
 * handlers, groups and dispatchers, the behaviour inbox, metronome beat counts, math helpers and
 * hierarchy search. xUnit builds a new instance for each test, so the logs start empty every time.
 * Where a test fills the shared message pool, it frees what it took.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the message pool are static, so tests run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

public class LibraryTests
{
	/// <summary>
	/// These are the metronome's message codes; the beat tests count how many of each a listener
	/// gets.
	/// </summary>
	private static readonly int A = GALRINIA_Message.DefaultMessages.Metronome.A;
	private static readonly int B = GALRINIA_Message.DefaultMessages.Metronome.B;
	private static readonly int C = GALRINIA_Message.DefaultMessages.Metronome.C;

	private readonly List< string > m_listLog = new List< string >();
	private readonly List< int > m_listBeats = new List< int >();

	public LibraryTests()
	{
		Engine.Reset();
		// At 0.01 seconds a frame, 100 frames make one second; the metronome counts below depend
		// on this.
		Time.deltaTime = 0.01f;
	}

	/// <summary>
	/// Appends "name Callback" to a shared list, so the order in which the FSM calls its states can
	/// be asserted.
	/// </summary>
	private class LoggingState : GALRINIA_IFSMState
	{
		private readonly string m_sName;
		private readonly List< string > m_listLog;

		public LoggingState( string sName, List< string > listLog )
		{
			m_sName = sName;
			m_listLog = listLog;
		}

		public void Enter() { m_listLog.Add( m_sName + " Enter" ); }
		public void Update() { m_listLog.Add( m_sName + " Update" ); }
		public void Exit() { m_listLog.Add( m_sName + " Exit" ); }
		public void Pause() { m_listLog.Add( m_sName + " Pause" ); }
		public void Unpause() { m_listLog.Add( m_sName + " Unpause" ); }
	}

	/// <summary>
	/// A handler with no FSM whose code-5 delegate logs the name and the first int, so delivery can
	/// be read from one list.
	/// </summary>
	private GALRINIA_MessageHandler Listening( string sName )
	{
		GALRINIA_MessageHandler rHandler = new GALRINIA_MessageHandler( null );
		rHandler.RegisterDelegate( 5, rMsg => m_listLog.Add( sName + rMsg.GetInt( 0 ) ) );
		return rHandler;
	}

	private static GALRINIA_Message Message( int iCode, params object[] vParams )
	{
		GALRINIA_Message rMsg = GALRINIA_Message.Pool.Alloc();
		rMsg.Setup( iCode, vParams );
		return rMsg;
	}

	/// <summary>
	/// Takes every free message of the pool.
	/// </summary>
	private static List< GALRINIA_Message > FillPool()
	{
		List< GALRINIA_Message > listTaken = new List< GALRINIA_Message >();
		for( GALRINIA_Message rMsg = GALRINIA_Message.Pool.Alloc(); rMsg != null; rMsg = GALRINIA_Message.Pool.Alloc() )
		{
			listTaken.Add( rMsg );
		}
		return listTaken;
	}

	[Fact]
	public void PoolHandsOutUpToItsSizeThenNullAndReusesFreedObjects()
	{
		// With room for two objects, a third Alloc gives null, and a freed object is handed out
		// again. Free with an int releases rSecond here, leaving one object allocated.
		GALRINIA_ObjectPool< List< int > > rPool = new GALRINIA_ObjectPool< List< int > >( 2 );
		List< int > rFirst = rPool.Alloc();
		List< int > rSecond = rPool.Alloc();
		Assert.NotSame( rFirst, rSecond );
		Assert.Null( rPool.Alloc() );
		rPool.Free( rFirst );
		Assert.Same( rFirst, rPool.Alloc() );
		rPool.Free( 1 );
		Assert.Equal( 1, rPool.NumAllocatedObjects );
		Assert.Same( rSecond, rPool.Alloc() );
	}

	[Fact]
	public void FsmSwitchesPushesPausingTheStateBelowAndPopsUnpausingIt()
	{
		GALRINIA_FSM rFsm = new GALRINIA_FSM();
		LoggingState rSecond = new LoggingState( "B", m_listLog );
		// SwitchState exits the old state before entering the new one. PushState pauses the
		// current state and enters the new one, and Update reaches only the top. PopState exits
		// the top and unpauses the state below.
		rFsm.SwitchState( new LoggingState( "A", m_listLog ) );
		rFsm.SwitchState( rSecond );
		rFsm.PushState( new LoggingState( "C", m_listLog ) );
		rFsm.Update();
		rFsm.PopState();
		rFsm.Update();
		Assert.Equal( new[] { "A Enter", "A Exit", "B Enter", "B Pause", "C Enter", "C Update", "C Exit", "B Unpause", "B Update" }, m_listLog );
		Assert.Same( rSecond, rFsm.CurrentState );
		rFsm.PopState();
		Assert.Null( rFsm.CurrentState );
	}

	[Fact]
	public void MessageSortsParametersByTypeAndSkipsTooLongStrings()
	{
		string sLongest = new string( 'x', 254 );
		GALRINIA_Message rMsg = new GALRINIA_Message();
		// Ints, floats and strings go to separate lists, each with its own index. The
		// 254-character string is kept and the 255-character one skipped, so "ok" is string 2.
		rMsg.Setup( 7, 1, 2.5f, "hi", 3, sLongest, new string( 'y', 255 ), "ok" );
		Assert.Equal( 7, rMsg.Code );
		Assert.Equal( new[] { 1, 3 }, new[] { rMsg.GetInt( 0 ), rMsg.GetInt( 1 ) } );
		Assert.Equal( 2.5f, rMsg.GetFloat( 0 ) );
		Assert.Equal( new[] { "hi", sLongest, "ok" }, new[] { rMsg.GetString( 0 ), rMsg.GetString( 1 ), rMsg.GetString( 2 ) } );
	}

	[Fact]
	public void HandlerChainsDelegatesPerCodeAppliesStateFiltersAndHandlesAtMostN()
	{
		GALRINIA_FSM rFsm = new GALRINIA_FSM();
		rFsm.SwitchState( new GALRINIA_FSMState< int >( 0 ) );
		GALRINIA_MessageHandler rHandler = new GALRINIA_MessageHandler( rFsm );
		rHandler.RegisterDelegate( 1, rMsg => m_listLog.Add( "one" ) );
		rHandler.RegisterDelegate( 1, rMsg => m_listLog.Add( "one again" ) );
		rHandler.RegisterDelegate( 2, rMsg => m_listLog.Add( "two" ), new[] { typeof( LoggingState ) } );
		// HandleMessage(2) takes two messages. The code-2 message is filtered out, since the state
		// is no LoggingState; one code-1 message runs both delegates in order. The second code 1
		// waits, and HandleMessage(5) runs it before the new code 2, which now passes.
		rHandler.EnqueueMessage( Message( 2 ) );
		rHandler.EnqueueMessage( Message( 1 ) );
		rHandler.EnqueueMessage( Message( 1 ) );
		rHandler.HandleMessage( 2 );
		Assert.Equal( new[] { "one", "one again" }, m_listLog );

		rFsm.SwitchState( new LoggingState( "A", new List< string >() ) );
		rHandler.EnqueueMessage( Message( 2 ) );
		rHandler.HandleMessage( 5 );
		Assert.Equal( new[] { "one", "one again", "one", "one again", "two" }, m_listLog );
	}

	[Fact]
	public void BaseBehaviourHandlesItsEnqueuedMessagesOnUpdate()
	{
		GALRINIA_BaseBehaviour rBehaviour = null;
		Engine.AddScene( "test", () =>
		{
			rBehaviour = new GameObject( "Inbox" ).AddComponent< GALRINIA_BaseBehaviour >();
			rBehaviour.MessageHandlerActive = true;
		} );
		Engine.LoadScene( "test" );
		rBehaviour.MessageHandler.RegisterDelegate( 9, rMsg => m_listLog.Add( rMsg.GetString( 0 ) + rMsg.GetInt( 0 ) ) );
		// Enqueueing only queues; the next frame's Update handles the message.
		rBehaviour.EnqueueMessage( 9, "beat", 4 );
		Assert.Empty( m_listLog );
		Engine.Frame();
		Assert.Equal( new[] { "beat4" }, m_listLog );

		// With the pool full, the message is dropped.
		List< GALRINIA_Message > listTaken = FillPool();
		rBehaviour.EnqueueMessage( 9, "lost", 5 );
		listTaken.ForEach( GALRINIA_Message.Pool.Free );
		Engine.Frame();
		Assert.Equal( new[] { "beat4" }, m_listLog );
	}

	[Fact]
	public void GroupsAndDispatcherGiveEachHandlerACopyRouteByMaskAndSkipTheSender()
	{
		int iAllocated = GALRINIA_Message.Pool.NumAllocatedObjects;
		GALRINIA_MessageHandler rFirst = Listening( "first" );
		GALRINIA_MessageHandler rSecond = Listening( "second" );
		GALRINIA_MessagingGroup rGroup = new GALRINIA_MessagingGroup();
		rGroup.RegisterHandler( rFirst );
		rGroup.RegisterHandler( rSecond );
		// Registering rFirst again adds nothing: SendToAll makes one copy per handler, two in all.
		rGroup.RegisterHandler( rFirst );
		rGroup.SendToAll( 5, 42 );
		Assert.Equal( iAllocated + 2, GALRINIA_Message.Pool.NumAllocatedObjects );
		rGroup.SendToAllBut( rFirst, 5, 43 );

		GALRINIA_MessageHandler rLow = Listening( "low" );
		GALRINIA_MessageHandler rHigh = Listening( "high" );
		GALRINIA_MessageHandler rBoth = Listening( "both" );
		GALRINIA_MessageDispatcher rDispatcher = new GALRINIA_MessageDispatcher();
		rDispatcher.RegisterHandler( rLow, 0x1 );
		rDispatcher.RegisterHandler( rHigh, 0x2 );
		rDispatcher.RegisterHandler( rBoth, 0x3 );
		// SendToAllThatAre reaches only rBoth, whose mask holds all of 0x3. SendToAllThatMatch
		// reaches rLow and rBoth, whose masks include 0x1. The log comes grouped by handler
		// because each handler drains its queue in turn.
		rDispatcher.SendToAllThatAre( Message( 5, 1 ), 0x3 );
		rDispatcher.SendToAllThatMatch( Message( 5, 2 ), 0x1 );
		rDispatcher.SendToAllBut( Message( 5, 3 ), rLow );

		foreach( GALRINIA_MessageHandler rHandler in new[] { rFirst, rSecond, rLow, rHigh, rBoth } )
		{
			rHandler.HandleMessage( 10 );
		}
		Assert.Equal( new[] { "first42", "second42", "second43", "low2", "high3", "both1", "both2", "both3" }, m_listLog );
		Assert.Equal( iAllocated, GALRINIA_Message.Pool.NumAllocatedObjects );

		// With the pool full, the copies are dropped and the sent message is still freed.
		GALRINIA_Message rLast = Message( 5, 4 );
		List< GALRINIA_Message > listTaken = FillPool();
		rGroup.SendToAll( 5, 44 );
		rDispatcher.SendToAll( rLast );
		// The dispatcher freed rLast, the only free message, so the next Alloc returns it.
		Assert.Same( rLast, GALRINIA_Message.Pool.Alloc() );
		listTaken.Add( rLast );
		listTaken.ForEach( GALRINIA_Message.Pool.Free );
		Assert.Equal( iAllocated, GALRINIA_Message.Pool.NumAllocatedObjects );
	}

	/// <summary>
	/// Records the code of every A, B and C message that a listener handling up to ten messages a
	/// frame receives.
	/// </summary>
	private GALRINIA_Metronome StartMetronome( bool bCMessages )
	{
		GALRINIA_Metronome rMetronome = null;
		GALRINIA_BaseBehaviour rListener = null;
		Engine.AddScene( "metronome", () =>
		{
			rMetronome = new GameObject( "Metronome" ).AddComponent< GALRINIA_Metronome >();
			rMetronome.FSMActive = true;
			rMetronome.CMessageActive = bCMessages;
			rListener = new GameObject( "Listener" ).AddComponent< GALRINIA_BaseBehaviour >();
			rListener.MessageHandlerActive = true;
			rListener.MessagesPerFrame = 10;
		} );
		Engine.LoadScene( "metronome" );
		foreach( int iCode in new[] { A, B, C } )
		{
			rListener.MessageHandler.RegisterDelegate( iCode, rMsg => m_listBeats.Add( rMsg.Code ) );
		}
		rMetronome.RegisterListener( rListener.MessageHandler );
		return rMetronome;
	}

	private void AssertBeats( int iA, int iB, int iC, int iFrames )
	{
		for( int i = 0; i < iFrames; i++ )
		{
			Engine.Frame();
		}
		// Counts add up over the whole test, since m_listBeats is never cleared.
		Assert.Equal( new[] { iA, iB, iC }, new[] { A, B, C }.Select( iCode => m_listBeats.Count( iBeat => iBeat == iCode ) ) );
	}

	[Fact]
	public void MetronomeBeatsOnlyWhilePlayingAndResumesWhereItPaused()
	{
		GALRINIA_Metronome rMetronome = StartMetronome( false );
		AssertBeats( 0, 0, 0, 100 );
		rMetronome.Play();
		AssertBeats( 2, 7, 0, 160 );
		// A 100-frame pause adds nothing. After Play, 30 frames bring one more B, and 20 more
		// bring one A and one B.
		rMetronome.Pause();
		AssertBeats( 2, 7, 0, 100 );
		rMetronome.Play();
		AssertBeats( 2, 8, 0, 30 );
		AssertBeats( 3, 9, 0, 20 );
		rMetronome.Stop();
		AssertBeats( 3, 9, 0, 200 );
	}

	[Fact]
	public void MetronomeSendsEightCFourBAndOneAPerBeat()
	{
		StartMetronome( true ).Play();
		// One A to four B to eight C: 2, 8 and 16 after 199 frames.
		AssertBeats( 2, 8, 16, 199 );
	}

	[Fact]
	public void MetronomeFollowsAPlayingAudioSourceAcrossItsLoop()
	{
		GALRINIA_Metronome rMetronome = StartMetronome( false );
		AudioSource rSource = rMetronome.gameObject.AddComponent< AudioSource >();
		rSource.clip = new AudioClip { length = 1.5f };
		rMetronome.SyncAudioSource = rSource;
		rMetronome.Play();
		AssertBeats( 1, 1, 0, 150 );
		rSource.Play();
		AssertBeats( 3, 9, 0, 205 );

		// Stopped, then played again with the audio restarted: the beat starts with the audio.
		rMetronome.Stop();
		// Play puts the source's time back to zero before the metronome restarts, so 20 frames
		// bring one more A and B.
		rSource.Play();
		rMetronome.Play();
		AssertBeats( 4, 10, 0, 20 );
	}

	[Fact]
	public void MathEasesLerpsAndFindsPowersOfTwo()
	{
		// At t = 0.5 the values match 1 - (1 - t)² and 1 - (1 - t)³ for the Out curves, and t² and
		// t³ for the In curves.
		Assert.Equal( new[] { 0.75f, 0.875f, 0.25f, 0.125f, 1.0f, 0.0f }, new[]
		{
			GALRINIA_Math.Interpolation.Time.OutQuadratic( 0.5f ), GALRINIA_Math.Interpolation.Time.OutCubic( 0.5f ),
			GALRINIA_Math.Interpolation.Time.InQuadratic( 0.5f ), GALRINIA_Math.Interpolation.Time.InCubic( 0.5f ),
			GALRINIA_Math.Interpolation.Time.OutCubic( 1.0f ), GALRINIA_Math.Interpolation.Time.OutQuadratic( 0.0f )
		} );
		// The lerp may pass t = 1: (1, 0, 0) + ((2, 4, 6) - (1, 0, 0)) × 2 = (3, 8, 12).
		Vector3 vPast = GALRINIA_Math.Interpolation.Vector3UncappedLerp( new Vector3( 1, 0, 0 ), new Vector3( 2, 4, 6 ), 2.0f );
		Vector2 vHalf = GALRINIA_Math.Interpolation.Vector2UncappedLerp( Vector2.zero, new Vector2( 2, 4 ), 0.5f );
		Assert.Equal( new[] { 3, 8, 12, 1, 2, 2.5f }, new[] { vPast.x, vPast.y, vPast.z, vHalf.x, vHalf.y, GALRINIA_Math.Interpolation.FloatUncappedLerp( 1, 4, 0.5f ) } );
		Assert.Equal( new[] { true, true, true, false, false, false }, new[] { 1, 2, 1024, 0, 6, -4 }.Select( GALRINIA_Math.IsPowerOfTwo ) );
	}

	[Fact]
	public void ExtensionsFindObjectsComponentsAndMaterialsDepthFirst()
	{
		GameObject rRoot = new GameObject( "Root" );
		GameObject rArm = new GameObject( "Arm" );
		GameObject rHand = new GameObject( "Hand" );
		GameObject rLeg = new GameObject( "Hand" );
		rArm.transform.parent = rRoot.transform;
		rHand.transform.parent = rArm.transform;
		rLeg.transform.parent = rRoot.transform;
		Animator rAnimator = rHand.AddComponent< Animator >();
		Material rSkin = new Material { name = "Skin" };
		MeshRenderer rRenderer = rLeg.AddComponent< MeshRenderer >();
		rRenderer.materials = new[] { new Material { name = "Cloth" }, rSkin };

		Assert.Same( rRoot, rRoot.FindInChildren( "Root" ) );
		// The search includes the root. Arm became Root's child before Leg, so the "Hand" under
		// Arm wins over Leg, which has the same name.
		Assert.Same( rHand, rRoot.FindInChildren( "Hand" ) );
		Assert.Null( rRoot.FindInChildren( "Tail" ) );
		Assert.Same( rAnimator, rRoot.FindInChildrenAs< Animator >( "Hand" ) );
		// The first "Hand" found has no MeshRenderer, and the result is null, not Leg's renderer.
		Assert.Null( rRoot.FindInChildrenAs< MeshRenderer >( "Hand" ) );
		Assert.Same( rRenderer, rRoot.FindInChildrenAs< MeshRenderer >() );
		Assert.Same( rSkin, rRoot.FindMaterialInChildren( "Skin" ) );
		Assert.Null( rRoot.FindMaterialInChildren( "Fur" ) );
	}
}
