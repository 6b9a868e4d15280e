/*
 * Reads and writes 16- and 32-bit integers most significant byte first through BinaryWriter and
 * BinaryReader, and masks an int to its low 16 bits.
 */
using System.IO;

internal class ByteOrder
{
	/// <summary>
	/// Keeps only the low 16 bits, so 0x12345 becomes 0x2345.
	/// </summary>
	public static int LowWord( int value )
	{
		return value & 0xFFFF;
	}

	public static void WriteUInt16( BinaryWriter writer, int value )
	{
		writer.Write( (byte)( ( value >> 8 ) & 0xFF ) );
		writer.Write( (byte)( value & 0xFF ) );
	}

	public static void WriteUInt32( BinaryWriter writer, int value )
	{
		writer.Write( (byte)( ( value >> 24 ) & 0xFF ) );
		writer.Write( (byte)( ( value >> 16 ) & 0xFF ) );
		writer.Write( (byte)( ( value >> 8 ) & 0xFF ) );
		writer.Write( (byte)( value & 0xFF ) );
	}

	public static int ReadUInt16( BinaryReader reader )
	{
		// Bytes 0x12 then 0x34 give 0x1234.
		return ( ( reader.ReadByte() << 8 ) + reader.ReadByte() );
	}

	public static int ReadUInt32( BinaryReader reader )
	{
		// A first byte of 0x80 or more shifts into the sign bit, so the int result comes out
		// negative.
		return ( ( reader.ReadByte() << 24 ) + ( reader.ReadByte() << 16 ) + ( reader.ReadByte() << 8 ) + reader.ReadByte() );
	}
}
