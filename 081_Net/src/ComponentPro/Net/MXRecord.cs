/*
 * Parses an MX resource record into a preference and an exchange name. After
 * RecordHelper.ReadHeader consumes the header and copies the data, the constructor rewinds index
 * and count to the data start. It reads the preference through a BinaryReader over the buffer and
 * advances the cursor by hand. It then decodes the name with c_d.c_18883f95 and restores the saved
 * cursor.
 */
namespace ComponentPro.Net
{
    using System;
    using System.IO;

    public class MXRecord : IDnsResourceRecord
    {
        private readonly string exchangeName;
        private readonly int preference;
        private readonly DnsQueryClass recordClass;
        private readonly byte[] rawData;
        private readonly string name;
        private readonly int ttl;
        private readonly DnsRecordType type;

        internal MXRecord(byte[] buffer, ref int index, ref int count)
        {
            RecordHelper.ReadHeader(buffer, ref index, ref count, ref this.name, ref this.type, ref this.recordClass, ref this.ttl, ref this.rawData);
            int num = index;
            int num2 = count;
            index -= this.rawData.Length;
            count += this.rawData.Length;
            // The reader spans count bytes from index. Reading from it does not move index or
            // count, which is why the manual step follows.
            using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer, index, count)))
            {
                this.preference = c_c.c_41265abd(reader);
                // The preference occupies two bytes. With data at index 60, the name is decoded
                // from 62 and count shrinks by 2.
                index += 2;
                count -= 2;
                this.exchangeName = c_d.c_18883f95(buffer, ref index, ref count);
            }
            // Restoring the saved values leaves the caller's cursor just past the record, whatever
            // the name decoder consumed.
            count = num2;
            index = num;
        }

        public DnsQueryClass Class
        {
            get
            {
                return this.recordClass;
            }
        }

        public byte[] RawData
        {
            get
            {
                return this.rawData;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public int TTL
        {
            get
            {
                return this.ttl;
            }
        }

        public DnsRecordType Type
        {
            get
            {
                return this.type;
            }
        }

        public string ExchangeName
        {
            get
            {
                return this.exchangeName;
            }
        }

        public int Preference
        {
            get
            {
                return this.preference;
            }
        }

        public override string ToString()
        {
            return string.Format(null, "MX record: {0}, ExchangeName: {1}, Preference: {2}", RecordHelper.FormatBase(this), this.exchangeName, this.preference);
        }
    }
}
