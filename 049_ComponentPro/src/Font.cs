/*
 * Reads and writes Word style sheet records. Stshi is the fixed 20-byte header, StdBase is the
 * fixed 12-byte start of each style, and Std is a full style built from that base, a name and its
 * formatting blocks (UPXs). StyleSheetInformation wraps a Stshi, and every Std holds one and reads
 * CbSTDBaseInFile from it to know how many base bytes a style occupies, so the header must be
 * loaded before any style. Std.FromByteArray(Stream, ...) loads the base, skips an odd pad byte,
 * reads the name and hands the rest to ParseUpx. ToByteArray recomputes UpxCount and BchUpe, then
 * writes base, name and formatting, and WriteUpx checks the written size against UpxDataLength.
 */
using ComponentPro.Word;
using System;
using System.IO;
using System.Text;

/// <summary>
/// This class contains information about the style sheet. 
/// It's serialized/deserialized accoring to specification STSHI
/// </summary>
/// <remarks>
/// Also it contains methods for serialization\deserialization to\from byte array
/// </remarks>
[CLSCompliant(false)]
internal class Stshi : FibBaseDataHolder
{
    /// <summary>
    /// Bit position of StdStyleNamesWritten flag
    /// </summary>
    private const int BitStdStyleNamesWritten = 0;

    /// <summary>
    /// Length, in bytes, of STSHI structure
    /// </summary>
    private const int StshiStructureLength = 20;

    /// <summary>
    /// Count of elements in array of standard character style fonts
    /// </summary>
    private const int StandardChpStshCount = 3;

    #region Private members

    /// <summary>
    /// Count of styles
    /// </summary>
    private ushort _cstd;

    /// <summary>
    /// Length of BaseStyle Structure in bytes. 
    /// </summary>    
    private ushort _cbSTDBaseInFile;

    /// <summary>
    /// bit 0 indicates whether the built-in style names are written. Other bits are reserved
    /// </summary>
    private ushort _flags = 1;

    /// <summary>
    /// Maximum style identifier when saved.
    /// </summary>
    private ushort _stiMaxWhenSaved;

    /// <summary>
    /// Count of fixed-index styles.
    /// </summary>
    private ushort _istdMaxFixedWhenSaved;

    /// <summary>
    /// Version of built-in style names when saved
    /// </summary>
    private ushort _nVerBuiltInNamesWhenSaved = 4;

    /// <summary>
    /// Array of font indexes of the standard character style.
    /// </summary>
    private ushort[] _rgftcStandardChpStsh = new ushort[StandardChpStshCount];

    /// <summary>
    /// Font index of the complex script font.
    /// </summary>
    private ushort _ftcBi;

    #endregion

    #region Internal properties

    /// <summary>
    /// Count of styles
    /// </summary>
    internal ushort Cstd
    {
        get { return this._cstd; }

        set { this._cstd = value; }
    }

    /// <summary>
    /// Length of BaseStyle Structure in bytes. 
    /// </summary>    
    internal ushort CbSTDBaseInFile
    {
        get { return this._cbSTDBaseInFile; }

        set { this._cbSTDBaseInFile = value; }
    }

    /// <summary>
    /// Indicates whether the built-in style names are written
    /// </summary>
    internal bool StdStyleNamesWritten
    {
        // Bit 0 of _flags; because _flags starts at 1, a new Stshi reports true until it is
        // cleared or overwritten by FromByteArray.
        get { return BaseWordRecord.GetBit(this._flags, BitStdStyleNamesWritten); }

        set { this._flags = (ushort)BaseWordRecord.SetBit(this._flags, BitStdStyleNamesWritten, value); }
    }

    /// <summary>
    /// Maximum style identifier when saved.
    /// </summary>
    internal ushort StiMaxWhenSaved
    {
        get { return this._stiMaxWhenSaved; }

        set { this._stiMaxWhenSaved = value; }
    }

    /// <summary>
    /// Count of fixed-index styles.
    /// </summary>
    internal ushort IstdMaxFixedWhenSaved
    {
        get { return this._istdMaxFixedWhenSaved; }

        set { this._istdMaxFixedWhenSaved = value; }
    }

    /// <summary>
    /// Version of built-in style names when saved
    /// </summary>
    internal ushort NVerBuiltInNamesWhenSaved
    {
        get { return this._nVerBuiltInNamesWhenSaved; }

        set { this._nVerBuiltInNamesWhenSaved = value; }
    }

    /// <summary>
    /// Array of font indexes of the standard character style.
    /// </summary>
    internal ushort[] RgftcStandardChpStsh
    {
        // Returns the live array, so writing an element through it changes what ToByteArray emits.
        get { return this._rgftcStandardChpStsh; }

        set
        {
            // The size is fixed at three because FromByteArray and ToByteArray index exactly
            // StandardChpStshCount elements; a shorter array would fail on indexing and a longer
            // one would lose its extra entries.
            if (value == null || value.Length != StandardChpStshCount)
            {
                throw new ArgumentException("Trying to set wrong StandardChpStsh");
            }

            // The caller's array is stored by reference, not copied, so later changes to it show
            // up here.
            this._rgftcStandardChpStsh = value;
        }
    }

