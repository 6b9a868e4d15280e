/*
 * Looks up, once during static initialization, the reflection handles for Connect(string, Int32),
 * a parameterless Disconnect, a five-argument Authenticate and a three-string AuthenticateGssApi
 * on each of SshTerminalControl, SshVirtualTerminal and SshShell. Callers can then invoke these
 * methods through the cached MethodInfo values without repeating the lookup. If no method matches
 * the given signature, GetMethod returns null and that field stays null.
 */
using System;
using ComponentPro.Net.Terminal;
using System.Reflection;
using ComponentPro.Diagnostics;
using System.IO;
using ComponentPro.SecureShell;

namespace ComponentPro.Net
{
	internal static class SshReflectionMethods
	{
        /// <summary>
        /// GetMethod with only a Type[] searches public members and matches the parameter types
        /// exactly, so a different Connect overload is not picked up here.
        /// </summary>
        public static readonly MethodInfo TerminalControlConnect = typeof(SshTerminalControl).GetMethod("Connect", new Type[] { typeof(string), typeof(Int32) });
        /// <summary>
        /// The empty Type[] selects the parameterless overload rather than any Disconnect that
        /// takes arguments.
        /// </summary>
        public static readonly MethodInfo TerminalControlDisconnect = typeof(SshTerminalControl).GetMethod("Disconnect", new Type[] { });
        /// <summary>
        /// The explicit binding flags add NonPublic, so this also finds a non-public instance
        /// Authenticate with this signature; static methods are not searched.
        /// </summary>
        public static readonly MethodInfo TerminalControlAuthenticate = typeof(SshTerminalControl).GetMethod("Authenticate", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { typeof(String), typeof(String), typeof(String), typeof(Stream), typeof(String) }, null);
        public static readonly MethodInfo TerminalControlAuthenticateGssApi = typeof(SshTerminalControl).GetMethod("AuthenticateGssApi", new Type[] { typeof(String), typeof(String), typeof(String) });

        public static readonly MethodInfo VirtualTerminalConnect = typeof(SshVirtualTerminal).GetMethod("Connect", new Type[] { typeof(string), typeof(Int32) });
        public static readonly MethodInfo VirtualTerminalDisconnect = typeof(SshVirtualTerminal).GetMethod("Disconnect", new Type[] { });
        /// <summary>
        /// Same lookup as the SshTerminalControl field, applied to SshVirtualTerminal.
        /// </summary>
        public static readonly MethodInfo VirtualTerminalAuthenticate = typeof(SshVirtualTerminal).GetMethod("Authenticate", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { typeof(String), typeof(String), typeof(String), typeof(Stream), typeof(String) }, null);
        public static readonly MethodInfo VirtualTerminalAuthenticateGssApi = typeof(SshVirtualTerminal).GetMethod("AuthenticateGssApi", new Type[] { typeof(String), typeof(String), typeof(String) });

        public static readonly MethodInfo ShellConnect = typeof(SshShell).GetMethod("Connect", new Type[] { typeof(string), typeof(Int32) });
        public static readonly MethodInfo ShellDisconnect = typeof(SshShell).GetMethod("Disconnect", new Type[] { });
        /// <summary>
        /// Same lookup as the SshTerminalControl field, applied to SshShell.
        /// </summary>
        public static readonly MethodInfo ShellAuthenticate = typeof(SshShell).GetMethod("Authenticate", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { typeof(String), typeof(String), typeof(String), typeof(Stream), typeof(String) }, null);
        public static readonly MethodInfo ShellAuthenticateGssApi = typeof(SshShell).GetMethod("AuthenticateGssApi", new Type[] { typeof(String), typeof(String), typeof(String) });
	}
}
