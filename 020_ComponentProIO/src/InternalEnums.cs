/*
 * Declares five internal enumerations: three number their members from zero upward, and two are
 * bit flags whose members are single bits.
 */
using System;

internal enum ProcessingStep
{
    First = 0,
    Second = 1,
    Third = 2,
    Fourth = 3,
    Fifth = 4,
    Sixth = 5,
    Seventh = 6,
    Eighth = 7,
}

internal enum ThreeWayOption
{
    First = 0,
    Second = 1,
    Third = 2,
}

[Flags]
internal enum SingleFlag
{
    Set = 1,
}

internal enum ThreeWayChoice
{
    First = 0,
    Second = 1,
    Third = 2,
}

[Flags]
internal enum OptionFlags
{
    /// <summary>
    /// Each value is a separate bit, so Option1 combined with Option3 gives 5.
    /// </summary>
    Option1 = 1,
    Option2 = 2,
    Option3 = 4,
    Option4 = 8,
}
