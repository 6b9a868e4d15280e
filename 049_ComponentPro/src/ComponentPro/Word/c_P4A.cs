/*
 * Wraps one c_O6A record held in m_record and exposes its nested members as flat internal
 * properties, so other code can read and write them without walking the record's inner objects
 * itself. Construction does one of three things: it leaves a fresh record, hands a byte array to
 * the c_J7A base, or fills the record from a stream through c_ZCC, with a flag choosing between
 * two loading modes. Most properties pass values straight through. The flag and small-field
 * properties slice bits out of the packed c_J65 word and c_Y65 byte through inherited helpers. Two
 * setters write one value into two places so the copies stay equal. The base reaches the same
 * record through the c_DU5 override, and the c_QYB and c_CBC overrides forward straight to it.
 */
#pragma warning disable 1591
#region Using Directives
using System;
using System.IO;
using ComponentPro;
#endregion

namespace ComponentPro.Word {
/// <summary>
/// Marks the type as not CLS-compliant, which matches its heavy use of unsigned types such as
/// ushort and uint. The class holds no state of its own beyond m_record: every property reads or
/// writes that record, so two properties that reach the same member see the same value.
/// </summary>
[CLSCompliant(false)]
internal class c_P4A : c_J7A {

    /// <summary>
    /// The single record behind every property. C# runs field initialisers before the base
    /// constructor call, so the record already exists while c_J7A's constructor runs, even in the
    /// byte-array constructor. It is private and assigned only here, so an instance keeps the same
    /// record object for its whole life, and loading fills that object rather than swapping it.
    /// </summary>
    private c_O6A m_record = new c_O6A ();
    /// <summary>
    /// Leaves m_record as whatever a new c_O6A holds by default; nothing is loaded, so every
    /// property reads those defaults until something writes to the record.
    /// </summary>
    internal c_P4A () {
    }

    /// <summary>
    /// Passes the buffer to the c_J7A constructor and does nothing with the record here. Any use of
    /// the bytes happens in the base, which can already reach the initialised m_record through
    /// c_DU5.
    /// </summary>
    internal c_P4A (byte[] buffer) : base (buffer) {
    }

    /// <summary>
    /// The implicit base call is the parameterless c_J7A constructor, which finishes before Load
    /// runs. The record is then filled in the non-extended mode, the same result as the
    /// two-argument constructor with extended set to false.
    /// </summary>
    internal c_P4A (Stream stream) {
        Load (stream);
    }

    /// <summary>
    /// Picks the loading mode once, at construction. true goes through c_G55, which calls c_ZCC
    /// with true; false goes through Load, which calls it with false. Both fill the same m_record,
    /// so that flag is the only difference between the two paths.
    /// </summary>
    internal c_P4A (Stream stream, bool extended) {
        if (extended)
            c_G55 (stream);
        else
            Load (stream);
    }

    /// <summary>
    /// Exposes m_record to the base class typed as c_N4A; this compiles only because c_O6A converts
    /// to c_N4A. It is the only route by which base-class code reaches the record, so it must keep
    /// returning this same field for the base and these properties to agree.
    /// </summary>
    protected override c_N4A c_DU5 {
        get {
            return m_record;
        }
    }

    /// <summary>
    /// c_D65, c_E65, c_F65 and c_KFH each read and write one member of m_record.c_UTB with no cast,
    /// check or conversion, so any ushort from 0 to 65535 is stored as given and read back
    /// unchanged.
    /// </summary>
    internal ushort c_D65 {
        get {
            return m_record.c_UTB.c_D65;
        }
        set {
            m_record.c_UTB.c_D65 = value;
        }
    }

    internal ushort c_E65 {
        get {
            return m_record.c_UTB.c_E65;
        }
        set {
            m_record.c_UTB.c_E65 = value;
        }
    }

    internal ushort c_F65 {
        get {
            return m_record.c_UTB.c_F65;
        }
        set {
            m_record.c_UTB.c_F65 = value;
        }
    }

    /// <summary>
    /// Same direct pass-through on c_UTB as its neighbours. It has no validation, so a value
    /// another part of the record depends on can be set here without that part noticing.
    /// </summary>
    internal ushort c_KFH {
        get {
            return m_record.c_UTB.c_KFH;
        }
        set {
            m_record.c_UTB.c_KFH = value;
        }
    }

    /// <summary>
    /// Unlike the ushort members before it, this one is signed, a short from -32768 to 32767, and
    /// it is stored and returned without conversion.
    /// </summary>
    internal short c_G65 {
        get {
            return m_record.c_UTB.c_G65;
        }
        set {
            m_record.c_UTB.c_G65 = value;
        }
    }

