/*
 * Declares the contracts a terminal session builds on: getting a shell channel from settings and a
 * column and row count, logging trace events and registering sockets, and a session that can be
 * closed, disposed or handed an error, plus channel-kind and connection-state values.
 */
using System;
using System.Net.Sockets;


using ComponentPro;
using ComponentPro.Net;
using ComponentPro.Diagnostics;




namespace ComponentPro.Net.Terminal
{
	internal interface IChannelFactory
	{
		/// <summary>
		/// <para>Get the unified channel based on specific traits</para>
		/// </summary>
		ShellChannel GetChannel(c_A9FA settings, int columns, int rows);
	}

	internal interface ISocketLogger
	{
		void Log(TraceEventType eventType, string message, Exception exception);
		void RegisterSocket(Socket socket);
	}

	internal interface ITerminalSession : ITerminal, IDisposable
	{
		void Close();
		void OnError(Exception error);
	}

	internal enum ChannelKind
	{
		Shell = 0,
		Sftp = 1,
	}

	internal enum ChannelConnectionState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
	}

}
