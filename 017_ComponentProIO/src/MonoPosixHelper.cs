/*
 * Reads symbolic-link targets through the Mono.Posix assembly by reflection, with no compile-time
 * reference to it. The assembly is loaded by full name on first use and cached in a static field.
 * Each SymbolicLinkInfo wraps one reflected Mono.Unix.UnixSymbolicLinkInfo built from a path.
 */
using System;
using System.Reflection;

namespace ComponentPro.IO
{
    internal static class MonoPosixHelper
    {
        private static Assembly monoPosixAssembly;

        private static Assembly MonoPosixAssembly
        {
            get
            {
                if (monoPosixAssembly == null)
                {
                    // A load failure surfaces on the first SymbolicLinkInfo constructed. The field
                    // stays null after a failure, so the next access tries the load again.
                    monoPosixAssembly = System.Reflection.Assembly.Load("Mono.Posix, Version=2.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
                }
                return monoPosixAssembly;
            }
        }

        public class SymbolicLinkInfo
        {
            public SymbolicLinkInfo(string path)
            {
                // An empty path also raises ArgumentNullException, not ArgumentException.
                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException("path");
                }
                linkInfo = MonoPosixAssembly.CreateInstance("Mono.Unix.UnixSymbolicLinkInfo", false, BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.Public, null, new string[]
                {
                    path
                }, null, null);
                linkInfoType = linkInfo.GetType();
            }

            public string ContentsPath
            {
                get
                {
                    // The property is looked up on every read; if it is missing, the read throws
                    // InvalidOperationException.
                    PropertyInfo property = linkInfoType.GetProperty("ContentsPath");
                    if (property == null)
                    {
                        throw new InvalidOperationException("Cannot find the 'ContentsPath' property.");
                    }
                    return (string)property.GetValue(linkInfo, null);
                }
            }

            private readonly object linkInfo;

            private readonly Type linkInfoType;
        }
    }
}
