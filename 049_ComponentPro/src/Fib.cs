/*
 * Holds the fields of a fixed-layout binary header and moves them to and from a stream with
 * BinaryReader and BinaryWriter, so every multi-byte value is little-endian. c_TYB reads the
 * fields from the stream's current position in one fixed order, and c_FOB writes them back in that
 * same order. The write is a 64-byte prefix produced by c_Z28, then 834 bytes of further fields,
 * zero padding up to offset 1018 and two closing ushort values. c_U57 rewrites only the 64-byte
 * prefix at the start of a MemoryStream, and RereadHeader parses again while keeping two values
 * captured by the first read. Most properties are plain accessors over the fields; c_DP8, c_T77
 * and c_TE8 derive values, and c_Y28 decrements one counter just before each full write.
 */
using System;
using System.IO;
using System.Text;

[System.CLSCompliant(false)]
internal class Fib
{
    /// <summary>
    /// Equals the offset that c_FOB pads to with zeros before writing its two closing ushort
    /// values; the padding code uses the literal 1018 rather than this constant, so changing one
    /// does not change the other.
    /// </summary>
    internal const int c_RYL = 1018;

    ushort c_XR8;

    ushort c_YR8;

    int c_ZR8;

    int c_AS8;

    int c_BS8;

    int c_CS8;

    int c_DS8;

    int c_ES8;

    int c_FS8;

    int c_GS8;

    int c_HS8;

    int c_JS8;

    ushort c_KS8;

    ushort c_MS8;

    ushort c_LS8;

    ushort c_NS8;

    ushort c_OS8;

    ushort c_PS8;

    ushort c_QS8;

    ushort c_RS8;

    ushort c_SS8;

    ushort c_TS8;

    ushort c_US8;

    ushort c_VS8;

    ushort c_WS8;

    ushort c_XS8;

    short c_YS8;

    ushort c_ZS8;

    int c_AT8;

    int c_BT8;

    int c_CT8;

    int c_DT8;

    int c_ET8;

    int c_FT8;

    int c_GT8;

    int c_HT8;

    int c_JT8;

    int c_KT8;

    int c_MT8;

    int c_LT8;

    int c_NT8;

    int c_OT8;

    int c_PT8;

    int c_QT8;

    int c_RT8;

    int c_ST8;

    ushort c_TT8;

    int c_UT8;

    int c_VT8;

    int c_WT8;

    int c_XT8;

    int c_YT8;

    int c_ZT8;

    int c_AU8;

    int c_BU8;

    int c_CU8;

    int c_DU8;

    int c_EU8;

    int c_FU8;

    int c_GU8;

    int c_HU8;

    int c_JU8;

    int c_KU8;

    int c_MU8;

    int c_LU8;

    int c_NU8;

    int c_OU8;

    int c_PU8;

    int c_QU8;

    int c_RU8;

    int c_SU8;

    int c_TU8;

    int c_UU8;

    int c_VU8;

    int c_WU8;

    int c_XU8;

    int c_YU8;

    int c_ZU8;

    int c_AV8;

    int c_BV8;

    int c_CV8;

    int c_DV8;

    int c_EV8;

    ushort c_FV8;

    int c_GV8;

    int c_HV8;

    int c_JV8;

    int c_KV8;

    int c_MV8;

    int c_LV8;

    int c_NV8;

    int c_OV8;

    int c_PV8;

    int c_QV8;

    int c_RV8;

    int c_SV8;

    int c_TV8;

    int c_UV8;

    int c_VV8;

    int c_WV8;

    int c_XV8;

    int c_YV8;

    int c_ZV8;

    int c_AW8;

    int c_BW8;

    int c_CW8;

    int c_DW8;

    int c_EW8;

    int c_FW8;

    int c_GW8;

    int c_HW8;

    int c_JW8;

    int c_KW8;

    int c_MW8;

    int c_LW8;

    int c_NW8;

    int c_OW8;

    int c_PW8;

    int c_QW8;

    int c_RW8;

    short c_V56;

    int c_SW8;

    int c_TW8;

    int c_UW8;

    int c_VW8;

    int c_WW8;

    int c_XW8;

    int c_YW8;

    int c_ZW8;

    int c_AX8;

    int c_BX8;

    int c_CX8;

    int c_DX8;

    int c_EX8;

    int c_FX8;

    int c_GX8;

    int c_HX8;

    int c_JX8;

    int c_KX8;

    int c_MX8;

    int c_LX8;

    int c_NX8;

    int c_OX8;

    int c_PX8;

    int c_QX8;

    int c_RX8;

    int c_SX8;

    int c_TX8;

    int c_UX8;

    int c_VX8;

    int c_WX8;

    int c_XX8;

    int c_YX8;

    int c_ZX8;

    int c_AY8;

    int c_BY8;

    int c_CY8;

    short c_DY8;

    int c_EY8;

    int c_FY8;

    int c_GY8;

    int c_HY8;

    int c_JY8;

    int c_KY8;

    int c_MY8;

    int c_LY8;

    int c_NY8;

    int c_OY8;

    int c_PY8;

    int c_QY8;

    int c_RY8;

    int c_SY8;

    int c_TY8;

    int c_UY8;

    int c_VY8;

    int c_WY8;

    int c_XY8;

    int c_YY8;

    int c_ZY8;

    int c_AZ8;

    int c_BZ8;

    int c_CZ8;

    int c_DZ8;

    int c_EZ8;

    int c_FZ8;

    int c_GZ8;

    int c_HZ8;

    int c_JZ8;

    int c_KZ8;

    int c_MZ8;

    int c_LZ8;

    int c_NZ8;

    int c_OZ8;

    int c_PZ8;

    int c_QZ8;

    int c_RZ8;

    int c_SZ8;

    int c_TZ8;

    int c_UZ8;

    int c_VZ8;

    int c_WZ8;

    int c_XZ8;

    int c_YZ8;

    int c_ZZ8;

    int c_A08;

    int c_B08;

    int c_C08;

    int c_D08;

    int c_E08;

    int c_F08;

    int c_G08;

    int c_H08;

    int c_J08;

    int c_K08;

    int c_M08;

    int c_L08;

    int c_N08;

    int c_O08;

    int c_P08;

    int c_Q08;

    int c_R08;

    int c_S08;

    int c_T08;

    int c_U08;

    int c_V08;

    int c_W08;

    int c_X08;

    int c_Y08;

    int c_Z08;

    int c_A18;

    int c_B18;

    /// <summary>
    /// Not part of the stream layout: every c_TYB call sets it to 8 and neither writer emits it,
    /// while a new instance leaves it at 0.
    /// </summary>
    int c_PJN;

    bool c_C18;

    bool c_D18;

    bool c_E18;

    bool c_F18;

    /// <summary>
    /// Four-bit value taken from the high nibble of the first flag byte, so a read yields 0 to 15;
    /// c_Z28 keeps only its low four bits on write.
    /// </summary>
    int c_G18;

    bool c_H18;

    bool c_J18;

    bool c_K18;

    ushort c_M18;

    /// <summary>
    /// Written by c_Z28 only when c_H18 is false; with c_H18 set the stream receives 52 instead,
    /// though reading always loads the four bytes present.
    /// </summary>
    uint c_L18;

    ushort c_N18;

    byte c_O18;

    bool c_P18;

    bool c_Q18;

    bool c_R18;

    bool c_S18;

    bool c_T18;

    bool c_U18;

    ushort c_V18;

    ushort c_W18;

    /// <summary>
    /// Base term of the sum in c_DP8; the constructor sets it to 2048 and a read replaces it with
    /// the stream's value.
    /// </summary>
    int c_X18;

