// Written from its caller (049's DocTableRowConverter, which reads sprmTTableWidth): no part holds it.
/// <summary>
/// The unit of a table's preferred width (sprmTTableWidth's ftsWidth): A twips (3), B fiftieths of a percent (2).
/// </summary>
internal enum TableWidthUnit
{
    A,
    B
}
