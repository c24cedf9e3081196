/*
 * Routes messages to handlers grouped by bit mask, starting with one group whose mask has every
 * bit set. RegisterHandler puts a handler in the most recently added group with exactly that mask,
 * creating one if none exists. Each send clones the message once for each chosen group. The group
 * clones it again for each handler and frees its own copy, and the dispatcher frees the original
 * last. So every message passed in must come from the shared pool, and the dispatcher owns it
 * afterwards.
 */
using System.Collections.Generic;

public class GALRINIA_MessageDispatcher
{
    private List< GALRINIA_MessagingGroup > m_listGroups = new List<GALRINIA_MessagingGroup>();
    
    public GALRINIA_MessageDispatcher()
    {
        AddMaskGroup();
    }
    
    /// <summary>
    /// Adding a mask that already exists makes a second group, and RegisterHandler then uses the
    /// newer one.
    /// </summary>
    public GALRINIA_MessagingGroup AddMaskGroup( uint uiMask = uint.MaxValue )
    {
        GALRINIA_MessagingGroup rMaskGroup = new GALRINIA_MessagingGroup( uiMask );
        m_listGroups.Add( rMaskGroup );
        return rMaskGroup;
    }
    
    public void RegisterHandler( GALRINIA_MessageHandler rHandler, uint uiMask = uint.MaxValue )
    {
        bool bFound = false;
        for( int i = m_listGroups.Count - 1; i >= 0; i-- )
        {
            if( m_listGroups[i].Mask == uiMask )
            {
                // A handler registered under several masks sits in several groups and gets one
                // copy from each chosen group.
                m_listGroups[i].RegisterHandler(rHandler);
                bFound = true;
                break;
            }
        }

        if( !bFound )
        {
            GALRINIA_MessagingGroup rMaskGroup = AddMaskGroup( uiMask );
            rMaskGroup.RegisterHandler( rHandler );
        }
    }


    public void SendToAll( GALRINIA_Message rMessage )
    {
        // With 2 groups of 3 handlers, one send takes 1 original, 2 group copies and 6 handler
        // copies from the pool. It returns the 3 that are not queued.
        for( int i = m_listGroups.Count - 1; i >= 0; i-- )
        {
            // Alloc returns null once the 512-entry pool is used up, and that copy is dropped.
            GALRINIA_Message rMsgInst = GALRINIA_Message.Pool.Alloc();
            if( rMsgInst != null )
            {
                rMsgInst.Setup( rMessage );
                m_listGroups[i].SendToAll( rMsgInst );
            }
        }
        GALRINIA_Message.Pool.Free( rMessage );
    }

    public void SendToAllBut( GALRINIA_Message rMessage, GALRINIA_MessageHandler rSender )
    {
        for( int i = m_listGroups.Count - 1; i >= 0; i-- )
        {
            GALRINIA_Message rMsgInst = GALRINIA_Message.Pool.Alloc();
            if( rMsgInst != null )
            {
                rMsgInst.Setup( rMessage );
                m_listGroups[i].SendToAllBut( rMsgInst, rSender );
            }
        }
        GALRINIA_Message.Pool.Free( rMessage );
    }

    public void SendToAllThatAre( GALRINIA_Message rMessage, uint uiMask )
    {
        for( int i = m_listGroups.Count - 1; i >= 0; i-- )
        {
            GALRINIA_MessagingGroup rMaskGroup = m_listGroups[i];
            // A group is chosen when its mask has every requested bit. Mask 0b0110 is chosen for
            // uiMask 0b0010 but not for 0b0011. A uiMask of 0 selects every group, and the
            // all-bits default group is chosen for any uiMask.
            if( (rMaskGroup.Mask & uiMask) == uiMask )
            {
                GALRINIA_Message rMsgInst = GALRINIA_Message.Pool.Alloc();
                if( rMsgInst != null )
                {
                    rMsgInst.Setup( rMessage );
                    rMaskGroup.SendToAll( rMsgInst );
                }
            }
        }
        GALRINIA_Message.Pool.Free( rMessage );
    }

    public void SendToAllThatAreBut( GALRINIA_Message rMessage, GALRINIA_MessageHandler rSender, uint uiMask )
    {
        for( int i = m_listGroups.Count - 1; i >= 0; i-- )
        {
            GALRINIA_MessagingGroup rMaskGroup = m_listGroups[i];
            if( (rMaskGroup.Mask & uiMask) == uiMask )
            {
                GALRINIA_Message rMsgInst = GALRINIA_Message.Pool.Alloc();
                if( rMsgInst != null )
                {
                    rMsgInst.Setup( rMessage );
                    rMaskGroup.SendToAllBut( rMsgInst, rSender );
                }
            }
        }
        GALRINIA_Message.Pool.Free( rMessage );
    }


    public void SendToAllThatMatch( GALRINIA_Message rMessage, uint uiMask )
    {
        for( int i = m_listGroups.Count - 1; i >= 0; i-- )
        {
            GALRINIA_MessagingGroup rMaskGroup = m_listGroups[i];
            // Here one shared bit is enough, so a uiMask of 0 selects no group, and the all-bits
            // default group is chosen for any other mask.
            if( (rMaskGroup.Mask & uiMask) > 0 )
            {
                GALRINIA_Message rMsgInst = GALRINIA_Message.Pool.Alloc();
                if( rMsgInst != null )
                {
                    rMsgInst.Setup( rMessage );
                    rMaskGroup.SendToAll( rMsgInst );
                }
            }
        }
        GALRINIA_Message.Pool.Free( rMessage );
    }

    public void SendToAllThatMatchBut( GALRINIA_Message rMessage, GALRINIA_MessageHandler rSender, uint uiMask )
    {
        for( int i = m_listGroups.Count - 1; i >= 0; i-- )
        {
            GALRINIA_MessagingGroup rMaskGroup = m_listGroups[i];
            if( (rMaskGroup.Mask & uiMask) > 0 )
            {
                GALRINIA_Message rMsgInst = GALRINIA_Message.Pool.Alloc();
                if( rMsgInst != null )
                {
                    rMsgInst.Setup( rMessage );
                    rMaskGroup.SendToAllBut( rMsgInst, rSender );
                }
            }
        }
        GALRINIA_Message.Pool.Free( rMessage );
    }
}
