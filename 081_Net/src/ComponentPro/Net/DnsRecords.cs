using System;
using System.Net.Sockets;
using System.Net;
using System.IO;

namespace ComponentPro.Net {
    /// <summary>
    /// Represents an RP (Responsible Person) resource record.
    /// </summary>
    public class RPRecord : IDnsResourceRecord {
		#region Private members		
			/// <summary>
			/// Not readonly, unlike the other record types, because ResponsiblePerson and Text have
			/// public setters.
			/// </summary>
			private string _rpr;
			private string _text;
			private readonly DnsQueryClass _qc;
			private readonly byte[] _rd;
			private readonly string _name;
			private readonly int _ttl;
			private readonly DnsRecordType _record_type;
		#endregion
		#region Constructor
			/// <summary>
			/// Initializes a new instance of the RPRecord class.
			/// </summary>
			/// <param name="msg">A byte array contains the DNS response data returned by remote DNS server.</param>
			/// <param name="startpos">Offset in response.</param>
			/// <param name="pos">Offset of the response data in array.</param>
			internal RPRecord(byte[] msg,ref int startpos,ref int pos){
				// ResolveBaseData reads the owner name, type, class, TTL and record data into the
				// fields and advances both cursors. The caller relies on where it leaves them.
				NetUtil.ResolveBaseData(msg,ref startpos,ref pos,ref _name,ref _record_type,ref _qc,ref _ttl,ref _rd);
				// Save both cursors. The record data is read out of place, and they are restored
				// at the end so the caller continues from where ResolveBaseData stopped.
				int curpos = startpos;
				int curmsgpos = pos;
				// The two cursors move in opposite directions. startpos steps back by the data
				// length and pos steps forward by it, to reach the start of this record's data.
				startpos = startpos - _rd.Length;
				pos = pos + _rd.Length;
				// Field order is fixed: the responsible person name comes first, then the text
				// name. Each call advances the cursors past the name it read.
				_rpr = NetUtil.ResolveHostName(msg,ref startpos,ref pos);
				_text = NetUtil.ResolveHostName(msg,ref startpos,ref pos);	
				// Restore the saved cursors. Without this, the next record would be read from the
				// end of this record's inner names and not from where the base data ended.
				startpos = curpos;
				pos = curmsgpos;	
			}
		#endregion
		#region Properties
			/// <summary>
			/// Returns the class of the record.
			/// </summary>
			public DnsQueryClass Class{get{return _qc;}}

			/// <summary>
			/// Returns the raw data of the recored.
			/// </summary>
			public byte[] RawData{get{return _rd;}}

			/// <summary>
			/// Returns the name of the recored.
			/// </summary>
			public string Name{get{return _name;}}

			/// <summary>
			/// Returns the TTL of the recored.
			/// </summary>
			public int TTL{get{return _ttl;}}
	
			/// <summary>
			/// Returns the what kind of the record is.
			/// </summary>
			public DnsRecordType Type{get{return _record_type;}}

		/// <summary>
		/// Returns the email address of the responsible person for this domain as a FQDN text.
		/// </summary>
		public string ResponsiblePerson {
			get { return this._rpr; }
			set { this._rpr = value; }
		}

		/// <summary>
		/// Returns the text comment record for this domain or a reference to one.
		/// </summary>
		public string Text{
			get { return this._text; }
			set { this._text = value; }
		}
		#endregion
        #region Public Methods
			/// <summary>
			/// Returns a string representation of the object.
			/// </summary>
			/// <returns>A string representation of the object.</returns>
			public override string ToString(){
				return string.Format("RP record: {0}, ResponsiblePerson: {1}, Text: {2}",this.ToStringBase(),_rpr,_text);
			}
		#endregion
    }

