/*
 * Strips a fixed prefix from names; names lacking it pass through unchanged.
 */
using ComponentPro.Word;
using System;
namespace System {
    internal class PrefixNameTransform : c_H4
    {
        private string prefix;

        public PrefixNameTransform(string prefix)
        {
            this.prefix = prefix;
        }

        public string c_RSM(string name)
        {
            string result = name;
            // A null prefix leaves every name as is. For example, prefix "ab" turns "abc" into
            // "c".
            if (prefix != null && name.StartsWith(prefix)) {
                result = name.Remove(0, prefix.Length);
            }
            return result;
        }
    }
}