    /// <summary>
    /// Copy of c_KS8 captured by a c_TYB(Stream) call and restored into c_KS8 by RereadHeader;
    /// stays 0 until the first such read.
    /// </summary>
    ushort c_QX6;

    /// <summary>
    /// Same role as c_QX6, for c_ZS8.
    /// </summary>
    ushort c_RX6;

    bool c_Y18;

    bool c_Z18;

    bool c_A28;

    bool c_B28;

    /// <summary>
    /// Only consulted by c_T77, so it changes the multiplier in c_DP8 and nothing in the byte
    /// layout; it defaults to the UTF-16 Unicode encoding instance.
    /// </summary>
    System.Text.Encoding c_EWN = System.Text.Encoding.Unicode;

    /// <summary>
    /// Sets the values an instance writes when no stream has been read; c_TYB overwrites every one
    /// of them, and fields not assigned here start at zero or false.
    /// </summary>
    internal Fib()
    {
        c_XR8 = 0xA5EC;
        c_TT8 = 0xC1;
        c_FV8 = 0x4035;
        c_V56 = 0x0409;
        c_E18 = false;
        c_K18 = true;
        c_M18 = 0xBF;
        c_T18 = true;
        c_U18 = false;
        c_KS8 = 14;
        c_MS8 = 0x6A62;
        c_LS8 = 0x6A62;
        c_NS8 = 0x32CF;
        c_OS8 = 0x32CF;
        c_YS8 = 0x0409;
        c_ZS8 = 22;
        c_LT8 = c_NT8 = c_OT8 = 0xFFFFF;
        c_YR8 = 108;
        c_BT8 = c_CT8 = 0x2C8C;
        // Goes through the property, so this sets c_X18, the base used by c_DP8.
        c_G75 = 2048;
        // Sets c_J18 through its property, which makes c_TE8 return "1Table" for a fresh instance.
        c_C28 = true;
    }

    /// <summary>
    /// Read-only view of c_E18, bit 0x04 of the first flag byte, reached through c_KO7.
    /// </summary>
    internal bool c_Y47
    {
        get { return this.c_KO7; }
    }

    internal string c_TE8
    {
        // Prefixes "Table" with "1" when c_C28 (bit 0x02 of the second flag byte) is set and with
        // "0" otherwise, giving "1Table" or "0Table".
        get { return (c_C28 ? "1" : "0") + "Table"; }
    }

    /// <summary>
    /// Swapping the encoding changes c_T77 and therefore the next c_DP8 result; values already
    /// stored are left as they are.
    /// </summary>
    internal System.Text.Encoding c_D3B
    {
        get { return c_EWN; }

        set { c_EWN = value; }
    }

    /// <summary>
    /// Width multiplier for c_DP8: 1 only when c_EWN is the Encoding.UTF8 object itself, since !=
    /// compares references here, and 2 otherwise, including the default Unicode encoding.
    /// </summary>
    internal int c_T77
    {
        get
        {
            if (c_EWN != System.Text.Encoding.UTF8)
                return 2;
            else
                return 1;
        }
    }

    internal ushort c_D65
    {
        get { return c_XR8; }

        set { c_XR8 = value; }
    }

    internal ushort c_Y85 { get { return c_YR8; } set { c_YR8 = value; } }

    internal int c_Z85 { get { return c_ZR8; } set { c_ZR8 = value; } }

    internal int c_C95 { get { return c_AS8; } set { c_AS8 = value; } }

    internal int c_D95 { get { return c_BS8; } set { c_BS8 = value; } }

    internal int c_E95 { get { return c_CS8; } set { c_CS8 = value; } }

    internal int c_F95 { get { return c_DS8; } set { c_DS8 = value; } }

    internal int c_G95 { get { return c_ES8; } set { c_ES8 = value; } }

    internal int c_H95 { get { return c_FS8; } set { c_FS8 = value; } }

    internal int c_J95 { get { return c_GS8; } set { c_GS8 = value; } }

    internal int c_K95 { get { return c_HS8; } set { c_HS8 = value; } }

    /// <summary>
    /// Backed by c_JS8, which c_DP8 overwrites with its computed total; c_FOB writes whatever is
    /// stored at that moment.
    /// </summary>
    internal int c_H75 { get { return c_JS8; } set { c_JS8 = value; } }

    /// <summary>
    /// Backed by c_KS8; after RereadHeader it holds the value from the first read, not the one in
    /// the stream.
    /// </summary>
    internal ushort c_J75 { get { return c_KS8; } set { c_KS8 = value; } }

    internal ushort c_M75 { get { return c_MS8; } set { c_MS8 = value; } }

    internal ushort c_L75 { get { return c_LS8; } set { c_LS8 = value; } }

    internal ushort c_N75 { get { return c_NS8; } set { c_NS8 = value; } }

    internal ushort c_D28 { get { return c_OS8; } set { c_OS8 = value; } }

    internal short c_Y75 { get { return c_YS8; } set { c_YS8 = value; } }

    /// <summary>
    /// Backed by c_ZS8; after RereadHeader it holds the value from the first read, not the one in
    /// the stream.
    /// </summary>
    internal ushort c_Z75 { get { return c_ZS8; } set { c_ZS8 = value; } }

    internal int c_B85 { get { return c_AT8; } set { c_AT8 = value; } }

    internal int c_C85 { get { return c_BT8; } set { c_BT8 = value; } }

    internal int c_D85 { get { return c_CT8; } set { c_CT8 = value; } }

    /// <summary>
    /// c_E85 through c_L85, leaving out c_H85, are the seven terms c_DP8 adds; all of them except
    /// c_E85 are also the counters c_Y28 decrements.
    /// </summary>
    internal int c_E85 { get { return c_DT8; } set { c_DT8 = value; } }

    internal int c_F85 { get { return c_ET8; } set { c_ET8 = value; } }

    internal int c_G85 { get { return c_FT8; } set { c_FT8 = value; } }

    internal int c_H85 { get { return c_GT8; } set { c_GT8 = value; } }

    internal int c_J85 { get { return c_HT8; } set { c_HT8 = value; } }

    internal int c_K85 { get { return c_JT8; } set { c_JT8 = value; } }

    internal int c_M85 { get { return c_KT8; } set { c_KT8 = value; } }

    internal int c_L85 { get { return c_MT8; } set { c_MT8 = value; } }

    /// <summary>
    /// c_N85, c_Q85 and c_T85 start at 0xFFFFF from the constructor until a read replaces them.
    /// </summary>
    internal int c_N85 { get { return c_LT8; } set { c_LT8 = value; } }

    internal int c_Q85 { get { return c_NT8; } set { c_NT8 = value; } }

    internal int c_T85 { get { return c_OT8; } set { c_OT8 = value; } }

    internal int c_U85 { get { return c_PT8; } set { c_PT8 = value; } }

    internal int c_V85 { get { return c_QT8; } set { c_QT8 = value; } }

    internal int c_W85 { get { return c_RT8; } set { c_RT8 = value; } }

    internal int c_X85 { get { return c_ST8; } set { c_ST8 = value; } }

    /// <summary>
    /// Backed by c_TT8, the second ushort of the stream; a read that finds 101 through 105 there
    /// throws.
    /// </summary>
    internal ushort c_E28 { get { return c_TT8; } set { c_TT8 = value; } }

    internal int c_TG6 { get { return c_UT8; } set { c_UT8 = value; } }

    internal int c_NA6 { get { return c_VT8; } set { c_VT8 = value; } }

    internal int c_OA6 { get { return c_WT8; } set { c_WT8 = value; } }

    internal int c_PA6 { get { return c_XT8; } set { c_XT8 = value; } }

    internal int c_QA6 { get { return c_YT8; } set { c_YT8 = value; } }

    internal int c_RA6 { get { return c_ZT8; } set { c_ZT8 = value; } }