    /// <summary>
    /// Represents an RT (Route Through) resource record.
    /// </summary>
    public class RTRecord : IDnsResourceRecord {
		#region Private members
			private readonly string _rt;
			private readonly int _preference;
			private readonly DnsQueryClass _qc;
			private readonly byte[] _rd;
			private readonly string _name;
			private readonly int _ttl;
			private readonly DnsRecordType _record_type;
		#endregion
		#region Constructor
			/// <summary>
			/// Initializes a new instance of the RTRecord class.
			/// </summary>
			/// <param name="msg">A byte array contains the DNS response data returned by remote DNS server.</param>
			/// <param name="startpos">Offset in response.</param>
			/// <param name="pos">Offset of the response data in array.</param>
			internal RTRecord(byte[] msg,ref int startpos,ref int pos){
				// Same cursor handling as RPRecord: read the base data, save the cursors, step
				// into the record data, then restore.
				NetUtil.ResolveBaseData(msg,ref startpos,ref pos,ref _name,ref _record_type,ref _qc,ref _ttl,ref _rd);
				int curpos = startpos;
				int curmsgpos = pos;
				startpos = startpos - _rd.Length;
				pos = pos + _rd.Length;
				// The preference is read as an unsigned 16-bit value, so it always fits in an int
				// in the range 0 to 65535.
				_preference = NetUtil.ResolveMessageUShort(msg,ref startpos,ref pos);
				// The intermediate host is a domain name, read like the other record names. Both
				// cursors are restored just below.
				_rt = NetUtil.ResolveHostName(msg,ref startpos,ref pos);
				startpos = curpos;
				pos = curmsgpos;	
			}
		#endregion
		#region Properties
			/// <summary>
			/// Returns the class of the record.
			/// </summary>
			public DnsQueryClass Class{get{return _qc;}}

			/// <summary>
			/// Returns the raw data of the recored.
			/// </summary>
			public byte[] RawData{get{return _rd;}}

			/// <summary>
			/// Returns the name of the recored.
			/// </summary>
			public string Name{get{return _name;}}

			/// <summary>
			/// Returns the TTL of the recored.
			/// </summary>
			public int TTL{get{return _ttl;}}
	
			/// <summary>
			/// Returns the what kind of the record is.
			/// </summary>
			public DnsRecordType Type{get{return _record_type;}}

			/// <summary>
			/// Returns the intermediate host name.
			/// </summary>
			public string IntermediateHost {
				get{return this._rt;}
			}

			/// <summary>
			/// Returns the preference value of the intermediate host.
			/// </summary>
			public int Preference{get{return this._preference;}}
		#endregion
        #region Public Methods
			/// <summary>
			/// Returns a string representation of the object.
			/// </summary>
			/// <returns>A string representation of the object.</returns>
			public override string ToString(){
				return string.Format("RT record: {0}, IntermediateHost: {1}, Preference: {2}",this.ToStringBase(),_rt,_preference);
			}
		#endregion
    }

    /// <summary>
    /// Represents an SOA (Start Of Authority) resource record.
    /// </summary>
    public class SOARecord : IDnsResourceRecord {
		#region Private members
			private readonly int _minimum;
			private readonly int _retry; 
			private readonly int _expire;
			private readonly string _mname;
			private readonly int _refresh;
			private readonly string _rname;
			private readonly int _serial;
			private readonly DnsQueryClass _qc;
			private readonly byte[] _rd;
			private readonly string _name;
			private readonly int _ttl;
			private readonly DnsRecordType _record_type;
		#endregion
		#region Constructor
			/// <summary>
			/// Initializes a new instance of the SOARecord class.
			/// </summary>
			/// <param name="msg">A byte array contains the DNS response data returned by remote DNS server.</param>
			/// <param name="startpos">Offset in response.</param>
			/// <param name="pos">Offset of the response data in array.</param>
			internal SOARecord(byte[] msg,ref int startpos,ref int pos){
				// Same cursor handling as RPRecord. The fields that follow must be read in this
				// order: two names, then five 32-bit values.
				NetUtil.ResolveBaseData(msg,ref startpos,ref pos,ref _name,ref _record_type,ref _qc,ref _ttl,ref _rd);
				int curpos = startpos;
				int curmsgpos = pos;
				startpos = startpos - _rd.Length;
				pos = pos + _rd.Length;
				_mname = NetUtil.ResolveHostName(msg,ref startpos,ref pos);
				_rname = NetUtil.ResolveHostName(msg,ref startpos,ref pos);
				// The cast from uint keeps the bits. Values above int.MaxValue come out negative,
				// for example 4294967295 becomes -1 in Serial.
				_serial = (int)NetUtil.ResolveMessageUInt(msg,ref startpos,ref pos);
				_refresh = (int)NetUtil.ResolveMessageUInt(msg,ref startpos,ref pos);
				_retry = (int)NetUtil.ResolveMessageUInt(msg,ref startpos,ref pos);
				_expire = (int)NetUtil.ResolveMessageUInt(msg,ref startpos,ref pos);
				// Minimum is the last field. After it the cursors are discarded and restored to
				// the saved values.
				_minimum = (int)NetUtil.ResolveMessageUInt(msg,ref startpos,ref pos);
				startpos = curpos;
				pos = curmsgpos;	
			}
		#endregion
		#region Properties
			/// <summary>
			/// Returns the class of the record.
			/// </summary>
			public DnsQueryClass Class{get{return _qc;}}

