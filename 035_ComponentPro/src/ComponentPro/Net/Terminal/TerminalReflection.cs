/*
 * Caches MethodInfo handles for five TerminalControlBase members, each looked up once during type
 * initialization by name and exact parameter types, so callers can invoke them without repeating
 * the lookup.
 */
using System;
using System.Reflection;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Reflection details are accessible from private classes in the same assembly.
	/// </summary>
	internal class TerminalReflection
	{
		/// <summary>
		/// GetMethod with a Type array searches public methods only and returns null when nothing
		/// matches.
		/// </summary>
		public static readonly MethodInfo ConsoleSendTextMethod = typeof(TerminalControlBase).GetMethod("ConsoleSendText", new Type[] { typeof(string) });
		public static readonly MethodInfo SendDataMethod = typeof(TerminalControlBase).GetMethod("SendData", new Type[] { typeof(byte[]), typeof(int), typeof(int) });
		public static readonly MethodInfo ConsolePressKeyMethod = typeof(TerminalControlBase).GetMethod("ConsolePressKey", new Type[] { typeof(ConsoleKeyInfo) });
		public static readonly MethodInfo SendBreakMethod = typeof(TerminalControlBase).GetMethod("SendBreak", new Type[] { typeof(int) });
		public static readonly MethodInfo ExecuteMethod = typeof(TerminalControlBase).GetMethod("Execute", new Type[] { typeof(string), typeof(int) });
	}
}
