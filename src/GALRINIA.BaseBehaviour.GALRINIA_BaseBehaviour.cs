using UnityEngine;
using System;

/// <summary>
/// Optional FSM and inbox, turned on by the inspector flags before Awake.
/// </summary>
public class GALRINIA_BaseBehaviour : MonoBehaviour
{
    protected GALRINIA_FSM m_rFsm;
    protected GALRINIA_MessageHandler m_rMessageHandler;
    
    public bool FSMActive = false;
    
    public bool MessageHandlerActive = false;
    public int MessagesPerFrame = 1;

	public GALRINIA_MessageHandler MessageHandler
    {
        get
        {
            return m_rMessageHandler;
        }
    }

    public Type CurrentState
    {
        get
        {
            return (m_rFsm != null && m_rFsm.CurrentState != null) ? m_rFsm.CurrentState.GetType() : null;
        }
    }
    
    // Developers that derive from this class must call this version of Awake in their respective implementations
    public virtual void Awake ()
    {
        if( FSMActive )
        {
            m_rFsm = new GALRINIA_FSM();
        }
            
        if( MessageHandlerActive )
        {
            // If FSMActive is false, m_rFsm is null and state filters are never checked.
            m_rMessageHandler = new GALRINIA_MessageHandler( m_rFsm );
        }
    }
	
    // Developers that derive from this class must call this version of Update in their respective
    // class implementations
	public virtual void Update ()
    {
        if( FSMActive )
        {
            m_rFsm.Update();
        }
        
        if( MessageHandlerActive )
        {
            // Throughput is capped at MessagesPerFrame per frame, so bursts queue up over several
            // frames.
            m_rMessageHandler.HandleMessage( MessagesPerFrame );
        }
	}

    // Every object on the message subsystem has the ability to append a message to its own
    // message internal queue
    public void EnqueueMessage( int iCode, params object[] vParams )
    {
        if( MessageHandlerActive )
        {
            // A full pool gives null, and the message is dropped.
            GALRINIA_Message rMessage = GALRINIA_Message.Pool.Alloc();
            if( rMessage != null )
            {
                rMessage.Setup( iCode, vParams );
                m_rMessageHandler.EnqueueMessage( rMessage );
            }
        }
    }
}