			/// <summary>
			/// Returns the raw data of the recored.
			/// </summary>
			public byte[] RawData{get{return _rd;}}

			/// <summary>
			/// Returns the name of the recored.
			/// </summary>
			public string Name{get{return _name;}}

			/// <summary>
			/// Returns the TTL of the recored.
			/// </summary>
			public int TTL{get{return _ttl;}}
	
			/// <summary>
			/// Returns the what kind of the record is.
			/// </summary>
			public DnsRecordType Type{get{return _record_type;}}

		/// <summary>
		/// Returns the expiration limit in seconds
		/// </summary>
		public int Expire{get{return _expire;}}

		/// <summary>
		/// Returns the minimum TTL field that should be exported with any RR from this zone
		/// </summary>
		public int Minimum{get{return _minimum;}}

		/// <summary>
		/// Returns the domain-name of the name server that was the original or primary source of data for this zone.
		/// </summary>
		public string MName {
			get { return this._mname; }
		}

		/// <summary>
		/// Retunrs the time interval before the zone should be refreshed.
		/// </summary>
		public int Refresh{get{return this._refresh;}}

		/// <summary>
		/// Returns the time interval that should elapse before a failed refresh should be retried
		/// </summary>
		public int Retry{get{return this._retry;}}

		/// <summary>
		/// Returns a domain-name which specifies the mailbox of the person responsible for this zone.
		/// </summary>
		public string RName {
			get { return this._rname; }
		}

		/// <summary>
		/// Returns the version number of the original copy of the zone
		/// </summary>
		public int Serial{get{return this._serial;}}
        #endregion
        #region Public Methods
			/// <summary>
			/// Returns a string representation of the object.
			/// </summary>
			/// <returns>A string representation of the object.</returns>
			public override string ToString(){
				return string.Format("SOA record: {0}, Expire: {1}, Minimum: {2}, MName: {3}, Refresh: {4}, Retry: {5}, RName: {6}, Serial: {7}",
					this.ToStringBase(),_expire,_minimum,_mname,_refresh,_retry,_rname,_serial);
			}
		#endregion
    }


    /// <summary>
    /// Represents an SRV (service location) resource record.
    /// </summary>
    public class SRVRecord : IDnsResourceRecord {
		#region Private members
			private readonly int _weight;
			private readonly string _target;
			private readonly int _port; 
			private readonly int _priority;
			private readonly DnsQueryClass _qc;
			private readonly byte[] _rd;
			private readonly string _name;
			private readonly int _ttl;
			private readonly DnsRecordType _record_type;
		#endregion
		#region Constructor
			/// <summary>
			/// Initializes a new instance of the SRVRecord class.
			/// </summary>
			/// <param name="msg">A byte array contains the DNS response data returned by remote DNS server.</param>
			/// <param name="startpos">Offset in response.</param>
			/// <param name="pos">Offset of the response data in array.</param>
			internal SRVRecord(byte[] msg,ref int startpos,ref int pos){
				// Same cursor handling as RPRecord: read the base data, save the cursors, step
				// into the record data, then restore.
				NetUtil.ResolveBaseData(msg,ref startpos,ref pos,ref _name,ref _record_type,ref _qc,ref _ttl,ref _rd);
				int curpos = startpos;
				int curmsgpos = pos;
				startpos = startpos - _rd.Length;
				pos = pos + _rd.Length;
				// Priority, weight and port are each unsigned 16-bit values read in this fixed
				// order, so each lies in 0 to 65535. The target name follows them.
				_priority = NetUtil.ResolveMessageUShort(msg,ref startpos,ref pos);
				_weight = NetUtil.ResolveMessageUShort(msg,ref startpos,ref pos);
				_port = NetUtil.ResolveMessageUShort(msg,ref startpos,ref pos);
				_target = NetUtil.ResolveHostName(msg,ref startpos,ref pos);
				startpos = curpos;
				pos = curmsgpos;	
			}
		#endregion
		#region Properties
			/// <summary>
			/// Returns the class of the record.
			/// </summary>
			public DnsQueryClass Class{get{return _qc;}}
			/// <summary>
			/// Returns the raw data of the recored.
			/// </summary>
			public byte[] RawData{get{return _rd;}}

