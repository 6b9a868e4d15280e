/*
 * Record layouts for EMF object-creation, poly and poly-poly records. Each layout begins with a
 * c_GWN field, followed by its counts and data.
 */
using System.Runtime.InteropServices;

internal struct EmfCreateObjectRecord
{
  public c_GWN Header;
  
  public int ObjectIndex;
  
  public c_BBS LogObject;
}
internal struct EmfPolyRecord
{
  public c_GWN Header;
  
  /// <summary>
  /// PointCount gives the number of entries expected in Points.
  /// </summary>
  public uint PointCount;
  
  public c_ABR[] Points;
}
/// <summary>
/// A poly-poly record holds several shapes: PolygonPointCounts gives the points in each one, and
/// all of their points are stored together in Points.
/// </summary>
internal struct EmfPolyPolyRecord
{
  public c_GWN Header;
  
  public uint PolygonCount;
  
  public uint PointCount;
  
  /// <summary>
  /// Each count is marshalled as a pointer-sized unsigned integer.
  /// </summary>
  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.SysUInt)]
  public uint[] PolygonPointCounts;
  
  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 1)]
  public c_ABR[] Points;
}
