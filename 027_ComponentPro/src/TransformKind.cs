/// <summary>
/// Kinds 1 to 3, as returned by IDataTransform.Kind; no member is 0.
/// </summary>
internal enum TransformKind
{
    Kind1 = 1,
    Kind2,
    Kind3
}