			/// <summary>
			/// Returns the name of the recored.
			/// </summary>
			public string Name{get{return _name;}}

			/// <summary>
			/// Returns the TTL of the recored.
			/// </summary>
			public int TTL{get{return _ttl;}}
	
			/// <summary>
			/// Returns the what kind of the record is.
			/// </summary>
			public DnsRecordType Type{get{return _record_type;}}

			/// <summary>
			/// Returns the port on this target host of this service.
			/// </summary>
			public int Port{get{return this._port;}}

			/// <summary>
			/// Returns the priority of this target host.
			/// </summary>
			public int Priority{get{return this._priority;}}

			/// <summary>
			/// Returns the domain-name of the target host.
			/// </summary>
			public string Target {
				get{return this._target;}
			}

			/// <summary>
			/// Returns the relative weight for entries with the same priority.
			/// </summary>
			public int Weight{get{return this._weight;}}
		#endregion
        #region Public Methods
			/// <summary>
			/// Returns a string representation of the object.
			/// </summary>
			/// <returns>A string representation of the object.</returns>
			public override string ToString(){
				return string.Format("SRV record: {0}, Port: {1}, Priority: {2}, Target: {3}, Weight: {4}",this.ToStringBase(),_port,_priority,_target,_weight);
			}
		#endregion
    }

    /// <summary>
    /// Represents a TXT (text) resource record.
    /// </summary>
    public class TXTRecord : IDnsResourceRecord {
		#region Private members
			private readonly string _text;
			private readonly DnsQueryClass _qc;
			private readonly byte[] _rd;
			private readonly string _name;
			private readonly int _ttl;
			private readonly DnsRecordType _record_type;
		#endregion
		#region Constructor
			/// <summary>
			/// Initializes a new instance of the TXTRecord class.
			/// </summary>
			/// <param name="msg">A byte array contains the DNS response data returned by remote DNS server.</param>
			/// <param name="startpos">Offset in response.</param>
			/// <param name="pos">Offset of the response data in array.</param>
			internal TXTRecord(byte[] msg,ref int startpos,ref int pos){
				// Same base read as the other records, but only startpos is moved into the data.
				// pos is left untouched and then restored anyway.
				NetUtil.ResolveBaseData(msg,ref startpos,ref pos,ref _name,ref _record_type,ref _qc,ref _ttl,ref _rd);
				int curpos = startpos;
				int curmsgpos = pos;	
				startpos = startpos - _rd.Length;
				// The text is read through startpos alone, and the cursor is put back immediately
				// afterwards.
				_text = NetUtil.ResolveMessageText(msg,ref startpos);
				startpos = curpos;
				pos = curmsgpos;	
			}
		#endregion
		#region Properties
			/// <summary>
			/// Returns the class of the record.
			/// </summary>
			public DnsQueryClass Class{get{return _qc;}}

			/// <summary>
			/// Returns the raw data of the recored.
			/// </summary>
			public byte[] RawData{get{return _rd;}}

			/// <summary>
			/// Returns the name of the recored.
			/// </summary>
			public string Name{get{return _name;}}

			/// <summary>
			/// Returns the TTL of the recored.
			/// </summary>
			public int TTL{get{return _ttl;}}
	
			/// <summary>
			/// Returns the what kind of the record is.
			/// </summary>
			public DnsRecordType Type{get{return _record_type;}}

		/// <summary>
		/// Returns the descriptive text.
		/// </summary>
		public string Text{
			get { return this._text; }
		}
		#endregion
        #region Public Methods
			/// <summary>
			/// Returns a string representation of the object.
			/// </summary>
			/// <returns>A string representation of the object.</returns>
			public override string ToString(){
				return string.Format("TXT record: {0}, Text: {1}",this.ToStringBase(),_text);
			}
		#endregion
    }

