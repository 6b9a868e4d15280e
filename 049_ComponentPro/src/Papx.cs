using System;
using System.IO;
using ComponentPro.Word;

/// <summary>
/// A paragraph's (or a style's) property record under the names the .doc reader uses: the style index as its
/// header (Header), then its sprms (Sprms). The same thing as 049's GrpprlRecord, which reads and writes it.
/// </summary>
[CLSCompliant(false)]
internal class Papx : GrpprlRecord
{
    internal Papx()
    {
    }

    internal Papx(byte[] data)
        : base(data)
    {
    }

    internal Papx(Stream stream, int count, bool noHeader)
        : base(stream, count, noHeader)
    {
    }

    internal SprmList Sprms
    {
        get { return Grpprl; }
        set { Grpprl = value; }
    }

    internal int c_JW5
    {
        get { return SprmCount; }
    }

}
