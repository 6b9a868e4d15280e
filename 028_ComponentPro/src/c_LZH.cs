/*
 * Flag set made of the eight bits of one byte plus 0x8000.
 */
using System;

[Flags]
internal enum c_LZH
{
    c_N0H = 0x80,
    c_O0H = 0x40,
    c_P0H = 0x20,
    c_Q0H = 0x10,
    c_R0H = 0x8,
    c_S0H = 0x4,
    c_T0H = 0x2,
    c_U0H = 0x1,
    c_V0H = 0x8000
}