	/// <summary>
	/// Provides a record object for unknown resource records.
	/// </summary>
	public class UnknownRecord : IDnsResourceRecord {
		#region Private members
			private readonly DnsQueryClass _qc;
			private readonly byte[] _rd;
			private readonly string _name;
			private readonly int _ttl;
			private readonly DnsRecordType _record_type;
		#endregion
		#region Constructor
			/// <summary>
			/// Initializes a new instance of the UnknownRecord class.
			/// </summary>
			/// <param name="msg">A byte array contains the DNS response data returned by remote DNS server.</param>
			/// <param name="startpos">Offset in response.</param>
			/// <param name="pos">Offset of the response data in array.</param>
			internal UnknownRecord(byte[] msg,ref int startpos,ref int pos){
				// No payload is decoded. The record data stays available only through RawData, and
				// the cursors stay where ResolveBaseData left them, with no save or restore.
				NetUtil.ResolveBaseData(msg,ref startpos,ref pos,ref _name,ref _record_type,ref _qc,ref _ttl,ref _rd);
			}
		#endregion
		#region Properties
			/// <summary>
			/// Returns the class of the record.
			/// </summary>
			public DnsQueryClass Class{get{return _qc;}}

			/// <summary>
			/// Returns the raw data of the recored.
			/// </summary>
			public byte[] RawData{get{return _rd;}}

			/// <summary>
			/// Returns the name of the recored.
			/// </summary>
			public string Name{get{return _name;}}

			/// <summary>
			/// Returns the TTL of the recored.
			/// </summary>
			public int TTL{get{return _ttl;}}
	
			/// <summary>
			/// Returns the what kind of the record is.
			/// </summary>
			public DnsRecordType Type{get{return _record_type;}}
		#endregion
        #region Public Methods
			/// <summary>
			/// Returns a string representation of the object.
			/// </summary>
			/// <returns>A string representation of the object.</returns>
			public override string ToString(){
				return this.ToStringBase();
			}
		#endregion
    }

    /// <summary>
    /// Represents a WKS (well known service) resource record.
    /// </summary>
    public class WKSRecord : IDnsResourceRecord {
		#region Private members
			private readonly IPAddress _host;
			private readonly byte[] _bitmap;
			private readonly int _protocol;
			private readonly DnsQueryClass _qc;
			private readonly byte[] _rd;
			private readonly string _name;
			private readonly int _ttl;
			private readonly DnsRecordType _record_type;
		#endregion
		#region Constructor
			/// <summary>
			/// Initializes a new instance of the WKSRecord class.
			/// </summary>
			/// <param name="msg">A byte array contains the DNS response data returned by remote DNS server.</param>
			/// <param name="startpos">Offset in response.</param>
			/// <param name="pos">Offset of the response data in array.</param>
			internal WKSRecord(byte[] msg,ref int startpos,ref int pos){
				// Same cursor handling as RPRecord, but the data is read with a BinaryReader over
				// a slice of msg.
				NetUtil.ResolveBaseData(msg,ref startpos,ref pos,ref _name,ref _record_type,ref _qc,ref _ttl,ref _rd);
				int curpos = startpos;
				int curmsgpos = pos;
				startpos = startpos - _rd.Length;
				pos = pos + _rd.Length;
				// A WKS payload needs at least 5 bytes: 4 for the IPv4 address and 1 for the
				// protocol. The range check keeps the MemoryStream slice inside msg; otherwise its
				// constructor would throw an argument exception in place of InvalidDataException.
				if(_rd.Length < 5 || startpos < 0 || startpos > msg.Length - _rd.Length)
					throw new InvalidDataException(ErrorMessages.MsgBufferError);
				using(BinaryReader reader = new BinaryReader(new MemoryStream(msg,startpos,_rd.Length))){
					// The first four bytes form the IPv4 address.
					_host = new IPAddress(reader.ReadBytes(4));
					_protocol=reader.ReadByte();
					// The rest of the data is the bitmap. For example, 12 data bytes give 12 - 5 =
					// 7 bitmap bytes. Exactly 5 bytes give an empty bitmap, not null.
					_bitmap=reader.ReadBytes(_rd.Length-5);
				}
				// Restore the saved cursors so the caller resumes after this record's header data.
				startpos = curpos;
				pos = curmsgpos;	
			}
		#endregion
		#region Properties
			/// <summary>
			/// Returns the class of the record.
			/// </summary>
			public DnsQueryClass Class{get{return _qc;}}

