/*
 * Carries an integer code plus typed parameters in fixed-size buffers, so instances can be pooled
 * and reused instead of allocated for each send. Setup sorts boxed arguments by exact runtime type
 * into int, float and string slots, keeping their order within each kind. The Get methods read a
 * slot back by index. A shared pool of 512 messages is created with the class, and Setup(other)
 * copies every buffer so that one message can be cloned for each receiver.
 */
using System;

public class GALRINIA_Message
{
    public const int MAX_INT_PARAMS     = 32;
    public const int MAX_FLOAT_PARAMS   = 32;
    public const int MAX_STRING_PARAMS  = 16;
    public const int MAX_STRING_LENGTH  = 256;

    private int m_iCode = -1;
    private int[] m_viIntParams = new int[MAX_INT_PARAMS];
    private float[] m_vfFloatParams = new float[MAX_FLOAT_PARAMS];
    /// <summary>
    /// Strings share one flat buffer of 16 slots of 256 chars each. A slot's first char holds the
    /// length and the rest hold the characters, so "abc" in slot 1 puts 3 at index 256 and the
    /// letters at 257 to 259.
    /// </summary>
    private char[] m_vstrStringParams = new char[ MAX_STRING_PARAMS * MAX_STRING_LENGTH ];

    private static GALRINIA_ObjectPool< GALRINIA_Message > m_srMessagePool = new GALRINIA_ObjectPool<GALRINIA_Message>( 512 );
    
    public int Code { 
        get { return m_iCode; } 
    }

    public static GALRINIA_ObjectPool< GALRINIA_Message > Pool { 
        get { return m_srMessagePool; } 
    }

    public static class DefaultMessages
    {
        public static class Metronome
        {
            public static int A = int.MaxValue - 1;
            public static int B = int.MaxValue - 2;
            public static int C = int.MaxValue - 3;
        }
    }
    
    public void Setup( int iCode ) {
        m_iCode = iCode;
    }
    
    public void Setup( int iCode, params object[] vParams )
    {
        m_iCode = iCode;
        
        int iIntParamCount    = 0;
        int iFloatParamCount  = 0;
        int iStringParamCount = 0;
        
        int iTypeCount = vParams.Length;

        Type iParamType  = typeof( int );
        Type fParamType  = typeof( float );
        Type strParamType  = typeof( string );
        for( int i = 0; i < iTypeCount; i++ )
        {
            // Matching is by exact type, so a double or long argument fits none of the kinds and
            // is skipped. An argument past its kind's limit is skipped as well.
            if( iIntParamCount < MAX_INT_PARAMS && iParamType == vParams[i].GetType() )
            {
                m_viIntParams[ iIntParamCount++ ] = (int)vParams[i];
            }
            else if( iFloatParamCount < MAX_FLOAT_PARAMS && fParamType == vParams[i].GetType() )
            {
                m_vfFloatParams[ iFloatParamCount++ ] = (float)vParams[i];
            }
            else if( iStringParamCount < MAX_STRING_PARAMS && strParamType == vParams[i].GetType() )
            {
                string rString = (string)vParams[i];
                int strLen = rString.Length;
                // Strings of 255 characters or more are skipped and do not use up a slot.
                if( strLen < MAX_STRING_LENGTH - 1 )
                {
                    m_vstrStringParams[ iStringParamCount * MAX_STRING_LENGTH ] = (char)strLen;
                    System.Array.Copy( rString.ToCharArray(), 0, m_vstrStringParams, (iStringParamCount * MAX_STRING_LENGTH) + 1, strLen );
                    iStringParamCount++;
                }
            }
        }
    }


    public void Setup( GALRINIA_Message rOther )
    {
        m_iCode = rOther.m_iCode;
        System.Array.Copy( rOther.m_viIntParams, m_viIntParams, MAX_INT_PARAMS );
        System.Array.Copy( rOther.m_vfFloatParams, m_vfFloatParams, MAX_FLOAT_PARAMS );
        System.Array.Copy( rOther.m_vstrStringParams, m_vstrStringParams, MAX_STRING_PARAMS * MAX_STRING_LENGTH );
    }

    public int GetInt( int iParamIdx ) {
        if( iParamIdx >= 0 && iParamIdx < MAX_INT_PARAMS ) {
            return m_viIntParams[ iParamIdx ];
        }
        // A -1 returned for an out-of-range index can't be told apart from a stored -1.
        return -1;
    }
    
    public float GetFloat( int iParamIdx ) {
        if( iParamIdx >= 0 && iParamIdx < MAX_FLOAT_PARAMS ) {
            return m_vfFloatParams[ iParamIdx ];
        }
        return -1.0f;
    }
    
    public string GetString( int iParamIdx ) {
        if( iParamIdx >= 0 && iParamIdx < MAX_STRING_PARAMS ) {
            return new string( m_vstrStringParams, (iParamIdx * MAX_STRING_LENGTH) + 1, m_vstrStringParams[ iParamIdx * MAX_STRING_LENGTH ] );
        }
        return string.Empty;
    }

    
    /// <summary>
    /// Only the code is cleared; the parameter buffers keep their contents until the next Setup
    /// writes over them.
    /// </summary>
    public void Reset() {
        m_iCode = -1;
    }

    public static int CalculateSize()
    {
        // With the current limits: 4 + 128 + 128 + 2 × 256 × 16 = 8452 bytes.
        return (
                sizeof( int ) +
                (sizeof( int ) * MAX_INT_PARAMS) +
                (sizeof( float ) * MAX_FLOAT_PARAMS) +
                (sizeof( char ) * MAX_STRING_LENGTH * MAX_STRING_PARAMS)
            );
    }
}
