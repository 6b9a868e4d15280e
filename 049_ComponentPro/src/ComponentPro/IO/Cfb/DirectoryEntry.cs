/*
 * Converts one 128-byte directory record between bytes and fields. The byte constructor reads each
 * field at a fixed offset, and the other constructor builds a new record in memory. c_FOB writes
 * the same layout at the stream's current position, leaving the stream 128 bytes further on.
 */
using System;
using System.IO;
using System.Text;

namespace ComponentPro.IO.Cfb
{
    internal class DirectoryEntry
    {
        public enum EntryType
        {
            A = 0,
            B = 1,
            C = 2, // stream
            D = 3,
            E = 4,
            F = 5
        }

        /// <summary>
        /// Size of one record in bytes; CompoundFileDirectory steps through its buffer by this
        /// amount.
        /// </summary>
        public const int c_KCW = 128;
        /// <summary>
        /// Byte offset of the 2-byte name length field, which follows the 64-byte name area.
        /// </summary>
        private const int NameLengthOffset = 64;

        private string _name;
        private EntryType _type;
        /// <summary>
        /// Defaults for a new record: color 1, sibling and child ids -1, and start sector -2.
        /// </summary>
        private byte _color = 1;
        private Guid _classId;
        private int _leftSiblingId = -1;
        private int _rightSiblingId = -1;
        private int _childId = -1;
        private int _stateBits;
        private DateTime _creationTime;
        private DateTime _modifiedTime;
        private int _startSector = -2;
        private uint _size;
        private int _sizeHigh;
        private int _id;