    /// <summary>
    /// Font index of the complex script font.
    /// </summary>
    internal ushort FtcBi
    {
        get { return this._ftcBi; }

        set { this._ftcBi = value; }
    }

    /// <summary>
    /// Gets length of structure during serialization manipulations in bytes
    /// </summary>
    internal override int GetDataLength
    {
        // Six header words, three font indexes and FtcBi: (6 + 3 + 1) × 2 = 20 bytes.
        get { return StshiStructureLength; }
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Gets instance of Stshi from array of bytes.
    /// </summary>
    /// <param name="data">Array of input bytes.</param>
    /// <param name="startIndex">
    /// Start index of data array from which 
    /// data gets need to deserialized.
    /// </param>
    internal override void FromByteArray(byte[] data, int startIndex)
    {
        // Fields are read as consecutive 16-bit words in declaration order, with the helper
        // advancing startIndex after each; ToByteArray uses the same order.
        this._cstd = ConvertBytesToUInt16(data, ref startIndex);
        this._cbSTDBaseInFile = ConvertBytesToUInt16(data, ref startIndex);
        this._flags = ConvertBytesToUInt16(data, ref startIndex);
        this._stiMaxWhenSaved = ConvertBytesToUInt16(data, ref startIndex);
        this._istdMaxFixedWhenSaved = ConvertBytesToUInt16(data, ref startIndex);
        this._nVerBuiltInNamesWhenSaved = ConvertBytesToUInt16(data, ref startIndex);

        // Fills the existing array in place, so any array previously obtained from
        // RgftcStandardChpStsh sees the new values.
        for (int i = 0; i < StandardChpStshCount; i++)
        {
            this._rgftcStandardChpStsh[i] = ConvertBytesToUInt16(data, ref startIndex);
        }

        this._ftcBi = ConvertBytesToUInt16(data, ref startIndex);
    }

    /// <summary>
    /// Serializes current instance of Stshi structure to array of bytes and returns it.
    /// </summary>
    /// <param name="data">
    /// Array of output bytes.
    /// </param>
    /// <param name="startIndex">
    /// Start index of data array to which 
    /// data gets need to serialized.
    /// </param>
    internal override int ToByteArray(byte[] data, int startIndex)
    {
        ConvertUInt16ToBytes(data, ref startIndex, this._cstd);
        ConvertUInt16ToBytes(data, ref startIndex, this._cbSTDBaseInFile);
        ConvertUInt16ToBytes(data, ref startIndex, this._flags);
        ConvertUInt16ToBytes(data, ref startIndex, this._stiMaxWhenSaved);
        ConvertUInt16ToBytes(data, ref startIndex, this._istdMaxFixedWhenSaved);
        ConvertUInt16ToBytes(data, ref startIndex, this._nVerBuiltInNamesWhenSaved);

        for (int i = 0; i < StandardChpStshCount; i++)
        {
            ConvertUInt16ToBytes(data, ref startIndex, this._rgftcStandardChpStsh[i]);
        }

        ConvertUInt16ToBytes(data, ref startIndex, this._ftcBi);

        // Returns the constant 20, which equals the bytes written: ten 16-bit words.
        return StshiStructureLength;
    }

    #endregion
}

/// <summary>
/// Fixed length section of a style definition.
/// </summary>
[CLSCompliant(false)]
internal class StdBase : FibBaseDataHolder
{
    /// <summary>
    /// Length, in bytes, of the fixed length section of a style definition
    /// </summary>
    internal const int StdBaseLength = 12;

    /// <summary>
    /// The low 12 bits of a word hold a style index or identifier; 0x0FFF is the largest value that
    /// fits.
    /// </summary>
    private const int IstdMask = 0x0FFF;

    private const int BitScratch = 12;

    private const int BitInvalidHeight = 13;

    private const int BitHasUpe = 14;

    /// <summary>
    /// Bits 12 to 15 of _stiFlags carry these four flags above the 12-bit Sti, so Sti and the flags
    /// share one word.
    /// </summary>
    private const int BitMassCopy = 15;

    private const int LowNibbleMask = 0x000F;

    /// <summary>
    /// The type and count fields use the low nibble of their words, while the base and next indexes
    /// use the upper 12 bits, read with a shift of 4.
    /// </summary>
    private const int HighBitsMask = 0xFFF0;

    private const int HighBitsShift = 4;

    private const int BitAutoRedefine = 0;

    private const int BitHidden = 1;

    private const int BitSemiHidden = 8;

    private const int BitUnhideWhenUsed = 11;

    /// <summary>
    /// The _grfstd bits used here are 0, 1, 8, 11 and 12; all other bits of _grfstd are kept as
    /// read.
    /// </summary>
    private const int BitQuickFormat = 12;

    #region Private members

    /// <summary>
    /// Holds Sti in bits 0 to 11 and Scratch, InvalidHeight, HasUpe and MassCopy in bits 12 to 15.
    /// </summary>
    private ushort _stiFlags;

