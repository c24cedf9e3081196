/*
 * Sends timing messages to listener handlers through a messaging group, driven by a three-state
 * machine. In the playing state, each frame advances a beat timer by frame time, or by a synced
 * audio source's playback position. It then sends A at every beat start, B Fraction times per
 * beat, and C twice as often as B. Pausing sets a resume flag so the next Play keeps the running
 * timers, while Stop clears it so Play starts over from SetupPlay.
 */
using UnityEngine;

public class GALRINIA_Metronome : GALRINIA_BaseBehaviour
{
	
	public int BPM       = 60;
	public int Fraction  = 4;

	public bool BMessageActive = true;
	public bool CMessageActive = false;
	
	public AudioSource SyncAudioSource = null;
	private bool   m_bResuming    = false;
	
	public GALRINIA_BaseBehaviour[] Listeners = null;
	
	private float m_fBeatDuration = 0.0f;
	
	private float m_fBCounter     = 0.0f;
	private float m_fCCounter     = 0.0f;
	
	private float m_fBLimit       = 0.0f;
	private float m_fCLimit       = 0.0f;

	private float m_fBeatTimer     = 0.0f;

	private float m_fLastSyncTime  = 0.0f;

	private GALRINIA_MessagingGroup m_rMetronomeListeners = new GALRINIA_MessagingGroup();

	private GALRINIA_Metronome_StoppedState 		m_rStoppedState    	  = null;
	private GALRINIA_Metronome_PlayingState 		m_rPlayingState       = null;
	private GALRINIA_Metronome_PausedState 		m_rPausedState        = null;

	public override void Awake ()
	{
        base.Awake();

		m_rStoppedState		   = new GALRINIA_Metronome_StoppedState( this );
		m_rPlayingState        = new GALRINIA_Metronome_PlayingState( this );
		m_rPausedState         = new GALRINIA_Metronome_PausedState( this );

		if( Listeners != null )
		{
			foreach( GALRINIA_BaseBehaviour rListener in Listeners )
            {
				// A listener's MessageHandler exists only if that listener has
				// MessageHandlerActive set.
				m_rMetronomeListeners.RegisterHandler( rListener.MessageHandler );
			}
		}

		// base.Awake creates m_rFsm only when FSMActive is set, so this switch needs FSMActive
		// enabled on this component.
		m_rFsm.SwitchState( m_rStoppedState );
	}

	public void Play()
	{
		m_rFsm.SwitchState( m_rPlayingState );
	}

	public void Stop()
	{
		m_rFsm.SwitchState( m_rStoppedState );
	}

	public void Pause()
	{
		m_rFsm.SwitchState( m_rPausedState );
	}

	public void RegisterListener( GALRINIA_MessageHandler rHandler )
	{
		m_rMetronomeListeners.RegisterHandler( rHandler );
	}
	
	public void UnregisterListener( GALRINIA_MessageHandler rHandler )
	{
		m_rMetronomeListeners.UnregisterHandler( rHandler );
	}


	public bool Resuming
	{
		get
        {
            return m_bResuming; 
        }	
	}
	
	public void ResetResume() 
    {
        m_bResuming = false;
    }
	
	public void SetResume() 
    {
        m_bResuming = true;
    }
	
	public void SetupPlay()
	{
		// BPM 60 and Fraction 4 give a 1 s beat, B every 0.25 s and C every 0.125 s. Both limits
		// start at their first step, because SendBeatStartMessages already covers time 0.
		m_fBeatDuration = 60.0f / BPM;
		
		m_fBCounter     = m_fBeatDuration/Fraction;
		m_fCCounter     = m_fBCounter/2;
		
		m_fBLimit       = m_fBCounter;
		m_fCLimit       = m_fCCounter;
		
		m_fBeatTimer     = 0.0f;
		m_fLastSyncTime  = 0.0f;
	}

	public void SendBeatStartMessages()
	{
        m_rMetronomeListeners.SendToAll( GALRINIA_Message.DefaultMessages.Metronome.A );
        if( BMessageActive )
        {
		    m_rMetronomeListeners.SendToAll( GALRINIA_Message.DefaultMessages.Metronome.B );
        }
        if( CMessageActive )
        {
            m_rMetronomeListeners.SendToAll( GALRINIA_Message.DefaultMessages.Metronome.C );
        }
	}

	public void UpdateBeatTimer()
	{
		if( SyncAudioSource == null )
		{
			m_fBeatTimer += Time.deltaTime;
		}
		else
		{
			float fCurrAudioSrcTime = SyncAudioSource.time;
			float fDelta = fCurrAudioSrcTime - m_fLastSyncTime;

			// A negative delta means the clip looped. With a 10 s clip, a last time of 9.9 and a
			// current time of 0.1, the delta is 10 - 9.9 + 0.1 = 0.2.
			if( (fDelta) < 0 )
            {
				fDelta = SyncAudioSource.clip.length - m_fLastSyncTime + fCurrAudioSrcTime;
			}

			m_fLastSyncTime   = fCurrAudioSrcTime;
			
			m_fBeatTimer += fDelta;
		}
	}

	public void CheckAndSendMessages()
	{
		// Subtracting the beat instead of zeroing the timer keeps the overshoot, so the timing
		// does not drift. The limits reset to the first subdivision of the new beat.
		if( m_fBeatTimer >= m_fBeatDuration )
		{
			m_fBLimit    = m_fBCounter;
			m_fCLimit   = m_fCCounter;

			m_fBeatTimer -= m_fBeatDuration;

			SendBeatStartMessages();
		}

		// At most one B and one C go out per call.
		if( BMessageActive && m_fBeatTimer >= m_fBLimit ) 
        {
			m_fBLimit += m_fBCounter;
			m_rMetronomeListeners.SendToAll( GALRINIA_Message.DefaultMessages.Metronome.B );
		}
		
		if( CMessageActive && m_fBeatTimer >= m_fCLimit ) 
        {
			m_fCLimit += m_fCCounter;
			m_rMetronomeListeners.SendToAll( GALRINIA_Message.DefaultMessages.Metronome.C );
		}
	}
}

public class GALRINIA_Metronome_StoppedState : GALRINIA_FSMState< GALRINIA_Metronome >
{
	public GALRINIA_Metronome_StoppedState( GALRINIA_Metronome rSubj ) : base ( rSubj )
    {
	}

	public override void Enter()
	{
		subject.ResetResume();
	}
}

public class GALRINIA_Metronome_PlayingState : GALRINIA_FSMState< GALRINIA_Metronome >
{
	public GALRINIA_Metronome_PlayingState( GALRINIA_Metronome rSubj ) : base ( rSubj )
    {
	}

	public override void Enter()
	{
		// Resuming from pause leaves the timers as they were. Any other entry resets them and
		// sends the beat-start messages at once.
		if( subject.Resuming ) 
        {
			subject.ResetResume();
		}
		else
		{
			subject.SetupPlay();
			subject.SendBeatStartMessages();
		}
	}

	public override void Update()
	{
		subject.UpdateBeatTimer();
		subject.CheckAndSendMessages();
	}
}

public class GALRINIA_Metronome_PausedState : GALRINIA_FSMState< GALRINIA_Metronome >
{
	public GALRINIA_Metronome_PausedState( GALRINIA_Metronome rSubj ) : base ( rSubj ) 
    {
	}
	
	public override void Enter()
	{
		subject.SetResume();
	}
}
