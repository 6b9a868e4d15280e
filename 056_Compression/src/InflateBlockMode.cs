/*
 * Inflate block decoding states, from Type (0) to Bad (9).
 */
using System;

enum InflateBlockMode
{
    Type = 0,
    Lens = 1,
    Stored = 2,
    Table = 3,
    BitTree = 4,
    DistanceTree = 5,
    Codes = 6,
    Dry = 7,
    Done = 8,
    Bad = 9
}
