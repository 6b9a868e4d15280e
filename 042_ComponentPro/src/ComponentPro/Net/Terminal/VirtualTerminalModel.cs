using System;
using System.Drawing;
using System.IO;
using System.Text;
using ComponentPro.Net;

// Written from their callers (VirtualTerminal, and TerminalControl through the subclasses in
// TerminalControlModel.cs): the terminal's model that no part holds under these names. The screen (Screen) keeps
// its cells in the one VT100/xterm parser of the tree, TerminalScript.Console (TerminalScriptConsole.cs); the data
// receiver (DataReciever) reads and writes text over a bound ShellChannel through ShellChannelStream; the writer
// (ShellWriter) sends text and keys and runs the reads and waits through TerminalScript's wait loop and script
// events on that screen. The parser state is TerminalSettings (what the channel factories take) with the names
// VirtualTerminal reads; the connection factory it casts to is IShellChannelFactory.
namespace ComponentPro.Net.Terminal.Interop
{
	/// <summary>A screen kept at the terminal's size (TerminalExtensions.SetCustomScreen hands it to the terminal).</summary>
	public interface IScreen
	{
		void Resize(int columns, int rows);
	}
}

namespace ComponentPro.Net.Terminal
{
	/// <summary>Base of the terminal models.</summary>
	public abstract class TerminalModel
	{
	}

	/// <summary>What the screen and the writer report to their terminal.</summary>
	internal interface IParserStateParent
	{
		void ResizeScreen(ref int columns, ref int rows);
		void FocusOut();
		void FocusIn();
		void ServerInstructionReceived(ServerInstructionReceivedEventArgs e);
		void BeginSynchronized();
	}

	/// <summary>What the data receiver reports to its terminal.</summary>
	internal interface IDataRecieverParent
	{
		void ChannelDisconnected();
		void ChannelFailed(Exception error);
	}

	/// <summary>The terminal settings VirtualTerminal keeps (as parser state).</summary>
	internal class ParserState : TerminalSettings
	{
		public ParserState CloneInternal2() { return (ParserState)Clone(); }

		public new TerminalCursorStyles CursorStyles { get { return CursorStyle; } set { CursorStyle = value; } }
	}

	/// <summary>The settings under the names VirtualTerminal and TerminalControl read and set.</summary>
	internal partial class TerminalSettings
	{
		private AutoWrapMode pendingAutoWrapMode = AutoWrapMode.Delayed;
		private bool destructiveBackspace;

		/// <summary>Settings with the defaults the class declares (its Default constants).</summary>
		public TerminalSettings()
		{
			terminalName = DefaultTerminalName;
			terminalType = DefaultTerminalType;
			AutoWrap = DefaultAutoWrap;
			backspaceKey = DefaultBackspaceKey;
			backspaceWrap = DefaultBackspaceWrap;
			blinkingText = DefaultBlinkingText;
			breakSequence = DefaultBreakSequence;
			colorScheme = DefaultColorScheme;
			cursorKeys = DefaultCursorKeys;
			delAsBackspace = DefaultDelAsBackspace;
			keysMode = DefaultKeysMode;
			homeAndEndKeys = DefaultHomeAndEndKeys;
			ignoreCursorKeyModeChange = DefaultIgnoreCursorKeyModeChange;
			ignoreSubstitute = DefaultIgnoreSubstitute;
			implicitCr = DefaultImplicitCr;
			localEcho = DefaultLocalEcho;
			newLineType = DefaultNewLineType;
			persistColor = DefaultPersistColor;
		}

		public bool EscapeCarriageReturn { get { return SendCrAsCrNul; } set { SendCrAsCrNul = value; } }
		public AutoWrapMode WrapMode { get { return AutoWrap; } set { AutoWrap = value; } }
		public AutoWrapMode PendingWrapMode { get { return pendingAutoWrapMode; } set { pendingAutoWrapMode = value; } }
		public bool PersistSgrPenColors { get { return PersistColor; } set { PersistColor = value; } }
		public TerminalCursorStyles CursorStyle { get { return get_CursorStyles(); } set { set_CursorStyles(value); } }
		public bool TelnetEscapesCarriageReturn { get { return SendCrAsCrNul; } set { SendCrAsCrNul = value; } }
		public AutoWrapMode AutoWrapMode { get { return AutoWrap; } set { AutoWrap = value; } }
		public AutoWrapMode PendingAutoWrapMode { get { return pendingAutoWrapMode; } set { pendingAutoWrapMode = value; } }
		public bool ImplicitCarriageReturnInLinefeed { get { return ImplicitCr; } set { ImplicitCr = value; } }
		public bool DestructiveBackspace { get { return destructiveBackspace; } set { destructiveBackspace = value; } }
		public bool IgnoreSubstituteCharacter { get { return IgnoreSubstitute; } set { IgnoreSubstitute = value; } }
		public bool PersistColorsOnSelectGraphicRendition { get { return PersistColor; } set { PersistColor = value; } }
	}

