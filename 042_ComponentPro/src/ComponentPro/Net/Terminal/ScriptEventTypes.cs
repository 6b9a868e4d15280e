using System;

// Written from their callers (ScriptEvent and its evaluator TerminalScript): the kinds of script event and the
// options of a text match. No part defines them. The evaluator reads under its own names the kinds that
// ScriptEvent sets: those names stand for the same values.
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
		CursorAtPosition,
		CursorInRegion,
		TextAtPosition,
		TextInRegion,
		TextOnCursorLine,
		TextOnScreen,
		TimeExpired = Duration,
		CursorPosition = CursorAtPosition,
		PositionHasText = TextAtPosition,
		Region = TextInRegion,
		CurrentLineContains = TextOnCursorLine,
		ConsoleChange = TextOnScreen,
		ReceivedLineContains = Text,
		RegexReceivedLineMatch = Regex,
		AnyCharWritten = AnyText,
		WriteChar = Char,
	}

	[Flags]
	internal enum ExpectOptions
	{
		None = 0,
		NoCaseSensitive = 1,
		DisableMatchInfo = 2,
	}
}

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// The result of a wait (written from TerminalScript's calls): whether the script events matched, whether the
	/// prompt, a line, the timeout or the close took part, and where each matching event was found.
	/// </summary>
	public class ScriptMatch
	{
		private readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ScriptEvent, System.Drawing.Point>> found =
			new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ScriptEvent, System.Drawing.Point>>();

		public bool Success { get; internal set; }
		public bool IsPrompt { get; internal set; }
		public bool IsLine { get; internal set; }
		public bool IsTimeout { get; internal set; }
		public bool IsClosed { get; internal set; }

		/// <summary>Where the event was found on the screen (column, row), or (-1, -1).</summary>
		public System.Drawing.Point GetPosition(ScriptEvent scriptEvent)
		{
			foreach (var pair in found)
				if ((object)pair.Key == (object)scriptEvent) return pair.Value;
			return new System.Drawing.Point(-1, -1);
		}

		internal void Match(ScriptEvent scriptEvent, System.Drawing.Point position, System.Text.RegularExpressions.Match match)
		{
			BreakMatch(scriptEvent);
			found.Add(new System.Collections.Generic.KeyValuePair<ScriptEvent, System.Drawing.Point>(scriptEvent, position));
		}

		internal void BreakMatch(ScriptEvent scriptEvent)
		{
			found.RemoveAll(pair => (object)pair.Key == (object)scriptEvent);
		}

		internal void ResetPositionsFound()
		{
			found.Clear();
		}
	}
}
