/// <summary>
/// A grpprl's bytes as another record hands them on (c_KMD), from which Chpx and GrpprlRecord read their sprms.
/// </summary>
internal class GrpprlBytes
{
    internal byte[] c_KMD;
}