    internal int c_SA6 { get { return c_AU8; } set { c_AU8 = value; } }

    internal int c_RS5 { get { return c_BU8; } set { c_BU8 = value; } }

    internal int c_SS5 { get { return c_CU8; } set { c_CU8 = value; } }

    internal int c_YR5 { get { return c_DU8; } set { c_DU8 = value; } }

    internal int c_M95 { get { return c_EU8; } set { c_EU8 = value; } }

    internal int c_L95 { get { return c_FU8; } set { c_FU8 = value; } }

    internal int c_N95 { get { return c_GU8; } set { c_GU8 = value; } }

    internal int c_O95 { get { return c_HU8; } set { c_HU8 = value; } }

    internal int c_P95 { get { return c_JU8; } set { c_JU8 = value; } }

    internal int c_F28 { get { return c_KU8; } set { c_KU8 = value; } }

    internal int c_G28 { get { return c_MU8; } set { c_MU8 = value; } }

    internal int c_S95 { get { return c_LU8; } set { c_LU8 = value; } }

    internal int c_T95 { get { return c_NU8; } set { c_NU8 = value; } }

    internal int c_U95 { get { return c_OU8; } set { c_OU8 = value; } }

    internal int c_V95 { get { return c_PU8; } set { c_PU8 = value; } }

    internal int c_W95 { get { return c_QU8; } set { c_QU8 = value; } }

    internal int c_X95 { get { return c_RU8; } set { c_RU8 = value; } }

    internal int c_Y95 { get { return c_SU8; } set { c_SU8 = value; } }

    internal int c_Z95 { get { return c_TU8; } set { c_TU8 = value; } }

    internal int c_AA6 { get { return c_UU8; } set { c_UU8 = value; } }

    internal int c_BA6 { get { return c_VU8; } set { c_VU8 = value; } }

    internal int c_CA6 { get { return c_WU8; } set { c_WU8 = value; } }

    internal int c_DA6 { get { return c_XU8; } set { c_XU8 = value; } }

    internal int c_EA6 { get { return c_YU8; } set { c_YU8 = value; } }

    internal int c_FA6 { get { return c_ZU8; } set { c_ZU8 = value; } }

    internal int c_GA6 { get { return c_AV8; } set { c_AV8 = value; } }

    internal int c_HA6 { get { return c_BV8; } set { c_BV8 = value; } }

    internal int c_QG6 { get { return c_CV8; } set { c_CV8 = value; } }

    internal int c_RG6 { get { return c_DV8; } set { c_DV8 = value; } }

    internal int c_SG6 { get { return c_EV8; } set { c_EV8 = value; } }

    internal ushort c_F65 { get { return c_FV8; } set { c_FV8 = value; } }

    internal int c_RB6 { get { return c_GV8; } set { c_GV8 = value; } }

    internal int c_SB6 { get { return c_HV8; } set { c_HV8 = value; } }

    internal int c_TB6 { get { return c_JV8; } set { c_JV8 = value; } }

    internal int c_UB6 { get { return c_KV8; } set { c_KV8 = value; } }

    internal int c_VB6 { get { return c_MV8; } set { c_MV8 = value; } }

    internal int c_WB6 { get { return c_LV8; } set { c_LV8 = value; } }

    internal int c_XB6 { get { return c_NV8; } set { c_NV8 = value; } }

    internal int c_YB6 { get { return c_OV8; } set { c_OV8 = value; } }

    internal int c_ZB6 { get { return c_PV8; } set { c_PV8 = value; } }

    internal int c_AC6 { get { return c_QV8; } set { c_QV8 = value; } }

    internal int c_BS5 { get { return c_RV8; } set { c_RV8 = value; } }

    internal int c_CS5 { get { return c_SV8; } set { c_SV8 = value; } }

    internal int c_DS5 { get { return c_TV8; } set { c_TV8 = value; } }

    internal int c_TA6 { get { return c_UV8; } set { c_UV8 = value; } }

    internal int c_UA6 { get { return c_VV8; } set { c_VV8 = value; } }

    internal int c_VA6 { get { return c_WV8; } set { c_WV8 = value; } }

    internal int c_WA6 { get { return c_XV8; } set { c_XV8 = value; } }

    internal int c_XA6 { get { return c_YV8; } set { c_YV8 = value; } }

    internal int c_YA6 { get { return c_ZV8; } set { c_ZV8 = value; } }

    internal int c_ZA6 { get { return c_AW8; } set { c_AW8 = value; } }

    internal int c_AB6 { get { return c_BW8; } set { c_BW8 = value; } }

    internal int c_BB6 { get { return c_CW8; } set { c_CW8 = value; } }

    internal int c_CB6 { get { return c_DW8; } set { c_DW8 = value; } }

    internal int c_DB6 { get { return c_EW8; } set { c_EW8 = value; } }

    internal int c_EB6 { get { return c_FW8; } set { c_FW8 = value; } }

    internal int c_FB6 { get { return c_GW8; } set { c_GW8 = value; } }

    internal int c_GB6 { get { return c_HW8; } set { c_HW8 = value; } }

    internal int c_HB6 { get { return c_JW8; } set { c_JW8 = value; } }

    internal int c_JB6 { get { return c_KW8; } set { c_KW8 = value; } }

    internal int c_KB6 { get { return c_MW8; } set { c_MW8 = value; } }

    internal int c_MB6 { get { return c_LW8; } set { c_LW8 = value; } }

    internal int c_LB6 { get { return c_NW8; } set { c_NW8 = value; } }

    internal int c_NB6 { get { return c_OW8; } set { c_OW8 = value; } }

    internal int c_OB6 { get { return c_PW8; } set { c_PW8 = value; } }

    internal int c_PB6 { get { return c_QW8; } set { c_QW8 = value; } }

    internal int c_QB6 { get { return c_RW8; } set { c_RW8 = value; } }

    internal short c_KFH { get { return c_V56; } set { c_V56 = value; } }

    internal int c_H28 { get { return c_SW8; } set { c_SW8 = value; } }

    internal int c_DD6 { get { return c_TW8; } set { c_TW8 = value; } }

    internal int c_ED6 { get { return c_UW8; } set { c_UW8 = value; } }

    internal int c_FD6 { get { return c_VW8; } set { c_VW8 = value; } }

    internal int c_GD6 { get { return c_WW8; } set { c_WW8 = value; } }

    internal int c_YF6 { get { return c_S08; } set { c_S08 = value; } }

    internal int c_ZF6 { get { return c_T08; } set { c_T08 = value; } }

    internal int c_HD6 { get { return c_XW8; } set { c_XW8 = value; } }

    internal int c_JD6 { get { return c_YW8; } set { c_YW8 = value; } }

    internal int c_KD6 { get { return c_ZW8; } set { c_ZW8 = value; } }

    internal int c_MD6 { get { return c_AX8; } set { c_AX8 = value; } }

    internal int c_BD7 { get { return c_BX8; } set { c_BX8 = value; } }

    internal int c_BC6 { get { return c_CX8; } set { c_CX8 = value; } }

    internal int c_CC6 { get { return c_DX8; } set { c_DX8 = value; } }

    internal int c_DC6 { get { return c_EX8; } set { c_EX8 = value; } }

    internal int c_EC6 { get { return c_FX8; } set { c_FX8 = value; } }

    internal int c_FC6 { get { return c_GX8; } set { c_GX8 = value; } }

    internal int c_GC6 { get { return c_HX8; } set { c_HX8 = value; } }

    internal int c_HC6 { get { return c_JX8; } set { c_JX8 = value; } }

    internal int c_JC6 { get { return c_KX8; } set { c_KX8 = value; } }

    internal int c_KC6 { get { return c_MX8; } set { c_MX8 = value; } }

