/*
 * Looks up public ShellBase methods by name and exact parameter types once, when the class is
 * first used, and keeps each resulting MethodInfo in a static read-only field. Type.GetMethod
 * returns null when no public method matches, so a renamed method or a changed parameter list
 * leaves the matching field null instead of failing at compile time.
 */
using System;
using System.Reflection;

namespace ComponentPro.Net.Terminal
{
    internal class ShellMethods
    {
        #region Fields

        public static readonly MethodInfo WriteCommandMethod = typeof(ShellBase).GetMethod("WriteCommand", new Type[] { typeof(string) });

        public static readonly MethodInfo WritePasswordMethod = typeof(ShellBase).GetMethod("WritePassword", new Type[] { typeof(string) });

        public static readonly MethodInfo ConsolePressKeyMethod = typeof(ShellBase).GetMethod("ConsolePressKey", new Type[] { typeof(ConsoleKeyInfo) });

        public static readonly MethodInfo SendBreakMethod = typeof(ShellBase).GetMethod("SendBreak", new Type[] { typeof(int) });

        /// <summary>
        /// Type.EmptyTypes selects only the parameterless overload.
        /// </summary>
        public static readonly MethodInfo ReadRawDataMethod = typeof(ShellBase).GetMethod("ReadRawData", Type.EmptyTypes);

        public static readonly MethodInfo WriteRawDataMethod = typeof(ShellBase).GetMethod("WriteRawData", new Type[] { typeof(string) });

        public static readonly MethodInfo ReadLineMethod = typeof(ShellBase).GetMethod("ReadLine",
            new Type[] { typeof(string[]) });

        public static readonly MethodInfo ReadToEndMethod = typeof(ShellBase).GetMethod("ReadToEnd",
            new Type[] { typeof(string[]) });

        public static readonly MethodInfo ExecuteCommandMethod = typeof(ShellBase).GetMethod("ExecuteCommand",
            new Type[] { typeof(string) });

        #endregion
    }
}
