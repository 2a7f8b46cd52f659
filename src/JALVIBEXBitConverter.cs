/*
 * Converts primitive values to and from byte arrays in little-endian order on any host. GetBytes
 * takes the host-order bytes from System.BitConverter and reverses them on big-endian hosts. Each
 * To method reads with BitConverter, and on big-endian hosts it then passes the value through the
 * matching ReverseBytes, which converts to an array, reverses it and converts back. On
 * little-endian hosts every method is a plain pass-through to BitConverter.
 */
using System;

public static class JALVIBEXBitConverter
{

	/// <summary>
	/// Reverses the array in place and returns the same array. Every caller passes a freshly
	/// created array from BitConverter.GetBytes.
	/// </summary>
	private static byte[] CheckEndianness(byte[] v)
	{
		if (!BitConverter.IsLittleEndian)
		{
			Array.Reverse(v);
		}
		return v;
	}

	public static byte[] GetBytes(bool v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	public static byte[] GetBytes(char v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	public static byte[] GetBytes(short v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	public static byte[] GetBytes(ushort v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	/// <summary>
	/// Example: GetBytes(1) yields 01 00 00 00 on any host, lowest byte first.
	/// </summary>
	public static byte[] GetBytes(int v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	public static byte[] GetBytes(uint v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	public static byte[] GetBytes(long v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	public static byte[] GetBytes(ulong v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	public static byte[] GetBytes(float v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	public static byte[] GetBytes(double v)
	{
		return CheckEndianness(BitConverter.GetBytes(v));
	}

	/// <summary>
	/// A bool is a single byte, so the reversal step returns it unchanged.
	/// </summary>
	public static bool ToBoolean(byte[] bytes, int startIndex)
	{
		bool val = BitConverter.ToBoolean(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	/// <summary>
	/// A char is two bytes, so on big-endian hosts those two bytes are swapped.
	/// </summary>
	public static char ToChar(byte[] bytes, int startIndex)
	{
		char val = BitConverter.ToChar(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	public static short ToInt16(byte[] bytes, int startIndex)
	{
		short val = BitConverter.ToInt16(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	public static ushort ToUInt16(byte[] bytes, int startIndex)
	{
		ushort val = BitConverter.ToUInt16(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	/// <summary>
	/// Reads four bytes from startIndex, so the bytes 01 00 00 00 give 1 on any host. BitConverter
	/// throws if fewer than four bytes remain.
	/// </summary>
	public static int ToInt32(byte[] bytes, int startIndex)
	{
		int val = BitConverter.ToInt32(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	public static uint ToUInt32(byte[] bytes, int startIndex)
	{
		uint val = BitConverter.ToUInt32(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	public static long ToInt64(byte[] bytes, int startIndex)
	{
		long val = BitConverter.ToInt64(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	public static ulong ToUInt64(byte[] bytes, int startIndex)
	{
		ulong val = BitConverter.ToUInt64(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	public static float ToSingle(byte[] bytes, int startIndex)
	{
		float val = BitConverter.ToSingle(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	public static double ToDouble(byte[] bytes, int startIndex)
	{
		double val = BitConverter.ToDouble(bytes, startIndex);
		if (!BitConverter.IsLittleEndian)
		{
			val = ReverseBytes(val);
		}
		return val;
	}

	/// <summary>
	/// Each ReverseBytes overload makes a round trip through a temporary array, so every call
	/// allocates.
	/// </summary>
	public static bool ReverseBytes(bool val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToBoolean(tempBytes, 0);
	}

	public static char ReverseBytes(char val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToChar(tempBytes, 0);
	}

	public static ushort ReverseBytes(ushort val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToUInt16(tempBytes, 0);
	}

	public static short ReverseBytes(short val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToInt16(tempBytes, 0);
	}

	public static uint ReverseBytes(uint val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToUInt32(tempBytes, 0);
	}

	public static int ReverseBytes(int val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToInt32(tempBytes, 0);
	}

	public static ulong ReverseBytes(ulong val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToUInt64(tempBytes, 0);
	}

	public static long ReverseBytes(long val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToInt64(tempBytes, 0);
	}

	public static float ReverseBytes(float val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToSingle(tempBytes, 0);
	}

	public static double ReverseBytes(double val)
	{
		byte[] tempBytes = BitConverter.GetBytes(val);
		Array.Reverse(tempBytes);
		return BitConverter.ToDouble(tempBytes, 0);
	}
}
