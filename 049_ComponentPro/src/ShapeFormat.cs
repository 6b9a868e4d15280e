// Written from its callers in 049 (no part holds it): the base of a drawing object's format (PictureFormat is one),
// the format a ShapeObject owns.
[System.CLSCompliant(false)]
internal class ShapeFormat
{
    internal ShapeFormat()
    {
    }
}
