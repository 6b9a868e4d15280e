/*
 * Orders MX records by ascending Preference: 10 sorts before 20, since 10 - 20 is negative.
 */
using System.Collections.Generic;

internal class MXRecordPreferenceComparer : System.Collections.Generic.IComparer<ComponentPro.Net.MXRecord>
{
    public int Compare(ComponentPro.Net.MXRecord x, ComponentPro.Net.MXRecord y)
    {
        return x.Preference - y.Preference;
    }
}
