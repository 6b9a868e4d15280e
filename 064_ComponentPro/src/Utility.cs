/*
 * Reads DNS resource records from a response buffer and declares the context request flags and the
 * DNS opcode and class values. ReadRecord reads the name, type, class, TTL and a length-prefixed
 * data block in that order. ParseRecord reads ahead to the record type without moving the caller's
 * position, and it builds a MailExchangeRecord only for MX.
 */
using System;
using System.IO;
using ComponentPro.Net;
using ComponentPro.Net.Dns;

internal class DnsRecordReader {
	/// <summary>
	/// Throws unless index and count mark a range inside a non-empty buffer; an empty buffer is
	/// rejected the same way as null. Each read takes index and count by reference, so the data
	/// block is copied from wherever index stands after the header fields.
	/// </summary>
	public static void ReadRecord (byte [] buffer, ref int index, ref int count, ref string name, ref DnsRecordType recordType, ref DnsRecordClass recordClass, ref int ttl, ref byte [] data) {
		if (buffer == null || buffer.Length == 0)
			throw new ArgumentNullException ("buffer");
		if (index < 0)
			throw new ArgumentOutOfRangeException ("index");
		if (count < 0)
			throw new ArgumentOutOfRangeException ("count");
		if (index + count > buffer.Length)
			throw new ArgumentException ("IndexOutOfRange");
		name = c_l.c_18883f95 (buffer, ref index, ref count);
		recordType = (DnsRecordType) c_k.c_41265abd (buffer, ref index, ref count);
		recordClass = (DnsRecordClass) c_k.c_41265abd (buffer, ref index, ref count);
		ttl = (int) c_k.c_e955a7f8 (buffer, ref index, ref count);
		// This length sets the size of the copy; BlockCopy throws if that many bytes would run
		// past the end of the buffer.
		int length = c_k.c_41265abd (buffer, ref index, ref count);
		data = new byte [length];
		Buffer.BlockCopy (buffer, index, data, 0, length);
		index = index + length;
		count = count - length;
	}

	public static string FormatRecord(IDnsRecord record) {
		return String.Format (null, "Name={0}, TTL={1}", record.Name, record.TTL);
	}

	internal static IDnsRecord ParseRecord (byte [] buffer, ref int index, ref int count) {
		DnsRecordType recordType;
		// These copies let the name be skipped and the type read without moving the caller's index
		// and count, which MailExchangeRecord then receives unchanged.
		int position = index;
		int remaining = count;
		c_l.c_18883f95 (buffer, ref position, ref remaining);
		using (BinaryReader reader = new BinaryReader (new MemoryStream (buffer, position, remaining))) {
			recordType = (DnsRecordType) c_k.c_41265abd (reader);
		}
		if (recordType == DnsRecordType.MX) {
			return new MailExchangeRecord (buffer, ref index, ref count);
		}
		// Any record type other than MX gives null.
		return null;
	}
}

internal enum ContextRequestFlags {
	ReservedMask = -16777216,
	None = 0,
	UseSuppliedCredentials = 0x80,
	UseDceStyle = 0x200,
	AllocateMemory = 0x100,
	CallLevel = 0x1000,
	UseSessionKey = 0x20,
	SequenceDetect = 0x8,
	Delegate = 0x1,
	MutualAuthentication = 0x2,
	ReplayDetect = 0x4,
	Confidentiality = 0x10,
	PromptForCredentials = 0x40,
	Reserved = 0x100000
}

internal enum DnsOpcode {
	Query = 0,
	InverseQuery = 1,
	Status = 2,
	Notify = 4,
	Update = 5
}

internal enum DnsRecordClass {
	Internet = 1,
	Csnet,
	Chaos,
	Hesiod
}