    internal int c_J28 { get { return c_LX8; } set { c_LX8 = value; } }

    internal int c_K28 { get { return c_NX8; } set { c_NX8 = value; } }

    internal int c_NC6 { get { return c_OX8; } set { c_OX8 = value; } }

    internal int c_OC6 { get { return c_PX8; } set { c_PX8 = value; } }

    internal int c_PC6 { get { return c_QX8; } set { c_QX8 = value; } }

    internal int c_QC6 { get { return c_RX8; } set { c_RX8 = value; } }

    internal int c_RC6 { get { return c_SX8; } set { c_SX8 = value; } }

    internal int c_SC6 { get { return c_TX8; } set { c_TX8 = value; } }

    internal int c_TC6 { get { return c_UX8; } set { c_UX8 = value; } }

    internal int c_UC6 { get { return c_VX8; } set { c_VX8 = value; } }

    internal int c_VC6 { get { return c_WX8; } set { c_WX8 = value; } }

    internal int c_WC6 { get { return c_XX8; } set { c_XX8 = value; } }

    internal int c_XC6 { get { return c_YX8; } set { c_YX8 = value; } }

    internal int c_YC6 { get { return c_ZX8; } set { c_ZX8 = value; } }

    internal int c_M28 { get { return c_AY8; } set { c_AY8 = value; } }

    internal int c_L28 { get { return c_BY8; } set { c_BY8 = value; } }

    internal int c_N28 { get { return c_CY8; } set { c_CY8 = value; } }

    internal short c_G65 { get { return c_DY8; } set { c_DY8 = value; } }

    internal int c_CD7 { get { return c_EY8; } set { c_EY8 = value; } }

    internal int c_OD6 { get { return c_FY8; } set { c_FY8 = value; } }

    internal int c_PD6 { get { return c_GY8; } set { c_GY8 = value; } }

    internal int c_SD6 { get { return c_KY8; } set { c_KY8 = value; } }

    internal int c_O28 { get { return c_MY8; } set { c_MY8 = value; } }

    internal int c_UD6 { get { return c_LY8; } set { c_LY8 = value; } }

    internal int c_VD6 { get { return c_NY8; } set { c_NY8 = value; } }

    internal int c_RE6 { get { return c_JZ8; } set { c_JZ8 = value; } }

    internal int c_SE6 { get { return c_KZ8; } set { c_KZ8 = value; } }

    internal int c_TE6 { get { return c_MZ8; } set { c_MZ8 = value; } }

    internal int c_UE6 { get { return c_LZ8; } set { c_LZ8 = value; } }

    internal int c_VE6 { get { return c_NZ8; } set { c_NZ8 = value; } }

    internal int c_WE6 { get { return c_OZ8; } set { c_OZ8 = value; } }

    internal int c_ED7 { get { return c_PZ8; } set { c_PZ8 = value; } }

    internal int c_FD7 { get { return c_QZ8; } set { c_QZ8 = value; } }

    internal int c_QF6 { get { return c_H08; } set { c_H08 = value; } }

    internal int c_RF6 { get { return c_J08; } set { c_J08 = value; } }

    internal int c_SF6 { get { return c_K08; } set { c_K08 = value; } }

    internal int c_TF6 { get { return c_M08; } set { c_M08 = value; } }

    internal int c_AG6 { get { return c_U08; } set { c_U08 = value; } }

    internal int c_BG6 { get { return c_V08; } set { c_V08 = value; } }

    internal int c_O85 { get { return c_Y08; } set { c_Y08 = value; } }

    internal int c_R85 { get { return c_Z08; } set { c_Z08 = value; } }

    internal int c_P85 { get { return c_A18; } set { c_A18 = value; } }

    internal int c_S85 { get { return c_B18; } set { c_B18 = value; } }

    /// <summary>
    /// Backed by c_PJN, which each read sets to 8 and which no writer emits.
    /// </summary>
    internal int c_DUD { get { return c_PJN; } set { c_PJN = value; } }

    internal bool c_WO8 { get { return c_C18; } set { c_C18 = value; } }

    internal bool c_P28 { get { return c_D18; } set { c_D18 = value; } }

    /// <summary>
    /// Bit 0x04 of the first flag byte, read by c_TYB and written back by c_Z28.
    /// </summary>
    internal bool c_KO7 { get { return c_E18; } set { c_E18 = value; } }

    internal bool c_YGX { get { return c_F18; } set { c_F18 = value; } }

    /// <summary>
    /// Only the low four bits survive a write: 3 is stored as 0x30, while 17 becomes 0x110, is
    /// masked to 0x10 and reads back as 1.
    /// </summary>
    internal int c_Q28 { get { return c_G18; } set { c_G18 = value; } }

    internal bool c_T57 { get { return c_H18; } set { c_H18 = value; } }

    /// <summary>
    /// Bit 0x02 of the second flag byte; it selects the digit c_TE8 returns.
    /// </summary>
    internal bool c_C28 { get { return c_J18; } set { c_J18 = value; } }

    internal bool c_R28 { get { return c_K18; } set { c_K18 = value; } }

    internal ushort c_U65 { get { return c_M18; } set { c_M18 = value; } }

    /// <summary>
    /// c_Z28 writes 52 in place of this value whenever c_T57 is true.
    /// </summary>
    internal uint c_V65 { get { return c_L18; } set { c_L18 = value; } }

    internal ushort c_S28 { get { return c_N18; } set { c_N18 = value; } }

    internal byte c_W65 { get { return c_O18; } set { c_O18 = value; } }

    internal bool c_T28 { get { return c_P18; } set { c_P18 = value; } }

    internal bool c_U28 { get { return c_Q18; } set { c_Q18 = value; } }

    internal bool c_A75 { get { return c_R18; } set { c_R18 = value; } }

    internal bool c_V28 { get { return c_S18; } set { c_S18 = value; } }

    internal bool c_W28 { get { return c_T18; } set { c_T18 = value; } }

    internal bool c_X28 { get { return c_U18; } set { c_U18 = value; } }

    internal ushort c_E75 { get { return c_V18; } set { c_V18 = value; } }

    internal ushort c_F75 { get { return c_W18; } set { c_W18 = value; } }

    /// <summary>
    /// Written as the four bytes at offsets 24-27 of the prefix.
    /// </summary>
    internal int c_G75 { get { return c_X18; } set { c_X18 = value; } }

    internal int c_UF6 { get { return c_O08; } set { c_O08 = value; } }

    internal int c_VF6 { get { return c_P08; } set { c_P08 = value; } }

    internal bool c_XGX { get { return c_Y18; } set { c_Y18 = value; } }

    internal int c_QD6 { get { return c_HY8; } set { c_HY8 = value; } }

    internal int c_RD6 { get { return c_JY8; } set { c_JY8 = value; } }

    /// <summary>
    /// Parses the header from the stream's current position and records c_KS8 and c_ZS8 into c_QX6
    /// and c_RX6 for a later RereadHeader.
    /// </summary>
    internal void c_TYB(Stream c_OUB)
    {
        c_TYB(c_OUB, false);
    }

