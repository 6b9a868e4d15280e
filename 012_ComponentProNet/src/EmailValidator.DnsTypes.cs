/*
 * Declares the types used to build DNS questions and decode DNS answers: interop enums, a
 * sequential struct for native records, a question entry that reads and writes its wire form, a
 * record collection, and helpers that read resource records from a byte buffer. The readers share
 * an index/count pair passed by ref, where index is the read position and count is the number of
 * bytes left. Calls must therefore run in wire order on the same buffer. Parse peeks at a record's
 * type without moving that pair and builds a MailExchangeRecord only for MX. A UdpClient subclass
 * adds a receive-timeout setter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using ComponentPro.Net.Dns;

#region Types
namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a DNS resource record.
    /// </summary>
    public interface IDnsResourceRecord
    {
        /// <summary>
        /// Gets the binary format of this DNS resource record class.
        /// </summary>
        byte[] RawData { get; }

        /// <summary>
        /// Gets the name of the resource record.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the validity period of this resource record resource, in seconds. 
        /// </summary>
        int TTL { get; }

        string ToString();
    }

    /// <summary>
    /// Progress callback. The SMTP verifier passes every command it sends and every reply it parses
    /// through this callback, with the worker's thread number and silent set to false.
    /// </summary>
    internal delegate void SendCommandDelegate(
        int thread,
        string command,
        bool silent);
}
#endregion

#region Source

namespace ComponentPro.Net {

    internal enum DNS_FREE_TYPE : int
    {
        DnsFreeFlat = 0,
        DnsFreeRecordList = 1,
    }

    /// <summary>
    /// Bit flags meant to be combined with OR. DNS_QUERY_STANDARD is zero, so including it changes
    /// nothing.
    /// </summary>
    internal enum RR_FLAGS : int
    {
        /// <summary>
        /// unchecked is needed because 0xff000000 exceeds int.MaxValue. The cast yields a negative
        /// int with the top eight bits set.
        /// </summary>
        DNS_QUERY_RESERVED                  = unchecked((int)0xff000000),
        DNS_QUERY_STANDARD                  = 0x00000000,
        DNS_QUERY_NO_NETBT                  = 0x00000080,
        DNS_QUERY_RETURN_MESSAGE            = 0x00000200,
        DNS_QUERY_WIRE_ONLY                 = 0x00000100,
        DNS_QUERY_TREAT_AS_FQDN             = 0x00001000,
        DNS_QUERY_NO_LOCAL_NAME             = 0x00000020,
        DNS_QUERY_BYPASS_CACHE              = 0x00000008,
        DNS_QUERY_ACCEPT_TRUNCATED_RESPONSE = 0x00000001,
        DNS_QUERY_USE_TCP_ONLY              = 0x00000002,
        DNS_QUERY_NO_RECURSION              = 0x00000004,
        DNS_QUERY_NO_WIRE_QUERY             = 0x00000010,
        DNS_QUERY_NO_HOSTS_FILE             = 0x00000040,
        DNS_QUERY_DONT_RESET_TTL_VALUES     = 0x00100000,
    }

    internal enum RR_TYPE : int
    {
        MX = 0x0f,				// 15, mail exchange - RFC 1035
    }

    /// <summary>
    /// Sequential layout keeps the fields in declared order for marshaling, so reordering or
    /// retyping a field shifts every later offset. CharSet.Ansi makes pName marshal as a
    /// single-byte string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct DNS_RR_RECORD
    {
        public IntPtr pNext;
        public string pName;
        public short wType;
        public short wDataLength;
        public int Flags;
        public int Ttl;
        public int Reserved;

        // DNS_RECORD Data Union.
        public IntPtr pNameExchange;
        public short wPriority;
        public short wWeight;
    }

    internal enum RC_CODE : int
    {
        NOERROR = 0,
        FORMERR = 1,
        SERVFAIL = 2,
        NOTIMP = 4,
        REFUSED = 5
    }

    /// <summary>
    /// Class numbers as carried in a DNS question or record. IN (1) is the default in every
    /// RR_QUERY constructor that takes no class.
    /// </summary>
    internal enum DNS_CLASS : int {
        IN          = 1,
        CS          = 2,
        CH          = 3,
        HS          = 4
    }

    /// <summary>
    /// Codes 0 to 10 fit the 4-bit RCODE field of the DNS header. Codes 16 and above need an
    /// extended code field.
    /// </summary>
    internal enum DNS_RCODE : int
    {
        NOERROR     = 0,
        FORMERR     = 1,
        SERVFAIL    = 2,
        NXDOMAIN    = 3,
        NOTIMP      = 4,
        REFUSED     = 5,
        YXDOMAIN    = 6,
        YXRRSET     = 7,
        NXRRSET     = 8,
        NOTAUTH     = 9,
        NOTZONE     = 10,
        BADSIG      = 16,
        BADKEY      = 17,
        BADTIME     = 18,
        BADMODE     = 19,
        BADNAME     = 20,
        BADALG      = 21,
        BADTRUNC    = 22,
    }

    /// <summary>
    /// A DNS question entry holding a name, a type and a class. Constructors that take no type
    /// leave QueryType at the enum's zero value.
    /// </summary>
    internal sealed class RR_QUERY {
        private string _name;
        private DNS_CLASS _class;
        private DnsRecordType _rr_type;

        public RR_QUERY() {
            Name        = string.Empty;
            RecordClass = DNS_CLASS.IN;
        }

        public RR_QUERY(string name) {
            Name        = name;
            RecordClass = DNS_CLASS.IN;
        }

        public RR_QUERY(string name, DnsRecordType queryType) {
            Name        = name;
            QueryType   = queryType;
            RecordClass = DNS_CLASS.IN;
        }

        public RR_QUERY(string name, DnsRecordType queryType, DNS_CLASS recordClass) {
            Name        = name;
            QueryType   = queryType;
            RecordClass = recordClass;
        }

        /// <summary>
        /// The name decoder receives index and count by ref. Type and class are then read from a
        /// separate reader over the bytes that follow, and that reader does not move the pair. So
        /// index and count are adjusted by hand for the 4 bytes of those two 16-bit fields.
        /// </summary>
        internal static RR_QUERY FromBytes(byte[] buffer, ref int index, ref int count) {
            RR_QUERY query  = new RR_QUERY();
            query._name     = DnsConvert.DecodeSafeString(buffer, ref index, ref count);

            using (BinaryReader reader = new BinaryReader (new MemoryStream(buffer, index, count))) {
                query._rr_type      = (DnsRecordType) DnsConvert.Read16(reader);
                query._class        = (DNS_CLASS) DnsConvert.Read16(reader);

                index   = index + 4;
                count   = count - 4;
            }
            return query;
        }

        /// <summary>
        /// Writes the question in label form. The name is split on dots, each label goes through
        /// EncodeString, a zero byte ends the name, and then type and class follow as 16-bit
        /// values. For example, "a.b" produces labels "a" and "b" followed by 0. A null or empty
        /// name writes nothing. Disposing the BinaryWriter also closes the caller's stream.
        /// </summary>
        internal void Encode (MemoryStream stream) {
            if (!string.IsNullOrEmpty(_name)) {
                using (BinaryWriter w = new BinaryWriter (stream)) {
                    foreach (string name in _name.Split('.')) {
                        w.Write (DnsConvert.EncodeString(name));
                    }
                    w.Write((byte)0);
                    DnsConvert.Write (w, (ushort)_rr_type);
                    DnsConvert.Write (w, (ushort)_class);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of domain.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of RR query.
        /// </summary>
        public DnsRecordType QueryType {
            get {
                return _rr_type;
            }
            set {
                _rr_type    = value;
            }
        }

        public DNS_CLASS RecordClass {
            get {
                return _class;
            }
            set {
                _class      =   value;
            }
        }
    }

    /// <summary>
    /// A record list that is read-only through the generic collection interface: Add and Remove
    /// there throw NotSupportedException. Records enter only through the internal AddRecord, while
    /// Clear stays public. The list is backed by a non-generic ArrayList, so the indexer casts each
    /// item back.
    /// </summary>
    internal class DnsResourceRecordCollection : ICollection, ICollection<IDnsResourceRecord>, IEnumerable<IDnsResourceRecord>, IEnumerable, ISerializable {
        internal void AddRecord(IDnsResourceRecord record) {
            _list.Add(record);
        }

        void ICollection<IDnsResourceRecord>.Add(IDnsResourceRecord record) {
            throw new NotSupportedException("ReadonlyCollection does not support this method.");
        }

        public void CopyTo(IDnsResourceRecord[] array, int index) {
            _list.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator() {
            return _list.GetEnumerator();
        }

        IEnumerator<IDnsResourceRecord> IEnumerable<IDnsResourceRecord>.GetEnumerator() {
            return EnumerableHelper.Cast<IDnsResourceRecord>(GetEnumerator());
        }

        public int IndexOf(IDnsResourceRecord record) {
            return _list.IndexOf(record);
        }

        void ICollection.CopyTo(Array array, int index) {
            _list.CopyTo(array, index);
        }

        public void Clear() {
            _list.Clear();
        }

        bool ICollection<IDnsResourceRecord>.Remove(IDnsResourceRecord record) {
            throw new NotSupportedException("ReadonlyCollection does not support this method.");
        }

        public bool Contains(IDnsResourceRecord record) {
            return _list.Contains(record);
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return _list.GetEnumerator();
        }

        public int Count {
            get {
                return _list.Count;
            }
        }

        /// <summary>
        /// Reports true even though AddRecord and Clear still change the contents.
        /// </summary>
        public bool IsReadOnly {
            get {
                return true;
            }
        }

        public bool IsSynchronized {
            get {
                return false;
            }
        }

        public IDnsResourceRecord this[int index] {
            get {
                return (IDnsResourceRecord)_list[index];
            }
        }

        public object SyncRoot {
            get {
                return _list.SyncRoot;
            }
        }

        public bool IsFixedSize {
            get {
                return false;
            }
        }

        [SecurityCritical]
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            if (info == null) {
                throw new ArgumentNullException("info");
            }
            info.AddValue("list", _list);
        }

        private readonly ArrayList _list = new ArrayList();
    }

    internal class DnsResourceRecordHelper {
        /// <summary>
        /// Reads one resource record in wire order: name, 16-bit type, 16-bit class, 32-bit TTL,
        /// 16-bit data length, then that many data bytes copied into a new array. The final step
        /// moves index and count past the copied data. For example, after the name, the
        /// network-order bytes 00 0F 00 01 00 00 0E 10 00 04 give type 15 (MX), class 1 (IN), TTL
        /// 3600 and a 4-byte data copy.
        /// </summary>
        public static void ReadRecord(byte[] buffer, ref int index, ref int count, ref string name, ref DnsRecordType recordType, ref DNS_CLASS recordClass, ref int ttl, ref byte[] data) {
            // An empty buffer also raises ArgumentNullException. The checks that follow require
            // index + count to stay within the buffer.
            if (buffer == null || buffer.Length <= 0) {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0) {
                throw new ArgumentOutOfRangeException("index");
            }
            if (count < 0) {
                throw new ArgumentOutOfRangeException("count");
            }
            if (index + count > buffer.Length) {
                throw new ArgumentException("IndexOutOfRange");
            }

            name        = DnsNameReader.ReadName(buffer, ref index, ref count);
            recordType  = (DnsRecordType)DnsConvert.Read16(buffer, ref index, ref count);
            recordClass = (DNS_CLASS)DnsConvert.Read16(buffer, ref index, ref count);
            ttl         = (int)DnsConvert.Read32(buffer, ref index, ref count);

            int length  = DnsConvert.Read16(buffer, ref index, ref count);
            data        = new byte[length];
            Buffer.BlockCopy(buffer, index, data, 0, length);

            index   = index + length;
            count   = count - length;
        }

        public static string Format(IDnsResourceRecord record) {
            return string.Format(null, "Name={0}, TTL={1}", record.Name, record.TTL);
        }

        /// <summary>
        /// Peeks without consuming: the name is skipped using copies of index and count, and the
        /// type is read at the copied position. Only MX builds a record, which receives the
        /// original index and count. Any other type returns null and leaves the caller's index and
        /// count untouched.
        /// </summary>
        internal static IDnsResourceRecord Parse(byte[] buffer, ref int index, ref int count) {
            DnsRecordType recordType;
            int offset      = index;
            int remaining   = count;

            DnsNameReader.ReadName(buffer, ref offset, ref remaining);

            using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer, offset, remaining))) {
                recordType  = (DnsRecordType)DnsConvert.Read16(reader);
            }

            if (recordType == DnsRecordType.MX) {
                return new MailExchangeRecord(buffer, ref index, ref count);
            }
            return null;
        }
    }

    /// <summary>
    /// A UdpClient that can set its socket's receive timeout in milliseconds. The setter does
    /// nothing when no socket exists.
    /// </summary>
    internal class SocketWrapper : UdpClient
    {
        internal void SetSocketReceiveTimeout(int value) {
            if (Client != null) {
                Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, value);
            }
        }
    }
}
#endregion
