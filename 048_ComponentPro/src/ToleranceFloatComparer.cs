/*
 * Orders boxed floats for non-generic sorting and searching, treating values less than 0.0001
 * apart as equal; Instance is a shared comparer.
 */
using System;
using System.Collections.Generic;

internal class ToleranceFloatComparer : System.Collections.IComparer
{
    public int Compare(object first, object second)
    {
        // Both arguments must be boxed floats, or the casts throw. 1.00005f against 1.0f gives 0.
        if (Math.Abs((float)first - (float)(second)) < 0.0001f)
        {
            return 0;
        }
        else if ((float)(first) > (float)(second))
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }

    public static ToleranceFloatComparer Instance = new ToleranceFloatComparer();
}