        public string c_OZ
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
        public EntryType c_RJA
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        public byte Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }
        public int c_Q7V
        {
            get
            {
                return _leftSiblingId;
            }
            set
            {
                _leftSiblingId = value;
            }
        }
        public int c_R7V
        {
            get
            {
                return _rightSiblingId;
            }
            set
            {
                _rightSiblingId = value;
            }
        }
        public int c_S7V
        {
            get
            {
                return _childId;
            }
            set
            {
                _childId = value;
            }
        }
        public Guid c_T7V
        {
            get
            {
                return _classId;
            }
            set
            {
                _classId = value;
            }
        }
        public int c_BDW
        {
            get
            {
                return _stateBits;
            }
            set
            {
                _stateBits = value;
            }
        }
        public DateTime c_U7V
        {
            get
            {
                return _creationTime;
            }
            set
            {
                _creationTime = value;
            }
        }
        public DateTime c_V7V
        {
            get
            {
                return _modifiedTime;
            }
            set
            {
                _modifiedTime = value;
            }
        }
        public int c_W7V
        {
            get
            {
                return _startSector;
            }
            set
            {
                _startSector = value;
            }
        }
        public uint c_RYL
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }
        public int c_UZJ
        {
            get
            {
                return _sizeHigh;
            }
            set
            {
            }
        }
        /// <summary>
        /// Index of the entry in the directory list, set by the constructors and by
        /// CompoundFileDirectory.c_JEC when it reuses a slot.
        /// </summary>
        public int c_P7V
        {
            get
            {
                return _id;
            }
            internal set
            {
                _id = value;
            }
        }

        public int c_M9V = -1;
        public int c_Y9V = -1;

        /// <summary>
        /// Both timestamps are set to the local current time, although c_FOB writes zero for them.
        /// </summary>
        public DirectoryEntry(string name, EntryType type, int id)
        {
            _name = name;
            _type = type;
            _id = id;
            _modifiedTime = _creationTime = DateTime.Now;
        }

        /// <summary>
        /// Layout from offset: name at 0, name byte length at 64, type 66, color 67, left 68, right
        /// 72, child 76, class id 80, state bits 96, creation time 100, modified time 108, start
        /// sector 116, size 120, high size 124, and 128 bytes in all.
        /// </summary>
        public DirectoryEntry(byte[] data, int offset, int id)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (offset < 0 || offset >= data.Length)
                throw new ArgumentOutOfRangeException("offset");
            _id = id;

            // The stored length counts bytes including the terminating NUL. A 10-byte field
            // decodes to five chars, and dropping the trailing NUL leaves a four-char name.
            int nameSize = BitConverter.ToUInt16(data, offset + NameLengthOffset);
            _name = Encoding.Unicode.GetString(data, offset, nameSize);
            nameSize = _name.Length;
            if (nameSize > 0 && _name[nameSize - 1] == 0)
                _name = _name.Substring(0, nameSize - 1);
            // Skips the 64-byte name area and the 2-byte length field to reach the type byte.
            offset += 66;

            _type = (EntryType)data[offset];
            offset++;

            _color = data[offset];
            offset++;

            _leftSiblingId = BitConverter.ToInt32(data, offset);
            offset += 4;

            _rightSiblingId = BitConverter.ToInt32(data, offset);
            offset += 4;

            _childId = BitConverter.ToInt32(data, offset);
            offset += 4;

            var guidByteArr = new byte[16];
            Buffer.BlockCopy(data, offset, guidByteArr, 0, 16);
            _classId = new Guid(guidByteArr);
            offset += 16;

            _stateBits = BitConverter.ToInt32(data, offset);
            offset += 4;

            // DateTime.FromFileTime returns local time and throws ArgumentOutOfRangeException for
            // negative values.
            var ticks = BitConverter.ToInt64(data, offset);
            _creationTime = DateTime.FromFileTime(ticks);
            offset += 8;

            ticks = BitConverter.ToInt64(data, offset);
            _modifiedTime = DateTime.FromFileTime(ticks);
            offset += 8;

            _startSector = BitConverter.ToInt32(data, offset);
            offset += 4;

            _size = BitConverter.ToUInt32(data, offset);
            offset += 4;

            _sizeHigh = BitConverter.ToInt32(data, offset);
            offset += 4;
        }


        /// <summary>
        /// Expects the stream to be positioned at the record's start.
        /// </summary>
        public void c_FOB(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            var position = stream.Position;
            // Type-A records are written with all three links reset to -1, and the fields are
            // changed in memory as well.
            if (_type == EntryType.A)
            {
                _leftSiblingId = _rightSiblingId = _childId = -1;
            }

            // Writes the name as UTF-16 plus a two-byte NUL, then jumps to offset 64. Bytes
            // between the terminator and offset 64 are not written here and keep whatever the
            // stream already holds.
            var nameBytes = Encoding.Unicode.GetBytes(_name);
            //name 64bytes
            stream.Write(nameBytes, 0, nameBytes.Length);
            stream.WriteByte(0);
            stream.WriteByte(0);
            stream.Position = position + NameLengthOffset;

            // The length counts the terminator: a four-char name takes 8 bytes and is stored as
            // 10.
            nameBytes = BitConverter.GetBytes((ushort)(nameBytes.Length + 2));
            stream.Write(nameBytes, 0, 2);

            stream.WriteByte((byte)_type);
            stream.WriteByte(_color);

            nameBytes = BitConverter.GetBytes(_leftSiblingId);
            stream.Write(nameBytes, 0, 4);

            nameBytes = BitConverter.GetBytes(_rightSiblingId);
            stream.Write(nameBytes, 0, 4);

            nameBytes = BitConverter.GetBytes(_childId);
            stream.Write(nameBytes, 0, 4);

            // A type-F record with an empty class id gets this fixed id, which is also kept in the
            // field.
            if (c_RJA == EntryType.F && _classId.CompareTo(Guid.Empty) == 0)
            {
                _classId = new Guid("00020820-0000-0000-c000-000000000046");
            }
            nameBytes = _classId.ToByteArray();
            stream.Write(nameBytes, 0, nameBytes.Length);

            nameBytes = BitConverter.GetBytes(_stateBits);
            stream.Write(nameBytes, 0, 4);

            // Both timestamps are written as zero, whatever c_U7V and c_V7V hold.
            long ticks = 0L;
            nameBytes = BitConverter.GetBytes(ticks);
            stream.Write(nameBytes, 0, nameBytes.Length);

            ticks = 0L;
            nameBytes = BitConverter.GetBytes(ticks);
            stream.Write(nameBytes, 0, nameBytes.Length);

            nameBytes = BitConverter.GetBytes(_startSector);
            stream.Write(nameBytes, 0, 4);

            nameBytes = BitConverter.GetBytes(_size);
            stream.Write(nameBytes, 0, 4);

            // This last field ends at offset 128, so the next record can be written right after
            // it.
            nameBytes = BitConverter.GetBytes(_sizeHigh);
            stream.Write(nameBytes, 0, 4);
        }
    }
}
