/*
 * Names the XML Schema built-in simple types by their unprefixed local names and converts between
 * those names and their "xs"-prefixed form. ToQualifiedSimpleType adds the prefix for use in XML
 * instances, and ToSimpleType removes it.
 */
namespace ComponentPro.Saml2
{
    public static class XmlSimpleType
    {
        /// <summary>
        /// The values are bare local names such as "integer". Pass them through
        /// ToQualifiedSimpleType before writing them where a prefixed type name is expected.
        /// </summary>
        public const string
            String = "string",
            NormalizedString = "normalizedString",
            Token = "token",
            Base64Binary = "base64Binary",
            HexBinary = "hexBinary",
            Integer = "integer",
            PositiveInteger = "positiveInteger",
            NegativeInteger = "negativeInteger",
            NonNegativeInteger = "nonNegativeInteger",
            NonPostiveInteger = "nonPositiveInteger",
            Long = "long",
            UnsignedLong = "unsignedLong",
            Int = "int",
            UnsignedInt = "unsignedInt",
            Short = "short",
            UnsignedShort = "unsignedShort",
            Byte = "byte",
            UnsignedByte = "unsignedByte",
            Decimal = "decimal",
            Float = "float",
            Double = "double",
            Boolean = "boolean",
            Duration = "duration",
            DateTime = "dateTime",
            Date = "date",
            Time = "time",
            GregorianYear = "gYear",
            GregorianYearMonth = "gYearMonth",
            GregorianMonth = "gMonth",
            GregorianMonthDay = "gMonthDay",
            GregorianDay = "gDay",
            Name = "Name",
            QualifiedName = "QName",

            NCName = "NCName",
            AnyURI = "anyURI",
            Language = "language",
            ID = "ID",
            IDREF = "IDREF",
            IDREFS = "IDREFS",
            ENTITY = "ENTITY",
            ENTITIES = "ENTITIES",
            NOTATION = "NOTATION",
            NMTOKEN = "NMTOKEN",
            NMTOKENS = "NMTOKENS";

        /*
		  This class represents the as defined by the XML Schema 1.0 specification
		  (http://www.w3.org/TR/xmlschema-2/). It is used when defining elements
		  in XSD documents. In the XML instances, we need to qualify them with some
		  namespace prefix.
		 */

        public static string ToQualifiedSimpleType(string simpleType)
        {
            // The prefix is always added without checking the input. For example, Integer gives
            // "xs:integer", but "xs:int" would become "xs:xs:int".
            return string.Format("{0}:{1}", "xs", simpleType);
        }

        public static string ToSimpleType(string qualifiedSimpleType)
        {
            // Only the exact "xs:" prefix is removed. Names with another prefix, such as
            // "xsd:int", and names with no prefix come back unchanged, and a null argument throws.
            if (!qualifiedSimpleType.StartsWith("xs:"))
                return qualifiedSimpleType;

            // For example, "xs:dateTime" becomes "dateTime", so this reverses
            // ToQualifiedSimpleType.
            return qualifiedSimpleType.Substring("xs:".Length);
        }
    }
}