    /// <summary>
    /// Writes the full header: one counter is decremented, then come the 64-byte prefix, 834 bytes
    /// of further fields, zero bytes up to absolute position 1018 and two ushort values, ending at
    /// position 1022 when started at 0. c_JS8 is written as stored, because c_DP8 is not called
    /// here.
    /// </summary>
    internal void c_FOB(Stream c_OUB)
    {
        // The decrement happens before anything is written, so the output already carries it, and
        // each call lowers a counter again: writing twice gives two decrements.
        c_Y28();
        // The writer is neither flushed nor disposed; each Write passes its bytes on to the stream
        // at once, which the padding below relies on when it reads c_OUB.Position, and the
        // caller's stream stays open.
        BinaryWriter vnb = new BinaryWriter(c_OUB);

        // Std Dop
        c_Z28(vnb);

        // From here the order matches c_TYB field for field; starting at 0, c_AT8 lands at offset
        // 64 and every value is four bytes except c_YR8.
        vnb.Write(c_AT8);
        vnb.Write(c_BT8);
        vnb.Write(c_CT8);
        vnb.Write(c_DT8);
        vnb.Write(c_ET8);
        vnb.Write(c_FT8);
        vnb.Write(c_GT8);
        vnb.Write(c_HT8);
        vnb.Write(c_JT8);
        vnb.Write(c_KT8);
        vnb.Write(c_MT8);
        vnb.Write(c_LT8);
        vnb.Write(c_Y08);
        vnb.Write(c_A18);
        vnb.Write(c_NT8);
        vnb.Write(c_Z08);
        vnb.Write(c_B18);
        vnb.Write(c_OT8);
        vnb.Write(c_PT8);

        vnb.Write(c_QT8);
        vnb.Write(c_RT8);
        vnb.Write(c_ST8);
        // c_YR8 is a ushort, so BinaryWriter writes two bytes here (offsets 152-153 when started
        // at 0) and the following ints begin at 154.
        vnb.Write(c_YR8);
        vnb.Write(c_ZR8);
        vnb.Write(c_AS8);
        vnb.Write(c_BS8);
        vnb.Write(c_CS8);
        vnb.Write(c_DS8);
        vnb.Write(c_ES8);
        vnb.Write(c_FS8);
        vnb.Write(c_GS8);
        vnb.Write(c_HS8);
        vnb.Write(c_EU8);
        vnb.Write(c_FU8);
        vnb.Write(c_GU8);
        vnb.Write(c_HU8);
        vnb.Write(c_JU8);
        vnb.Write(c_KU8);
        vnb.Write(c_MU8);
        vnb.Write(c_LU8);
        vnb.Write(c_NU8);
        vnb.Write(c_OU8);
        vnb.Write(c_PU8);
        vnb.Write(c_QU8);
        vnb.Write(c_RU8);
        vnb.Write(c_SU8);
        vnb.Write(c_TU8);
        vnb.Write(c_UU8);
        vnb.Write(c_VU8);
        vnb.Write(c_WU8);
        vnb.Write(c_XU8);
        vnb.Write(c_YU8);
        vnb.Write(c_ZU8);
        vnb.Write(c_AV8);
        vnb.Write(c_BV8);
        vnb.Write(c_CV8);
        vnb.Write(c_DV8);
        vnb.Write(c_EV8);
        vnb.Write(c_UT8);
        vnb.Write(c_VT8);
        vnb.Write(c_WT8);
        vnb.Write(c_XT8);
        vnb.Write(c_YT8);
        vnb.Write(c_ZT8);
        vnb.Write(c_AU8);
        vnb.Write(c_BU8);
        vnb.Write(c_CU8);
        vnb.Write(c_DU8);
        vnb.Write(c_RV8);
        vnb.Write(c_SV8);
        vnb.Write(c_TV8);
        vnb.Write(c_UV8);
        vnb.Write(c_VV8);
        vnb.Write(c_WV8);
        vnb.Write(c_XV8);
        vnb.Write(c_YV8);
        vnb.Write(c_ZV8);
        vnb.Write(c_AW8);
        vnb.Write(c_BW8);
        vnb.Write(c_CW8);
        vnb.Write(c_DW8);
        vnb.Write(c_EW8);
        vnb.Write(c_FW8);
        vnb.Write(c_GW8);
        vnb.Write(c_HW8);
        vnb.Write(c_JW8);
        vnb.Write(c_KW8);
        vnb.Write(c_MW8);
        vnb.Write(c_LW8);
        vnb.Write(c_NW8);
        vnb.Write(c_OW8);
        vnb.Write(c_PW8);
        vnb.Write(c_QW8);
        vnb.Write(c_RW8);
        vnb.Write(c_GV8);
        vnb.Write(c_HV8);
        vnb.Write(c_JV8);
        vnb.Write(c_KV8);
        vnb.Write(c_MV8);
        vnb.Write(c_LV8);
        vnb.Write(c_NV8);
        vnb.Write(c_OV8);
        vnb.Write(c_PV8);
        vnb.Write(c_QV8);
        vnb.Write(c_CX8);
        vnb.Write(c_DX8);
        vnb.Write(c_EX8);
        vnb.Write(c_FX8);
        vnb.Write(c_GX8);
        vnb.Write(c_HX8);
        vnb.Write(c_JX8);
        vnb.Write(c_KX8);
        vnb.Write(c_MX8);
        vnb.Write(c_LX8);
        vnb.Write(c_NX8);
        vnb.Write(c_OX8);
        vnb.Write(c_PX8);
        vnb.Write(c_QX8);
        vnb.Write(c_RX8);
        vnb.Write(c_SX8);
        vnb.Write(c_TX8);
        vnb.Write(c_UX8);
        vnb.Write(c_VX8);
        vnb.Write(c_WX8);
        vnb.Write(c_XX8);
        vnb.Write(c_YX8);
        vnb.Write(c_ZX8);
        vnb.Write(c_AY8);
        vnb.Write(c_BY8);
        vnb.Write(c_CY8);
        vnb.Write(c_SW8);
        vnb.Write(c_TW8);
        vnb.Write(c_UW8);
        vnb.Write(c_VW8);
        vnb.Write(c_WW8);
        vnb.Write(c_XW8);
        vnb.Write(c_YW8);
        vnb.Write(c_ZW8);
        vnb.Write(c_AX8);
        vnb.Write(c_BX8);
        vnb.Write(c_EY8);
        vnb.Write(c_FY8);
        vnb.Write(c_GY8);
        vnb.Write(c_HY8);
        vnb.Write(c_JY8);
        vnb.Write(c_KY8);
        vnb.Write(c_MY8);
        vnb.Write(c_LY8);
        vnb.Write(c_NY8);
        vnb.Write(c_OY8);
        vnb.Write(c_PY8);
        vnb.Write(c_QY8);
        vnb.Write(c_RY8);
        vnb.Write(c_SY8);
        vnb.Write(c_TY8);
        vnb.Write(c_UY8);
        vnb.Write(c_VY8);
        vnb.Write(c_WY8);
        vnb.Write(c_XY8);
        vnb.Write(c_YY8);
        vnb.Write(c_ZY8);
        vnb.Write(c_AZ8);
        vnb.Write(c_BZ8);
        vnb.Write(c_CZ8);
        vnb.Write(c_DZ8);
        vnb.Write(c_EZ8);
        vnb.Write(c_FZ8);
        vnb.Write(c_GZ8);
        vnb.Write(c_HZ8);
        vnb.Write(c_JZ8);
        vnb.Write(c_KZ8);
        vnb.Write(c_MZ8);
        vnb.Write(c_LZ8);
        vnb.Write(c_NZ8);
        vnb.Write(c_OZ8);
        vnb.Write(c_PZ8);
        vnb.Write(c_QZ8);
        vnb.Write(c_RZ8);
        vnb.Write(c_SZ8);
        vnb.Write(c_TZ8);
        vnb.Write(c_UZ8);
        vnb.Write(c_VZ8);
        vnb.Write(c_WZ8);
        vnb.Write(c_XZ8);
        vnb.Write(c_YZ8);
        vnb.Write(c_ZZ8);
        vnb.Write(c_A08);
        vnb.Write(c_B08);
        vnb.Write(c_C08);
        vnb.Write(c_D08);
        vnb.Write(c_E08);
        vnb.Write(c_F08);
        vnb.Write(c_G08);
        vnb.Write(c_H08);
        vnb.Write(c_J08);
        vnb.Write(c_K08);
        vnb.Write(c_M08);
        vnb.Write(c_L08);
        vnb.Write(c_N08);
        vnb.Write(c_O08);
        vnb.Write(c_P08);
        vnb.Write(c_Q08);
        vnb.Write(c_R08);
        vnb.Write(c_S08);
        vnb.Write(c_T08);
        vnb.Write(c_U08);
        vnb.Write(c_V08);
        vnb.Write(c_W08);
        vnb.Write(c_X08);

        // Pads with zeros from the current absolute position up to 1018; with the header starting
        // at 0 that is 1018 - 898 = 120 bytes. A header that started past position 120 makes the
        // size negative and the allocation throws.
        byte[] b = new byte[1018 - c_OUB.Position];
        c_OUB.Write(b, 0, b.Length);
        // Two closing ushort values at offsets 1018-1021; c_TYB reads neither these nor the
        // padding back.
        vnb.Write((ushort)2);
        vnb.Write((ushort)0xD9);
    }