    /// <summary>
    /// The low nibble is StyleType and the upper 12 bits are IstdBase; for example, with mask
    /// 0xFFF0 and shift 4, the word 0x0FF1 gives type 1 and base 0x0FF.
    /// </summary>
    private ushort _typeAndBase;

    /// <summary>
    /// The low nibble is UpxCount, so it holds at most 15, and the upper 12 bits are IstdNext.
    /// </summary>
    private ushort _upxCountAndNext;

    /// <summary>
    /// Stored and written as is; Std.ToByteArray fills it in before every write.
    /// </summary>
    private ushort _bchUpe;

    private ushort _grfstd;

    /// <summary>
    /// Only the low 12 bits are exposed, as IstdLink; the upper four bits are kept as read.
    /// </summary>
    private ushort _link;

    #endregion

    #region Internal properties

    internal ushort Sti
    {
        get { return (ushort)BaseWordRecord.GetBits(this._stiFlags, IstdMask, 0); }

        set { this._stiFlags = (ushort)BaseWordRecord.SetBits(this._stiFlags, IstdMask, 0, value); }
    }

    internal bool Scratch
    {
        get { return BaseWordRecord.GetBit(this._stiFlags, BitScratch); }

        set { this._stiFlags = (ushort)BaseWordRecord.SetBit(this._stiFlags, BitScratch, value); }
    }

    internal bool InvalidHeight
    {
        get { return BaseWordRecord.GetBit(this._stiFlags, BitInvalidHeight); }

        set { this._stiFlags = (ushort)BaseWordRecord.SetBit(this._stiFlags, BitInvalidHeight, value); }
    }

    internal bool HasUpe
    {
        get { return BaseWordRecord.GetBit(this._stiFlags, BitHasUpe); }

        set { this._stiFlags = (ushort)BaseWordRecord.SetBit(this._stiFlags, BitHasUpe, value); }
    }

    internal bool MassCopy
    {
        get { return BaseWordRecord.GetBit(this._stiFlags, BitMassCopy); }

        set { this._stiFlags = (ushort)BaseWordRecord.SetBit(this._stiFlags, BitMassCopy, value); }
    }

    internal ushort StyleType
    {
        get { return (ushort)BaseWordRecord.GetBits(this._typeAndBase, LowNibbleMask, 0); }

        set { this._typeAndBase = (ushort)BaseWordRecord.SetBits(this._typeAndBase, LowNibbleMask, 0, value); }
    }

    internal ushort IstdBase
    {
        get { return (ushort)BaseWordRecord.GetBits(this._typeAndBase, HighBitsMask, HighBitsShift); }

        set { this._typeAndBase = (ushort)BaseWordRecord.SetBits(this._typeAndBase, HighBitsMask, HighBitsShift, value); }
    }

    internal ushort BchUpe
    {
        get { return this._bchUpe; }

        set { this._bchUpe = value; }
    }

    internal ushort UpxCount
    {
        get { return (ushort)BaseWordRecord.GetBits(this._upxCountAndNext, LowNibbleMask, 0); }

        set { this._upxCountAndNext = (ushort)BaseWordRecord.SetBits(this._upxCountAndNext, LowNibbleMask, 0, value); }
    }

    internal ushort IstdNext
    {
        get { return (ushort)BaseWordRecord.GetBits(this._upxCountAndNext, HighBitsMask, HighBitsShift); }

        set { this._upxCountAndNext = (ushort)BaseWordRecord.SetBits(this._upxCountAndNext, HighBitsMask, HighBitsShift, value); }
    }

    internal bool AutoRedefine
    {
        get { return BaseWordRecord.GetBit(this._grfstd, BitAutoRedefine); }

        set { this._grfstd = (ushort)BaseWordRecord.SetBit(this._grfstd, BitAutoRedefine, value); }
    }

    internal bool Hidden
    {
        get { return BaseWordRecord.GetBit(this._grfstd, BitHidden); }

        set { this._grfstd = (ushort)BaseWordRecord.SetBit(this._grfstd, BitHidden, value); }
    }

    internal override int GetDataLength
    {
        get { return StdBaseLength; }
    }

    internal ushort IstdLink
    {
        get { return (ushort)BaseWordRecord.GetBits(this._link, IstdMask, 0); }

        set { this._link = (ushort)BaseWordRecord.SetBits(this._link, IstdMask, 0, value); }
    }

    internal bool SemiHidden
    {
        get { return BaseWordRecord.GetBit(this._grfstd, BitSemiHidden); }

        set { this._grfstd = (ushort)BaseWordRecord.SetBit(this._grfstd, BitSemiHidden, value); }
    }

    internal bool QuickFormat
    {
        get { return BaseWordRecord.GetBit(this._grfstd, BitQuickFormat); }

        set { this._grfstd = (ushort)BaseWordRecord.SetBit(this._grfstd, BitQuickFormat, value); }
    }

