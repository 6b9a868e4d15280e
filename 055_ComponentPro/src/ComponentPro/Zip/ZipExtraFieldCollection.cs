using System.Collections;
using System.IO;

using ComponentPro.Compression;

namespace ComponentPro.Zip
{
// <summary>
    // This class handles the actual individual Extra Data field entries.
    // </summary>
    internal class ZipExtraFieldCollection : System.ICloneable
    {
        /// <summary>
        /// Set whenever a field with tag 1 is added, and cleared by Clear.
        /// </summary>
        private CompressorExtraFieldZip64 zip64ExtraField;

        // <summary>
        // Create a blank instance.
        // </summary>
        public ZipExtraFieldCollection()
        {
        }

        // <summary>
        // Get the number of ExtraData fields in the collection
        // </summary>
        public int Count
        {
            get {
            return fields.Count;
        }
        }

        // <summary>
        // Get the length of the extra data fields.
        // </summary>
        public ushort GetTotalSize(ExtraFieldLocation format)
        {
            // The sum is kept in 16 bits, like the header's extra-field length, so a total over
            // 65535 wraps.
            ushort num = 0;
            for (int i = 0; i < Count; i++)
            {
                num += (ushort)this[i].Length(format);
            }
            return num;
        }

        // <summary>
        // Add all ExtraData fields to a stream of bytes.
        // </summary>
        // <param name="offset">Number of bytes to skip forward in the target stream before
        /// the fields are written.</param>
        public void Write(Stream ms, long offset, ExtraFieldLocation format)
        {
            // The offset is relative to the current position, not the start of the stream.
            if (offset != 0L)
            {
                ms.Seek(offset, SeekOrigin.Current);
            }
            // Non-seekable streams get position 0, which CompressorExtraFieldZip64 takes as "do not seek".
            for (int i = 0; i < fields.Count; i++)
            {
                ((ExtraField)fields[i]).Write(ms, ms.CanSeek ? ms.Position : 0, format);
            }
        }

        // <summary>
        // Get the ExtraData fields in a stream of bytes.
        // </summary>
        // <returns>Full array.</returns>
        public byte[] GetBytes(ExtraFieldLocation format)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Each field is handed the buffer's current end, so the fields come out back to back
            // in list order.
            for (int i = 0; i < fields.Count; i++)
            {
                ((ExtraField)fields[i]).Write(memoryStream, memoryStream.Position, format);
            }
            return memoryStream.ToArray();
        }

        // <summary>
        // Indexer property for ExtraData Field entries.
        // </summary>
        public ExtraField this[int index]
        {
            get { return (ExtraField)fields[index]; }
        }

