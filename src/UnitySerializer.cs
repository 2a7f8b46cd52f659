/* Modded BinarySerializer.
*/
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Appends values to a growing byte list and reads them back at a moving index; readers must call
/// Deserialize in the same order the values were written.
/// </summary>
public class UnitySerializer
{
	private byte[] m_ByteArray;
	List<byte> m_ByteStream = new List<byte>();
	int m_Index = 0;

	public UnitySerializer()
	{
	}
	public UnitySerializer( byte[] a_ByteArray, int a_StartingIndex = 0 )
	{
		m_ByteArray = a_ByteArray;
		m_ByteStream = new List<byte>( m_ByteArray );
		m_Index = a_StartingIndex;
	}

    /**@brief Our main constructor, takes in a base 64 decoded byte array and creates a serializer object ready
     * to be used in the CASPERComs deserialising functions. */
    public UnitySerializer( string a_ByteArrayAsString, int a_StartingIndex = 0 )
    {
        if (!String.IsNullOrEmpty( a_ByteArrayAsString ))
            m_ByteArray = Convert.FromBase64String( a_ByteArrayAsString );
        else
            m_ByteArray = new byte[ 0 ];

        m_ByteStream = new List<byte>( m_ByteArray );

        m_Index = a_StartingIndex;
    }

    /* @brief Array of bytes that represent the serialised data. */
    public byte[] ByteArray
	{
		get 
		{
			// Rebuilds the cached array only when the stream length changed since the last
			// snapshot.
			if (m_ByteArray != null && m_ByteStream.Count == m_ByteArray.Length)
				return m_ByteArray;
			else
				return m_ByteArray = m_ByteStream.ToArray ();
		}
	}
	public int Index
	{
		get { return m_Index;}
		set { m_Index = value;}
	}

	/// <summary>
	/// Gets a base 64 encoded string version of the byte array - useful for sending to Tale Trials server.
	/// </summary>
	public string ByteArrayAsString
	{
		get{ return Convert.ToBase64String( ByteArray );}
	}

	// Serialise and deserialise a double
	public void Serialize(double d)
	{
		m_ByteStream.AddRange( JALVIBEXBitConverter.GetBytes (d) );
	}
	public double DeserializeDouble()
	{
		double ret = JALVIBEXBitConverter.ToDouble (ByteArray, m_Index);
		m_Index += sizeof( double );
		return ret;
	}

	// Serialise and deserialise a boolean
	public void Serialize(bool b)
	{
		m_ByteStream.AddRange( JALVIBEXBitConverter.GetBytes( b ) );
	}
	public bool DeserializeBool()
	{
		bool ret = JALVIBEXBitConverter.ToBoolean( ByteArray, m_Index );
		m_Index += sizeof( bool );
		return ret;
	}

	// Serialise and deserialise a V2
	public void Serialize(Vector2 v)
	{
		Serialize(v.x);
		Serialize(v.y);
	}
	public Vector2 DeserializeVector2()
	{
		return new Vector2 ()
		{
			x = DeserializeFloat (),
			y = DeserializeFloat (),
		};
	}

	// Serialise and deserialise a V3
	public void Serialize(Vector3 v)
	{
		Serialize(v.x);
		Serialize(v.y);
		Serialize(v.z);
	}
	public Vector3 DeserializeVector3()
	{
		return new Vector3 ()
		{
			x = DeserializeFloat (),
			y = DeserializeFloat (),
			z = DeserializeFloat (),
		};
	}

	// Serialise and deserialise a type
	public void Serialize(Type t)
	{
		string tStr = t.ToString ();
		Serialize( tStr );
	}
	public Type DeserializeType()
	{
		string tStr = DeserializeString();
		return Type.GetType( tStr );
	}

	/// <summary>
	/// Serialises the string: first the length (as an int) followed by each character.
	/// </summary>
	/// <param name="s">String to serialise</param>
	public void Serialize(string s)
	{
		if( s == null )
			s = string.Empty;
		
		// Writes an int length and then one byte per char; a string holding a character above 255
		// writes its length negated and then two bytes per char, so it reads back whole.
		bool wide = Array.Exists( s.ToCharArray(), c => c > 255 );
		Serialize(wide ? -s.Length : s.Length); // First serialise the length
		foreach (char c in s)
		m_ByteStream.AddRange( wide ? JALVIBEXBitConverter.GetBytes( c ) : new byte[] { (byte)c } );		
	}
	public string DeserializeString()
	{
		int length = DeserializeInt();
		// A negative length marks a string written two bytes per char. Rejects lengths past the end
		// of the data before allocating.
		int charSize = length < 0 ? 2 : 1;
		length = length < 0 ? -length : length;
		if (length > (ByteArray.Length - m_Index) / charSize)
			throw new IndexOutOfRangeException( "String length [" + length + "] exceeds the remaining data." );
		StringBuilder retStr = new StringBuilder( Math.Max( length, 0 ) );
		for (int i = 0; i < length; i++) {
			retStr.Append( charSize == 2 ? JALVIBEXBitConverter.ToChar( ByteArray, m_Index ) : (char)ByteArray[m_Index] );
			m_Index += charSize;
		}
		return retStr.ToString();
	}

