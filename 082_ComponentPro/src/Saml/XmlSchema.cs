/*
 * Gathers the XML Schema names used when reading and writing typed SAML values: the "xs" and "xsi"
 * prefixes, their namespace URIs and the built-in type names. The two helper methods convert
 * between a bare type name and its "xs:"-qualified form, so callers can build an xsi:type value
 * with PrefixLocalName and strip it back with RemovePrexix.
 */
using System;

namespace ComponentPro.Saml
{
    //holds all xml elements and their values of the xml schema
    internal static class XmlSchema
    {
        /// <summary>
        /// Prefixes conventionally bound to the two namespaces in Namespaces; PrefixLocalName and
        /// RemovePrexix rely on the XmlSchema prefix here.
        /// </summary>
        public static class Prefixes
        {
            public const string XmlSchema = "xs";

            public const string XmlSchemaInstance = "xsi";
        }

        /// <summary>
        /// Namespace URIs matched against the prefixes above; the pairing is by name, so both
        /// classes must be changed together.
        /// </summary>
        public static class Namespaces
        {
            public const string XmlSchema = "http://www.w3.org/2001/XMLSchema";

            public const string XmlSchemaInstance = "http://www.w3.org/2001/XMLSchema-instance";
        }

        /// <summary>
        /// Local names of the built-in datatypes, without any prefix; combine them with
        /// PrefixLocalName when a qualified name is needed.
        /// </summary>
        public static class Types
        {
            // from http://www.w3.org/TR/xmlschema-2/
            public const string String = "string";
            public const string NormalizedString = "normalizedString";
            public const string Token = "token";
            public const string Base64Binary = "base64Binary";
            public const string HexBinary = "hexBinary";
            public const string Integer = "integer";
            public const string PositiveInteger = "positiveInteger";
            public const string NegativeInteger = "negativeInteger";
            public const string NonNegativeInteger = "nonNegativeInteger";
            public const string NonPositiveInteger = "nonPositiveInteger";
            public const string Long = "long";
            public const string UnsignedLong = "unsignedLong";
            public const string Int = "int";
            public const string UnsignedInt = "unsignedInt";
            public const string Short = "short";
            public const string UnsignedShort = "unsignedShort";
            public const string Byte = "byte";
            public const string UnsignedByte = "unsignedByte";
            public const string Decimal = "decimal";
            public const string Float = "float";
            public const string Double = "double";
            public const string Boolean = "boolean";
            public const string Duration = "duration";
            public const string DateTime = "dateTime";
            public const string Date = "date";
            public const string Time = "time";
            public const string GYear = "gYear";
            public const string GYearMonth = "gYearMonth";
            public const string GMonth = "gMonth";
            public const string GMonthDay = "gMonthDay";
            public const string GDay = "gDay";
            public const string Name = "Name";
            public const string QName = "QName";
            public const string NCName = "NCName";
            public const string AnyURI = "anyURI";
            public const string Language = "language";
            public const string ID = "ID";
            public const string IDRef = "IDREF";
            public const string IDRefs = "IDREFS";
            public const string Entity = "ENTITY";
            public const string Entities = "ENTITIES";
            public const string Notation = "NOTATION";
            public const string NMToken = "NMTOKEN";
            public const string NMTokens = "NMTOKENS";
        }

        //prefixes the specific local name with the xml schema prefix
        public static string PrefixLocalName(string localName)
        {
            // For example, "dateTime" becomes "xs:dateTime"; the prefix is always the schema
            // prefix, never the instance prefix.
            return String.Format("{0}:{1}", Prefixes.XmlSchema, localName);
        }

        //removes the xml schema prefix from the start of the specific local name
        public static string RemovePrexix(string originalLocalName)
        {
            // The ordinal check makes "xs:int" become "int", while "xsi:type" and "XS:int" pass
            // through unchanged; the Substring length of 3 matches the length of "xs:", so it must
            // change if the prefix does; a null argument throws NullReferenceException.
            if (!originalLocalName.StartsWith(Prefixes.XmlSchema + ":", StringComparison.Ordinal))
                return originalLocalName;
            else
                return originalLocalName.Substring(3);
        }
    }
}
