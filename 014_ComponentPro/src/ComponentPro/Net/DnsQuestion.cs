/*
 * Holds one DNS question: a domain name, a record type and a class. It can parse a question from a
 * received message buffer or write one into an outgoing message stream. Parse and WriteTo share
 * the wire layout: a label-encoded name, then a 16-bit type, then a 16-bit class. Constructors
 * default the class to Internet, and those that take no type leave it at the enum's zero value.
 */
using System;
using System.IO;
using ComponentPro.Net.Dns;

namespace ComponentPro.Net {
	internal sealed class DnsQuestion {
		#region Properties

		public string Name {
			get {
				return m_name;
			}
			set {
				m_name = value;
			}
		}
		public DnsClass Class {
			get {
				return m_class;
			}
			set {
				m_class = value;
			}
		}
		public DnsRecordType Type {
			get {
				return m_type;
			}
			set {
				m_type = value;
			}
		}
		private string m_name;
		private DnsClass m_class;
		private DnsRecordType m_type;

		#endregion

		#region Constructors

		public DnsQuestion ()
		{
			Name = string.Empty;
			Class = DnsClass.Internet;
		}

		public DnsQuestion (string name)
		{
			Name = name;
			Class = DnsClass.Internet;
		}

		public DnsQuestion (string name, DnsRecordType type)
		{
			Name = name;
			Type = type;
			Class = DnsClass.Internet;
		}

		public DnsQuestion (string name, DnsRecordType type, DnsClass class_type)
		{
			Name = name;
			Type = type;
			Class = class_type;
		}

		#endregion

		#region Interfaces

		/// <summary>
		/// The index and count cursor is shared with the caller, so on return it points just past
		/// this question.
		/// </summary>
		internal static DnsQuestion Parse (byte[] buffer, ref int index, ref int count)
		{
			DnsQuestion question = new DnsQuestion ();

			question.m_name = WireFormat.ReadDomainName (buffer, ref index, ref count);

			// Type and class are read through a separate reader over the remaining bytes, so that
			// reader's progress does not reach the caller's cursor.
			using (BinaryReader reader = new BinaryReader (new MemoryStream (buffer, index, count))) {
				question.m_type = (DnsRecordType)WireFormat.ReadUInt16 (reader);
				question.m_class = (DnsClass)WireFormat.ReadUInt16 (reader);

				// Advances the shared cursor by hand for the two 16-bit fields read above.
				index += 4;
				count -= 4;
			}

			return question;
		}

		internal void WriteTo (MemoryStream stream)
		{
			// An empty or null name writes nothing at all, not even type and class.
			if (!string.IsNullOrEmpty (m_name)) {
				using (BinaryWriter writer = new BinaryWriter (stream)) {
					string[] labels = m_name.Split ('.');

					foreach (string label in labels) {
						writer.Write (WireFormat.ToCharacterString (label));
					}

					// Ends the name with a zero-length label.
					writer.Write ((byte)0);

					WireFormat.WriteUInt16 (writer, (ushort)m_type);
					WireFormat.WriteUInt16 (writer, (ushort)Class);
				}
			}
		}

		#endregion
	}
}
