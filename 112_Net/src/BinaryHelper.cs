/*
 * Converts between Int32 values and big-endian (network order) bytes for the ICMP and IP parsers:
 * the writers emit the high byte first, and the readers rebuild the value from bytes in that same
 * order.
 */
using System;
using System.IO;

class BinaryHelper {
	/// <summary>
	/// Keeps only the low 16 bits, so 70000 becomes 4464 and -1 becomes 65535.
	/// </summary>
	public static Int32 ToUInt16(Int32 value) { // a non-negative 16-bit integer
		return value & 65535;
	}

	public static void WriteUInt16(BinaryWriter writer, Int32 value) {
		writer.Write((Byte)(value >> 8 & 255));
		writer.Write((Byte)(value & 255));
	}

	public static void WriteUInt32(BinaryWriter writer, Int32 value) {
		writer.Write((Byte)(value >> 24 & 255));
		writer.Write((Byte)(value >> 16 & 255));
		writer.Write((Byte)(value >> 8 & 255));
		writer.Write((Byte)(value & 255));
	}

	public static Int32 ReadUInt16(BinaryReader reader) { // unsigned 16-bit integer
		return (reader.ReadByte() << 8) + reader.ReadByte();
	}

	public static Int32 ReadUInt32(BinaryReader reader) { // unsigned 32-bit integer
		// Operands evaluate left to right, so the first byte read lands in the top 8 bits; a first
		// byte of 0x80 or more gives a negative Int32.
		return (reader.ReadByte() << 24) + (reader.ReadByte() << 16) + (reader.ReadByte() << 8) + reader.ReadByte();
	}
}