    //============== Arrays ============ //
    /* @brief Serialises and deserialises a byte array - to byte stream. */
    public void Serialize( byte[] b )
    {
        if (b == null)
            Serialize( -1 );
        else
        {
            Serialize( b.Length ); // First serialise the length
            m_ByteStream.AddRange( b );
        }
    }

    public byte[] DeserializeByteArray()
    {
        // At end of data this returns the whole buffer rather than null or empty.
        if (m_Index >= ByteArray.Length)
            return ByteArray;

        int length = DeserializeInt();
        // -1 is the null marker written by Serialize(byte[]).
        if (length == -1)
            return null;

        if (length < 0 || length > ByteArray.Length - m_Index)
            throw new IndexOutOfRangeException( "Byte array length [" + length + "] exceeds the remaining data." );

        byte[] newByteArray = new byte[length];
        for (int i = 0; i < length; ++i)
        {
            newByteArray[ i ] = ByteArray[ m_Index ];
            ++m_Index;
        }

        return newByteArray;
    }

    /* @brief Serialises and deserialises a BitArray - to byte stream. */
    public void Serialize( System.Collections.BitArray ba )
    {
        if (ba == null)
            m_ByteStream.AddRange( BitConverter.GetBytes( -1 ) );
        else
        {
            // Store the number of bits - or -1 if there are no bits (null bit array)
            m_ByteStream.AddRange( BitConverter.GetBytes( ba.Length ) );
            // Store the bit information
            int bitByteSize = ba.Length / 8;
            if (( ba.Length % 8 ) > 0)
                ++bitByteSize;

            if (ba.Length > 0)
            {
                // Packs bits least-significant first, rounding up, e.g. 10 bits take 2 bytes with
                // bits 8 and 9 in the low end of the second byte.
                byte[] byteArr = new byte[ ( ba.Length / 8 ) + ( ( ba.Length % 8 ) > 0 ? 1 : 0 ) ];
                for (int i = 0; i < ba.Length; ++i)
                {
                    // Turned this bit on - set the bit in our byte arr
                    if (ba[ i ])
                    {
                        int byteIndex = i / 8;
                        int bitIndex = i % 8;
                        byteArr[ byteIndex ] |= ( byte )( 1 << bitIndex );
                    }
                }

                m_ByteStream.AddRange( byteArr );
            }
        }
    }

    /* @brief Deserialises a bit array - converting it back to bits. */
    public System.Collections.BitArray DeserializeBitArray()
    {
        int numBits = BitConverter.ToInt32( ByteArray, m_Index );
        m_Index += 4;

        if (numBits == -1) // Null got stored
            return null;

        int numBytes = numBits / 8;
        if (( numBits % 8 ) > 0)
            ++numBytes;

        // Checks against the stream, not the cached array; a negative count other than -1 is
        // rejected.
        if (numBits < 0 || numBytes > m_ByteStream.Count - m_Index)
            throw new ArgumentOutOfRangeException( "numBits", "Bit array length [" + numBits + "] exceeds the remaining data." );

        BitArray bistChest = new BitArray( numBits );
        if (numBits > 0)
        {
            byte[] byteArr = m_ByteStream.GetRange( m_Index, numBytes ).ToArray();

            bistChest.SetAll( false );
            for (int i = 0; i < numBits; ++i)
            {
                int byteIndex = i / 8;
                int bitIndex = i % 8;

                if (( ( byteArr[ byteIndex ] >> bitIndex ) & 1 ) > 0)
                    bistChest[ i ] = true;
            }
        }

        m_Index += numBytes;

        return bistChest;
    }
    //============ End: Arrays =========== //

    public void Serialize( byte b )
	{
		m_ByteStream.Add( b );
	}
	public byte DeserializeByte()
	{
		byte b = ByteArray[ m_Index ];
		m_Index++;
		return b;
	}