    internal bool UnhideWhenUsed
    {
        get { return BaseWordRecord.GetBit(this._grfstd, BitUnhideWhenUsed); }

        set { this._grfstd = (ushort)BaseWordRecord.SetBit(this._grfstd, BitUnhideWhenUsed, value); }
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Zeroes all six words, so every flag is false, every index and count is 0, and StyleType is
    /// 0.
    /// </summary>
    internal void Clear()
    {
        this._stiFlags = 0;
        this._typeAndBase = 0;
        this._upxCountAndNext = 0;
        this._grfstd = 0;
        this._bchUpe = 0;
        this._link = 0;
    }

    /// <summary>
    /// Reads the six words in the order ToByteArray writes them, so 12 bytes must be available from
    /// startIndex; Std ensures this by zero-padding short bases.
    /// </summary>
    internal override void FromByteArray(byte[] data, int startIndex)
    {
        this._stiFlags = ConvertBytesToUInt16(data, ref startIndex);
        this._typeAndBase = ConvertBytesToUInt16(data, ref startIndex);
        this._upxCountAndNext = ConvertBytesToUInt16(data, ref startIndex);
        this._bchUpe = ConvertBytesToUInt16(data, ref startIndex);
        this._grfstd = ConvertBytesToUInt16(data, ref startIndex);
        this._link = ConvertBytesToUInt16(data, ref startIndex);
    }

    internal override int ToByteArray(byte[] data, int startIndex)
    {
        ConvertUInt16ToBytes(data, ref startIndex, this._stiFlags);
        ConvertUInt16ToBytes(data, ref startIndex, this._typeAndBase);
        ConvertUInt16ToBytes(data, ref startIndex, this._upxCountAndNext);
        ConvertUInt16ToBytes(data, ref startIndex, this._bchUpe);
        ConvertUInt16ToBytes(data, ref startIndex, this._grfstd);
        ConvertUInt16ToBytes(data, ref startIndex, this._link);

        return StdBaseLength;
    }

    #endregion
}

/// <summary>
/// This class contains a style definition. 
/// It's serialized/deserialized accoring to specification STD
/// </summary>
/// <remarks>
/// Also it contains methods for serialization\deserialization to\from stream
/// </remarks>
[CLSCompliant(false)]
internal class Std : BaseWordRecord
{
    /// <summary>
    /// The all-ones 12-bit index value, used by the name constructor as IstdBase.
    /// </summary>
    private const int IstdNil = 0x0FFF;

    /// <summary>
    /// A UPX count of 3 marks a table style, whose formatting is kept as raw bytes in
    /// _tableStyleData instead of being parsed.
    /// </summary>
    private const ushort TableUpxCount = 3;

    /// <summary>
    /// A style with exactly this name is written in a short form: fixed BchUpe 40, type Numbering
    /// and a 4-byte formatting block holding only Sti.
    /// </summary>
    private const string NoListStyleName = "No List";

    #region Private members

    /// <summary>
    /// Name of the style
    /// </summary>
    private string _name;

    /// <summary>
    /// Filled only by ParseUpx and reset to null by Clear; while it is null, GetDataLength uses
    /// UpxDataLength instead.
    /// </summary>
    private Upx[] _upxList;

    private CharacterFormat _characterFormat;

    private ParagraphFormat _paragraphFormat;

    private byte[] _reserved1;

    private byte[] _reserved2;

    private byte[] _reserved3;

    private byte[] _reserved4;

    /// <summary>
    /// Raw formatting data of a table style
    /// </summary>
    private byte[] _tableStyleData;

    /// <summary>
    /// The shared header supplies CbSTDBaseInFile for reading, writing and length computation, so
    /// it must be non-null before any of those run.
    /// </summary>
    private StyleSheetInformation _styleSheetInfo;

    /// <summary>
    /// Created by its field initializer, which in C# runs before the base constructor call, so it
    /// already exists when base(data, startIndex, length) runs.
    /// </summary>
    private StdBase _stdBase = new StdBase();

    #endregion

    #region Constructors

    /// <summary>
    /// Builds a new character style with IstdBase set to IstdNil, IstdNext 0, no UPE and an empty
    /// CharacterFormat; ParagraphFormat stays null unless StyleType is later set to Paragraph.
    /// </summary>
    internal Std(string name, ushort sti, StyleSheetInformation info)
    {
        this._name = name;
        this._stdBase.IstdBase = IstdNil;
        this._stdBase.HasUpe = false;
        this._stdBase.IstdNext = 0;
        this._stdBase.Sti = sti;
        this.StyleType = StyleType.Character;
        this._characterFormat = new CharacterFormat();
        this._styleSheetInfo = info;
    }

    internal Std(byte[] data, int startIndex, int length, StyleSheetInformation info)
        : base(data, startIndex, length)
    {
        // _styleSheetInfo is assigned only after the base constructor returns, so anything run
        // from the base constructor sees it as null.
        this._styleSheetInfo = info;
    }

    internal Std(Stream stream, int length, StyleSheetInformation info)
    {
        this._styleSheetInfo = info;
        // Info is stored before reading so that later length computation and writing can use it;
        // the read itself also takes info as an argument.
        this.FromByteArray(stream, length, info);
    }

    #endregion

    #region Internal properties

    internal byte[] TableStyleData
    {
        get { return this._tableStyleData; }

        set { this._tableStyleData = value; }
    }

    internal ushort Sti
    {
        get { return this._stdBase.Sti; }

        set { this._stdBase.Sti = value; }
    }