    /// <summary>
    /// Parses the header again but keeps c_KS8 and c_ZS8 as recorded by the previous c_TYB(Stream)
    /// call; nothing here seeks, so the caller must position the stream.
    /// </summary>
    internal void RereadHeader(Stream c_OUB)
    {
        c_TYB(c_OUB, true);
    }

    /// <summary>
    /// Overwrites only the first 64 bytes of the MemoryStream with the current prefix values and
    /// leaves everything after them untouched; unlike c_FOB it does not run c_Y28, and the stream
    /// ends at position 64.
    /// </summary>
    internal void c_U57(MemoryStream c_OUB)
    {
        BinaryWriter vnb = new BinaryWriter(c_OUB);
        // Seeking through the writer moves the underlying stream, so the prefix lands at offset 0
        // wherever the stream was before.
        vnb.Seek(0, SeekOrigin.Begin);
        // Std Dop
        c_Z28(vnb);
    }

    /// <summary>
    /// Recomputes c_JS8 as c_X18 plus seven count fields times c_T77. With c_X18 = 2048 and counts
    /// summing to 100, the default Unicode encoding gives 2048 + 100 * 2 = 2248, and UTF8 gives
    /// 2148.
    /// </summary>
    internal void c_DP8()
    {
        // Uses int arithmetic, so in the default unchecked context a total past int.MaxValue wraps
        // to a negative number.
        c_H75 = c_G75 + (c_E85 + c_F85 + c_G85 + c_J85 + c_K85 + c_M85 + c_L85) * c_T77;
    }


    #region function

    /// <summary>
    /// Lowers exactly one counter by one, taking the first positive one in the order c_MT8, c_KT8,
    /// c_JT8, c_HT8, c_FT8, c_ET8; c_DT8 and c_GT8 are never touched. With c_MT8 = 0 and c_KT8 = 3,
    /// only c_KT8 changes, to 2; when all six are zero or negative nothing changes.
    /// </summary>
    void c_Y28()
    {
        if (c_MT8 > 0)
        {
            c_MT8--;
        }
        else if (c_KT8 > 0)
        {
            c_KT8--;
        }
        else if (c_JT8 > 0)
        {
            c_JT8--;
        }
        else if (c_HT8 > 0)
        {
            c_HT8--;
        }
        else if (c_FT8 > 0)
        {
            c_FT8--;
        }
        else if (c_ET8 > 0)
        {
            c_ET8--;
        }
    }

