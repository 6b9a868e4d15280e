/*
 * One static dictionary is shared by every caller and stays null until assigned.
 */
using System.Collections.Generic;

internal class SwitchTables
{
    internal static Dictionary<string, int> Map;
}
