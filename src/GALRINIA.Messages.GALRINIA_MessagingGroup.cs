/*
 * Holds a set of message handlers under one bit mask and delivers a copy of a message to each of
 * them. Each send takes messages from the shared pool. The SendToAll(int...) forms first build a
 * message from the arguments. A copy is then made for each handler with Setup(other) and queued,
 * and the passed message is freed once all copies exist. SendToAllBut skips one handler, matched
 * by reference.
 */
using System.Collections.Generic;

public class GALRINIA_MessagingGroup
{
    private List< GALRINIA_MessageHandler > m_listHandlers = new List<GALRINIA_MessageHandler>();
    private uint m_uiMask = uint.MaxValue;
    
    public GALRINIA_MessagingGroup( uint uiMask = uint.MaxValue )
    {
        m_uiMask = uiMask;
    }

    public uint Mask
    {
        get
        {
            return m_uiMask;
        }
    }
    
    public void RegisterHandler( GALRINIA_MessageHandler rHandler )
    {
        // Duplicates are ignored, so a handler gets at most one copy per send from this group.
        if( !m_listHandlers.Contains( rHandler ) )
        {
            m_listHandlers.Add( rHandler );
        }
    }
    
    public void UnregisterHandler( GALRINIA_MessageHandler rHandler )
    {
        if( m_listHandlers.Contains( rHandler ) )
        {
            m_listHandlers.Remove( rHandler );
        }
    }

    public void SendToAll( int iCode, params object[] vParams )
    {
        GALRINIA_Message rMessage = GALRINIA_Message.Pool.Alloc();
        if( rMessage != null )
        {
            rMessage.Setup( iCode, vParams );
            SendToAll( rMessage );
        }
    }
    
    public void SendToAllBut( GALRINIA_MessageHandler rButHandler, int iCode, params object[] vParams )
    {
        GALRINIA_Message rMessage = GALRINIA_Message.Pool.Alloc();
        if( rMessage != null )
        {
            rMessage.Setup( iCode, vParams );
            SendToAllBut( rMessage, rButHandler );
        }
    }

    public void SendToAll( GALRINIA_Message rMessage )
    {
        for( int i = m_listHandlers.Count - 1; i >= 0; i-- )
        {
            // Handlers reached after the pool runs out receive nothing for this send.
            GALRINIA_Message rMsgInst = GALRINIA_Message.Pool.Alloc();
            if( rMsgInst != null )
            {
                rMsgInst.Setup( rMessage );
                m_listHandlers[i].EnqueueMessage( rMsgInst );
            }
        }
        // The message passed in must come from the pool, and the caller must not use it after this
        // call.
        GALRINIA_Message.Pool.Free( rMessage );
    }
    
    public void SendToAllBut( GALRINIA_Message rMessage, GALRINIA_MessageHandler rSender )
    {
        for( int i = m_listHandlers.Count - 1; i >= 0; i-- )
        {
            if( m_listHandlers[i] != rSender )
            {
                GALRINIA_Message rMsgInst = GALRINIA_Message.Pool.Alloc();
                if( rMsgInst != null )
                {
                    rMsgInst.Setup( rMessage );
                    m_listHandlers[i].EnqueueMessage( rMsgInst );
                }
            }
        }
        GALRINIA_Message.Pool.Free( rMessage );
    }
}
