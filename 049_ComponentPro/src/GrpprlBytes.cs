/// <summary>
/// A grpprl's bytes as another record hands them on (c_KMD), from which c_J4A and GrpprlRecord read their sprms.
/// </summary>
internal class GrpprlBytes
{
    internal byte[] c_KMD;
}
