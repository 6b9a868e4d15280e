/// <summary>
/// Exposes a c_i as ExtendedProperties.
/// </summary>
internal interface c_j
{
    c_i ExtendedProperties { get; }
}