    /// <summary>
    /// Reads fields in exactly the order c_FOB writes them, 898 bytes in all, from the current
    /// position. A stream that ends early makes BinaryReader throw EndOfStreamException, and the
    /// fields read up to then stay replaced.
    /// </summary>
    void c_TYB(Stream c_OUB, bool c_WX6)
    {
        // The reader is not disposed, so the caller's stream stays open after parsing.
        BinaryReader wnb = new BinaryReader(c_OUB);

        c_XR8 = wnb.ReadUInt16();
        c_TT8 = wnb.ReadUInt16();
        // The check runs after only four bytes are consumed, so on 101 through 105 c_XR8 and c_TT8
        // are already overwritten while the other fields keep their earlier values; 100 and 106
        // pass.
        if (c_TT8 >= 101 && c_TT8 <= 105)
            throw new Exception("This file format is not supported");

        // Set on every read, whatever the stream holds.
        c_PJN = 0x08;
        c_FV8 = wnb.ReadUInt16();
        c_V56 = wnb.ReadInt16();
        c_DY8 = wnb.ReadInt16();

        // First flag byte, at offset 10: four single-bit flags in the low nibble and c_G18 in the
        // high nibble; c_Z28 writes it back as the low byte of a ushort.
        byte b = wnb.ReadByte();
        c_C18 = ((b & 0x01) == 0) ? false : true;
        c_D18 = ((b & 0x02) == 0) ? false : true;
        c_E18 = ((b & 0x04) == 0) ? false : true;
        c_F18 = ((b & 0x08) == 0) ? false : true;
        // A byte of 0x3B gives c_G18 = 3 and sets the flags for bits 0x01, 0x02 and 0x08.
        c_G18 = (b & 0xF0) >> 4;

        // Second flag byte, at offset 11: each bit maps to one flag, and c_Z28 writes it as the
        // high byte of the same ushort, so 0x01 here is 0x100 there.
        b = wnb.ReadByte();
        c_H18 = ((b & 0x01) == 0) ? false : true;
        c_J18 = ((b & 0x02) == 0) ? false : true;
        c_Y18 = ((b & 0x04) == 0) ? false : true;
        c_Z18 = ((b & 0x08) == 0) ? false : true;
        c_K18 = ((b & 0x10) == 0) ? false : true;
        c_R18 = ((b & 0x20) == 0) ? false : true;
        c_A28 = ((b & 0x40) == 0) ? false : true;
        c_B28 = ((b & 0x80) == 0) ? false : true;

        // Offsets 12 through 19 hold c_M18, the four-byte c_L18, c_O18 and a third flag byte.
        c_M18 = wnb.ReadUInt16();
        c_L18 = wnb.ReadUInt32();
        c_O18 = wnb.ReadByte();
        // Third flag byte: only its low six bits are kept, the same six that c_Z28 writes back.
        b = wnb.ReadByte();
        c_P18 = ((b & 0x01) == 0) ? false : true;
        c_Q18 = ((b & 0x02) == 0) ? false : true;
        c_R18 = ((b & 0x04) == 0) ? false : true;
        c_S18 = ((b & 0x08) == 0) ? false : true;
        c_T18 = ((b & 0x10) == 0) ? false : true;
        c_U18 = ((b & 0x20) == 0) ? false : true;

        // Two ushort values at 20-23, then c_X18 at 24 and c_JS8 at 28, both four bytes.
        c_V18 = wnb.ReadUInt16();
        c_W18 = wnb.ReadUInt16();
        c_X18 = wnb.ReadInt32();
        c_JS8 = wnb.ReadInt32();

        c_KS8 = wnb.ReadUInt16();
        // When c_WX6 is true, the values captured by an earlier read replace the ones just read.
        // When it is false, this read records them. So RereadHeader should only follow a c_TYB call on
        // this instance; otherwise the fields fall back to zero.
        if (c_WX6)
        {
            c_KS8 = c_QX6;
        }
        else
        {
            c_QX6 = c_KS8;
        }

        // Thirteen ushort values at offsets 34 through 59, then the signed c_YS8 at 60-61.
        c_MS8 = wnb.ReadUInt16();
        c_LS8 = wnb.ReadUInt16();
        c_NS8 = wnb.ReadUInt16();
        c_OS8 = wnb.ReadUInt16();
        c_PS8 = wnb.ReadUInt16();
        c_QS8 = wnb.ReadUInt16();
        c_RS8 = wnb.ReadUInt16();
        c_SS8 = wnb.ReadUInt16();
        c_TS8 = wnb.ReadUInt16();
        c_US8 = wnb.ReadUInt16();
        c_VS8 = wnb.ReadUInt16();
        c_WS8 = wnb.ReadUInt16();
        c_XS8 = wnb.ReadUInt16();
        c_YS8 = wnb.ReadInt16();

        // c_ZS8, at 62-63, ends the 64-byte prefix and follows the same capture-or-restore rule as
        // c_KS8.
        c_ZS8 = wnb.ReadUInt16();
        if (c_WX6)
        {
            c_ZS8 = c_RX6;
        }
        else
        {
            c_RX6 = c_ZS8;
        }

        // Everything from here lies outside the prefix that c_U57 rewrites, starting at offset 64.
        c_AT8 = wnb.ReadInt32();


        c_BT8 = wnb.ReadInt32();
        c_CT8 = wnb.ReadInt32();
        c_DT8 = wnb.ReadInt32();
        c_ET8 = wnb.ReadInt32();
        c_FT8 = wnb.ReadInt32();
        c_GT8 = wnb.ReadInt32();
        c_HT8 = wnb.ReadInt32();
        c_JT8 = wnb.ReadInt32();
        c_KT8 = wnb.ReadInt32();
        c_MT8 = wnb.ReadInt32();
        c_LT8 = wnb.ReadInt32();
        c_Y08 = wnb.ReadInt32();
        c_A18 = wnb.ReadInt32();
        c_NT8 = wnb.ReadInt32();
        c_Z08 = wnb.ReadInt32();
        c_B18 = wnb.ReadInt32();
        c_OT8 = wnb.ReadInt32();
        c_PT8 = wnb.ReadInt32();

        c_QT8 = wnb.ReadInt32();
        c_RT8 = wnb.ReadInt32();
        c_ST8 = wnb.ReadInt32();
        // The one two-byte value in this run, matching the ushort c_FOB writes at the same place.
        c_YR8 = wnb.ReadUInt16();
        c_ZR8 = wnb.ReadInt32();
        c_AS8 = wnb.ReadInt32();
        c_BS8 = wnb.ReadInt32();
        c_CS8 = wnb.ReadInt32();
        c_DS8 = wnb.ReadInt32();
        c_ES8 = wnb.ReadInt32();
        c_FS8 = wnb.ReadInt32();
        c_GS8 = wnb.ReadInt32();
        c_HS8 = wnb.ReadInt32();
        c_EU8 = wnb.ReadInt32();
        c_FU8 = wnb.ReadInt32();
        c_GU8 = wnb.ReadInt32();
        c_HU8 = wnb.ReadInt32();
        c_JU8 = wnb.ReadInt32();
        c_KU8 = wnb.ReadInt32();
        c_MU8 = wnb.ReadInt32();
        c_LU8 = wnb.ReadInt32();
        c_NU8 = wnb.ReadInt32();
        c_OU8 = wnb.ReadInt32();
        c_PU8 = wnb.ReadInt32();
        c_QU8 = wnb.ReadInt32();
        c_RU8 = wnb.ReadInt32();
        c_SU8 = wnb.ReadInt32();
        c_TU8 = wnb.ReadInt32();
        c_UU8 = wnb.ReadInt32();
        c_VU8 = wnb.ReadInt32();
        c_WU8 = wnb.ReadInt32();
        c_XU8 = wnb.ReadInt32();
        c_YU8 = wnb.ReadInt32();
        c_ZU8 = wnb.ReadInt32();
        c_AV8 = wnb.ReadInt32();
        c_BV8 = wnb.ReadInt32();
        c_CV8 = wnb.ReadInt32();
        c_DV8 = wnb.ReadInt32();
        c_EV8 = wnb.ReadInt32();
        c_UT8 = wnb.ReadInt32();
        c_VT8 = wnb.ReadInt32();
        c_WT8 = wnb.ReadInt32();
        c_XT8 = wnb.ReadInt32();
        c_YT8 = wnb.ReadInt32();
        c_ZT8 = wnb.ReadInt32();
        c_AU8 = wnb.ReadInt32();
        c_BU8 = wnb.ReadInt32();
        c_CU8 = wnb.ReadInt32();
        c_DU8 = wnb.ReadInt32();
        c_RV8 = wnb.ReadInt32();
        c_SV8 = wnb.ReadInt32();
        c_TV8 = wnb.ReadInt32();
        c_UV8 = wnb.ReadInt32();
        c_VV8 = wnb.ReadInt32();
        c_WV8 = wnb.ReadInt32();
        c_XV8 = wnb.ReadInt32();
        c_YV8 = wnb.ReadInt32();
        c_ZV8 = wnb.ReadInt32();
        c_AW8 = wnb.ReadInt32();
        c_BW8 = wnb.ReadInt32();
        c_CW8 = wnb.ReadInt32();
        c_DW8 = wnb.ReadInt32();
        c_EW8 = wnb.ReadInt32();
        c_FW8 = wnb.ReadInt32();
        c_GW8 = wnb.ReadInt32();
        c_HW8 = wnb.ReadInt32();
        c_JW8 = wnb.ReadInt32();
        c_KW8 = wnb.ReadInt32();
        c_MW8 = wnb.ReadInt32();
        c_LW8 = wnb.ReadInt32();
        c_NW8 = wnb.ReadInt32();
        c_OW8 = wnb.ReadInt32();
        c_PW8 = wnb.ReadInt32();
        c_QW8 = wnb.ReadInt32();
        c_RW8 = wnb.ReadInt32();
        c_GV8 = wnb.ReadInt32();
        c_HV8 = wnb.ReadInt32();
        c_JV8 = wnb.ReadInt32();
        c_KV8 = wnb.ReadInt32();
        c_MV8 = wnb.ReadInt32();
        c_LV8 = wnb.ReadInt32();
        c_NV8 = wnb.ReadInt32();
        c_OV8 = wnb.ReadInt32();
        c_PV8 = wnb.ReadInt32();
        c_QV8 = wnb.ReadInt32();
        c_CX8 = wnb.ReadInt32();
        c_DX8 = wnb.ReadInt32();
        c_EX8 = wnb.ReadInt32();
        c_FX8 = wnb.ReadInt32();
        c_GX8 = wnb.ReadInt32();
        c_HX8 = wnb.ReadInt32();
        c_JX8 = wnb.ReadInt32();
        c_KX8 = wnb.ReadInt32();
        c_MX8 = wnb.ReadInt32();
        c_LX8 = wnb.ReadInt32();
        c_NX8 = wnb.ReadInt32();
        c_OX8 = wnb.ReadInt32();
        c_PX8 = wnb.ReadInt32();
        c_QX8 = wnb.ReadInt32();
        c_RX8 = wnb.ReadInt32();
        c_SX8 = wnb.ReadInt32();
        c_TX8 = wnb.ReadInt32();
        c_UX8 = wnb.ReadInt32();
        c_VX8 = wnb.ReadInt32();
        c_WX8 = wnb.ReadInt32();
        c_XX8 = wnb.ReadInt32();
        c_YX8 = wnb.ReadInt32();
        c_ZX8 = wnb.ReadInt32();
        c_AY8 = wnb.ReadInt32();
        c_BY8 = wnb.ReadInt32();
        c_CY8 = wnb.ReadInt32();
        c_SW8 = wnb.ReadInt32();
        c_TW8 = wnb.ReadInt32();
        c_UW8 = wnb.ReadInt32();
        c_VW8 = wnb.ReadInt32();
        c_WW8 = wnb.ReadInt32();
        c_XW8 = wnb.ReadInt32();
        c_YW8 = wnb.ReadInt32();
        c_ZW8 = wnb.ReadInt32();
        c_AX8 = wnb.ReadInt32();
        c_BX8 = wnb.ReadInt32();
        c_EY8 = wnb.ReadInt32();
        c_FY8 = wnb.ReadInt32();
        c_GY8 = wnb.ReadInt32();
        c_HY8 = wnb.ReadInt32();
        c_JY8 = wnb.ReadInt32();
        c_KY8 = wnb.ReadInt32();
        c_MY8 = wnb.ReadInt32();
        c_LY8 = wnb.ReadInt32();
        c_NY8 = wnb.ReadInt32();
        c_OY8 = wnb.ReadInt32();
        c_PY8 = wnb.ReadInt32();
        c_QY8 = wnb.ReadInt32();
        c_RY8 = wnb.ReadInt32();
        c_SY8 = wnb.ReadInt32();
        c_TY8 = wnb.ReadInt32();
        c_UY8 = wnb.ReadInt32();
        c_VY8 = wnb.ReadInt32();
        c_WY8 = wnb.ReadInt32();
        c_XY8 = wnb.ReadInt32();
        c_YY8 = wnb.ReadInt32();
        c_ZY8 = wnb.ReadInt32();
        c_AZ8 = wnb.ReadInt32();
        c_BZ8 = wnb.ReadInt32();
        c_CZ8 = wnb.ReadInt32();
        c_DZ8 = wnb.ReadInt32();
        c_EZ8 = wnb.ReadInt32();
        c_FZ8 = wnb.ReadInt32();
        c_GZ8 = wnb.ReadInt32();
        c_HZ8 = wnb.ReadInt32();
        c_JZ8 = wnb.ReadInt32();
        c_KZ8 = wnb.ReadInt32();
        c_MZ8 = wnb.ReadInt32();
        c_LZ8 = wnb.ReadInt32();
        c_NZ8 = wnb.ReadInt32();
        c_OZ8 = wnb.ReadInt32();
        c_PZ8 = wnb.ReadInt32();
        c_QZ8 = wnb.ReadInt32();
        c_RZ8 = wnb.ReadInt32();
        c_SZ8 = wnb.ReadInt32();
        c_TZ8 = wnb.ReadInt32();
        c_UZ8 = wnb.ReadInt32();
        c_VZ8 = wnb.ReadInt32();
        c_WZ8 = wnb.ReadInt32();
        c_XZ8 = wnb.ReadInt32();
        c_YZ8 = wnb.ReadInt32();
        c_ZZ8 = wnb.ReadInt32();
        c_A08 = wnb.ReadInt32();
        c_B08 = wnb.ReadInt32();
        c_C08 = wnb.ReadInt32();
        c_D08 = wnb.ReadInt32();
        c_E08 = wnb.ReadInt32();
        c_F08 = wnb.ReadInt32();
        c_G08 = wnb.ReadInt32();
        c_H08 = wnb.ReadInt32();
        c_J08 = wnb.ReadInt32();
        c_K08 = wnb.ReadInt32();
        c_M08 = wnb.ReadInt32();
        c_L08 = wnb.ReadInt32();
        c_N08 = wnb.ReadInt32();
        c_O08 = wnb.ReadInt32();
        c_P08 = wnb.ReadInt32();
        c_Q08 = wnb.ReadInt32();
        c_R08 = wnb.ReadInt32();
        c_S08 = wnb.ReadInt32();
        c_T08 = wnb.ReadInt32();
        c_U08 = wnb.ReadInt32();
        c_V08 = wnb.ReadInt32();
        c_W08 = wnb.ReadInt32();
        // Last field read; the stream is left 898 bytes past where parsing began.
        c_X08 = wnb.ReadInt32();
    }