	// Serialise and deserialise DateTime - uses its binary form
	public void Serialize( DateTime datetime )
	{
        // ToBinary keeps the DateTime kind, so round trips preserve local or UTC.
        Serialize( datetime.ToBinary() );
    }
	public DateTime DeserializeDateTime()
	{
        long dateTimeBinary = DeserializeLong();
        return DateTime.FromBinary( dateTimeBinary );
	}
    // Legacy conversions to oaDate for backwards compatibility
    [Obsolete("Please use Serialize(DateTime) function instead.")]
    public void SerializeDateTimeOADate( DateTime datetime )
    {
        Serialize( datetime.ToOADate() );
    }
    [Obsolete("Please use DeserializeDateTime() function instead.")]
    public DateTime DeserializeDateTimeOADate()
    {
        double d = DeserializeDouble();
        return DateTime.FromOADate( d );
    }
    // End legacy oaDate conversions

    // Serialise and deserialise a quaternion
    public void Serialize(Quaternion q)
	{
		Serialize(q.x);
		Serialize(q.y);
		Serialize(q.z);
		Serialize(q.w);
	}
	public Quaternion DeserializeQuaternion()
	{
		return new Quaternion ()
		{
			x = DeserializeFloat (),
			y = DeserializeFloat (),
			z = DeserializeFloat (),
			w = DeserializeFloat (),
		};
	}

	// Serialise and deserialise a float for Unity where floats RULE!
	public void Serialize(float f)
	{
		m_ByteStream.AddRange( JALVIBEXBitConverter.GetBytes (f) );
	}
	public float DeserializeFloat()
	{
		float ret = JALVIBEXBitConverter.ToSingle (ByteArray, m_Index);
		m_Index += sizeof( float );
		return ret;
	}

	// Serialise and deserialise an integer
	public void Serialize(int i)
	{
		m_ByteStream.AddRange( JALVIBEXBitConverter.GetBytes (i) );
	}
	public int DeserializeInt()
	{
		int ret = JALVIBEXBitConverter.ToInt32 (ByteArray, m_Index);
		m_Index += sizeof( int );
		return ret;
	}

	public void Serialize( short s )
	{
		m_ByteStream.AddRange( JALVIBEXBitConverter.GetBytes( s ) );
	}
	public short DeserializeShort()
	{
		short ret = JALVIBEXBitConverter.ToInt16( ByteArray, m_Index );
		m_Index += 2;
		return ret;
	}

    public void Serialize( ushort us )
    {
        m_ByteStream.AddRange( JALVIBEXBitConverter.GetBytes( us ));
    }
    public ushort DeserializeUshort()
    {
        ushort ret = JALVIBEXBitConverter.ToUInt16( ByteArray, m_Index );
        m_Index += 2;
        return ret;
    }

    /**@brief Methods to handle serialisation and deserialisation of integers - but just take up one byte in the stream. */
    public void SerializeIntAsSingleByte( int i )
    {
        // Values outside 0..255 are clamped, so 300 is read back as 255 and -4 as 0.
        if (i < 0 || i > 255)
        {
            Debug.LogWarning( "Warning! Serializing an int as a byte, but it is outside of the range of a byte! it will be clamped between 0 and 255! Value was [" + i + "]." );
            if (i < 0)
                i = 0;
            else if (i > 255)
                i = 255;
        }

        Serialize( ( byte )i );
    }

    public int DeserializeIntAsSingleByte()
    {
        return DeserializeByte();
    }

    /* Serialise and deserialise a long */
    public void Serialize( long l )
    {
        m_ByteStream.AddRange( JALVIBEXBitConverter.GetBytes( l ) );
    }
    public long DeserializeLong()
    {
        long ret = JALVIBEXBitConverter.ToInt64( ByteArray, m_Index );
        m_Index += sizeof( long );
        return ret;
    }

    /* Serialize and deserialize a ulong */
    public void Serialize( ulong l )
    {
        m_ByteStream.AddRange( JALVIBEXBitConverter.GetBytes( l ) );
    }
    public ulong DeserializeUlong()
    {
        ulong ret = JALVIBEXBitConverter.ToUInt64( ByteArray, m_Index );
        m_Index += sizeof( ulong );
        return ret;
    }

	/* Serialise and deserialise a Colour */
	public void Serialize( Color c )
	{
		Serialize( c.r );
		Serialize( c.g );
		Serialize( c.b );
		Serialize( c.a );
	}
	public Color DeserializeColour()
	{
		return new Color
		{
			r = DeserializeFloat(),
			g = DeserializeFloat(),
			b = DeserializeFloat(),
			a = DeserializeFloat(),
		};
	}
}
