// Written from 113's renderer: the Word model's character constants and colour helpers it names and no part of
// 048/049 holds.
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>Characters of a document's text.</summary>
    internal static class ControlChar
    {
        internal const char SpaceChar = ' ';
        internal const char NonBreakingSpaceChar = '\u00A0';
        internal const string Tab = "\t";
    }

    /// <summary>Colours as Word stores and shows them.</summary>
    internal static class WordColor
    {
        /// <summary>The colour of a stored 0x00BBGGRR value (the .doc records' form, read by DocColors).</summary>
        internal static Color ConvertRGBToColor(uint value)
        {
            return DocColors.FromColorRef(value);
        }

        internal static Color ConvertRGBToColor(int value)
        {
            return DocColors.FromColorRef((uint)value);
        }

        /// <summary>True for a light colour, on which automatic text is black (white on a dark one): its
        /// brightness (0.299 R + 0.587 G + 0.114 B) is at least half.</summary>
        internal static bool IsLightColor(Color color)
        {
            return color.R * 299 + color.G * 587 + color.B * 114 >= 128000;
        }
    }
}
