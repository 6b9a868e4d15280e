/*
 * Groups seven static string-to-int dictionaries and two static long values, all shared through
 * the type; the empty constructor adds no per-instance state.
 */
namespace ComponentPro
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class LookupTablesB
    {
        /// <summary>
        /// Every map stays null until it is assigned, because nothing here creates one.
        /// </summary>
        internal static Dictionary<string, int> Map1;
        /// <summary>
        /// Static longs start at zero until set.
        /// </summary>
        internal static long Value1;
        internal static long Value2;
        internal static Dictionary<string, int> Map2;
        internal static Dictionary<string, int> Map3;
        internal static Dictionary<string, int> Map4;
        internal static Dictionary<string, int> Map5;
        internal static Dictionary<string, int> Map6;
        internal static Dictionary<string, int> Map7;

        public LookupTablesB()
        {
        }
    }
}