    internal bool Scratch
    {
        get { return this._stdBase.Scratch; }

        set { this._stdBase.Scratch = value; }
    }

    internal bool InvalidHeight
    {
        get { return this._stdBase.InvalidHeight; }

        set { this._stdBase.InvalidHeight = value; }
    }

    internal bool HasUpe
    {
        get { return this._stdBase.HasUpe; }

        set { this._stdBase.HasUpe = value; }
    }

    internal bool MassCopy
    {
        get { return this._stdBase.MassCopy; }

        set { this._stdBase.MassCopy = value; }
    }

    internal StyleType StyleType
    {
        get { return (StyleType)this._stdBase.StyleType; }

        // Switching to Paragraph always creates a fresh, empty ParagraphFormat, replacing any
        // existing one even if the type was already Paragraph. Switching from Paragraph to another
        // type drops it, and other changes leave it alone. ParseUpx and ToByteArray also go
        // through this setter.
        set
        {
            if (value == StyleType.Paragraph)
            {
                this._paragraphFormat = new ParagraphFormat();
            }
            else if (this._stdBase.StyleType == (ushort)StyleType.Paragraph)
            {
                this._paragraphFormat = null;
            }

            this._stdBase.StyleType = (ushort)value;
        }
    }

    internal ushort IstdBase
    {
        get { return this._stdBase.IstdBase; }

        set { this._stdBase.IstdBase = value; }
    }

    internal ushort BchUpe
    {
        get { return this._stdBase.BchUpe; }

        set { this._stdBase.BchUpe = value; }
    }

    internal ushort UpxCount
    {
        get { return this._stdBase.UpxCount; }

        set { this._stdBase.UpxCount = value; }
    }

    internal ushort IstdNext
    {
        get { return this._stdBase.IstdNext; }

        set { this._stdBase.IstdNext = value; }
    }

    internal bool AutoRedefine
    {
        get { return this._stdBase.AutoRedefine; }

        set { this._stdBase.AutoRedefine = value; }
    }

    internal bool Hidden
    {
        get { return this._stdBase.Hidden; }

        set { this._stdBase.Hidden = value; }
    }

    /// <summary>
    /// Name of the style
    /// </summary>
    internal string Name
    {
        get { return this._name; }

        set
        {
            // The setter rejects null and empty names, but the constructors and FromByteArray
            // write _name directly, so a built or parsed style can still hold either.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (value.Length == 0)
            {
                throw new ArgumentException("value - string can not be empty");
            }

            this._name = value;
        }
    }

    /// <summary>
    /// Read-only from outside; ParseUpx is its only writer and Clear resets it to null.
    /// </summary>
    internal Upx[] UpxList
    {
        get { return this._upxList; }
    }

    internal CharacterFormat CharacterFormat
    {
        get { return this._characterFormat; }

        set { this._characterFormat = value; }
    }

    internal ParagraphFormat ParagraphFormat
    {
        get { return this._paragraphFormat; }

        set { this._paragraphFormat = value; }
    }

    protected override FibBaseDataHolder UnderlyingStructure
    {
        get { return this._stdBase; }
    }

    /// <summary>
    /// Gets length of current instance in bytes during serialization manipulations 
    /// </summary>    
    internal override int GetDataLength
    {
        get
        {
            // Uses the header's declared base length, rounded up to even; for example 11 becomes 12.
            int length = (int)this._styleSheetInfo.CbSTDBaseInFile;
            if (length % 2 != 0)
            {
                length++;
            }

            // A null name adds nothing; otherwise it adds two bytes per UTF-16 code unit, so
            // "Normal" adds 12. A fixed 4 bytes follows in every case.
            if (this._name != null)
            {
                length += Encoding.Unicode.GetByteCount(this._name);
            }

            length += 4;

            // With table data and UpxCount 3, the raw table bytes form the whole formatting part.
            // Otherwise the parsed Upx entries are summed, and UpxDataLength is used only when no
            // list was ever parsed. Example: base 10, name "Normal", no list and UpxDataLength 18
            // give 10 + 12 + 4 + 18 = 44.
            if (this._tableStyleData != null && this.UpxCount == TableUpxCount)
            {
                length += this._tableStyleData.Length;
            }
            else
            {
                if (this._upxList != null && this._upxList.Length > 0)
                {
                    for (int i = 0, count = this._upxList.Length; i < count; i++)
                    {
                        // Entries that ParseUpx left null for zero-size blocks are skipped.
                        if (this._upxList[i] != null)
                        {
                            length += this._upxList[i].GetDataLength;
                        }
                    }
                }

                // An empty but non-null list adds nothing here.
                if (this._upxList == null)
                {
                    length += this.UpxDataLength;
                }
            }

            return length;
        }
    }

    internal byte[] Reserved1
    {
        get { return this._reserved1; }
    }

    internal byte[] Reserved2
    {
        get { return this._reserved2; }
    }

    internal byte[] Reserved3
    {
        get { return this._reserved3; }
    }

    internal byte[] Reserved4
    {
        get { return this._reserved4; }
    }

    internal ushort IstdLink
    {
        get { return this._stdBase.IstdLink; }

        set { this._stdBase.IstdLink = value; }
    }

