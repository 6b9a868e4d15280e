/*
 * Flags attribute with power-of-two values, so entry flags combine bitwise.
 */
using System;

[Flags]
enum ItemFlags
{
    None = 0,
    Encrypted = 1,
    Directory = 2,
    Modified = 4,
    Deleted = 8
}