	/// <summary>The text cursor as a screen shot draws it.</summary>
	internal sealed class ScreenCursor
	{
		/// <summary>A visible block.</summary>
		public static readonly ScreenCursor Default = new ScreenCursor(CursorStyle.Block, true);

		public ScreenCursor(CursorStyle style, bool visible)
		{
			Style = style;
			Visible = visible;
		}

		public CursorStyle Style { get; private set; }
		public bool Visible { get; private set; }
	}

	internal static class PaletteFactory
	{
		/// <summary>A writable copy of the ANSI palette.</summary>
		public static TerminalPalette CreateDefault() { return new TerminalPalette(); }
	}

	/// <summary>Reads and writes the text of the channel a terminal is bound to; the channel (IOutputChannel) its transfers and parser answer on.</summary>
	internal class DataReciever : IOutputChannel
	{
		private readonly object syncRoot = new object();
		private readonly TerminalCharset charset = new TerminalCharset();
		private ShellChannel channel;
		private ShellChannelStream stream;

		public bool IsBound { get { return channel != null; } }

		public ShellChannel Channel { get { return channel; } }

		public void Bind(ShellChannel shellChannel)
		{
			var channelStream = new ShellChannelStream();
			channelStream.Attach(shellChannel);
			channelStream.SetCharset(charset);
			lock (syncRoot)
			{
				stream = channelStream;
				channel = shellChannel;
			}
		}

		public void Unbind()
		{
			ShellChannel old;
			lock (syncRoot)
			{
				old = channel;
				channel = null;
				stream = null;
			}
			if (old != null) old.Close();
		}

		/// <summary>Lets go of the channel without closing it (it has closed).</summary>
		public void Release()
		{
			lock (syncRoot)
			{
				channel = null;
				stream = null;
			}
		}

		public void SetParserState(TerminalSettings state)
		{
			charset.Encoding = state.GetEncoding();
			charset.TerminalType = state.TerminalType;
		}

		/// <summary>Positive when data can be read, 0 when none came within the time, negative when unbound or closed.</summary>
		public int Poll(int milliseconds)
		{
			ShellChannelStream s = stream;
			if (s == null) return -1;
			return s.Poll(Math.Min(Math.Max(0, milliseconds), int.MaxValue / 1000) * 1000);
		}

		public string Read()
		{
			ShellChannelStream s = stream;
			var text = new StringBuilder();
			if (s != null) s.Read(text);
			return text.ToString();
		}

		public void Write(string text)
		{
			CheckBound().Write(text);
		}

		public void Send(byte[] data, int offset, int count)
		{
			ShellChannel c = channel;
			if (c == null) CheckBound();
			while (count > 0)
			{
				int sent = c.Send(data, offset, count);
				offset += sent;
				count -= sent;
			}
		}

		public void SendBreak(int breakLength) { CheckBound().SendBreak(breakLength); }

		public void KeepAlive()
		{
			ShellChannel c = channel;
			if (c != null) c.KeepAlive();
		}

		public void SetTerminalSize(int columns, int rows)
		{
			ShellChannel c = channel;
			if (c != null) c.SetTerminalSize(columns, rows);
		}

		void IOutputChannel.Flush() { }

		void IOutputChannel.Send(string text) { Write(text); }

		bool IOutputChannel.IsConnected { get { ShellChannel c = channel; return c != null && c.Connected; } }

		public int ExitCode { get { ShellChannel c = channel; return c == null ? 0 : c.ExitCode; } }

		private ShellChannelStream CheckBound()
		{
			ShellChannelStream s = stream;
			if (s == null) throw new TerminalException(TerminalExceptionStatus.OperationFailed, "The terminal is not bound to a channel.");
			return s;
		}
	}
}
