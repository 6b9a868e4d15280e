/*
 * Holds constants for the XML Schema namespace and the schema-instance namespace, their usual
 * prefixes, and the local names of the built-in simple types. Two helpers add or strip the "xs"
 * prefix. For names that carry the "xs" prefix they are inverses: prefixing "dateTime" gives
 * "xs:dateTime", and stripping that gives "dateTime" back. Both work on the string alone and never
 * look at which prefix a document actually binds to the XMLSchema namespace, so a name written
 * with another prefix is left as it is. The type names keep the exact case of the schema's names,
 * because XML names are case-sensitive.
 */
using System;

namespace ComponentPro.Saml.Xml.Schema
{
  /// <summary>The XML Schema simple data types.</summary>
  internal static class SamlSchemaType
  {
    /// <summary>The shortcut for XMLSchema namespace.</summary>
    internal static class Namespace
    {
      /// <summary>The prefix of XMLSchema namespace.</summary>
      internal const string Prefix = "xs";
      /// <summary>The prefix of XMLSchema instance namespace.</summary>
      internal const string InstancePrefix = "xsi";
    }

    /// <summary>XMLSchema namespaces.</summary>
    internal static class NamespaceUri
    {
      /// <summary>The XMLSchema namespace.</summary>
      internal const string Xs = "http://www.w3.org/2001/XMLSchema";
      /// <summary>The XMLSchema instance namespace.</summary>
      internal const string Xsi = "http://www.w3.org/2001/XMLSchema-instance";
    }

    /// <summary>The XML Schema simple data types.</summary>
    internal static class Type
    {
      /// <summary>"string"</summary>
      internal const string String = "string";
      /// <summary>"normalizedString"</summary>
      internal const string NormalizedString = "normalizedString";
      /// <summary>"token"</summary>
      internal const string Token = "token";
      /// <summary>"base64Binary"</summary>
      internal const string Base64Binary = "base64Binary";
      /// <summary>"hexBinary"</summary>
      internal const string HexBinary = "hexBinary";
      /// <summary>"integer"</summary>
      internal const string Integer = "integer";
      /// <summary>"positiveInteger"</summary>
      internal const string PositiveInteger = "positiveInteger";
      /// <summary>"negativeInteger"</summary>
      internal const string NegativeInteger = "negativeInteger";
      /// <summary>"nonNegativeInteger"</summary>
      internal const string NonNegativeInteger = "nonNegativeInteger";
      /// <summary>"nonPositiveInteger"</summary>
      internal const string NonPositiveInteger = "nonPositiveInteger";
      /// <summary>"long"</summary>
      internal const string Long = "long";
      /// <summary>"unsignedLong"</summary>
      internal const string UnsignedLong = "unsignedLong";
      /// <summary>"int"</summary>
      internal const string Int = "int";
      /// <summary>"unsignedInt"</summary>
      internal const string UnsignedInt = "unsignedInt";
      /// <summary>"short"</summary>
      internal const string Short = "short";
      /// <summary>"unsignedShort"</summary>
      internal const string UnsignedShort = "unsignedShort";
      /// <summary>"byte"</summary>
      internal const string Byte = "byte";
      /// <summary>"unsignedByte"</summary>
      internal const string UnsignedByte = "unsignedByte";
      /// <summary>"decimal"</summary>
      internal const string Decimal = "decimal";
      /// <summary>"float"</summary>
      internal const string Float = "float";
      /// <summary>"double"</summary>
      internal const string Double = "double";
      /// <summary>"boolean"</summary>
      internal const string Boolean = "boolean";
      /// <summary>"duration"</summary>
      internal const string Duration = "duration";
      /// <summary>"dateTime"</summary>
      internal const string DateTime = "dateTime";
      /// <summary>"date"</summary>
      internal const string Date = "date";
      /// <summary>"time"</summary>
      internal const string Time = "time";
      /// <summary>"gYear"</summary>
      internal const string GYear = "gYear";
      /// <summary>"gYearMonth"</summary>
      internal const string GYearMonth = "gYearMonth";
      /// <summary>"gMonth"</summary>
      internal const string GMonth = "gMonth";
      /// <summary>"gMonthDay"</summary>
      internal const string GMonthDay = "gMonthDay";
      /// <summary>"gDay"</summary>
      internal const string GDay = "gDay";
      /// <summary>"Name"</summary>
      internal const string Name = "Name";
      /// <summary>"QName"</summary>
      internal const string QName = "QName";
      /// <summary>"NCName"</summary>
      internal const string NCName = "NCName";
      /// <summary>"anyURI"</summary>
      internal const string AnyUri = "anyURI";
      /// <summary>"language"</summary>
      internal const string Language = "language";
      /// <summary>"ID"</summary>
      internal const string ID = "ID";
      /// <summary>"IDREF"</summary>
      internal const string IDRef = "IDREF";
      /// <summary>"IDREFS"</summary>
      internal const string IDRefs = "IDREFS";
      /// <summary>"ENTITY"</summary>
      internal const string Entity = "ENTITY";
      /// <summary>"ENTITIES"</summary>
      internal const string Entities = "ENTITIES";
      /// <summary>"NOTATION"</summary>
      internal const string Notation = "NOTATION";
      /// <summary>"NMTOKEN"</summary>
      internal const string NmToken = "NMTOKEN";
      /// <summary>"NMTOKENS"</summary>
      internal const string NmTokens = "NMTOKENS";
    }

    /// <summary>Returns a qualified name with the "xs" prefix.</summary>
    /// <param name="type">The simple type.</param>
    /// <returns>A qualified name with the "xs" prefix. .</returns>
    internal static string CreateQualifiedName(string type)
    {
      // Joins Namespace.Prefix and the type with a colon and does not check that the type is one
      // of the Type constants, so "int" becomes "xs:int".
      return string.Format("{0}:{1}", Namespace.Prefix, type);
    }

    /// <summary>Removes the "xs" prefix for simple data type.</summary>
    /// <param name="value">The simple data type.</param>
    /// <returns>A name without the "xs" prefix.</returns>
    internal static string RemoveXmlSchemaQualifiedName(string value)
    {
      // The prefix test is ordinal and includes the colon, so "xsd:string" and "XS:string" are
      // returned unchanged, and so is a plain "string". A null value throws here.
      if (!value.StartsWith(Namespace.Prefix + ":", StringComparison.Ordinal))
      {
        // Returning the input unchanged lets callers pass names that may or may not already carry
        // the prefix.
        return value;
      }
      // 3 is the length of the tested prefix "xs:", so "xs:boolean" yields "boolean", and a value
      // of just "xs:" yields an empty string.
      return value.Substring(3);
    }
  }
}
