using System.Collections;
using System.IO;

namespace ComponentPro.Zip
{
// <summary>
    // This class handles the actual individual Extra Data field entries.
    // </summary>
    [System.Reflection.DefaultMember("Item")]
    internal class c_y : System.ICloneable
    {
        /// <summary>
        /// Set whenever a field with tag 1 is added, and cleared by c_61854da3.
        /// </summary>
        private c_ew zip64ExtraField;

        // <summary>
        // Create a blank instance.
        // </summary>
        public c_y()
        {
        }

        // <summary>
        // Get the number of ExtraData fields in the collection
        // </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int get_Count()
        {
            return fields.Count;
        }

        // <summary>
        // Get the length of the extra data fields.
        // </summary>
        public ushort c_9fc261a7(c_w format)
        {
            // The sum is kept in 16 bits, like the header's extra-field length, so a total over
            // 65535 wraps.
            ushort num = 0;
            for (int i = 0; i < get_Count(); i++)
            {
                num += (ushort)get_Item(i).c_98c7be4e(format);
            }
            return num;
        }

        // <summary>
        // Add all ExtraData fields to a stream of bytes.
        // </summary>
        // <param name="offset">Number of bytes to skip forward in the target stream before
        /// the fields are written.</param>
        public void c_a24a0127(Stream ms, long offset, c_w format)
        {
            // The offset is relative to the current position, not the start of the stream.
            if (offset != 0L)
            {
                ms.Seek(offset, SeekOrigin.Current);
            }
            // Non-seekable streams get position 0, which c_ew takes as "do not seek".
            for (int i = 0; i < fields.Count; i++)
            {
                ((c_x)fields[i]).c_a24a0127(ms, ms.CanSeek ? ms.Position : 0, format);
            }
        }

        // <summary>
        // Get the ExtraData fields in a stream of bytes.
        // </summary>
        // <returns>Full array.</returns>
        public byte[] c_fefe03ab(c_w format)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Each field is handed the buffer's current end, so the fields come out back to back
            // in list order.
            for (int i = 0; i < fields.Count; i++)
            {
                ((c_x)fields[i]).c_a24a0127(memoryStream, memoryStream.Position, format);
            }
            return memoryStream.ToArray();
        }

        // <summary>
        // Indexer property for ExtraData Field entries.
        // </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public c_x get_Item(int index)
        {
            return (c_x)fields[index];
        }

        // <summary>
        // Find an extra data field by its header Id.
        // </summary>
        // <param name="headerID">The Id for this header.</param>
        // <returns>The extra data field or null if not found</returns>
        public c_x c_13e2749f(ushort headerID)
        {
            // Returns the first match. c_3f485ba6 keeps at most one field per tag.
            for (int i = 0; i < get_Count(); i++)
            {
                if (get_Item(i).c_95744c83() == headerID)
                {
                    return get_Item(i);
                }
            }
            return null;
        }

        // <summary>
        // Add a new extra data field to the list.
        /// This method will over-write an existing extra data field that has the same tag Id.
        // </summary>
        public void c_3f485ba6(c_x field, c_et entry)
        {
            // The cast throws InvalidCastException if a tag-1 field is not a c_ew. Adding one
            // marks the entry as huge unless entry is null, as it is in Clone.
            if (field.c_95744c83() == 1)
            {
                zip64ExtraField = (c_ew)field;
                if (entry != null)
                {
                    entry.set_IsHugeFile(true);
                }
            }
            // A tag-21838 field replaces the entry's name with one built from the field's file
            // name.
            if (field.c_95744c83() == 21838 && entry != null)
            {
                entry.set_Name(c_g.c_d5adc0d6(((c_ev)field).get_FileName(), entry.c_9fc6161()));
            }
            // Any field with the same tag is removed before the append, so a replaced field moves
            // to the end of the list.
            if (c_13e2749f(field.c_95744c83()) != null)
            {
                c_5232f272(field.c_95744c83());
            }
            fields.Add(field);
        }

        // <summary>
        // Remove an extra data field object from the list.
        // </summary>
        public void c_547ab65f(c_x collectedExtraDataFieldObject)
        {
            fields.Remove(collectedExtraDataFieldObject);
        }

        // <summary>
        // Removes an extra data field object associated with an Id.
        // </summary>
        public void c_5232f272(ushort headerID)
        {
            c_547ab65f(c_13e2749f(headerID));
        }