    internal bool QuickFormat
    {
        get { return this._stdBase.QuickFormat; }

        set { this._stdBase.QuickFormat = value; }
    }

    internal bool UnhideWhenUsed
    {
        get { return this._stdBase.UnhideWhenUsed; }

        set { this._stdBase.UnhideWhenUsed = value; }
    }

    internal bool SemiHidden
    {
        get { return this._stdBase.SemiHidden; }

        set { this._stdBase.SemiHidden = value; }
    }

    #endregion

    #region Private properties

    /// <summary>
    /// Length in bytes of the formatting data written after the name
    /// </summary>
    private int UpxDataLength
    {
        get
        {
            // Matches the short form written by WriteUpx: a 2-byte length word followed by the
            // 2-byte Sti.
            if (this._name == NoListStyleName)
            {
                return 4;
            }

            if (this.UpxCount == TableUpxCount && this._tableStyleData != null)
            {
                return this._tableStyleData.Length;
            }

            // The 2 is the character block's length word; a paragraph block adds its own length
            // word and is padded to even. Example: with a 5-byte paragraph and a 7-byte character
            // block, 2 + 2 + 5 = 9 pads to 10, plus 7 gives 17, which pads to 18. That is exactly
            // what WriteUpx emits: 2 + 5 + 1 and 2 + 7 + 1.
            int length = 2;
            if (this._paragraphFormat != null)
            {
                length += 2 + this._paragraphFormat.GetDataLength;
                if (length % 2 != 0)
                {
                    length++;
                }
            }

            if (this._characterFormat != null)
            {
                length += this._characterFormat.Properties.GetDataLength;
            }

            if (length % 2 != 0)
            {
                length++;
            }

            return length;
        }
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Reads the style from the stream.
    /// </summary>
    /// <param name="stream">Source stream.</param>
    /// <param name="length">Length of the style in bytes.</param>
    /// <param name="info">Style sheet information.</param>
    internal void FromByteArray(Stream stream, int length, StyleSheetInformation info)
    {
        // Clear runs first, so a zero length leaves an empty style and returns before the null
        // checks; formats and table data from an earlier read are not reset.
        this.Clear();
        if (length == 0)
        {
            return;
        }

        if (stream == null)
        {
            throw new ArgumentNullException("stream");
        }

        if (info == null)
        {
            throw new ArgumentNullException("info");
        }

        // The whole style must fit in what is left of the stream.
        if (length < 0 || length > stream.Length - stream.Position)
        {
            throw new DocFormatException("Invalid style length");
        }

        byte[] buffer = new byte[length];
        stream.Read(buffer, 0, length);
        // The stream is rewound to the style's first byte, so the reads below start from the same
        // place as this one.
        stream.Position -= length;

        int baseLength = info.CbSTDBaseInFile;
        // The base part cannot be longer than the style's total length.
        if (baseLength > length)
        {
            throw new DocFormatException("Invalid style base length");
        }

        // A base shorter than 12 bytes is zero-padded to 12 so StdBase can parse all six words;
        // for example, a 10-byte base leaves the link word 0. Only baseLength bytes come from the
        // stream, and a longer base is read in full.
        int bufferLength = Math.Max(baseLength, StdBase.StdBaseLength);
        buffer = new byte[bufferLength];
        stream.Read(buffer, 0, baseLength);
        this.FromByteArray(buffer, 0, bufferLength);

        int remaining = length - baseLength;
        // An odd base is followed by a pad byte. For example, length 40 with base 11 leaves 29,
        // and skipping the pad leaves 28 for the name and formatting.
        if (baseLength % 2 != 0)
        {
            stream.Position += 1L;
            remaining--;
        }

        // This happens when length equals an odd base length, leaving no room for the pad byte.
        if (remaining < 0)
        {
            throw new DocFormatException("Invalid style length");
        }

        byte[] rest = new byte[remaining];
        stream.Read(rest, 0, remaining);

        int offset;
        // ReadString returns the offset just past the name, where the formatting data begins.
        this._name = BaseWordRecord.ReadString(rest, 0, out offset);
        this.ParseUpx(rest, offset);
    }

    internal void Clear()
    {
        // Only the base, UPX list and name are reset; the format objects, table data and reserved
        // arrays keep their values.
        this._stdBase.Clear();
        this._upxList = null;
        this._name = null;
    }

    /// <summary>
    /// Writes the style to the stream.
    /// </summary>
    /// <param name="stream">Output stream.</param>
    /// <returns>Count of written bytes.</returns>
    internal override int ToByteArray(Stream stream)
    {
        long startPosition = stream.Position;

        // UpxCount is recomputed from the current content on every write: 3 for a Table style with
        // raw data, otherwise 1 if there is character formatting and 0 if not.
        if (this._tableStyleData != null && this.StyleType == StyleType.Table)
        {
            this._stdBase.UpxCount = TableUpxCount;
        }
        else
        {
            this._stdBase.UpxCount = (ushort)(this._characterFormat == null ? 0 : 1);
        }

        // The No List style gets type Numbering and a fixed BchUpe of 40; setting the type goes
        // through the StyleType setter, which drops any paragraph format if the type was
        // Paragraph.
        if (this._name == NoListStyleName)
        {
            this.StyleType = StyleType.Numbering;
            this._stdBase.BchUpe = 40;
        }
        else
        {
            // GetDataLength is evaluated here, before the paragraph block is added to UpxCount
            // below; its table branch depends on UpxCount already being 3.
            this._stdBase.BchUpe = (ushort)this.GetDataLength;
        }

        // A paragraph block is counted only when some formatting is already counted, so character
        // plus paragraph gives 2, and a style with neither stays at 0 and writes no formatting.
        if (this._stdBase.UpxCount > 0)
        {
            this._stdBase.UpxCount = (ushort)(this._stdBase.UpxCount + (this._paragraphFormat == null ? 0 : 1));
        }

        byte[] baseData = new byte[this._stdBase.GetDataLength];
        base.ToByteArray(baseData, 0);
        // The base is always built as 12 bytes, but exactly CbSTDBaseInFile bytes go out: with 10,
        // the last two of the 12 are dropped; with 18, the 12 are followed by 6 zero bytes from
        // the padding below.
        stream.Write(baseData, 0, Math.Min(baseData.Length, (int)this._styleSheetInfo.CbSTDBaseInFile));

        if (this._styleSheetInfo.CbSTDBaseInFile > baseData.Length)
        {
            int padding = this._styleSheetInfo.CbSTDBaseInFile - baseData.Length;
            stream.Write(new byte[padding], 0, padding);
        }

        byte[] nameData = BaseWordRecord.GetStringBytes(this._name);
        stream.Write(nameData, 0, nameData.Length);

        if (this._stdBase.UpxCount > 0)
        {
            this.WriteUpx(stream);
        }

        // Returns the bytes actually written, measured by stream position, so the stream must
        // support Position.
        return (int)(stream.Position - startPosition);
    }

    #endregion

    #region Private methods

    private void ParseUpx(byte[] data, int offset)
    {
        // Sized from the 4-bit UpxCount, so it has 0 to 15 entries; entries for zero-size blocks
        // stay null.
        this._upxList = new Upx[(int)this._stdBase.UpxCount];

        if (offset < 0 || offset > data.Length)
        {
            throw new DocFormatException("Invalid style data");
        }

        // A table style keeps everything after the name as raw bytes and is marked Table without
        // further parsing.
        if (this.UpxCount == TableUpxCount)
        {
            this._tableStyleData = new byte[data.Length - offset];
            this.StyleType = StyleType.Table;
            Buffer.BlockCopy(data, offset, this._tableStyleData, 0, data.Length - offset);
            return;
        }

        for (int i = 0; i < this._stdBase.UpxCount; i++)
        {
            // Each block starts on an even offset with a 2-byte length read by BitConverter in
            // machine byte order. Example: a name ending at 11 aligns to 12, the length at 12–13
            // is 5, the block spans 14–18, and the next block starts at 20.
            offset = this.Align(offset);
            if (offset > data.Length - 2)
            {
                throw new DocFormatException("Invalid UPX data");
            }

            ushort size = BitConverter.ToUInt16(data, offset);
            offset += 2;

            // The declared size must fit in the remaining bytes, so a corrupt length throws here
            // rather than reading beyond the buffer.
            if (size > data.Length - offset)
            {
                throw new DocFormatException("Invalid UPX length");
            }

            if (size != 0)
            {
                this._upxList[i] = new Upx(data, offset, (int)size);
                // With one block it is character formatting; with two, the first is paragraph
                // formatting and the second character. Other counts keep the Upx entries but build
                // no format objects.
                if (this._stdBase.UpxCount == 1 || (this.UpxCount == 2 && i == 1))
                {
                    this._characterFormat = new CharacterFormat(this._upxList[i]);
                }
                else if (this._stdBase.UpxCount == 2 && i == 0)
                {
                    this._paragraphFormat = new ParagraphFormat(this._upxList[i]);
                }

                offset += size;
                offset = this.Align(offset);
            }
        }
    }

    /// <summary>
    /// Rounds up to even: 7 becomes 8, and 8 stays 8.
    /// </summary>
    private int Align(int offset)
    {
        if (offset % 2 == 0)
        {
            return offset;
        }

        return offset + 1;
    }

    private void WriteUpx(Stream stream)
    {
        long startPosition = stream.Position;

        if (this.UpxCount == TableUpxCount && this._tableStyleData != null)
        {
            stream.Write(this._tableStyleData, 0, this._tableStyleData.Length);
        }
        else if (this._name == NoListStyleName)
        {
            // Short form: the length word 2 (bytes 2, 0) followed by the two bytes of Sti.
            byte[] lengthData = new byte[2];
            lengthData[0] = 2;
            stream.Write(lengthData, 0, 2);
            stream.Write(BitConverter.GetBytes(this.Sti), 0, 2);
        }
        else
        {
            if (this._paragraphFormat != null)
            {
                // The length is cast to ushort; a block over 65535 bytes would give a prefix that
                // no longer matches the bytes written, which the check below turns into an
                // exception.
                ushort papLength = (ushort)this._paragraphFormat.GetDataLength;
                byte[] papLengthData = BitConverter.GetBytes(papLength);
                stream.Write(papLengthData, 0, papLengthData.Length);

                int papWritten = this._paragraphFormat.ToByteArray(stream);
                if (papLength != papWritten)
                {
                    throw new DocFormatException("Incorrect writing UPX(pap) to file");
                }

                // An odd block gets one zero pad byte so the next length word starts on an even
                // offset, mirroring Align in ParseUpx.
                if (papLength % 2 != 0)
                {
                    stream.WriteByte((byte)0);
                }
            }

            // In this branch the character block is always written after the optional paragraph
            // block, the same order ParseUpx expects for two blocks.
            ushort chpLength = (ushort)this._characterFormat.Properties.GetDataLength;
            byte[] chpLengthData = BitConverter.GetBytes(chpLength);
            stream.Write(chpLengthData, 0, chpLengthData.Length);

            int chpWritten = this._characterFormat.Properties.ToByteArray(stream);
            if (chpLength != chpWritten)
            {
                throw new DocFormatException("Incorrect writing UPX(chp) to file");
            }

            if (chpLength % 2 != 0)
            {
                stream.WriteByte((byte)0);
            }
        }

        // The total must equal UpxDataLength, which GetDataLength may have used for BchUpe; a
        // mismatch throws rather than leaving a wrong length in the output.
        if (stream.Position - startPosition != this.UpxDataLength)
        {
            throw new DocFormatException("Incorrect writing UPX to file, invalid UPX Length");
        }
    }

    #endregion
}

/// <summary>
/// Style sheet information record.
/// </summary>
[CLSCompliant(false)]
internal class StyleSheetInformation : BaseWordRecord
{
    private const ushort DefaultStiMaxWhenSaved = 91;

