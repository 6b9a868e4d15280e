namespace ComponentPro.Saml2
{
    /// <summary>
    /// References XSD schema simple types.
    /// </summary>
    public static class XmlSimpleType
    {
        /// <summary>
        /// String simple type.
        /// </summary>
        public const string String = "string";

        /// <summary>
        /// Normalized string simple type.
        /// </summary>
        public const string NormalizedString = "normalizedString";

        /// <summary>
        /// Token simple type.
        /// </summary>
        public const string Token = "token";

        /// <summary>
        /// Base64 binary data simple type.
        /// </summary>
        public const string Base64Binary = "base64Binary";

        /// <summary>
        /// Hex binary data simple type.
        /// </summary>
        public const string HexBinary = "hexBinary";

        /// <summary>
        /// Integer simple type.
        /// </summary>
        public const string Integer = "integer";

        /// <summary>
        /// Positive integer simple type.
        /// </summary>
        public const string PositiveInteger = "positiveInteger";

        /// <summary>
        /// Negative integer simple type.
        /// </summary>
        public const string NegativeInteger = "negativeInteger";

        /// <summary>
        /// Non-negative integer simple type.
        /// </summary>
        public const string NonNegativeInteger = "nonNegativeInteger";

        /// <summary>
        /// Non-positive integer simple type.
        /// </summary>
        public const string NonPostiveInteger = "nonPositiveInteger";

        /// <summary>
        /// Long integer simple type.
        /// </summary>
        public const string Long = "long";

        /// <summary>
        /// Unsigned long integer simple type.
        /// </summary>
        public const string UnsignedLong = "unsignedLong";

        /// <summary>
        /// Integer simple type.
        /// </summary>
        public const string Int = "int";

        /// <summary>
        /// Unsigned integer simple type.
        /// </summary>
        public const string UnsignedInt = "unsignedInt";

        /// <summary>
        /// Short integer simple type.
        /// </summary>
        public const string Short = "short";

        /// <summary>
        /// Unsigned short integer simple type.
        /// </summary>
        public const string UnsignedShort = "unsignedShort";

        /// <summary>
        /// Byte simple type.
        /// </summary>
        public const string Byte = "byte";

        /// <summary>
        /// Unsigned byte simple type.
        /// </summary>
        public const string UnsignedByte = "unsignedByte";

        /// <summary>
        /// Decimal simple type.
        /// </summary>
        public const string Decimal = "decimal";

        /// <summary>
        /// Float simple type.
        /// </summary>
        public const string Float = "float";

        /// <summary>
        /// Double simple type.
        /// </summary>
        public const string Double = "double";

        /// <summary>
        /// Boolean simple type.
        /// </summary>
        public const string Boolean = "boolean";

        /// <summary>
        /// Duration value simple type.
        /// </summary>
        public const string Duration = "duration";

        /// <summary>
        /// Date and time value simple type.
        /// </summary>
        public const string DateTime = "dateTime";

        /// <summary>
        /// Date value simple type.
        /// </summary>
        public const string Date = "date";

        /// <summary>
        /// Time value simple type.
        /// </summary>
        public const string Time = "time";

        /// <summary>
        /// Gregorian calendar year simple type.
        /// </summary>
        public const string GregorianYear = "gYear";

        /// <summary>
        /// Gregorian month year simple type.
        /// </summary>
        public const string GregorianYearMonth = "gYearMonth";

        /// <summary>
        /// Gregorian month simple type.
        /// </summary>
        public const string GregorianMonth = "gMonth";

        /// <summary>
        /// Gregorian month day simple type.
        /// </summary>
        public const string GregorianMonthDay = "gMonthDay";

        /// <summary>
        /// Gregorian day simple type.
        /// </summary>
        public const string GregorianDay = "gDay";

        /// <summary>
        /// XML element or attribute name string simple type.
        /// </summary>
        public const string Name = "Name";

        /// <summary>
        /// Qualified XML element or attribute name simple type.
        /// </summary>
        public const string QualifiedName = "QName";

        /// <summary>
        /// XML element or attribute name string simple type.
        /// </summary>
        public const string NCName = "NCName";

        /// <summary>
        /// A string which matches a URI reference representing the absolute URI simple type.
        /// </summary>
        public const string AnyURI = "anyURI";

        /// <summary>
        /// Language identifier simple type.
        /// </summary>
        public const string Language = "language";

        ///<summary>
        /// An ID type must be unique within a SAML message. It is the basic element identifier simple type.
        /// </summary>
        public const string ID = "ID";

        ///<summary>
        /// A reference to an element of type ID within a SAML message simple type.
        /// </summary>
        public const string IDREF = "IDREF";

        /// <summary>
        /// List of space-delimited IDREF simple types.
        /// </summary>
        public const string IDREFS = "IDREFS";

        /// <summary>
        /// Entity simple type.
        /// </summary>
        public const string ENTITY = "ENTITY";

        /// <summary>
        /// Entities simple type.
        /// </summary>
        public const string ENTITIES = "ENTITIES";

        /// <summary>
        /// Notation simple type.
        /// </summary>
        public const string NOTATION = "NOTATION";

        /// <summary>
        /// Nmtoken simple type.
        /// </summary>
        public const string NMTOKEN = "NMTOKEN";

        /// <summary>
        /// List of space-delimited NMTOKEN simple types.
        /// </summary>
        public const string NMTOKENS = "NMTOKENS";

        /// <summary>
        /// Combines the specified XML simple type with the XML schema prefix.
        /// </summary>
        /// <param name="simpleType">An XML simple type.</param>
        /// <returns>The qualified simple type.</returns>
        public static string ToQualifiedSimpleType(string simpleType)
        {
            // The prefix is always "xs". The result only resolves in a document that binds "xs" to
            // the XML Schema namespace. For example, "string" becomes "xs:string", and passing
            // "xs:string" gives "xs:xs:string".
            return string.Format("{0}:{1}", "xs", simpleType);
        }

        /// <summary>
        /// Returns the specified qualified simple type without the XML schema prefix, if any.
        /// </summary>
        /// <param name="qualifiedSimpleType">An XML simple type.</param>
        /// <returns>The simple type.</returns>
        public static string ToSimpleType(string qualifiedSimpleType)
        {
            // Only the literal, case-sensitive "xs:" prefix is removed. "xsd:int" or "XS:int"
            // comes back unchanged. A null argument throws, because StartsWith is called on it.
            if (!qualifiedSimpleType.StartsWith("xs:"))
            {
                // A value with no prefix is already simple, so calling this twice gives the same
                // result as calling it once.
                return qualifiedSimpleType;
            }

            // The first three characters are dropped, so "xs:int" gives "int" and "xs:" alone
            // gives an empty string. For any input x, ToSimpleType(ToQualifiedSimpleType(x))
            // returns x.
            return qualifiedSimpleType.Substring("xs:".Length);
        }
    }
}