    /// <summary>
    /// Writes the 64-byte prefix shared by c_FOB and c_U57 in the layout c_TYB reads; in the second
    /// flag byte only bits 0x01, 0x02, 0x04 and 0x10 come from fields, the rest are written as
    /// zero.
    /// </summary>
    void c_Z28(BinaryWriter c_HHC)
    {
        // Std Dop
        // 0-1
        c_HHC.Write(c_XR8);
        // 2-3
        c_HHC.Write(c_TT8);
        // 4-5
        c_HHC.Write(c_FV8);
        // 6-7
        c_HHC.Write(c_V56);
        // 8-9
        c_HHC.Write(c_DY8);
        // 0a-0b
        ushort d = 0;
        // These bits form the low byte, which BinaryWriter's little-endian output places at offset
        // 10, where c_TYB reads the first flag byte.
        if (c_C18)
        {
            d |= 0x01;
        }
        if (c_D18)
        {
            d |= 0x02;
        }
        if (c_E18)
        {
            d |= 0x04;
        }
        if (c_F18)
        {
            d |= 0x08;
        }
        // << binds tighter than &, so this is 0xF0 & (c_G18 << 4): c_G18 = 5 gives 0x50, and bits
        // above the low nibble are masked away.
        d |= Convert.ToUInt16(0xF0 & c_G18 << 4);

        // Bits 0x100 through 0x1000 become the second flag byte at offset 11, read back bit for
        // bit as 0x01 through 0x10.
        if (c_H18)
        {
            d |= 0x100;
        }
        if (c_J18)
        {
            d |= 0x200;
        }
        if (c_Y18)
        {
            // Sets only 0x400, matching the reader, which takes c_Y18 from bit 0x04 of the
            // second byte only.
            d |= 0x400;
        }
        if (c_K18)
        {
            d |= 0x1000;
        }
        // Covers offsets 10-11.
        c_HHC.Write(d);

        // Offsets 12-13.
        c_HHC.Write(c_M18);
        // Offsets 14-17: 52 replaces c_L18 whenever c_H18 is set, so reading a stream and writing
        // it back with that flag on turns these bytes into 52.
        if (!c_H18)
            c_HHC.Write(c_L18);
        else
            c_HHC.Write((uint)52);
        // c_O18 at offset 18, then the third flag byte at 19.
        c_HHC.Write(c_O18);
        // d is reused for the third flag byte and only its low byte is written, so bits 0x40 and
        // 0x80 there are always zero.
        d = 0;
        if (c_P18)
        {
            d |= 0x01;
        }
        if (c_Q18)
        {
            d |= 0x02;
        }
        if (c_R18)
        {
            d |= 0x04;
        }
        if (c_S18)
        {
            d |= 0x08;
        }
        if (c_T18)
        {
            d |= 0x10;
        }
        if (c_U18)
        {
            d |= 0x20;
        }
        c_HHC.Write((byte)d);

        // Offsets 20-23 hold two ushort values, 24-27 c_X18 and 28-31 c_JS8.
        c_HHC.Write(c_V18);
        c_HHC.Write(c_W18);
        c_HHC.Write(c_X18);
        c_HHC.Write(c_JS8);
        // c_KS8 at 32-33, followed by thirteen ushort values at 34-59.
        c_HHC.Write(c_KS8);
        c_HHC.Write(c_MS8);
        c_HHC.Write(c_LS8);
        c_HHC.Write(c_NS8);
        c_HHC.Write(c_OS8);
        c_HHC.Write(c_PS8);
        c_HHC.Write(c_QS8);
        c_HHC.Write(c_RS8);
        c_HHC.Write(c_SS8);
        c_HHC.Write(c_TS8);
        c_HHC.Write(c_US8);
        c_HHC.Write(c_VS8);
        c_HHC.Write(c_WS8);
        c_HHC.Write(c_XS8);
        // Signed two-byte value at 60-61; c_ZS8 at 62-63 closes the prefix at exactly 64 bytes.
        c_HHC.Write(c_YS8);
        c_HHC.Write(c_ZS8);
    }

    #endregion
}
