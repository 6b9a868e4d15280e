/*
 * Orders strings shortest first and breaks ties between equal lengths with an ordinal comparison,
 * so "zz" sorts before "aaa". Null sorts before any non-null value, and two nulls are equal. The
 * object overload compares the ToString() results case-sensitively.
 */
namespace ComponentPro.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    internal class StringLengthComparer : IComparer, IComparer<string>
    {
        public int Compare(Object x, Object y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            if (x == null)
            {
                return -1;
            }

            String aString = x.ToString();
            String bString = y.ToString();

            int lengthA = aString.Length;
            int lengthB = bString.Length;


            int compare = lengthA - lengthB;
            if (compare == 0)
            {
                compare = String.Compare(aString, bString, StringComparison.Ordinal);
            }

            return compare;
        }

        public int Compare(String x, String y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            if (x == null)
            {
                return -1;
            }


            int lengthA = x.Length;
            int lengthB = y.Length;


            int compare = lengthA - lengthB;
            if (compare == 0)
            {
                // Ties compare upper-cased copies, so in this overload "abc" and "ABC" are equal.
                // ToUpper uses the current culture.
                compare = String.Compare(x.ToUpper(), y.ToUpper(), StringComparison.Ordinal);
            }

            return compare;
        }
    }
}
