/// <summary>
/// Keeps a fixed set of T instances, all created up front, and hands them out and takes them back
/// instead of creating new ones. A flag array marks which slots are free. m_iNextFree holds the
/// slot the next Alloc returns, or -1 when none is free. Alloc scans forward from the slot it
/// returns, wrapping at the end, to find the next free slot. Free sets the hint only when the pool
/// was full, because otherwise that scan reaches the slot later.
/// </summary>
public class GALRINIA_ObjectPool< T > where T : class, new()
{
    private int m_iSize = 0;
    private int m_iNextFree = 0;
    
    private T[] m_vObjects = null;
    private bool[] m_vIsFree = null;
    
    public GALRINIA_ObjectPool( int iSize )
    {
        m_iSize = iSize;
        
        if( m_iSize > 0 ) 
        {
            m_vObjects = new T[ m_iSize ];
            m_vIsFree = new bool[ m_iSize ];
            
            NumAllocatedObjects = 0;
            for( int i = 0; i < m_iSize; i++ )
            {
                m_vObjects[i] = new T();
                m_vIsFree[i] = true;
            }
            
        }
    }

    public int NumAllocatedObjects
    {
        get; private set;
    }

    public T Alloc()
    {
        int iIdx = -1;
        return Alloc( out iIdx );
    }
    
    public T Alloc( out int iRetIdx )
    {
        iRetIdx = -1;
        
        if(m_iNextFree >= 0)
        {
            iRetIdx = m_iNextFree;
            // Size 3, all free: calls return 0, 1 and then 2. On the third call the scan passes 0
            // and 1, which are taken, comes back to 2 and sets the hint to -1.
            do
            {
                m_iNextFree++;
                if(m_iNextFree >= m_iSize)
                {
                    m_iNextFree = 0;
                }

                if(m_iNextFree == iRetIdx)
                {
                    m_iNextFree = -1;
                    break;
                }
            }while(!m_vIsFree[m_iNextFree]);
            
            m_vIsFree[iRetIdx] = false;

            NumAllocatedObjects += 1;
            
            return m_vObjects[ iRetIdx ];
        }
        return null;
    }
    
    public void Free( T rObj )
    {
        // Finds the slot by reference with a linear search, so an object that is not from this
        // pool matches nothing and nothing changes.
        for(int i = 0; i < m_iSize; i++)
        {
            if(rObj == m_vObjects[i])
            {
                m_vIsFree[i] = true;
                NumAllocatedObjects -= 1;
                if(m_iNextFree < 0)
                {
                    m_iNextFree = i;
                }
                break;
            }
        }
    }
    
    public void Free( int iIdx )
    {
        if( (iIdx >= 0) && (iIdx < m_iSize) )
        {
            m_vIsFree[iIdx] = true;
            NumAllocatedObjects -= 1;
            if(m_iNextFree < 0)
            {
                m_iNextFree = iIdx;
            }
        }
    }
}
