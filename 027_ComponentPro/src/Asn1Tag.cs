/*
 * ASN.1 universal tag numbers that IAsn1Writer receives when writing headers or beginning nested
 * content.
 */
using System;

internal enum Asn1Tag
{
    Reserved4 = -4,
    /// <summary>
    /// The members count up from -4, so Reserved3 to Reserved1 are -3 to -1 and never collide with
    /// real tags.
    /// </summary>
    Reserved3,
    Reserved2,
    Reserved1,
    Boolean = 1,
    Integer,
    BitString,
    OctetString,
    Null,
    ObjectIdentifier,
    Enumerated = 10,
    Sequence = 16,
    Set,
    PrintableString = 19,
    T61String,
    IA5String = 22,
    UtcTime,
    GeneralizedTime,
    GraphicString,
    VisibleString,
    GeneralString,
    UniversalString,
    BmpString = 30,
    /// <summary>
    /// Utf8String is listed last but set explicitly to 12, its ASN.1 tag number.
    /// </summary>
    Utf8String = 12
}
