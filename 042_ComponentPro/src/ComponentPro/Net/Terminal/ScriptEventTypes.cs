using System;

// Written from their callers (ScriptEvent and its evaluator TerminalScript): the kinds of script event and the
// options of a text match. No part defines them.
namespace ComponentPro.Net.Terminal
{
	internal enum ScriptEventId
	{
		AnyText,
		Char,
		Line,
		Prompt,
		Closed,
		Text,
		Regex,
		And,
		Or,
		Not,
		Delay,
		Duration,
		Timeout,
		TimeExpired,
		CursorAtPosition,
		CursorPosition,
		CursorInRegion,
		TextAtPosition,
		PositionHasText,
		TextInRegion,
		Region,
		TextOnCursorLine,
		CurrentLineContains,
		TextOnScreen,
		ConsoleChange,
		ReceivedLineContains,
		RegexReceivedLineMatch,
		AnyCharWritten,
		WriteChar,
	}

	[Flags]
	internal enum ExpectOptions
	{
		None = 0,
		NoCaseSensitive = 1,
	}
}
