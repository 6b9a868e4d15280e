/*
 * Groups five static string-to-int dictionaries that other code in the assembly reaches through
 * the type itself, not through an instance.
 */
namespace ComponentPro
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class LookupTablesA
    {
        /// <summary>
        /// Static reference fields start as null, and nothing here creates these maps, so each must
        /// be assigned before use.
        /// </summary>
        internal static Dictionary<string, int> Map1;
        internal static Dictionary<string, int> Map2;
        internal static Dictionary<string, int> Map3;
        internal static Dictionary<string, int> Map4;
        internal static Dictionary<string, int> Map5;

        public LookupTablesA()
        {
        }
    }
}