    private const ushort DefaultIstdMaxFixedWhenSaved = 15;

    /// <summary>
    /// Every property here reads and writes this one Stshi, which is also the structure serialized
    /// through UnderlyingStructure.
    /// </summary>
    private Stshi _stshi = new Stshi();

    /// <summary>
    /// Defaults for a new style sheet: the given base length, StiMaxWhenSaved 91,
    /// IstdMaxFixedWhenSaved 15, version 0 (replacing Stshi's default 4) and the names-written flag
    /// set.
    /// </summary>
    internal StyleSheetInformation(ushort cbStdBase)
    {
        this.CbSTDBaseInFile = cbStdBase;
        this.StiMaxWhenSaved = DefaultStiMaxWhenSaved;
        this.IstdMaxFixedWhenSaved = DefaultIstdMaxFixedWhenSaved;
        this.NVerBuiltInNamesWhenSaved = 0;
        this.StdStyleNamesWritten = true;
    }

    internal StyleSheetInformation(byte[] data)
        : base(data)
    {
    }

    internal StyleSheetInformation(byte[] data, int startIndex)
        : base(data, startIndex)
    {
    }

    internal StyleSheetInformation(byte[] data, int startIndex, int length)
        : base(data, startIndex, length)
    {
    }

    internal StyleSheetInformation(Stream stream, int length)
        : base(stream, length)
    {
    }

