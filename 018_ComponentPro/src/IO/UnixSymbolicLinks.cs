/*
 * Reads the target of a UNIX symbolic link through reflection on the Mono.Posix assembly, with no
 * compile-time reference to it; the assembly is obtained on first use and kept in a static field,
 * and each SymbolicLinkInfo wraps one Mono.Unix.UnixSymbolicLinkInfo instance created for a path.
 */
using System;
using System.Reflection;

namespace ComponentPro.IO
{
    /// <summary>
    /// Class to handle all UNIX symbolic links operations.
    /// </summary>
    static class UnixSymbolicLinks
    {
        static Assembly _monoPosixAssembly;
        static Assembly MonoPosixAssembly
        {
            get
            {
                // A null result is not kept, so the lookup runs again on the next access.
                if (_monoPosixAssembly == null)
                    _monoPosixAssembly = c_UU.c_B8A("Mono.Posix, Version=2.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");

                return _monoPosixAssembly;
            }
        }

        public class SymbolicLinkInfo
        {
            readonly object _linkInfo;
            readonly Type _linkInfoType;

            public SymbolicLinkInfo(string path)
            {
                if (string.IsNullOrEmpty(path))
                    throw new ArgumentNullException("path");

                // ignoreCase is false and the path is the only constructor argument, so the type
                // name and its constructor must match exactly.
                _linkInfo = UnixSymbolicLinks.MonoPosixAssembly.CreateInstance("Mono.Unix.UnixSymbolicLinkInfo", false,
                    BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.Public,
                    null, new string[] { path }, null, null);
                _linkInfoType = _linkInfo.GetType();
            }

            /// <summary>
            /// Gets the value of UnixSymbolicLinkInfo.ContentsPath property.
            /// </summary>
            public string ContentsPath
            {
                get
                {
                    PropertyInfo propertyInfo = _linkInfoType.GetProperty("ContentsPath");

                    if (propertyInfo == null)
                        throw new InvalidOperationException("Cannot find the 'ContentsPath' property.");

                    return (string)propertyInfo.GetValue(_linkInfo, null);
                }
            }
        }
    }
}
