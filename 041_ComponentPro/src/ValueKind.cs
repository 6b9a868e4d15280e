/// <summary>
/// Kinds of runtime value; a default ValueKind is Integer, not Null.
/// </summary>
internal enum ValueKind
{
    Integer,
    Double,
    Decimal,
    Null,
    String,
    Boolean,
    Object
}