        // <summary>
        // Return array of all the ExtraData fields in the list.
        // </summary>
        public c_x[] c_d6573eaf()
        {
            return (c_x[])fields.ToArray(typeof(c_x));
        }

        // <summary>
        // Return the Zip64 field.
        // </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public c_ew get_Zip64ExtraField()
        {
            return zip64ExtraField;
        }

        // <summary>
        // Clone this object, copy all the ExtraData fields into a new instance of this class.
        // </summary>
        public object Clone()
        {
            // Clones go through c_3f485ba6 with a null entry. The copy's zip64ExtraField therefore
            // points at the cloned field, and no entry is touched.
            c_y zipExtraData = new c_y();
            for (int i = 0; i < fields.Count; i++)
            {
                c_x data = (c_x)fields[i];
                zipExtraData.c_3f485ba6((c_x)data.Clone(), null);
            }
            return zipExtraData;
        }

        // <summary>
        // Clear all extra data fields.
        // </summary>
        public void c_61854da3()
        {
            fields.Clear();
            zip64ExtraField = null;
        }

        // <summary>
        // Create extra data entries from a stream of bytes, consuming the given length.
        // </summary>
        public static c_y c_8bbdfe68(Stream ms, ushort length, c_et entry)
        {
            c_y zipExtraData = new c_y();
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
                            c_ev nameField = c_ev.c_8bbdfe68(ms, entry);
                            zipExtraData.c_3f485ba6(nameField, entry);
                            // remaining drops by what the parser actually consumed, measured from
                            // the tag, not by the declared size.
                            remaining -= ms.Position - position;
                            continue;
                        }
                    case 1:
                        {
                            c_ew zip64Field = c_ew.c_8bbdfe68(ms, entry);
                            zipExtraData.c_3f485ba6(zip64Field, entry);
                            remaining -= ms.Position - position;
                            continue;
                        }
                    case 39169:
                        {
                            c_ex aesField = c_ex.c_8bbdfe68(ms, entry);
                            zipExtraData.c_3f485ba6(aesField, entry);
                            remaining -= ms.Position - position;
                            continue;
                        }
                    case 10:
                        {
                            c_ey ntfsField = c_ey.c_8bbdfe68(ms, entry);
                            zipExtraData.c_3f485ba6(ntfsField, entry);
                            remaining -= ms.Position - position;
                            continue;
                        }
                }
                // Tags without a case above go to the generic c_x parser.
                zipExtraData.c_3f485ba6(c_x.c_8bbdfe68(headerTag, ms, entry), entry);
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
        public void c_13cadfee(Stream stream, ushort length, c_et entry)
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
                c_x existing = c_13e2749f(headerId);
                // A tag already in the list is not parsed again; only its recorded total size is
                // compared with the one on disk.
                if (existing != null)
                {
                    ushort size = binaryReader.ReadUInt16();
                    // Totals include the 4-byte tag and size header, so a data size of 16 gives
                    // 20.
                    if (existing.c_98c7be4e(c_w.a) != size + 4)
                    {
                        existing.c_9d8ae2fc(size + 4);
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
                                c_ev nameField = c_ev.c_8bbdfe68(stream, entry);
                                c_3f485ba6(nameField, entry);
                                break;
                            }
                        case 1:
                            {
                                c_ew zip64Field = c_ew.c_8bbdfe68(stream, entry);
                                c_3f485ba6(zip64Field, entry);
                                break;
                            }
                        case 39169:
                            {
                                c_ex aesField = c_ex.c_8bbdfe68(stream, entry);
                                c_3f485ba6(aesField, entry);
                                break;
                            }
                        default:
                            c_3f485ba6(c_x.c_8bbdfe68(headerId, stream, entry), entry);
                            break;
                    }
                }
                remaining -= stream.Position - position;
            }
            // Only when the block is consumed exactly are fields whose tag did not appear in it
            // passed 0 through c_9d8ae2fc. Any other remainder, including an overrun, hands the
            // declared length to the entry instead.
            if (remaining == 0L)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    c_x field = (c_x)fields[i];
                    if (!readIds.Contains(field.c_95744c83()))
                    {
                        field.c_9d8ae2fc(0);
                    }
                }
                return;
            }
            entry.c_30040213(length);
        }

        private readonly ArrayList fields = new ArrayList();
    }
}