			/// <summary>
			/// Returns the raw data of the recored.
			/// </summary>
			public byte[] RawData{get{return _rd;}}

			/// <summary>
			/// Returns the name of the recored.
			/// </summary>
			public string Name{get{return _name;}}

			/// <summary>
			/// Returns the TTL of the recored.
			/// </summary>
			public int TTL{get{return _ttl;}}
	
			/// <summary>
			/// Returns the what kind of the record is.
			/// </summary>
			public DnsRecordType Type{get{return _record_type;}}
		/// <summary>
		/// Returns the internet address.
		/// </summary>
		public IPAddress Address{get{return this._host;}}

		/// <summary>
		/// Returns the services bitmap.
		/// </summary>
		public byte[] BitMap {
			get { return this._bitmap; }
		}

		/// <summary>
		/// Returns the IP protocol number .
		/// </summary>
		public int Protocol{get{return this._protocol;}}
        #endregion
        #region Public Methods
			/// <summary>
			/// Returns a string representation of the object.
			/// </summary>
			/// <returns>A string representation of the object.</returns>
			public override string ToString(){
				return string.Format("WKS record: {0}, Address: {1}, Bitmap size: {2}, Protocol: {3}",this.ToStringBase(),_host,_bitmap.Length,_protocol);
			}
		#endregion
    }

    /// <summary>
    /// Represents an X25 (PSDN address) resource record.
    /// </summary>
    public class X25Record : IDnsResourceRecord {
		#region Private members
			private readonly string _psdnaddress;
			private readonly DnsQueryClass _qc;
			private readonly byte[] _rd;
			private readonly string _name;
			private readonly int _ttl;
			private readonly DnsRecordType _record_type;
		#endregion
		#region Constructor
			/// <summary>
			/// Initializes a new instance of the X25Record class.
			/// </summary>
			/// <param name="msg">A byte array contains the DNS response data returned by remote DNS server.</param>
			/// <param name="startpos">Offset in response.</param>
			/// <param name="pos">Offset of the response data in array.</param>
			internal X25Record(byte[] msg,ref int startpos,ref int pos){
				// Same pattern as TXTRecord: only startpos is moved into the data and then
				// restored. pos is never advanced.
				NetUtil.ResolveBaseData(msg,ref startpos,ref pos,ref _name,ref _record_type,ref _qc,ref _ttl,ref _rd);
				int curpos = startpos;
				int curmsgpos = pos;
				startpos = startpos - _rd.Length;
				_psdnaddress = NetUtil.ResolveMessageText(msg,ref startpos);
				startpos = curpos;
				pos = curmsgpos;				
			}
		#endregion
		#region Properties
			/// <summary>
			/// Returns the class of the record.
			/// </summary>
			public DnsQueryClass Class{get{return _qc;}}

			/// <summary>
			/// Returns the raw data of the recored.
			/// </summary>
			public byte[] RawData{get{return _rd;}}

			/// <summary>
			/// Returns the name of the recored.
			/// </summary>
			public string Name{get{return _name;}}

			/// <summary>
			/// Returns the TTL of the recored.
			/// </summary>
			public int TTL{get{return _ttl;}}
	
			/// <summary>
			/// Returns the what kind of the record is.
			/// </summary>
			public DnsRecordType Type{get{return _record_type;}}
			/// <summary>
			/// Returns the PSDN (Public Switched Data Network) address.
			/// </summary>
			public string PSDNAddress{get {return this._psdnaddress;}}
		#endregion
        #region Public Methods
			/// <summary>
			/// Returns a string representation of the object.
			/// </summary>
			/// <returns>A string representation of the object.</returns>
			public override string ToString(){
				return string.Format("X25 record: {0}, PSDNAddress: {1}",this.ToStringBase(),_psdnaddress);
			}
		#endregion
    }
}
