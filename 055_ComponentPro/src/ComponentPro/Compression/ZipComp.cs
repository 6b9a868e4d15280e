#region Using Directives

#endregion

namespace ComponentPro.Compression
{
    #region Comment
    /// <summary>
    /// This file defines the compression method constants used by the zip library. For
    /// example, if the constant value is 0 then compression type is Store. It
    /// defines all unsigned short integer constants. 
    /// 
    /// <para>Constant Definition:</para>
    /// Store - 0: The file is stored (no compression)
    /// Deflated - 8: The file is Deflated
    ///BZIP2 - 12: BZIP2 
    ///PPMd - 98: Non-Interoperable, PPMd version I, Rev 1                
    ///AE_x encrypto  - 99: AE-x encryption marker (see APPENDIX E)
    /// </summary>
    #endregion
    internal class ZipComp
    {
        /// <summary>
        /// These codes match the 16-bit method field of ZIP entry headers.
        /// </summary>
        public const ushort Store = 0; // Value 0x0000

        public const ushort Deflated = 8; // Value 0x0008

        public const ushort BZIP2 = 12; // Value 0x000C

        public const ushort PPMd = 98; // Value 0x0062, Non-Interoperable, PPMd version I, Rev 1

        public const ushort AEx_encrypto = 99; // Value 0x0063

        /// <summary>
        /// Levels count down from 255, so none equals a method code here; a stronger level has a
        /// smaller value.
        /// </summary>
        public const ushort Off = 255;
        public const ushort Low = 254;
        public const ushort Normal = 253;
        public const ushort High = 252;
    }
}
