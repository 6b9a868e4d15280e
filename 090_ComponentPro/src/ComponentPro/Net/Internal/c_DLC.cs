/*
 * Collects the English message texts for errors raised by the FTP client, its streams, its
 * web-request wrapper and its TLS/SSL handling, as public constants on a class with no behavior.
 * Some are composite format strings whose {0} slot is filled at the raise site with a state name,
 * a command name, a short marker or a checksum name. The parsing and control-connection code below
 * raises the same wording written out inline.
 */
#pragma warning disable 675
#region Using directives
using System.Net;
#endregion


namespace ComponentPro.Net.Internal
{
	internal class c_DLC
    {
		public const string c_S8A = "This FTP file system does not support necessary commands to determine whether this FTP item exists or not.";
		public const string c_UZC = "Cannot set null proxy.";
		public const string c_VZC = "Unknown listing type.";
		public const string c_NTC = "Cannot accept a different port in the address.";
		public const string c_OYC = "FTP response is too long.";
		/// <summary>
		/// The {0} slot takes a short marker of where parsing failed. The reply reader passes "A"
		/// for a bad fourth character, or "B" plus the first line's end offset, so "12\r\n" yields
		/// "Invalid FTP response (B2).". The first-line helper passes "C" when no line break is
		/// found.
		/// </summary>
		public const string c_PYC = "Invalid FTP response ({0}).";
		public const string c_WZC = "Invalid FTP code.";
		public const string c_WQC = "Ftp object was disposed while an operation was in progress.";
		public const string c_LGA = "Ftp object was disposed.";
		public const string c_VQC = "Abort timeout exceeded.";
		public const string c_Q5 = "Timeout exceeded.";
        public const string c_ATC = "The server was probably unable to establish the active mode data connection in the desired time.";
        public const string c_UZA = "The operation was aborted.";
		public const string c_XZC = "Invalid transfer type.";
		public const string c_YZC = "Invalid item type.";
		public const string c_ZZC = "Invalid item format.";
		public const string c_A0C = "Invalid proxy type.";
		public const string c_ORC = "Cannot transfer data with the FTP control channel running over a non-TCP socket.";
		public const string c_YMC = "Unexpected success response was received from the server even though the upload is still in progress.";
		public const string c_JKA = "Not connected to the server.";
		public const string c_PBA = "Already connected to the server.";
		/// <summary>
		/// The {0} slot takes the name of the state that currently blocks flushing.
		/// </summary>
		public const string c_B0C = "Cannot flush control connection because the Ftp object is in '{0}' state.";
		public const string c_PPC = "The response for previous command was not received. The previous command was probably timed out. You may want to reconnect or call the Flush method to clear the current Sending or Reading state.";
		public const string c_DRC = "No response from the server is expected.";
		public const string c_LPC = "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.";
		public const string c_NPC = "Ftp object is not locked.";
		/// <summary>
		/// Carries the same wording as c_XZC, so the message text alone does not show which of the
		/// two constants was used.
		/// </summary>
		public const string c_C0C = "Invalid transfer type.";
		/// <summary>
		/// The {0} slot takes the FTP command whose reply could not be parsed; the helpers in c_ULC
		/// pass STOU, SIZE, MDTM, MLST, XCRC or the passive command that was sent.
		/// </summary>
		public const string c_MVC = "Unable to parse server response to {0} command.";
		public const string c_BZC = "Unclassifiable FTP error.";
		public const string c_DTC = "The server has closed the connection.";
		public const string c_D0C = "Error while receiving response from the server.";
		public const string c_E0C = "Error while sending request to the server.";
		public const string c_F0C = "Error while transferring data.";
		public const string c_G0C = "This stream does not support seek operations.";
		public const string c_H0C = "This stream does not support reading.";
		public const string c_J0C = "This stream does not support writing.";
		public const string c_K0C = "Stream is closed.";
		public const string c_M0C = "FtpWebRequest does not support {0}.";
		public const string c_L0C = "Unsupported verb-type.";
		public const string c_N0C = "Cannot send data with this verb-type.";
		public const string c_O0C = "Cannot set the property while operation is pending.";
		public const string c_P0C = "The requested operation is not supported.";
		public const string c_Q0C = "Not logged on.";
		public const string c_R0C = "Unsupported block descriptor.";
        /// <summary>
        /// All parts are constants, so the concatenation happens at compile time and the result is
        /// still a single const string.
        /// </summary>
        public const string c_WTC = "The server does not response with the welcome message in the desired time. " +
            "Please make sure the host is an ordinary FTP or explicitly secured FTP/SSL server.";
        public const string c_VTC = "You are trying to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. " +
            "Please try again with the explicit security mode instead.";
        public const string c_QTC = "It's not possible to establish a connection over TLS/SSL through an FTP proxy server.";
        public const string c_S0C = "TLS/SSL is not currently in use.";
        public const string c_T0C = "Reinitialize is not supported by this server at this time.";
        public const string c_U0C = "Incoming data detected during upload.";
        public const string c_TVC = "One or both servers do not support secure server-to-server transfers.";
        /// <summary>
        /// The reply reader raises this same text when the very first reply on a connection begins
        /// with "SSH-".
        /// </summary>
        public const string c_UTC = "You are trying to connect to an SSH server that is not supported by UltimateFtp. " +
            "Please use UltimateSftp or UltimateSsh instead. They are available at " +
            "http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/";
        public const string c_V0C = "Cannot seek before the beginning of the file.";
        public const string c_RUC = "No Tumbleweed server detected.";
        public const string c_UUC = "Tumbleweed bug detected, cannot continue.";
        /// <summary>
        /// The {0} slot takes the name of the checksum algorithm that was requested.
        /// </summary>
        public const string c_W0C = "The {0} checksum is not supported.";
        public const string c_X0C = "The function only accepts NameSearchCondition for the searchCondition parameter.";
    }
}