    /// <summary>
    /// Bit indexes inside the 16-bit c_J65 word. Bits 0 to 3 and 8 to 15 each get one bool
    /// property, and bits 4 to 7 form the c_M65 field, so the sixteen positions are each claimed
    /// exactly once. Renumbering one of these constants changes which bit its property touches, and
    /// nothing here checks for overlaps.
    /// </summary>
    private const int WordBit0 = 0; //[0:0];
    /// <summary>
    /// The getter hands the whole c_J65 word and this bit index to the inherited c_XT5. The setter
    /// hands the word, index and new value to c_YT5 and stores the result. Each write is therefore
    /// a read-modify-write: the other bits come from the word as read just before the call. The
    /// (ushort) cast narrows the helper's result back to the member's type.
    /// </summary>
    internal bool c_H65 {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit0);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit0, value);
        }
    }

    private const int WordBit1 = 1; //[1:1];
    /// <summary>
    /// Works exactly like c_H65 but on bit 1 of the same word. Because both setters rewrite all of
    /// c_J65, any two flag writes must happen in sequence on one instance, or one result can
    /// overwrite the other.
    /// </summary>
    internal bool c_K65 {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit1);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit1, value);
        }
    }

    private const int WordBit2 = 2; //[2:2];
    /// <summary>
    /// Bit 2 of c_J65, read and written through the same pair of inherited helpers as the other
    /// single-bit flags.
    /// </summary>
    internal bool c_HFZ {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit2);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit2, value);
        }
    }

    private const int WordBit3 = 3; //[3:3];
    /// <summary>
    /// Bit 3 is the last single flag below the four-bit field. If WordFieldMask were widened
    /// downward, it would overlap this bit, and the two properties would then change each other.
    /// </summary>
    internal bool c_J5W {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit3);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit3, value);
        }
    }

    /// <summary>
    /// 240 is binary 11110000, covering bits 4 to 7 as the note says, and the shift of 4 moves a
    /// field value into that range. Mask and shift have to change together: a shift that disagrees
    /// with the mask would place the value outside the bits the mask selects.
    /// </summary>
    private const int WordFieldMask = 240; //[4:7];
    private const int WordFieldShift = 4; //[4:7];
    /// <summary>
    /// The field is four bits wide, so values 0 to 15 are the ones that fit. The getter leaves the
    /// extraction to c_L65, passing it the mask and shift, and narrows the result to ushort.
    /// </summary>
    internal ushort c_M65 {
        get {
            return (ushort) c_L65 (m_record.c_UTB.c_J65, WordFieldMask, WordFieldShift);
        }
        set {
            // Unlike the getter, the setter shifts the value itself before calling c_D7W, so c_D7W
            // receives it already in position. The ushort is promoted to int for the shift, so it
            // cannot overflow there. For example, 5 becomes 5 << 4 = 80, binary 01010000, wholly
            // inside mask 240. A value of 16 or more shifts to 256 or above, past bit 7 and
            // outside the mask.
            m_record.c_UTB.c_J65 = (ushort) c_D7W (m_record.c_UTB.c_J65, WordFieldMask, value << WordFieldShift);
        }
    }

    /// <summary>
    /// Bits 8 to 15 sit above the field. Each uses the same c_XT5/c_YT5 pattern on c_J65 as bits 0
    /// to 3, so writes to them also rewrite the whole word.
    /// </summary>
    private const int WordBit8 = 8; //[8:8];
    internal bool c_YTD {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit8);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit8, value);
        }
    }

    /// <summary>
    /// Bit 9 of c_J65, read and written the same way as the other single-bit flags.
    /// </summary>
    private const int WordBit9 = 9; //[9:9];
    internal bool c_N65 {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit9);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit9, value);
        }
    }

    /// <summary>
    /// Bit 10 of c_J65. Like every flag here, its getter returns false or true with no other state
    /// involved.
    /// </summary>
    private const int WordBit10 = 10; //[10:10];
    internal bool c_O65 {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit10);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit10, value);
        }
    }

    /// <summary>
    /// Bit 11 of c_J65, one of the eight single flags above the four-bit field.
    /// </summary>
    private const int WordBit11 = 11; //[11:11];
    internal bool c_P65 {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit11);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit11, value);
        }
    }

    /// <summary>
    /// Bit 12 of c_J65, handled by the same helpers with its own index constant.
    /// </summary>
    private const int WordBit12 = 12; //[12:12];
    internal bool c_Q65 {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit12);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit12, value);
        }
    }

    /// <summary>
    /// Bit 13 of c_J65, read and written through c_XT5 and c_YT5.
    /// </summary>
    private const int WordBit13 = 13; //[13:13];
    internal bool c_R65 {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit13);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit13, value);
        }
    }

    /// <summary>
    /// Bit 14 of c_J65, sharing the word and its read-modify-write setter with every other flag and
    /// field in it.
    /// </summary>
    private const int WordBit14 = 14; //[14:14];
    internal bool c_S65 {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit14);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit14, value);
        }
    }

    private const int WordBit15 = 15; //[15:15];
    /// <summary>
    /// Bit 15 is the top bit of the 16-bit word. The setter's cast is to ushort, so a word with
    /// this bit set stays a positive value up to 65535 rather than turning negative as it would in
    /// a short.
    /// </summary>
    internal bool c_T65 {
        get {
            return c_XT5 (m_record.c_UTB.c_J65, WordBit15);

        }
        set {
            m_record.c_UTB.c_J65 = (ushort) c_YT5 (m_record.c_UTB.c_J65, WordBit15, value);
        }
    }

    /// <summary>
    /// c_U65, c_V65 and c_W65 return to plain pass-throughs on c_UTB. They differ only in width:
    /// ushort, int and byte. Each is stored as given, with no packing.
    /// </summary>
    internal ushort c_U65 {
        get {
            return m_record.c_UTB.c_U65;
        }
        set {
            m_record.c_UTB.c_U65 = value;
        }
    }

    internal int c_V65 {
        get {
            return m_record.c_UTB.c_V65;
        }
        set {
            m_record.c_UTB.c_V65 = value;
        }
    }

    internal byte c_W65 {
        get {
            return m_record.c_UTB.c_W65;
        }
        set {
            m_record.c_UTB.c_W65 = value;
        }
    }

    /// <summary>
    /// Bit indexes inside the 8-bit c_Y65 member. Bits 0 to 4 each get one bool property and bits 5
    /// to 7 form the c_D75 field, so all eight positions are claimed once.
    /// </summary>
    private const int ByteBit0 = 0; //[0:0];
    /// <summary>
    /// Same read-modify-write pattern as the word flags, but applied to c_Y65. The setter narrows
    /// the helper's result to byte because this member is 8 bits wide, not 16.
    /// </summary>
    internal bool c_X65 {
        get {
            return c_XT5 (m_record.c_UTB.c_Y65, ByteBit0);

        }
        set {
            m_record.c_UTB.c_Y65 = (byte) c_YT5 (m_record.c_UTB.c_Y65, ByteBit0, value);
        }
    }

    private const int ByteBit1 = 1; //[1:1];
    /// <summary>
    /// Bit 1 of c_Y65. Its setter rewrites the whole byte, including the three-bit field above,
    /// from the value read just before.
    /// </summary>
    internal bool c_Z65 {
        get {
            return c_XT5 (m_record.c_UTB.c_Y65, ByteBit1);

        }
        set {
            m_record.c_UTB.c_Y65 = (byte) c_YT5 (m_record.c_UTB.c_Y65, ByteBit1, value);
        }
    }

    private const int ByteBit2 = 2; //[2:2];
    /// <summary>
    /// Bit 2 of c_Y65, read and written through the same inherited helpers as the word flags.
    /// </summary>
    internal bool c_A75 {
        get {
            return c_XT5 (m_record.c_UTB.c_Y65, ByteBit2);

        }
        set {
            m_record.c_UTB.c_Y65 = (byte) c_YT5 (m_record.c_UTB.c_Y65, ByteBit2, value);
        }
    }

    private const int ByteBit3 = 3; //[3:3];
    /// <summary>
    /// Bit 3 of c_Y65, independent of c_J65 even though it uses the same helpers.
    /// </summary>
    internal bool c_B75 {
        get {
            return c_XT5 (m_record.c_UTB.c_Y65, ByteBit3);

        }
        set {
            m_record.c_UTB.c_Y65 = (byte) c_YT5 (m_record.c_UTB.c_Y65, ByteBit3, value);
        }
    }

    private const int ByteBit4 = 4; //[4:4];
    /// <summary>
    /// Bit 4 is the last single flag in the byte; the next three bits belong to c_D75, so widening
    /// ByteFieldMask downward would overlap this flag.
    /// </summary>
    internal bool c_C75 {
        get {
            return c_XT5 (m_record.c_UTB.c_Y65, ByteBit4);

        }
        set {
            m_record.c_UTB.c_Y65 = (byte) c_YT5 (m_record.c_UTB.c_Y65, ByteBit4, value);
        }
    }

    /// <summary>
    /// 224 is binary 11100000, bits 5 to 7: a three-bit field holding 0 to 7. The shift of 5 lines
    /// a value up with that mask.
    /// </summary>
    private const int ByteFieldMask = 224; //[5:7];
    private const int ByteFieldShift = 5; //[5:7];
    /// <summary>
    /// The getter, like c_M65's, leaves masking and shifting to c_L65 and narrows the result to
    /// byte.
    /// </summary>
    internal byte c_D75 {
        get {
            return (byte) c_L65 (m_record.c_UTB.c_Y65, ByteFieldMask, ByteFieldShift);
        }
        set {
            // value << ByteFieldShift is computed as int, so 3 becomes 96, binary 01100000, inside
            // the mask. A value of 8 would become 256, the ninth bit, which the final (byte) cast
            // cannot hold.
            m_record.c_UTB.c_Y65 = (byte) c_D7W (m_record.c_UTB.c_Y65, ByteFieldMask, value << ByteFieldShift);
        }
    }

    /// <summary>
    /// c_E75 to c_H75 go back to direct pass-throughs on c_UTB: two ushorts, then two uints from 0
    /// to 4294967295, each stored unchanged.
    /// </summary>
    internal ushort c_E75 {
        get {
            return m_record.c_UTB.c_E75;
        }
        set {
            m_record.c_UTB.c_E75 = value;
        }
    }

    internal ushort c_F75 {
        get {
            return m_record.c_UTB.c_F75;
        }
        set {
            m_record.c_UTB.c_F75 = value;
        }
    }

    internal uint c_G75 {
        get {
            return m_record.c_UTB.c_G75;
        }
        set {
            m_record.c_UTB.c_G75 = value;
        }
    }

    internal uint c_H75 {
        get {
            return m_record.c_UTB.c_H75;
        }
        set {
            m_record.c_UTB.c_H75 = value;
        }
    }

    /// <summary>
    /// The getter reads only the copy in c_UTB, but the setter also writes the same value into
    /// c_K75.c_QYB, so the two stay equal as long as writes go through this property. If either
    /// member is written directly elsewhere they can drift, and this getter would not show the
    /// c_K75 value.
    /// </summary>
    internal ushort c_J75 {
        get {
            return m_record.c_UTB.c_J75;
        }
        set {
            m_record.c_UTB.c_J75 = value;
            m_record.c_K75.c_QYB = value;
        }
    }

    /// <summary>
    /// The members from here to c_Y75 all live on c_K75, the same object whose c_QYB c_J75 keeps in
    /// step. None of them is checked against that value when stored.
    /// </summary>
    internal ushort c_M75 {
        get {
            return m_record.c_K75.c_M75;
        }
        set {
            m_record.c_K75.c_M75 = value;
        }
    }

    /// <summary>
    /// c_L75 and c_N75 sit on c_K75 like c_M75, stored as given, ushort from 0 to 65535.
    /// </summary>
    internal ushort c_L75 {
        get {
            return m_record.c_K75.c_L75;
        }
        set {
            m_record.c_K75.c_L75 = value;
        }
    }

    internal ushort c_N75 {
        get {
            return m_record.c_K75.c_N75;
        }
        set {
            m_record.c_K75.c_N75 = value;
        }
    }

    /// <summary>
    /// Last of the unsigned c_K75 members; everything after it on c_K75 is signed.
    /// </summary>
    internal ushort c_O75 {
        get {
            return m_record.c_K75.c_O75;
        }
        set {
            m_record.c_K75.c_O75 = value;
        }
    }

    /// <summary>
    /// c_P75 through c_Y75 are signed shorts, from -32768 to 32767, unlike the unsigned members
    /// above. No conversion happens between the two groups.
    /// </summary>
    internal short c_P75 {
        get {
            return m_record.c_K75.c_P75;
        }
        set {
            m_record.c_K75.c_P75 = value;
        }
    }

    internal short c_Q75 {
        get {
            return m_record.c_K75.c_Q75;
        }
        set {
            m_record.c_K75.c_Q75 = value;
        }
    }

    internal short c_R75 {
        get {
            return m_record.c_K75.c_R75;
        }
        set {
            m_record.c_K75.c_R75 = value;
        }
    }

    internal short c_S75 {
        get {
            return m_record.c_K75.c_S75;
        }
        set {
            m_record.c_K75.c_S75 = value;
        }
    }

    internal short c_T75 {
        get {
            return m_record.c_K75.c_T75;
        }
        set {
            m_record.c_K75.c_T75 = value;
        }
    }

    /// <summary>
    /// One of the signed short members of c_K75; a negative value is stored as given, not clamped
    /// or rejected.
    /// </summary>
    internal short c_U75 {
        get {
            return m_record.c_K75.c_U75;
        }
        set {
            m_record.c_K75.c_U75 = value;
        }
    }

    internal short c_V75 {
        get {
            return m_record.c_K75.c_V75;
        }
        set {
            m_record.c_K75.c_V75 = value;
        }
    }

    internal short c_W75 {
        get {
            return m_record.c_K75.c_W75;
        }
        set {
            m_record.c_K75.c_W75 = value;
        }
    }

    internal short c_X75 {
        get {
            return m_record.c_K75.c_X75;
        }
        set {
            m_record.c_K75.c_X75 = value;
        }
    }

    internal short c_Y75 {
        get {
            return m_record.c_K75.c_Y75;
        }
        set {
            m_record.c_K75.c_Y75 = value;
        }
    }

    /// <summary>
    /// Mirrors c_J75 one level higher. The value is kept on m_record itself and copied into
    /// c_A85.c_QYB, while the getter reads only the top-level copy. Direct writes to either member
    /// bypass the pairing.
    /// </summary>
    internal ushort c_Z75 {
        get {
            return m_record.c_Z75;
        }
        set {
            m_record.c_Z75 = value;
            m_record.c_A85.c_QYB = value;
        }
    }

    /// <summary>
    /// c_B85 through c_X85 are ints on c_A85, passed through with no range checks. They sit beside
    /// the c_QYB that c_Z75 maintains but are not derived from it.
    /// </summary>
    internal int c_B85 {
        get {
            return m_record.c_A85.c_B85;
        }
        set {
            m_record.c_A85.c_B85 = value;
        }
    }

    internal int c_C85 {
        get {
            return m_record.c_A85.c_C85;
        }
        set {
            m_record.c_A85.c_C85 = value;
        }
    }

    internal int c_D85 {
        get {
            return m_record.c_A85.c_D85;
        }
        set {
            m_record.c_A85.c_D85 = value;
        }
    }

    internal int c_E85 {
        get {
            return m_record.c_A85.c_E85;
        }
        set {
            m_record.c_A85.c_E85 = value;
        }
    }

    internal int c_F85 {
        get {
            return m_record.c_A85.c_F85;
        }
        set {
            m_record.c_A85.c_F85 = value;
        }
    }

    /// <summary>
    /// Another signed int on c_A85; the full int range from -2147483648 to 2147483647 is accepted.
    /// </summary>
    internal int c_G85 {
        get {
            return m_record.c_A85.c_G85;
        }
        set {
            m_record.c_A85.c_G85 = value;
        }
    }

    internal int c_H85 {
        get {
            return m_record.c_A85.c_H85;
        }
        set {
            m_record.c_A85.c_H85 = value;
        }
    }

    internal int c_J85 {
        get {
            return m_record.c_A85.c_J85;
        }
        set {
            m_record.c_A85.c_J85 = value;
        }
    }

    internal int c_K85 {
        get {
            return m_record.c_A85.c_K85;
        }
        set {
            m_record.c_A85.c_K85 = value;
        }
    }

    internal int c_M85 {
        get {
            return m_record.c_A85.c_M85;
        }
        set {
            m_record.c_A85.c_M85 = value;
        }
    }

    /// <summary>
    /// c_L85 follows c_M85 here, but each is its own member of c_A85, so their order among the
    /// properties has no effect on storage.
    /// </summary>
    internal int c_L85 {
        get {
            return m_record.c_A85.c_L85;
        }
        set {
            m_record.c_A85.c_L85 = value;
        }
    }

    internal int c_N85 {
        get {
            return m_record.c_A85.c_N85;
        }
        set {
            m_record.c_A85.c_N85 = value;
        }
    }

    internal int c_O85 {
        get {
            return m_record.c_A85.c_O85;
        }
        set {
            m_record.c_A85.c_O85 = value;
        }
    }

    internal int c_P85 {
        get {
            return m_record.c_A85.c_P85;
        }
        set {
            m_record.c_A85.c_P85 = value;
        }
    }

    internal int c_Q85 {
        get {
            return m_record.c_A85.c_Q85;
        }
        set {
            m_record.c_A85.c_Q85 = value;
        }
    }

    internal int c_R85 {
        get {
            return m_record.c_A85.c_R85;
        }
        set {
            m_record.c_A85.c_R85 = value;
        }
    }

    /// <summary>
    /// Plain int pass-through on c_A85, like the rest of that group.
    /// </summary>
    internal int c_S85 {
        get {
            return m_record.c_A85.c_S85;
        }
        set {
            m_record.c_A85.c_S85 = value;
        }
    }

    internal int c_T85 {
        get {
            return m_record.c_A85.c_T85;
        }
        set {
            m_record.c_A85.c_T85 = value;
        }
    }

    internal int c_U85 {
        get {
            return m_record.c_A85.c_U85;
        }
        set {
            m_record.c_A85.c_U85 = value;
        }
    }

    internal int c_V85 {
        get {
            return m_record.c_A85.c_V85;
        }
        set {
            m_record.c_A85.c_V85 = value;
        }
    }

    internal int c_W85 {
        get {
            return m_record.c_A85.c_W85;
        }
        set {
            m_record.c_A85.c_W85 = value;
        }
    }

    internal int c_X85 {
        get {
            return m_record.c_A85.c_X85;
        }
        set {
            m_record.c_A85.c_X85 = value;
        }
    }

    /// <summary>
    /// Stored directly on m_record, like c_Z75, but its setter writes only this one member and
    /// updates no nested copy.
    /// </summary>
    internal ushort c_Y85 {
        get {
            return m_record.c_Y85;
        }
        set {
            m_record.c_Y85 = value;
        }
    }

    /// <summary>
    /// Every property from here through c_DG6 reaches two levels down, through c_A95 and then
    /// c_B95. The path is walked again on each access, so each read or write acts on whatever
    /// objects those members hold at that moment.
    /// </summary>
    internal int c_Z85 {
        get {
            return m_record.c_A95.c_B95.c_Z85;
        }
        set {
            m_record.c_A95.c_B95.c_Z85 = value;
        }
    }

    /// <summary>
    /// The properties here come in pairs, a signed int followed by an unsigned uint. Each member is
    /// read and written on its own, so nothing ties the two values of a pair together.
    /// </summary>
    internal uint c_C95 {
        get {
            return m_record.c_A95.c_B95.c_C95;
        }
        set {
            m_record.c_A95.c_B95.c_C95 = value;
        }
    }

    internal int c_D95 {
        get {
            return m_record.c_A95.c_B95.c_D95;
        }
        set {
            m_record.c_A95.c_B95.c_D95 = value;
        }
    }

    internal uint c_E95 {
        get {
            return m_record.c_A95.c_B95.c_E95;
        }
        set {
            m_record.c_A95.c_B95.c_E95 = value;
        }
    }

    internal int c_F95 {
        get {
            return m_record.c_A95.c_B95.c_F95;
        }
        set {
            m_record.c_A95.c_B95.c_F95 = value;
        }
    }

    internal uint c_G95 {
        get {
            return m_record.c_A95.c_B95.c_G95;
        }
        set {
            m_record.c_A95.c_B95.c_G95 = value;
        }
    }

    internal int c_H95 {
        get {
            return m_record.c_A95.c_B95.c_H95;
        }
        set {
            m_record.c_A95.c_B95.c_H95 = value;
        }
    }

    internal uint c_J95 {
        get {
            return m_record.c_A95.c_B95.c_J95;
        }
        set {
            m_record.c_A95.c_B95.c_J95 = value;
        }
    }

    internal int c_K95 {
        get {
            return m_record.c_A95.c_B95.c_K95;
        }
        set {
            m_record.c_A95.c_B95.c_K95 = value;
        }
    }

    /// <summary>
    /// Unsigned half of its pair: 0 to 4294967295, with no conversion from or to the int beside it.
    /// </summary>
    internal uint c_M95 {
        get {
            return m_record.c_A95.c_B95.c_M95;
        }
        set {
            m_record.c_A95.c_B95.c_M95 = value;
        }
    }

    internal int c_L95 {
        get {
            return m_record.c_A95.c_B95.c_L95;
        }
        set {
            m_record.c_A95.c_B95.c_L95 = value;
        }
    }

    internal uint c_N95 {
        get {
            return m_record.c_A95.c_B95.c_N95;
        }
        set {
            m_record.c_A95.c_B95.c_N95 = value;
        }
    }

    internal int c_O95 {
        get {
            return m_record.c_A95.c_B95.c_O95;
        }
        set {
            m_record.c_A95.c_B95.c_O95 = value;
        }
    }

    internal uint c_P95 {
        get {
            return m_record.c_A95.c_B95.c_P95;
        }
        set {
            m_record.c_A95.c_B95.c_P95 = value;
        }
    }

    internal int c_Q95 {
        get {
            return m_record.c_A95.c_B95.c_Q95;
        }
        set {
            m_record.c_A95.c_B95.c_Q95 = value;
        }
    }

    internal uint c_R95 {
        get {
            return m_record.c_A95.c_B95.c_R95;
        }
        set {
            m_record.c_A95.c_B95.c_R95 = value;
        }
    }

    internal int c_S95 {
        get {
            return m_record.c_A95.c_B95.c_S95;
        }
        set {
            m_record.c_A95.c_B95.c_S95 = value;
        }
    }

    internal uint c_T95 {
        get {
            return m_record.c_A95.c_B95.c_T95;
        }
        set {
            m_record.c_A95.c_B95.c_T95 = value;
        }
    }

    /// <summary>
    /// Same int-then-uint pattern as the members before it. A caller moving a bit pattern between
    /// the two halves has to cast it, because the properties convert nothing.
    /// </summary>
    internal int c_U95 {
        get {
            return m_record.c_A95.c_B95.c_U95;
        }
        set {
            m_record.c_A95.c_B95.c_U95 = value;
        }
    }

    internal uint c_V95 {
        get {
            return m_record.c_A95.c_B95.c_V95;
        }
        set {
            m_record.c_A95.c_B95.c_V95 = value;
        }
    }

    internal int c_W95 {
        get {
            return m_record.c_A95.c_B95.c_W95;
        }
        set {
            m_record.c_A95.c_B95.c_W95 = value;
        }
    }

    internal uint c_X95 {
        get {
            return m_record.c_A95.c_B95.c_X95;
        }
        set {
            m_record.c_A95.c_B95.c_X95 = value;
        }
    }

    internal int c_Y95 {
        get {
            return m_record.c_A95.c_B95.c_Y95;
        }
        set {
            m_record.c_A95.c_B95.c_Y95 = value;
        }
    }

    internal uint c_Z95 {
        get {
            return m_record.c_A95.c_B95.c_Z95;
        }
        set {
            m_record.c_A95.c_B95.c_Z95 = value;
        }
    }

    internal int c_AA6 {
        get {
            return m_record.c_A95.c_B95.c_AA6;
        }
        set {
            m_record.c_A95.c_B95.c_AA6 = value;
        }
    }

    internal uint c_BA6 {
        get {
            return m_record.c_A95.c_B95.c_BA6;
        }
        set {
            m_record.c_A95.c_B95.c_BA6 = value;
        }
    }

    internal int c_CA6 {
        get {
            return m_record.c_A95.c_B95.c_CA6;
        }
        set {
            m_record.c_A95.c_B95.c_CA6 = value;
        }
    }

    internal uint c_DA6 {
        get {
            return m_record.c_A95.c_B95.c_DA6;
        }
        set {
            m_record.c_A95.c_B95.c_DA6 = value;
        }
    }

    internal int c_EA6 {
        get {
            return m_record.c_A95.c_B95.c_EA6;
        }
        set {
            m_record.c_A95.c_B95.c_EA6 = value;
        }
    }

    internal uint c_FA6 {
        get {
            return m_record.c_A95.c_B95.c_FA6;
        }
        set {
            m_record.c_A95.c_B95.c_FA6 = value;
        }
    }

    internal int c_GA6 {
        get {
            return m_record.c_A95.c_B95.c_GA6;
        }
        set {
            m_record.c_A95.c_B95.c_GA6 = value;
        }
    }

    internal uint c_HA6 {
        get {
            return m_record.c_A95.c_B95.c_HA6;
        }
        set {
            m_record.c_A95.c_B95.c_HA6 = value;
        }
    }

    internal int c_JA6 {
        get {
            return m_record.c_A95.c_B95.c_JA6;
        }
        set {
            m_record.c_A95.c_B95.c_JA6 = value;
        }
    }

    internal uint c_KA6 {
        get {
            return m_record.c_A95.c_B95.c_KA6;
        }
        set {
            m_record.c_A95.c_B95.c_KA6 = value;
        }
    }

    internal int c_MA6 {
        get {
            return m_record.c_A95.c_B95.c_MA6;
        }
        set {
            m_record.c_A95.c_B95.c_MA6 = value;
        }
    }

    internal uint c_LA6 {
        get {
            return m_record.c_A95.c_B95.c_LA6;
        }
        set {
            m_record.c_A95.c_B95.c_LA6 = value;
        }
    }

    internal int c_NA6 {
        get {
            return m_record.c_A95.c_B95.c_NA6;
        }
        set {
            m_record.c_A95.c_B95.c_NA6 = value;
        }
    }

    internal uint c_OA6 {
        get {
            return m_record.c_A95.c_B95.c_OA6;
        }
        set {
            m_record.c_A95.c_B95.c_OA6 = value;
        }
    }

    internal int c_PA6 {
        get {
            return m_record.c_A95.c_B95.c_PA6;
        }
        set {
            m_record.c_A95.c_B95.c_PA6 = value;
        }
    }

    internal uint c_QA6 {
        get {
            return m_record.c_A95.c_B95.c_QA6;
        }
        set {
            m_record.c_A95.c_B95.c_QA6 = value;
        }
    }

    internal int c_RA6 {
        get {
            return m_record.c_A95.c_B95.c_RA6;
        }
        set {
            m_record.c_A95.c_B95.c_RA6 = value;
        }
    }

    internal uint c_SA6 {
        get {
            return m_record.c_A95.c_B95.c_SA6;
        }
        set {
            m_record.c_A95.c_B95.c_SA6 = value;
        }
    }

    /// <summary>
    /// c_RS5 and c_SS5 keep the int-then-uint rhythm, like the c_YR5/c_BS5 and c_CS5/c_DS5 pairs
    /// after them, even though their names break the alphabetical run.
    /// </summary>
    internal int c_RS5 {
        get {
            return m_record.c_A95.c_B95.c_RS5;
        }
        set {
            m_record.c_A95.c_B95.c_RS5 = value;
        }
    }

    internal uint c_SS5 {
        get {
            return m_record.c_A95.c_B95.c_SS5;
        }
        set {
            m_record.c_A95.c_B95.c_SS5 = value;
        }
    }

    internal int c_YR5 {
        get {
            return m_record.c_A95.c_B95.c_YR5;
        }
        set {
            m_record.c_A95.c_B95.c_YR5 = value;
        }
    }

    internal uint c_BS5 {
        get {
            return m_record.c_A95.c_B95.c_BS5;
        }
        set {
            m_record.c_A95.c_B95.c_BS5 = value;
        }
    }

    internal int c_CS5 {
        get {
            return m_record.c_A95.c_B95.c_CS5;
        }
        set {
            m_record.c_A95.c_B95.c_CS5 = value;
        }
    }

    internal uint c_DS5 {
        get {
            return m_record.c_A95.c_B95.c_DS5;
        }
        set {
            m_record.c_A95.c_B95.c_DS5 = value;
        }
    }

    internal int c_TA6 {
        get {
            return m_record.c_A95.c_B95.c_TA6;
        }
        set {
            m_record.c_A95.c_B95.c_TA6 = value;
        }
    }

    internal uint c_UA6 {
        get {
            return m_record.c_A95.c_B95.c_UA6;
        }
        set {
            m_record.c_A95.c_B95.c_UA6 = value;
        }
    }

    internal int c_VA6 {
        get {
            return m_record.c_A95.c_B95.c_VA6;
        }
        set {
            m_record.c_A95.c_B95.c_VA6 = value;
        }
    }

    internal uint c_WA6 {
        get {
            return m_record.c_A95.c_B95.c_WA6;
        }
        set {
            m_record.c_A95.c_B95.c_WA6 = value;
        }
    }

    internal int c_XA6 {
        get {
            return m_record.c_A95.c_B95.c_XA6;
        }
        set {
            m_record.c_A95.c_B95.c_XA6 = value;
        }
    }

    internal uint c_YA6 {
        get {
            return m_record.c_A95.c_B95.c_YA6;
        }
        set {
            m_record.c_A95.c_B95.c_YA6 = value;
        }
    }

    internal int c_ZA6 {
        get {
            return m_record.c_A95.c_B95.c_ZA6;
        }
        set {
            m_record.c_A95.c_B95.c_ZA6 = value;
        }
    }

    internal uint c_AB6 {
        get {
            return m_record.c_A95.c_B95.c_AB6;
        }
        set {
            m_record.c_A95.c_B95.c_AB6 = value;
        }
    }

    internal int c_BB6 {
        get {
            return m_record.c_A95.c_B95.c_BB6;
        }
        set {
            m_record.c_A95.c_B95.c_BB6 = value;
        }
    }

    internal uint c_CB6 {
        get {
            return m_record.c_A95.c_B95.c_CB6;
        }
        set {
            m_record.c_A95.c_B95.c_CB6 = value;
        }
    }

    internal int c_DB6 {
        get {
            return m_record.c_A95.c_B95.c_DB6;
        }
        set {
            m_record.c_A95.c_B95.c_DB6 = value;
        }
    }

    internal uint c_EB6 {
        get {
            return m_record.c_A95.c_B95.c_EB6;
        }
        set {
            m_record.c_A95.c_B95.c_EB6 = value;
        }
    }

    /// <summary>
    /// Signed member of c_B95, stored as given.
    /// </summary>
    internal int c_FB6 {
        get {
            return m_record.c_A95.c_B95.c_FB6;
        }
        set {
            m_record.c_A95.c_B95.c_FB6 = value;
        }
    }

    internal uint c_GB6 {
        get {
            return m_record.c_A95.c_B95.c_GB6;
        }
        set {
            m_record.c_A95.c_B95.c_GB6 = value;
        }
    }

    internal int c_HB6 {
        get {
            return m_record.c_A95.c_B95.c_HB6;
        }
        set {
            m_record.c_A95.c_B95.c_HB6 = value;
        }
    }

    internal uint c_JB6 {
        get {
            return m_record.c_A95.c_B95.c_JB6;
        }
        set {
            m_record.c_A95.c_B95.c_JB6 = value;
        }
    }

    internal int c_KB6 {
        get {
            return m_record.c_A95.c_B95.c_KB6;
        }
        set {
            m_record.c_A95.c_B95.c_KB6 = value;
        }
    }

    internal uint c_MB6 {
        get {
            return m_record.c_A95.c_B95.c_MB6;
        }
        set {
            m_record.c_A95.c_B95.c_MB6 = value;
        }
    }

    internal int c_LB6 {
        get {
            return m_record.c_A95.c_B95.c_LB6;
        }
        set {
            m_record.c_A95.c_B95.c_LB6 = value;
        }
    }

    internal uint c_NB6 {
        get {
            return m_record.c_A95.c_B95.c_NB6;
        }
        set {
            m_record.c_A95.c_B95.c_NB6 = value;
        }
    }

    internal int c_OB6 {
        get {
            return m_record.c_A95.c_B95.c_OB6;
        }
        set {
            m_record.c_A95.c_B95.c_OB6 = value;
        }
    }

    internal uint c_PB6 {
        get {
            return m_record.c_A95.c_B95.c_PB6;
        }
        set {
            m_record.c_A95.c_B95.c_PB6 = value;
        }
    }

    internal int c_QB6 {
        get {
            return m_record.c_A95.c_B95.c_QB6;
        }
        set {
            m_record.c_A95.c_B95.c_QB6 = value;
        }
    }

    internal uint c_RB6 {
        get {
            return m_record.c_A95.c_B95.c_RB6;
        }
        set {
            m_record.c_A95.c_B95.c_RB6 = value;
        }
    }

    internal int c_SB6 {
        get {
            return m_record.c_A95.c_B95.c_SB6;
        }
        set {
            m_record.c_A95.c_B95.c_SB6 = value;
        }
    }

    internal uint c_TB6 {
        get {
            return m_record.c_A95.c_B95.c_TB6;
        }
        set {
            m_record.c_A95.c_B95.c_TB6 = value;
        }
    }

    internal int c_UB6 {
        get {
            return m_record.c_A95.c_B95.c_UB6;
        }
        set {
            m_record.c_A95.c_B95.c_UB6 = value;
        }
    }

    internal uint c_VB6 {
        get {
            return m_record.c_A95.c_B95.c_VB6;
        }
        set {
            m_record.c_A95.c_B95.c_VB6 = value;
        }
    }

    internal int c_WB6 {
        get {
            return m_record.c_A95.c_B95.c_WB6;
        }
        set {
            m_record.c_A95.c_B95.c_WB6 = value;
        }
    }

    internal uint c_XB6 {
        get {
            return m_record.c_A95.c_B95.c_XB6;
        }
        set {
            m_record.c_A95.c_B95.c_XB6 = value;
        }
    }

    /// <summary>
    /// Another int/uint pair on c_B95; each setter writes only its own member.
    /// </summary>
    internal int c_YB6 {
        get {
            return m_record.c_A95.c_B95.c_YB6;
        }
        set {
            m_record.c_A95.c_B95.c_YB6 = value;
        }
    }

    internal uint c_ZB6 {
        get {
            return m_record.c_A95.c_B95.c_ZB6;
        }
        set {
            m_record.c_A95.c_B95.c_ZB6 = value;
        }
    }

    internal int c_AC6 {
        get {
            return m_record.c_A95.c_B95.c_AC6;
        }
        set {
            m_record.c_A95.c_B95.c_AC6 = value;
        }
    }

    internal uint c_BC6 {
        get {
            return m_record.c_A95.c_B95.c_BC6;
        }
        set {
            m_record.c_A95.c_B95.c_BC6 = value;
        }
    }

    internal int c_CC6 {
        get {
            return m_record.c_A95.c_B95.c_CC6;
        }
        set {
            m_record.c_A95.c_B95.c_CC6 = value;
        }
    }

    internal uint c_DC6 {
        get {
            return m_record.c_A95.c_B95.c_DC6;
        }
        set {
            m_record.c_A95.c_B95.c_DC6 = value;
        }
    }

    internal int c_EC6 {
        get {
            return m_record.c_A95.c_B95.c_EC6;
        }
        set {
            m_record.c_A95.c_B95.c_EC6 = value;
        }
    }

    internal uint c_FC6 {
        get {
            return m_record.c_A95.c_B95.c_FC6;
        }
        set {
            m_record.c_A95.c_B95.c_FC6 = value;
        }
    }

    internal int c_GC6 {
        get {
            return m_record.c_A95.c_B95.c_GC6;
        }
        set {
            m_record.c_A95.c_B95.c_GC6 = value;
        }
    }

    internal uint c_HC6 {
        get {
            return m_record.c_A95.c_B95.c_HC6;
        }
        set {
            m_record.c_A95.c_B95.c_HC6 = value;
        }
    }

    internal int c_JC6 {
        get {
            return m_record.c_A95.c_B95.c_JC6;
        }
        set {
            m_record.c_A95.c_B95.c_JC6 = value;
        }
    }

    internal uint c_KC6 {
        get {
            return m_record.c_A95.c_B95.c_KC6;
        }
        set {
            m_record.c_A95.c_B95.c_KC6 = value;
        }
    }

    internal int c_MC6 {
        get {
            return m_record.c_A95.c_B95.c_MC6;
        }
        set {
            m_record.c_A95.c_B95.c_MC6 = value;
        }
    }

    internal uint c_LC6 {
        get {
            return m_record.c_A95.c_B95.c_LC6;
        }
        set {
            m_record.c_A95.c_B95.c_LC6 = value;
        }
    }

    internal int c_NC6 {
        get {
            return m_record.c_A95.c_B95.c_NC6;
        }
        set {
            m_record.c_A95.c_B95.c_NC6 = value;
        }
    }

    internal uint c_OC6 {
        get {
            return m_record.c_A95.c_B95.c_OC6;
        }
        set {
            m_record.c_A95.c_B95.c_OC6 = value;
        }
    }

    internal int c_PC6 {
        get {
            return m_record.c_A95.c_B95.c_PC6;
        }
        set {
            m_record.c_A95.c_B95.c_PC6 = value;
        }
    }

    internal uint c_QC6 {
        get {
            return m_record.c_A95.c_B95.c_QC6;
        }
        set {
            m_record.c_A95.c_B95.c_QC6 = value;
        }
    }

    /// <summary>
    /// Signed half of a pair; a negative value is kept as is, with no reinterpretation as unsigned.
    /// </summary>
    internal int c_RC6 {
        get {
            return m_record.c_A95.c_B95.c_RC6;
        }
        set {
            m_record.c_A95.c_B95.c_RC6 = value;
        }
    }

    internal uint c_SC6 {
        get {
            return m_record.c_A95.c_B95.c_SC6;
        }
        set {
            m_record.c_A95.c_B95.c_SC6 = value;
        }
    }

    internal int c_TC6 {
        get {
            return m_record.c_A95.c_B95.c_TC6;
        }
        set {
            m_record.c_A95.c_B95.c_TC6 = value;
        }
    }

    internal uint c_UC6 {
        get {
            return m_record.c_A95.c_B95.c_UC6;
        }
        set {
            m_record.c_A95.c_B95.c_UC6 = value;
        }
    }

    internal int c_VC6 {
        get {
            return m_record.c_A95.c_B95.c_VC6;
        }
        set {
            m_record.c_A95.c_B95.c_VC6 = value;
        }
    }

    internal uint c_WC6 {
        get {
            return m_record.c_A95.c_B95.c_WC6;
        }
        set {
            m_record.c_A95.c_B95.c_WC6 = value;
        }
    }

    internal int c_XC6 {
        get {
            return m_record.c_A95.c_B95.c_XC6;
        }
        set {
            m_record.c_A95.c_B95.c_XC6 = value;
        }
    }

    internal uint c_YC6 {
        get {
            return m_record.c_A95.c_B95.c_YC6;
        }
        set {
            m_record.c_A95.c_B95.c_YC6 = value;
        }
    }

    internal int c_ZC6 {
        get {
            return m_record.c_A95.c_B95.c_ZC6;
        }
        set {
            m_record.c_A95.c_B95.c_ZC6 = value;
        }
    }

    internal uint c_AD6 {
        get {
            return m_record.c_A95.c_B95.c_AD6;
        }
        set {
            m_record.c_A95.c_B95.c_AD6 = value;
        }
    }

    internal int c_BD6 {
        get {
            return m_record.c_A95.c_B95.c_BD6;
        }
        set {
            m_record.c_A95.c_B95.c_BD6 = value;
        }
    }

    internal uint c_CD6 {
        get {
            return m_record.c_A95.c_B95.c_CD6;
        }
        set {
            m_record.c_A95.c_B95.c_CD6 = value;
        }
    }

    internal int c_DD6 {
        get {
            return m_record.c_A95.c_B95.c_DD6;
        }
        set {
            m_record.c_A95.c_B95.c_DD6 = value;
        }
    }

    internal uint c_ED6 {
        get {
            return m_record.c_A95.c_B95.c_ED6;
        }
        set {
            m_record.c_A95.c_B95.c_ED6 = value;
        }
    }

    internal int c_FD6 {
        get {
            return m_record.c_A95.c_B95.c_FD6;
        }
        set {
            m_record.c_A95.c_B95.c_FD6 = value;
        }
    }

    internal uint c_GD6 {
        get {
            return m_record.c_A95.c_B95.c_GD6;
        }
        set {
            m_record.c_A95.c_B95.c_GD6 = value;
        }
    }

    internal int c_HD6 {
        get {
            return m_record.c_A95.c_B95.c_HD6;
        }
        set {
            m_record.c_A95.c_B95.c_HD6 = value;
        }
    }

    internal uint c_JD6 {
        get {
            return m_record.c_A95.c_B95.c_JD6;
        }
        set {
            m_record.c_A95.c_B95.c_JD6 = value;
        }
    }

    /// <summary>
    /// c_KD6 and c_MD6 form one more independent int/uint pair reached through c_A95.c_B95.
    /// </summary>
    internal int c_KD6 {
        get {
            return m_record.c_A95.c_B95.c_KD6;
        }
        set {
            m_record.c_A95.c_B95.c_KD6 = value;
        }
    }

    internal uint c_MD6 {
        get {
            return m_record.c_A95.c_B95.c_MD6;
        }
        set {
            m_record.c_A95.c_B95.c_MD6 = value;
        }
    }

    internal int c_LD6 {
        get {
            return m_record.c_A95.c_B95.c_LD6;
        }
        set {
            m_record.c_A95.c_B95.c_LD6 = value;
        }
    }

    internal uint c_ND6 {
        get {
            return m_record.c_A95.c_B95.c_ND6;
        }
        set {
            m_record.c_A95.c_B95.c_ND6 = value;
        }
    }

    internal int c_OD6 {
        get {
            return m_record.c_A95.c_B95.c_OD6;
        }
        set {
            m_record.c_A95.c_B95.c_OD6 = value;
        }
    }

    internal uint c_PD6 {
        get {
            return m_record.c_A95.c_B95.c_PD6;
        }
        set {
            m_record.c_A95.c_B95.c_PD6 = value;
        }
    }

    internal int c_QD6 {
        get {
            return m_record.c_A95.c_B95.c_QD6;
        }
        set {
            m_record.c_A95.c_B95.c_QD6 = value;
        }
    }

    internal uint c_RD6 {
        get {
            return m_record.c_A95.c_B95.c_RD6;
        }
        set {
            m_record.c_A95.c_B95.c_RD6 = value;
        }
    }

    internal int c_SD6 {
        get {
            return m_record.c_A95.c_B95.c_SD6;
        }
        set {
            m_record.c_A95.c_B95.c_SD6 = value;
        }
    }

    internal uint c_TD6 {
        get {
            return m_record.c_A95.c_B95.c_TD6;
        }
        set {
            m_record.c_A95.c_B95.c_TD6 = value;
        }
    }

    internal int c_UD6 {
        get {
            return m_record.c_A95.c_B95.c_UD6;
        }
        set {
            m_record.c_A95.c_B95.c_UD6 = value;
        }
    }

    internal uint c_VD6 {
        get {
            return m_record.c_A95.c_B95.c_VD6;
        }
        set {
            m_record.c_A95.c_B95.c_VD6 = value;
        }
    }

    internal int c_WD6 {
        get {
            return m_record.c_A95.c_B95.c_WD6;
        }
        set {
            m_record.c_A95.c_B95.c_WD6 = value;
        }
    }

    internal uint c_XD6 {
        get {
            return m_record.c_A95.c_B95.c_XD6;
        }
        set {
            m_record.c_A95.c_B95.c_XD6 = value;
        }
    }

    internal int c_YD6 {
        get {
            return m_record.c_A95.c_B95.c_YD6;
        }
        set {
            m_record.c_A95.c_B95.c_YD6 = value;
        }
    }

    internal uint c_ZD6 {
        get {
            return m_record.c_A95.c_B95.c_ZD6;
        }
        set {
            m_record.c_A95.c_B95.c_ZD6 = value;
        }
    }

    internal int c_AE6 {
        get {
            return m_record.c_A95.c_B95.c_AE6;
        }
        set {
            m_record.c_A95.c_B95.c_AE6 = value;
        }
    }

    internal uint c_BE6 {
        get {
            return m_record.c_A95.c_B95.c_BE6;
        }
        set {
            m_record.c_A95.c_B95.c_BE6 = value;
        }
    }

    /// <summary>
    /// Pass-through on c_B95. Reading it before any load returns whatever default the record's
    /// inner objects hold.
    /// </summary>
    internal int c_CE6 {
        get {
            return m_record.c_A95.c_B95.c_CE6;
        }
        set {
            m_record.c_A95.c_B95.c_CE6 = value;
        }
    }

    internal uint c_DE6 {
        get {
            return m_record.c_A95.c_B95.c_DE6;
        }
        set {
            m_record.c_A95.c_B95.c_DE6 = value;
        }
    }

    internal int c_EE6 {
        get {
            return m_record.c_A95.c_B95.c_EE6;
        }
        set {
            m_record.c_A95.c_B95.c_EE6 = value;
        }
    }

    internal uint c_FE6 {
        get {
            return m_record.c_A95.c_B95.c_FE6;
        }
        set {
            m_record.c_A95.c_B95.c_FE6 = value;
        }
    }

    internal int c_GE6 {
        get {
            return m_record.c_A95.c_B95.c_GE6;
        }
        set {
            m_record.c_A95.c_B95.c_GE6 = value;
        }
    }

    internal uint c_HE6 {
        get {
            return m_record.c_A95.c_B95.c_HE6;
        }
        set {
            m_record.c_A95.c_B95.c_HE6 = value;
        }
    }

    internal int c_JE6 {
        get {
            return m_record.c_A95.c_B95.c_JE6;
        }
        set {
            m_record.c_A95.c_B95.c_JE6 = value;
        }
    }

    internal uint c_KE6 {
        get {
            return m_record.c_A95.c_B95.c_KE6;
        }
        set {
            m_record.c_A95.c_B95.c_KE6 = value;
        }
    }

    internal int c_ME6 {
        get {
            return m_record.c_A95.c_B95.c_ME6;
        }
        set {
            m_record.c_A95.c_B95.c_ME6 = value;
        }
    }

    internal uint c_LE6 {
        get {
            return m_record.c_A95.c_B95.c_LE6;
        }
        set {
            m_record.c_A95.c_B95.c_LE6 = value;
        }
    }

    internal int c_NE6 {
        get {
            return m_record.c_A95.c_B95.c_NE6;
        }
        set {
            m_record.c_A95.c_B95.c_NE6 = value;
        }
    }

    internal uint c_OE6 {
        get {
            return m_record.c_A95.c_B95.c_OE6;
        }
        set {
            m_record.c_A95.c_B95.c_OE6 = value;
        }
    }

    internal int c_PE6 {
        get {
            return m_record.c_A95.c_B95.c_PE6;
        }
        set {
            m_record.c_A95.c_B95.c_PE6 = value;
        }
    }

    internal uint c_QE6 {
        get {
            return m_record.c_A95.c_B95.c_QE6;
        }
        set {
            m_record.c_A95.c_B95.c_QE6 = value;
        }
    }

    internal int c_RE6 {
        get {
            return m_record.c_A95.c_B95.c_RE6;
        }
        set {
            m_record.c_A95.c_B95.c_RE6 = value;
        }
    }

    internal uint c_SE6 {
        get {
            return m_record.c_A95.c_B95.c_SE6;
        }
        set {
            m_record.c_A95.c_B95.c_SE6 = value;
        }
    }

    internal int c_TE6 {
        get {
            return m_record.c_A95.c_B95.c_TE6;
        }
        set {
            m_record.c_A95.c_B95.c_TE6 = value;
        }
    }

    internal uint c_UE6 {
        get {
            return m_record.c_A95.c_B95.c_UE6;
        }
        set {
            m_record.c_A95.c_B95.c_UE6 = value;
        }
    }

    /// <summary>
    /// Int member of another c_B95 pair, handled exactly like the others.
    /// </summary>
    internal int c_VE6 {
        get {
            return m_record.c_A95.c_B95.c_VE6;
        }
        set {
            m_record.c_A95.c_B95.c_VE6 = value;
        }
    }

    internal uint c_WE6 {
        get {
            return m_record.c_A95.c_B95.c_WE6;
        }
        set {
            m_record.c_A95.c_B95.c_WE6 = value;
        }
    }

    internal int c_XE6 {
        get {
            return m_record.c_A95.c_B95.c_XE6;
        }
        set {
            m_record.c_A95.c_B95.c_XE6 = value;
        }
    }

    internal uint c_YE6 {
        get {
            return m_record.c_A95.c_B95.c_YE6;
        }
        set {
            m_record.c_A95.c_B95.c_YE6 = value;
        }
    }

    internal int c_ZE6 {
        get {
            return m_record.c_A95.c_B95.c_ZE6;
        }
        set {
            m_record.c_A95.c_B95.c_ZE6 = value;
        }
    }

    internal uint c_AF6 {
        get {
            return m_record.c_A95.c_B95.c_AF6;
        }
        set {
            m_record.c_A95.c_B95.c_AF6 = value;
        }
    }

    internal int c_BF6 {
        get {
            return m_record.c_A95.c_B95.c_BF6;
        }
        set {
            m_record.c_A95.c_B95.c_BF6 = value;
        }
    }

    internal uint c_CF6 {
        get {
            return m_record.c_A95.c_B95.c_CF6;
        }
        set {
            m_record.c_A95.c_B95.c_CF6 = value;
        }
    }

    internal int c_DF6 {
        get {
            return m_record.c_A95.c_B95.c_DF6;
        }
        set {
            m_record.c_A95.c_B95.c_DF6 = value;
        }
    }

    internal uint c_EF6 {
        get {
            return m_record.c_A95.c_B95.c_EF6;
        }
        set {
            m_record.c_A95.c_B95.c_EF6 = value;
        }
    }

    internal int c_FF6 {
        get {
            return m_record.c_A95.c_B95.c_FF6;
        }
        set {
            m_record.c_A95.c_B95.c_FF6 = value;
        }
    }

    internal uint c_GF6 {
        get {
            return m_record.c_A95.c_B95.c_GF6;
        }
        set {
            m_record.c_A95.c_B95.c_GF6 = value;
        }
    }

    internal int c_HF6 {
        get {
            return m_record.c_A95.c_B95.c_HF6;
        }
        set {
            m_record.c_A95.c_B95.c_HF6 = value;
        }
    }

    internal uint c_JF6 {
        get {
            return m_record.c_A95.c_B95.c_JF6;
        }
        set {
            m_record.c_A95.c_B95.c_JF6 = value;
        }
    }

    internal int c_KF6 {
        get {
            return m_record.c_A95.c_B95.c_KF6;
        }
        set {
            m_record.c_A95.c_B95.c_KF6 = value;
        }
    }

    internal uint c_MF6 {
        get {
            return m_record.c_A95.c_B95.c_MF6;
        }
        set {
            m_record.c_A95.c_B95.c_MF6 = value;
        }
    }

    internal int c_LF6 {
        get {
            return m_record.c_A95.c_B95.c_LF6;
        }
        set {
            m_record.c_A95.c_B95.c_LF6 = value;
        }
    }

    internal uint c_NF6 {
        get {
            return m_record.c_A95.c_B95.c_NF6;
        }
        set {
            m_record.c_A95.c_B95.c_NF6 = value;
        }
    }

    /// <summary>
    /// Signed member; its uint partner c_PF6 follows.
    /// </summary>
    internal int c_OF6 {
        get {
            return m_record.c_A95.c_B95.c_OF6;
        }
        set {
            m_record.c_A95.c_B95.c_OF6 = value;
        }
    }

    internal uint c_PF6 {
        get {
            return m_record.c_A95.c_B95.c_PF6;
        }
        set {
            m_record.c_A95.c_B95.c_PF6 = value;
        }
    }

    internal int c_QF6 {
        get {
            return m_record.c_A95.c_B95.c_QF6;
        }
        set {
            m_record.c_A95.c_B95.c_QF6 = value;
        }
    }

    internal uint c_RF6 {
        get {
            return m_record.c_A95.c_B95.c_RF6;
        }
        set {
            m_record.c_A95.c_B95.c_RF6 = value;
        }
    }

    internal int c_SF6 {
        get {
            return m_record.c_A95.c_B95.c_SF6;
        }
        set {
            m_record.c_A95.c_B95.c_SF6 = value;
        }
    }

    internal uint c_TF6 {
        get {
            return m_record.c_A95.c_B95.c_TF6;
        }
        set {
            m_record.c_A95.c_B95.c_TF6 = value;
        }
    }

    /// <summary>
    /// c_BNE and c_ANE break the int-then-uint rhythm: both are uint. c_UF6 then resumes the
    /// pattern through to c_DG6.
    /// </summary>
    internal uint c_BNE {
        get {
            return m_record.c_A95.c_B95.c_BNE;
        }
        set {
            m_record.c_A95.c_B95.c_BNE = value;
        }
    }

    internal uint c_ANE {
        get {
            return m_record.c_A95.c_B95.c_ANE;
        }
        set {
            m_record.c_A95.c_B95.c_ANE = value;
        }
    }

    /// <summary>
    /// The pairing picks up again here with an int followed by the uint c_VF6.
    /// </summary>
    internal int c_UF6 {
        get {
            return m_record.c_A95.c_B95.c_UF6;
        }
        set {
            m_record.c_A95.c_B95.c_UF6 = value;
        }
    }

    internal uint c_VF6 {
        get {
            return m_record.c_A95.c_B95.c_VF6;
        }
        set {
            m_record.c_A95.c_B95.c_VF6 = value;
        }
    }

    internal int c_WF6 {
        get {
            return m_record.c_A95.c_B95.c_WF6;
        }
        set {
            m_record.c_A95.c_B95.c_WF6 = value;
        }
    }

    internal uint c_XF6 {
        get {
            return m_record.c_A95.c_B95.c_XF6;
        }
        set {
            m_record.c_A95.c_B95.c_XF6 = value;
        }
    }

    internal int c_YF6 {
        get {
            return m_record.c_A95.c_B95.c_YF6;
        }
        set {
            m_record.c_A95.c_B95.c_YF6 = value;
        }
    }

    internal uint c_ZF6 {
        get {
            return m_record.c_A95.c_B95.c_ZF6;
        }
        set {
            m_record.c_A95.c_B95.c_ZF6 = value;
        }
    }

    internal int c_AG6 {
        get {
            return m_record.c_A95.c_B95.c_AG6;
        }
        set {
            m_record.c_A95.c_B95.c_AG6 = value;
        }
    }

    internal uint c_BG6 {
        get {
            return m_record.c_A95.c_B95.c_BG6;
        }
        set {
            m_record.c_A95.c_B95.c_BG6 = value;
        }
    }

    /// <summary>
    /// c_CG6 and c_DG6 form the last pair reached through c_A95.c_B95.
    /// </summary>
    internal int c_CG6 {
        get {
            return m_record.c_A95.c_B95.c_CG6;
        }
        set {
            m_record.c_A95.c_B95.c_CG6 = value;
        }
    }

    internal uint c_DG6 {
        get {
            return m_record.c_A95.c_B95.c_DG6;
        }
        set {
            m_record.c_A95.c_B95.c_DG6 = value;
        }
    }

    /// <summary>
    /// Read-only here: it returns the record's own top-level c_QYB. That member is distinct from
    /// the c_QYB members of c_K75 and c_A85, which c_J75 and c_Z75 write.
    /// </summary>
    internal override int c_QYB { 
        get {
            return m_record.c_QYB;
        }
    }

    /// <summary>
    /// The extended load path, calling c_ZCC with true on the existing m_record. Because it is
    /// internal, it can also be called on an instance that was already built, and it then works on
    /// the same record object.
    /// </summary>
    internal void c_G55 (Stream stream) {
        m_record.c_ZCC (stream, true);
    }

    /// <summary>
    /// The non-extended path, passing false. It is private, so only the stream constructors reach
    /// it.
    /// </summary>
    private void Load (Stream stream) {
        m_record.c_ZCC (stream, false);
    }

    /// <summary>
    /// Forwards the buffer and offset to the record and returns its int result unchanged. This
    /// class does no work on the buffer itself, so all of that work is done by c_O6A.
    /// </summary>
    internal override int c_CBC (byte[] buffer, int offset) {
        return m_record.c_CBC (buffer, offset);
    }
}
}
