/*
 * Queues incoming messages for one receiver and, when the queue is drained, calls the delegates
 * registered for each message's code. Delegates for the same code are combined into one invocation
 * list. A code may carry a list of FSM state types, so that it is delivered only while the FSM's
 * current state is one of them. Every dequeued message goes back to the shared pool after
 * handling, whether or not a delegate ran.
 */
using System.Collections.Generic;
using System;

public class GALRINIA_MessageHandler
{
    public delegate void MessageHandlerDelegate( GALRINIA_Message rMsg  );

    private GALRINIA_FSM m_rFsm;

    private Dictionary< int, MessageHandlerDelegate > m_dictDelegates = new Dictionary<int, MessageHandlerDelegate>();
    private Queue< GALRINIA_Message > m_queueMessages = new Queue<GALRINIA_Message>();

    // A messaging handler may require some specific FSM state to be accepted into the message delegate's
    // invocation list.
    private Dictionary< int, Type[] > m_dictStateFilters = new Dictionary<int, Type[]>();

    public GALRINIA_MessageHandler( GALRINIA_FSM rFsm )
    {
        m_rFsm = rFsm;
    }
    
    public void RegisterDelegate( int iMsgCode, MessageHandlerDelegate rDelegate, Type[] vStateFilters = null )
    {
        if( !m_dictDelegates.ContainsKey( iMsgCode ) )
        {
            m_dictDelegates[ iMsgCode ] = rDelegate;
        }
        else
        {
            m_dictDelegates[ iMsgCode ] = (MessageHandlerDelegate)MessageHandlerDelegate.Combine( m_dictDelegates[iMsgCode], rDelegate );
        }

        // Only the first filter list given for a code is kept. Later lists are ignored until all
        // of that code's delegates are unregistered, which drops the filter.
        if( vStateFilters != null )
        {
            if( !m_dictStateFilters.ContainsKey( iMsgCode ) )
            {
                m_dictStateFilters[ iMsgCode ] = vStateFilters;
            }
        }
    }

    public void UnregisterDelegate( int iMsgCode, MessageHandlerDelegate rDelegate )
    {
        if( m_dictDelegates.ContainsKey( iMsgCode ) )
        {
            m_dictDelegates[ iMsgCode ] = (MessageHandlerDelegate)MessageHandlerDelegate.Remove( m_dictDelegates[ iMsgCode ], rDelegate );
            if( (m_dictDelegates[ iMsgCode ] == null) && m_dictStateFilters.ContainsKey( iMsgCode ) )
            {
                m_dictStateFilters.Remove( iMsgCode );
            }
        }
    }

    public void EnqueueMessage( GALRINIA_Message rMsg )
    {
        m_queueMessages.Enqueue( rMsg );
    }

    /// <summary>
    /// Returns every queued message to the pool unhandled, for an inbox that goes away.
    /// </summary>
    public void FreeMessages()
    {
        while( m_queueMessages.Count > 0 )
        {
            GALRINIA_Message.Pool.Free( m_queueMessages.Dequeue() );
        }
    }
    
    /// <summary>
    /// Handles up to iHowMany queued messages and stops early when the queue empties; a value of 0
    /// or less handles none.
    /// </summary>
    public void HandleMessage( int iHowMany = 1 )
    {
        for( ; iHowMany > 0; iHowMany-- )
        {
            if( m_queueMessages.Count > 0 )
            {
                HandleMessage( m_queueMessages.Dequeue() );
            }
            else
            {
                break;
            }
        }
    }

    private void HandleMessage( GALRINIA_Message rMsg  )
    {
        int iMsgCode = rMsg.Code;
        if( m_dictDelegates.ContainsKey( iMsgCode ) && (m_dictDelegates[ iMsgCode ] != null) )
        {
            // Without an FSM, filters are not consulted and every registered code is delivered.
            if( (m_rFsm == null) || CheckAgainstFilter( iMsgCode, m_rFsm.CurrentState.GetType() ) )
            {
                m_dictDelegates[ rMsg.Code ]( rMsg );
            }
        }
        // The message is freed here and may be reused right away, so a delegate must copy it with
        // Setup(other) to keep it past the call.
        GALRINIA_Message.Pool.Free( rMsg );
    }
        
    private bool CheckAgainstFilter( int iMsgCode, Type rStateType )
    {
        bool bAccepted = true;
        if( m_dictStateFilters.ContainsKey( iMsgCode ) )
        {
            Type[] vStatesFilter = m_dictStateFilters[ iMsgCode ];
            int iTypeCount = vStatesFilter.Length;

            int i = iTypeCount - 1;
            for( ; i >= 0; i-- )
            {
                // Types must be equal, so a state type derived from a listed one does not match.
                if( vStatesFilter[i] == rStateType )
                {
                    break;
                }
            }

            bAccepted = (i >= 0);
        }
        return bAccepted;
    }
}
