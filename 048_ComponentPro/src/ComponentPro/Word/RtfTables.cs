// Written from their callers (RtfReader): the entries of an RTF document's colour table, font table and tab stops.
namespace ComponentPro.Word
{
    /// <summary>A colour of the colour table (\red, \green, \blue).</summary>
    internal class RtfColor
    {
        internal int Red;
        internal int Green;
        internal int Blue;
    }

    /// <summary>A font of the font table: its key (\fN), character set and name.</summary>
    internal class RtfFont
    {
        internal string Key;
        internal int Charset;
        internal string Name;
    }

    /// <summary>A tab stop being read: position in points, justification and leader.</summary>
    internal class RtfTabStop
    {
        internal float Position;
        internal TabJustification Justification;
        internal TabLeader Leader;
    }
}
