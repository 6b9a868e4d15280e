#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// The values start at 0xF000. They are not contiguous: 0xF019 and 0xF01C are skipped, and the
    /// range jumps from 0xF01F to 0xF118.
    /// </summary>
    internal enum OfficeArtRecordType
    {
        A = 61440, // 0x0000F000
        B = 61441, // 0x0000F001
        C = 61442, // 0x0000F002
        D = 61443, // 0x0000F003
        E = 61444, // 0x0000F004
        F = 61445, // 0x0000F005
        G = 61446, // 0x0000F006
        H = 61447, // 0x0000F007
        J = 61448, // 0x0000F008
        K = 61449, // 0x0000F009
        M = 61450, // 0x0000F00A
        L = 61451, // 0x0000F00B
        N = 61452, // 0x0000F00C
        O = 61453, // 0x0000F00D
        P = 61454, // 0x0000F00E
        Q = 61455, // 0x0000F00F
        R = 61456, // 0x0000F010
        S = 61457, // 0x0000F011
        T = 61458, // 0x0000F012
        U = 61459, // 0x0000F013
        V = 61460, // 0x0000F014
        W = 61461, // 0x0000F015
        X = 61462, // 0x0000F016
        Y = 61463, // 0x0000F017
        Z = 61464, // 0x0000F018
        AA = 61466, // 0x0000F01A
        BA = 61467, // 0x0000F01B
        CA = 61469, // 0x0000F01D
        DA = 61470, // 0x0000F01E
        EA = 61471, // 0x0000F01F
        /// <summary>
        /// From here the values continue at 0xF118, with gaps at 0xF11B, 0xF11C and 0xF121.
        /// </summary>
        FA = 61720, // 0x0000F118
        GA = 61721, // 0x0000F119
        HA = 61722, // 0x0000F11A
        JA = 61725, // 0x0000F11D
        KA = 61726, // 0x0000F11E
        MA = 61727, // 0x0000F11F
        LA = 61728, // 0x0000F120
        NA = 61730, // 0x0000F122
    }
}
