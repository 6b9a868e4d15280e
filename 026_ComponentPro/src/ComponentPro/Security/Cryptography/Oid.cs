using System;

namespace ComponentPro.Security.Cryptography
{
    /// <summary>Represents an object ID. <br/>
    /// OID is usually a dotted number string, e.g. sha256WithRSAEncryption is 1.2.840.113549.1.1.11 <br/>
    /// </summary>
    internal sealed class ObjectIdentifier
    {
        private string m_value;
        private string m_friendlyName;

        /// <summary>
        /// This constructor leaves both fields null, so Value and ToString return null rather than
        /// an empty string.
        /// </summary>
        internal ObjectIdentifier() { }

        /// <summary>Constructs an object with reference to another Oid obj</summary>
        /// <param name="oid">Other Oid obj</param>
        public ObjectIdentifier(ObjectIdentifier oid)
        {
            if (oid == null)
                throw new ArgumentNullException("oid");

            // The fields are copied without validating them again.
            m_value = oid.m_value;
            m_friendlyName = oid.m_friendlyName;
        }

        /// <summary>Constructs an object with dotted number string</summary>
        /// <param name="oid">OID dotted number string</param>
        public ObjectIdentifier(string oid)
            : this(oid, null)
        {
        }

        /// <summary>Implicitly constructs Oid object</summary>
        /// <param name="oid">OID dotted number string</param>
        /// <returns>Returns Oid object</returns>
        public static implicit operator ObjectIdentifier(string oid)
        {
            // The string constructor maps null to an empty OID, but this conversion rejects null.
            if (oid == null)
                throw new ArgumentNullException("oid");
            return new ObjectIdentifier(oid);
        }

        /// <summary>Creates an object with DER encoded object ID.</summary> 
        /// <param name="der">DER encoded object ID</param> 
        /// <returns>Returns Oid object using DER encoded ID.</returns> 
        public static ObjectIdentifier FromDer(byte[] der)
        {
            return Asn1Oid.Decode(der).Value;
        }

        internal ObjectIdentifier(string oid, string friendlyName)
        {
            // A null or empty string skips validation and yields an OID whose value and friendly
            // name are both empty strings, never null.
            if (oid == null || oid.Length == 0)
            {
                m_value = "";
                m_friendlyName = "";
            }
            else
            {
                Validate(oid);
                SetValue(oid, friendlyName);
            }
        }

        /// <summary>
        /// No validation happens here; callers pass an already checked string.
        /// </summary>
        internal void SetValue(string oid, string friendlyName)
        {
            m_value = oid;
            // The lookup returns the OID itself, so a missing friendly name becomes the dotted
            // string.
            if (friendlyName == null || friendlyName.Length == 0)
            {
                m_friendlyName = LookupFriendlyName(oid);
                if (m_friendlyName == null)
                {
                    m_friendlyName = oid;
                }
            }
            else
                m_friendlyName = friendlyName;
        }

        /// <summary>Gets the OID dotted number string.</summary>
        public string Value
        {
            get { return m_value; }
        }

        /// <summary>Converts the object ID to DER encoding</summary>
        public byte[] ToDer()
        {
            return ToDer(false);
        }

        /// <summary>Converts the object ID to DER encoding</summary>
        public byte[] ToDer(bool encapsulated)
        {
            if (!encapsulated)
                return Asn1Oid.GetContentOctets(m_value);

            return Asn1Writer.Encode(new Asn1Oid(this));
        }

        /// <summary>
        /// Validation works by encoding the string and discarding the bytes, so the constructor
        /// relies on that call to reject a string not in dotted number form.
        /// </summary>
        private static void Validate(string oid)
        {
            // verify the oid is in dotted number format
            Asn1Oid.GetContentOctets(oid);
        }

        /// <summary>Returns a string representation of the current object</summary>
        /// <returns>String representation of the object</returns>
        public override string ToString()
        {
            return m_value;
        }

        private static string LookupFriendlyName(string oid)
        {
            return oid;
        }
    }
}
