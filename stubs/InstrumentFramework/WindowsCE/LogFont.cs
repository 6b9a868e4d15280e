// Stand-in for Microsoft.WindowsCE.Forms.LogFont (the .NET Compact Framework's LOGFONT), which the desktop framework
// has not: the fields of a LOGFONT, and ToFont in place of Font.FromLogFont, which on Mono takes only its own
// structure. Only the members the UI controls use.
using System.Runtime.InteropServices;

namespace Microsoft.WindowsCE.Forms
{
    public enum LogFontWeight { DontCare = 0, Normal = 400, Bold = 700 }
    public enum LogFontCharSet : byte { Default = 1 }
    public enum LogFontPrecision : byte { Default = 0 }
    public enum LogFontClipPrecision : byte { Default = 0 }
    public enum LogFontQuality : byte { Default = 0 }
    public enum LogFontPitchAndFamily : byte { Default = 0 }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public class LogFont
    {
        public int Height;
        public int Width;
        public int Escapement;
        public int Orientation;
        public LogFontWeight Weight;
        public byte Italic;
        public byte Underline;
        public byte StrikeOut;
        public LogFontCharSet CharSet;
        public LogFontPrecision OutPrecision;
        public LogFontClipPrecision ClipPrecision;
        public LogFontQuality Quality;
        public LogFontPitchAndFamily PitchAndFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string FaceName;

        /// <summary>The font this LOGFONT describes: Mono's Font.FromLogFont takes only its own LOGFONT structure.
        /// A negative height is the character height in pixels.</summary>
        public System.Drawing.Font ToFont()
        {
            System.Drawing.FontStyle style = Weight >= LogFontWeight.Bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
            if (Italic != 0) style |= System.Drawing.FontStyle.Italic;
            if (Underline != 0) style |= System.Drawing.FontStyle.Underline;
            return new System.Drawing.Font(FaceName ?? "Tahoma", System.Math.Max(1, System.Math.Abs(Height)), style, System.Drawing.GraphicsUnit.Pixel);
        }
    }
}