    internal ushort Cstd
    {
        get { return this._stshi.Cstd; }

        set { this._stshi.Cstd = value; }
    }

    /// <summary>
    /// Std instances read this value for every base read, write and size calculation, so changing
    /// it after styles exist changes how they serialize.
    /// </summary>
    internal ushort CbSTDBaseInFile
    {
        get { return this._stshi.CbSTDBaseInFile; }

        set { this._stshi.CbSTDBaseInFile = value; }
    }

    internal bool StdStyleNamesWritten
    {
        get { return this._stshi.StdStyleNamesWritten; }

        set { this._stshi.StdStyleNamesWritten = value; }
    }

    internal ushort StiMaxWhenSaved
    {
        get { return this._stshi.StiMaxWhenSaved; }

        set { this._stshi.StiMaxWhenSaved = value; }
    }

    internal ushort IstdMaxFixedWhenSaved
    {
        get { return this._stshi.IstdMaxFixedWhenSaved; }

        set { this._stshi.IstdMaxFixedWhenSaved = value; }
    }

    internal ushort NVerBuiltInNamesWhenSaved
    {
        get { return this._stshi.NVerBuiltInNamesWhenSaved; }

        set { this._stshi.NVerBuiltInNamesWhenSaved = value; }
    }

    internal ushort[] RgftcStandardChpStsh
    {
        get { return this._stshi.RgftcStandardChpStsh; }

        set { this._stshi.RgftcStandardChpStsh = value; }
    }

    protected override FibBaseDataHolder UnderlyingStructure
    {
        get { return this._stshi; }
    }

    internal override int GetDataLength
    {
        get { return this._stshi.GetDataLength; }
    }

    internal ushort FtcBi
    {
        get { return this._stshi.FtcBi; }

        set { this._stshi.FtcBi = value; }
    }

    internal override void FromByteArray(byte[] data, int startIndex, int length)
    {
        base.FromByteArray(data, startIndex, length);
    }
}