        // <summary>
        // Find an extra data field by its header Id.
        // </summary>
        // <param name="headerID">The Id for this header.</param>
        // <returns>The extra data field or null if not found</returns>
        public ExtraField GetExtraField(ushort headerID)
        {
            // Returns the first match. AddExtraField keeps at most one field per tag.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Signature() == headerID)
                {
                    return this[i];
                }
            }
            return null;
        }

        // <summary>
        // Add a new extra data field to the list.
        /// This method will over-write an existing extra data field that has the same tag Id.
        // </summary>
        public void AddExtraField(ExtraField field, ZipEntry entry)
        {
            // The cast throws InvalidCastException if a tag-1 field is not a CompressorExtraFieldZip64. Adding one
            // marks the entry as huge unless entry is null, as it is in Clone.
            if (field.Signature() == 1)
            {
                zip64ExtraField = (CompressorExtraFieldZip64)field;
                if (entry != null)
                {
                    entry.IsHugeFile = true;
                }
            }
            // A tag-21838 field replaces the entry's name with one built from the field's file
            // name.
            if (field.Signature() == 21838 && entry != null)
            {
                entry.Name = ArchiveArgumentHelper.NormalizeArchivePath(((ZipExtraFieldUnicodePath)field).FileName, entry.IsDirectory());
            }
            // Any field with the same tag is removed before the append, so a replaced field moves
            // to the end of the list.
            if (GetExtraField(field.Signature()) != null)
            {
                RemoveExtraFieldById(field.Signature());
            }
            fields.Add(field);
        }

        // <summary>
        // Remove an extra data field object from the list.
        // </summary>
        public void RemoveExtraField(ExtraField collectedExtraDataFieldObject)
        {
            fields.Remove(collectedExtraDataFieldObject);
        }

        // <summary>
        // Removes an extra data field object associated with an Id.
        // </summary>
        public void RemoveExtraFieldById(ushort headerID)
        {
            RemoveExtraField(GetExtraField(headerID));
        }

        // <summary>
        // Return array of all the ExtraData fields in the list.
        // </summary>
        public ExtraField[] ToArray()
        {
            return (ExtraField[])fields.ToArray(typeof(ExtraField));
        }

        // <summary>
        // Return the Zip64 field.
        // </summary>
        public CompressorExtraFieldZip64 Zip64ExtraField
        {
            get {
            return zip64ExtraField;
        }
        }

        // <summary>
        // Clone this object, copy all the ExtraData fields into a new instance of this class.
        // </summary>
        public object Clone()
        {
            // Clones go through AddExtraField with a null entry. The copy's zip64ExtraField therefore
            // points at the cloned field, and no entry is touched.
            ZipExtraFieldCollection zipExtraData = new ZipExtraFieldCollection();
            for (int i = 0; i < fields.Count; i++)
            {
                ExtraField data = (ExtraField)fields[i];
                zipExtraData.AddExtraField((ExtraField)data.Clone(), null);
            }
            return zipExtraData;
        }

        // <summary>
        // Clear all extra data fields.
        // </summary>
        public void Clear()
        {
            fields.Clear();
            zip64ExtraField = null;
        }

        // <summary>
        // Create extra data entries from a stream of bytes, consuming the given length.
        // </summary>
        public static ZipExtraFieldCollection Create(Stream ms, ushort length, ZipEntry entry)
        {
            ZipExtraFieldCollection zipExtraData = new ZipExtraFieldCollection();
            long remaining = length;
            // Every field starts with a 2-byte tag and a 2-byte size, so 3 or fewer bytes cannot
            // hold another field. Those bytes are skipped after the loop.
            while (remaining > 3L)
            {
                long position = ms.Position;
                byte[] tagBytes = new byte[2];
                ms.Read(tagBytes, 0, 2);
                ushort headerTag = System.BitConverter.ToUInt16(tagBytes, 0);
                switch (headerTag)
                {
                    case 21838:
                        {
                            ZipExtraFieldUnicodePath nameField = ZipExtraFieldUnicodePath.Deserialize(ms, entry);
                            zipExtraData.AddExtraField(nameField, entry);
                            // remaining drops by what the parser actually consumed, measured from
                            // the tag, not by the declared size.
                            remaining -= ms.Position - position;
                            continue;
                        }
                    case 1:
                        {
                            CompressorExtraFieldZip64 zip64Field = CompressorExtraFieldZip64.Deserialize(ms, entry);
                            zipExtraData.AddExtraField(zip64Field, entry);
                            remaining -= ms.Position - position;
                            continue;
                        }
                    case 39169:
                        {
                            ZipExtraFieldAes aesField = ZipExtraFieldAes.Deserialize(ms, entry);
                            zipExtraData.AddExtraField(aesField, entry);
                            remaining -= ms.Position - position;
                            continue;
                        }
                    case 10:
                        {
                            CompressorExtraFieldNTFSTimes ntfsField = CompressorExtraFieldNTFSTimes.Deserialize(ms, entry);
                            zipExtraData.AddExtraField(ntfsField, entry);
                            remaining -= ms.Position - position;
                            continue;
                        }
                }
                // Tags without a case above go to the generic ExtraField parser.
                zipExtraData.AddExtraField(ExtraField.Deserialize(headerTag, ms, entry), entry);
                remaining -= ms.Position - position;
            }
            if (remaining > 0L)
            {
                // Example: length 22 holding one 20-byte field leaves 2 bytes. They are skipped
                // here so the stream ends just past the block.
                ms.Seek(remaining, SeekOrigin.Current);
            }
            return zipExtraData;
        }

        // <summary>
        // Read extra data fields from a stream and merge them into this list.
        // </summary>
        public void ReadLocalHeaderExtraFields(Stream stream, ushort length, ZipEntry entry)
        {
            long remaining = length;
            BinaryReader binaryReader = new BinaryReader(stream);
            // readIds holds boxed ushort values. ArrayList.Contains uses Equals, which matches
            // only another boxed ushort.
            ArrayList readIds = new ArrayList();
            while (remaining > 3L)
            {
                long position = stream.Position;
                ushort headerId = binaryReader.ReadUInt16();
                readIds.Add(headerId);
                ExtraField existing = GetExtraField(headerId);
                // A tag already in the list is not parsed again; only its recorded total size is
                // compared with the one on disk.
                if (existing != null)
                {
                    ushort size = binaryReader.ReadUInt16();
                    // Totals include the 4-byte tag and size header, so a data size of 16 gives
                    // 20.
                    if (existing.Length(ExtraFieldLocation.LocalHeader) != size + 4)
                    {
                        existing.SetSize(size + 4);
                    }
                    stream.Seek(size, SeekOrigin.Current);
                }
                else
                {
                    // Tag 10 has no case here and goes to the generic parser.
                    switch (headerId)
                    {
                        case 21838:
                            {
                                ZipExtraFieldUnicodePath nameField = ZipExtraFieldUnicodePath.Deserialize(stream, entry);
                                AddExtraField(nameField, entry);
                                break;
                            }
                        case 1:
                            {
                                CompressorExtraFieldZip64 zip64Field = CompressorExtraFieldZip64.Deserialize(stream, entry);
                                AddExtraField(zip64Field, entry);
                                break;
                            }
                        case 39169:
                            {
                                ZipExtraFieldAes aesField = ZipExtraFieldAes.Deserialize(stream, entry);
                                AddExtraField(aesField, entry);
                                break;
                            }
                        default:
                            AddExtraField(ExtraField.Deserialize(headerId, stream, entry), entry);
                            break;
                    }
                }
                remaining -= stream.Position - position;
            }
            // Only when the block is consumed exactly are fields whose tag did not appear in it
            // passed 0 through SetSize. Any other remainder, including an overrun, hands the
            // declared length to the entry instead.
            if (remaining == 0L)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    ExtraField field = (ExtraField)fields[i];
                    if (!readIds.Contains(field.Signature()))
                    {
                        field.SetSize(0);
                    }
                }
                return;
            }
            entry.SetLocalHeaderExtraFieldsLengthBeforeCorruption(length);
        }

        private readonly ArrayList fields = new ArrayList();
    }
}
