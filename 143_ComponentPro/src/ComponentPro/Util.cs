/*
 * Shared contracts for installer work: a worker delegate takes an IProgress listener, which
 * receives status text, task counts and a cancel flag, along with installer parameters. Version
 * and integration status enums sit beside a COM import of the OLE message filter interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Microsoft.Win32;

using ComponentPro;

delegate void InstallerWorker(IProgress listener, InstallerParameters parameters);

enum VisualStudioVersion
{
	/// <summary>
	/// Unknown is 0, so an unassigned field of this type reads as Unknown.
	/// </summary>
	Unknown = 0,
	VS2005 = 1,
	VS2008 = 2,
	VS2010 = 3,
	VS2012 = 4,
	VS2013 = 5,
	VS2015 = 6
}

namespace ComponentPro
{
	public interface IProgress
	{
		void SetStatus(string str);

		void AddTasks(int count);
		void CompleteTask(int count);
		bool Cancel { get; set; }
	}

	public enum IntegrationStatus {None, Install, Remove};

	[ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IOleMessageFilter {
	    /// <summary>
	    /// PreserveSig hands the raw int result back to the caller instead of turning failure codes
	    /// into exceptions.
	    /// </summary>
	    [PreserveSig]
	    int HandleInComingCall(
	        int dwCallType,
	        IntPtr hTaskCaller,
	        int dwTickCount,
	        IntPtr lpInterfaceInfo);

	    [PreserveSig]
	    int RetryRejectedCall(
	        IntPtr hTaskCallee,
	        int dwTickCount,
	        int dwRejectType);

	    [PreserveSig]
	    int MessagePending(
	        IntPtr hTaskCallee,
	        int dwTickCount,
	        int dwPendingType);
	}
}
