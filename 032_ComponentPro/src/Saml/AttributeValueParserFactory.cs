/*
 * Keeps a process-wide registry of attribute value parsers keyed by a namespace and attribute name
 * pair, guarded by locking the dictionary itself. A lookup tries the exact pair, then the name
 * alone, then the namespace alone, then a catch-all entry. If none matches, it returns a new
 * SimpleTextAttributeValueParser. Adding, removing and checking use only the exact pair, with no
 * fallback.
 */
using System;
using System.Collections.Generic;
using Diag = System.Diagnostics;


namespace ComponentPro.Saml
{
    public static class AttributeValueParserFactory
    {
        /// <summary>
        /// Shared by all callers and also used as the lock object, so every access goes through
        /// lock on this instance.
        /// </summary>
        static readonly IDictionary<String, IAttributeValueParser> _attributeValueParsers = new Dictionary<String, IAttributeValueParser>();

        public static IAttributeValueParser GetAttributeValueParser(String attributeName, String attributeExtensionValue)
        {
            string key = GetKey(attributeExtensionValue, attributeName);
            // Reads take the same lock as writers, so lookups never run alongside an add or
            // remove.
            lock (_attributeValueParsers)
            {
                // The extension value takes the namespace slot of the key, so it matches parsers
                // registered under that namespace.
                if (_attributeValueParsers.TryGetValue(key, out IAttributeValueParser parser)) return parser;

                // A name-only key, such as "$email", matches parsers registered with a null
                // namespace.
                key = GetKey(null, attributeName);
                if (_attributeValueParsers.TryGetValue(key, out parser)) return _attributeValueParsers[key];

                key = GetKey(attributeExtensionValue, null);
                if (_attributeValueParsers.TryGetValue(key, out parser)) return _attributeValueParsers[key];

                // The "$" key is the catch-all, registered with both namespace and name null.
                key = GetKey(null, null);
                return _attributeValueParsers.TryGetValue(key, out parser)
                    ? parser
                    : new SimpleTextAttributeValueParser();
            }
        }

        public static bool IsAttributeValueParserRegistered(string attributeNamespace, string attributeName)
        {
            string key = GetKey(attributeNamespace, attributeName);
            lock (_attributeValueParsers)
            {
                return _attributeValueParsers.ContainsKey(key);
            }
        }

        public static void AddAttributeValueParser(string attributeNamespace, string attributeName, IAttributeValueParser parser)
        {
            string key = GetKey(attributeNamespace, attributeName);
            lock (_attributeValueParsers)
            {
                // The indexer replaces any parser already stored under the same pair instead of
                // throwing.
                _attributeValueParsers[key] = parser;
            }
        }

        public static bool RemoveAttributeValueParser(string attributeNamespace, string attributeName)
        {
            string key = GetKey(attributeNamespace, attributeName);
            lock (_attributeValueParsers)
            {
                // Returns false when nothing was registered under the pair.
                return _attributeValueParsers.Remove(key);
            }
        }

        static string GetKey(string attributeNamespace, string name)
        {
            // Null parts concatenate as empty, so ("urn:x", "email") gives "urn:x$email" and
            // (null, "email") gives "$email".
            return attributeNamespace + '$' + name;
        }
    }
}
