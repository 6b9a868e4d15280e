/*
 * Defines the SFTP exception type, the request and reply packets exchanged with an SFTP server,
 * and a small connection-state holder. Request classes take their fields in the constructor and
 * write them in c_MGA in wire order: a type byte, then the request's fields such as request id,
 * path, handle, offsets or attributes. Reply classes decode a received buffer slice in the
 * constructor through c_OO. They throw InvalidOperationException when the leading type byte is not
 * the one they expect, and they expose the decoded fields read-only. A status reply can become an
 * SftpException, which keeps its SFTP status, the mapped protocol error code and a derived network
 * status in the exception's Data dictionary. Each message class formats itself in ToString under
 * its protocol name.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Net.Sockets;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Net {
    /// <summary>
    /// The exception that is thrown when SFTP protocol error occurs.
    /// </summary>
    /// <remarks>
    /// The <see cref="F:ComponentPro.Net.NetworkException.Status"/> property
    /// indicates the type of network related errors.
    /// Further details are available through the <see cref="P:ComponentPro.Net.SftpException.Status"/> and
    /// <see cref="P:ComponentPro.Net.SftpException.Code"/> properties.
    /// </remarks>
    public class SftpException : NetworkException {

        /// <summary>
        /// Initializes a new instance of the <c>SftpException</c> class
        /// that with an empty <see cref="P:ComponentPro.Net.SftpException.Message"/> property
        /// and a <see cref="P:ComponentPro.Net.SftpException.Status"/> property of
        /// <see cref="F:ComponentPro.Net.SftpExceptionStatus.UnknownError"/>.
        /// </summary>
        public SftpException()
            : this("Unclassifiable SFTP error.", null, SftpExceptionStatus.UnknownError) {
        }

        /// <summary>
        /// Initializes a new instance of the <c>SftpException</c> class
        /// with a specified error message and a <see cref="P:ComponentPro.Net.SftpException.Status"/> property of
        /// <see cref="F:ComponentPro.Net.SftpExceptionStatus.UnknownError"/>.
        /// </summary>
        /// <param name="message">
        /// A descriptive message to be associated with the <c>SftpException</c>.
        /// </param>
        public SftpException(String message)
            : this(message, null, SftpExceptionStatus.UnknownError) {
        }

        /// <summary>
        /// Initializes a new instance of the <c>SftpException</c> class
        /// with specified error message and exception status.
        /// </summary>
        /// <param name="message">
        /// A descriptive message to associate with the <c>SftpException</c>.
        /// </param>
        /// <param name="status">
        /// Identifies the type of error to associate with the <c>SftpException</c>.
        /// </param>
        public SftpException(String message, SftpExceptionStatus status)
            : this(message, null, status) {
        }

        /// <summary>
        /// Wraps a secure-shell failure, reusing its message and keeping it as the inner exception.
        /// Only Timeout, ConnectionFailed and ConnectionClosed carry over to the matching SFTP
        /// status; any other shell status becomes UnknownError.
        /// </summary>
        internal SftpException(SecureShellException innerException)
            : base(innerException.Message, innerException) {
            SftpExceptionStatus sftpStatus;
            switch (innerException.Status) {
                case SecureShellExceptionStatus.Timeout:
                    sftpStatus = SftpExceptionStatus.Timeout;
                    break;
                case SecureShellExceptionStatus.ConnectionFailed:
                    sftpStatus = SftpExceptionStatus.ConnectionFailed;
                    break;
                case SecureShellExceptionStatus.ConnectionClosed:
                    sftpStatus = SftpExceptionStatus.ConnectionClosed;
                    break;
                default:
                    sftpStatus = SftpExceptionStatus.UnknownError;
                    break;
            }
            // The SFTP status must be stored before UpdateStatus runs, because UpdateStatus reads
            // it back through the Status property to choose the network status.
            this.Data["SftpStatus"] = sftpStatus;
            UpdateStatus();
        }

        /// <summary>
        /// Initializes a new instance of the <c>SftpException</c> class
        /// with specified error message and inner exception.
        /// </summary>
        /// <param name="message">
        /// A descriptive message to associate with the <c>SftpException</c>.
        /// </param>
        /// <param name="innerException">
        /// A nested exception that is the cause of the current <c>SftpException</c>.
        /// </param>
        public SftpException(String message, Exception innerException)
            : this(message, innerException, SftpExceptionStatus.UnknownError) {
        }

        /// <summary>
        /// Initializes a new instance of the <c>SftpException</c> class
        /// with specified error message, exception status and inner exception.
        /// </summary>
        /// <param name="message">
        /// A descriptive message to associate with the <c>SftpException</c>.
        /// </param>
        /// <param name="innerException">
        /// A nested exception that is the cause of the current <c>SftpException</c>.
        /// </param>
        /// <param name="status">
        /// Identifies the type of error to associate with the <c>SftpException</c>.
        /// </param>
        public SftpException(String message, Exception innerException, SftpExceptionStatus status)
            : base(message, innerException) {
            // Every public constructor ends up here. Storing the status first and then deriving
            // the network status keeps the two Data entries consistent.
            this.Data["SftpStatus"] = status;
            UpdateStatus();
        }

        /// <summary>
        /// Gets a status code that identifies the exceptional condition.
        /// </summary>
        /// <value>
        /// An <see cref="T:ComponentPro.Net.SftpExceptionStatus"/> value identifying the type of error that has occurred.
        /// </value>
        /// <remarks>
        /// Unknown or invalid code will default to <see cref="F:ComponentPro.Net.SftpExceptionStatus.UnknownError"/>.
        /// </remarks>
        public SftpExceptionStatus Status {
            get {
                // Reads the value back from Data. A missing entry, or one of another type, yields
                // UnknownError instead of an invalid-cast exception.
                object o = Data["SftpStatus"];
                if (o is SftpExceptionStatus)
                    return (SftpExceptionStatus)o;
                return SftpExceptionStatus.UnknownError;
            }
        }

        /// <summary>
        /// Gets the SFTP protocol error code for this exception.
        /// </summary>
        /// <value>
        /// A <see cref="T:ComponentPro.Net.SftpErrorCode"/> value identifying the type of
        /// SFTP protocol error that has occurred.
        /// </value>
        /// <remarks>
        /// Unknown or invalid code will default to <see cref="F:ComponentPro.Net.SftpErrorCode.UnknownError"/>.
        /// </remarks>
        public SftpErrorCode Code {
            get {
                // Only the protocol-code constructor stores this key. For timeouts, socket errors
                // and other non-protocol failures the key is absent, so Code reports UnknownError.
                object o = Data["SftpCode"];
                if (o is SftpErrorCode)
                    return (SftpErrorCode)o;
                return SftpErrorCode.UnknownError;
            }
        }

        /// <summary>
        /// The message text comes from c_HE.c_VWB applied to the socket exception. The socket
        /// exception is kept as the inner exception, and the caller supplies the status.
        /// </summary>
        internal SftpException(SocketException innerException, SftpExceptionStatus status)
            : this(global::c_HE.c_VWB(innerException), innerException, status) {
        }

        /// <summary>
        /// Turns a server status reply into an exception, passing its numeric code and its possibly
        /// empty text to the protocol constructor below.
        /// </summary>
        internal SftpException(global::SftpStatusMessage statusMessage)
            : this(statusMessage.Code, statusMessage.Message) {
        }

        /// <summary>
        /// Builds the exception for a request the server rejected; it has no inner exception. The
        /// status is always ProtocolError and the code is mapped through MapProtocolCode. The raw
        /// code, as an invariant-culture string, and the raw server text are also kept in Data.
        /// </summary>
        internal SftpException(uint protocolCode, String protocolMessage)
            : base(CompileProtocolExceptionMessage(protocolCode, protocolMessage)) {
            this.Data["SftpStatus"] = SftpExceptionStatus.ProtocolError;
            this.Data["SftpCode"] = MapProtocolCode(protocolCode);
            this.Data["ProtocolCode"] = protocolCode.ToString(CultureInfo.InvariantCulture);
            this.Data["ProtocolMessage"] = protocolMessage;
            UpdateStatus();
        }

        /// <summary>
        /// Derives the general network status from the SFTP status and stores it under the "Status"
        /// key. UnknownHost and UnknownProxyHost both become UnknownHost, and any SFTP status not
        /// listed falls to UnknownError.
        /// </summary>
        private void UpdateStatus() {
            NetworkExceptionStatus networkStatus;
            switch (Status) {
                case SftpExceptionStatus.ConnectionFailed:
                    networkStatus = NetworkExceptionStatus.ConnectionFailed;
                    break;
                case SftpExceptionStatus.ConnectionClosed:
                    networkStatus = NetworkExceptionStatus.ConnectionClosed;
                    break;
                case SftpExceptionStatus.SocketError:
                    networkStatus = NetworkExceptionStatus.SocketError;
                    break;
                case SftpExceptionStatus.UnknownHost:
                case SftpExceptionStatus.UnknownProxyHost:
                    networkStatus = NetworkExceptionStatus.UnknownHost;
                    break;
                case SftpExceptionStatus.ProtocolError:
                    networkStatus = NetworkExceptionStatus.ProtocolError;
                    break;
                case SftpExceptionStatus.UnknownError:
                    networkStatus = NetworkExceptionStatus.UnknownError;
                    break;
                case SftpExceptionStatus.InvalidResponse:
                    networkStatus = NetworkExceptionStatus.InvalidResponse;
                    break;
                case SftpExceptionStatus.Timeout:
                    networkStatus = NetworkExceptionStatus.Timeout;
                    break;
                case SftpExceptionStatus.OperationFailed:
                    networkStatus = NetworkExceptionStatus.OperationFailed;
                    break;
                default:
                    networkStatus = NetworkExceptionStatus.UnknownError;
                    break;
            }
            this.Data["Status"] = networkStatus;
        }

        /// <summary>
        /// Turns a numeric status into a readable sentence. Codes 1 to 13 get a fixed phrase and
        /// any other code gives "Error" plus the number. Server text, when present, is appended
        /// after a semicolon with its trailing periods removed, so the result ends in exactly one
        /// period. For example, code 3 with "Access denied." gives "Permission denied; Access
        /// denied.", and code 42 with no text gives "Error 42."
        /// </summary>
        private static String CompileProtocolExceptionMessage(uint protocolCode, String protocolMessage) {
            String message;
            switch (protocolCode) {
                case 1:
                    message = "End of file";
                    break;
                case 2:
                    message = "No such file";
                    break;
                case 3:
                    message = "Permission denied";
                    break;
                case 4:
                    message = "Failure";
                    break;
                case 5:
                    message = "Bad message";
                    break;
                case 6:
                    message = "No connection";
                    break;
                case 7:
                    message = "Connection lost";
                    break;
                case 8:
                    message = "Unsupported operation";
                    break;
                case 9:
                    message = "Invalid handle";
                    break;
                case 10:
                    message = "No such path";
                    break;
                case 11:
                    message = "File already exists";
                    break;
                case 12:
                    message = "Write protected";
                    break;
                case 13:
                    message = "No media";
                    break;
                default:
                    message = "Error " + protocolCode;
                    break;
            }
            // Null and empty server text are treated alike: only the phrase and a period are
            // returned.
            if (protocolMessage == null || protocolMessage.Length == 0)
                return message + ".";
            return String.Format(CultureInfo.InvariantCulture, "{0}; {1}.", message, protocolMessage.TrimEnd(new Char[] { '.' }));
        }

        /// <summary>
        /// Folds status codes into SftpErrorCode. Code 10 is reported as code 2, and codes 9, 11,
        /// 12 and 13 as code 4, whose phrase above is "Failure". A code is accepted only if
        /// SftpErrorCode defines that value. For example, 10 becomes (SftpErrorCode)2, and 11
        /// becomes (SftpErrorCode)4 if 4 is defined.
        /// </summary>
        private static SftpErrorCode MapProtocolCode(uint protocolCode) {
            switch (protocolCode) {
                case 10: // NO_SUCH_PATH
                    protocolCode = 2;
                    break;
                case 9: // INVALID_HANDLE
                case 11: // FILE_ALREADY_EXISTS
                case 12: // WRITE_PROTECT
                case 13: // NO_MEDIA
                    protocolCode = 4;
                    break;
            }
            // The range test runs first so that the Int32 cast used by Enum.IsDefined cannot wrap
            // a large unsigned code such as 0xFFFFFFFF into a negative number. Such a code goes
            // straight to UnknownError.
            return protocolCode <= Int32.MaxValue && Enum.IsDefined(typeof(SftpErrorCode), (Int32)protocolCode)
                ? (SftpErrorCode)protocolCode
                : SftpErrorCode.UnknownError;
        }

    }

}

/// <summary>
/// Init packet: type byte 1 followed by the requested protocol version. Unlike the other requests,
/// it has no request id.
/// </summary>
internal class SftpInitMessage : c_NL {

    private readonly UInt32 version;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)1);
        c_NL.c_MGA(writer, version);
    }

    public SftpInitMessage(Int32 version)
    {
        // The signed version is reinterpreted as unsigned because the wire field is a 32-bit
        // unsigned value.
        this.version = (UInt32)version;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_INIT ({0})",
            version);
    }

}

/// <summary>
/// Parsed version reply: the server's version number and the extension name/value pairs that follow
/// it.
/// </summary>
internal class SftpVersionMessage : c_NL {

    private readonly Int32 version;
    /// <summary>
    /// Parsing does not fill this field; it changes only through the ExtendedInfo setter.
    /// </summary>
    private ComponentPro.Net.c_OX extendedInfo;
    private readonly Hashtable extensionTable = new Hashtable();

    public ComponentPro.Net.c_OX ExtendedInfo
    {
        get
        {
            return extendedInfo;
        }
        set
        {
            extendedInfo = value;
        }
    }

    public Int32 Version
    {
        get
        {
            return version;
        }
    }

    /// <summary>
    /// Copies the names into a new array on each call, so changing the result does not affect the
    /// table. The order comes from the Hashtable and may differ from the order the server sent.
    /// </summary>
    public String[] GetExtensionNames()
    {
        String[] extensions = new String[extensionTable.Keys.Count];
        extensionTable.Keys.CopyTo(extensions, 0);
        return extensions;
    }

    /// <summary>
    /// Returns null for a name the server did not list, because the Hashtable indexer yields null
    /// for a missing key.
    /// </summary>
    public String GetExtension(String name)
    {
        return extensionTable[name] as String;
    }

    /// <summary>
    /// The slice must start at the type byte, which must be 2, or InvalidOperationException is
    /// thrown. After the version, string pairs are read while c_JPC stays positive. A name sent
    /// twice makes Hashtable.Add throw ArgumentException.
    /// </summary>
    public SftpVersionMessage(Byte[] buffer, Int32 offset, Int32 count, Encoding encoding)
    {
        c_OO stream = new c_OO(buffer, offset, count, encoding);
        Byte msgType = stream.c_S7B();
        if (msgType != 2)
            throw new InvalidOperationException("Invalid message.");
        version = (Int32)stream.c_FCE();
        while (stream.c_JPC > 0) {
            String key = stream.c_JGA();
            String value = stream.c_JGA();
            extensionTable.Add(key, value);
        }
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_VERSION ({0}, {1} extension{2})",
            version,
            extensionTable.Count,
            extensionTable.Count != 1 ? "s" : "");
    }

}

/// <summary>
/// Parsed status reply that reports the outcome of the request whose id is RequestId. Code and
/// Message are what the SftpStatusMessage constructor of SftpException consumes.
/// </summary>
internal class SftpStatusMessage : c_NL {

    private UInt32 requestId;
    private UInt32 code;
    private String message;

    public UInt32 RequestId
    {
        get
        {
            return requestId;
        }
    }

    public UInt32 Code
    {
        get
        {
            return code;
        }
    }

    public String Message
    {
        get
        {
            return message;
        }
    }

    public SftpStatusMessage(Byte[] buffer, Int32 offset, Int32 count, Encoding encoding)
    {
        c_OO stream = new c_OO(buffer, offset, count, encoding);
        Byte msgType = stream.c_S7B();
        if (msgType != 101)
            throw new InvalidOperationException("Invalid message.");
        requestId = stream.c_FCE();
        code = stream.c_FCE();
        // The text field is optional. When nothing remains after the code, Message becomes an
        // empty string rather than null, so ToString and the exception message see "".
        if (stream.c_JPC > 0)
            message = stream.c_JGA();
        else
            message = "";
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_STATUS (Id:{0}, Code:{1}, Msg:'{2}')",
            requestId,
            code,
            message);
    }

}

/// <summary>
/// Parsed handle reply (type 102). The returned byte array is the kind of value the handle-taking
/// requests below expect: fstat, readdir, fsetstat, read, write and close.
/// </summary>
internal class SftpHandleMessage : c_NL {

    private UInt32 requestId;
    private Byte[] handle;

    public UInt32 RequestId
    {
        get
        {
            return requestId;
        }
    }

    public Byte[] Handle
    {
        get
        {
            return handle;
        }
    }

    public SftpHandleMessage(Byte[] buffer, Int32 offset, Int32 count, Encoding encoding)
    {
        c_OO stream = new c_OO(buffer, offset, count, encoding);
        Byte msgType = stream.c_S7B();
        if (msgType != 102)
            throw new InvalidOperationException("Invalid message.");
        requestId = stream.c_FCE();
        handle = stream.c_GCE();
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_HANDLE (Id:{0}, Handle:0x{1})",
            requestId,
            c_NL.c_OLA(handle));
    }

}

/// <summary>
/// Parsed data reply (type 103). After parsing, Length always equals Data.Length.
/// </summary>
internal class SftpDataMessage : c_NL {

    private UInt32 requestId;
    private Byte[] data;
    private Int32 length;

    public UInt32 RequestId
    {
        get
        {
            return requestId;
        }
    }

    public Byte[] Data
    {
        get
        {
            return data;
        }
    }

    public Int32 Length
    {
        get
        {
            return length;
        }
    }

    /// <summary>
    /// Creates a data message without parsing anything: Data stays null and Length is only the
    /// number the caller gives.
    /// </summary>
    public SftpDataMessage(UInt32 requestId, Int32 length)
    {
        this.requestId = requestId;
        this.length = length;
    }

    public SftpDataMessage(Byte[] buffer, Int32 offset, Int32 count, Encoding encoding)
    {
        c_OO stream = new c_OO(buffer, offset, count, encoding);
        Byte msgType = stream.c_S7B();
        if (msgType != 103)
            throw new InvalidOperationException("Invalid message.");
        requestId = stream.c_FCE();
        data = stream.c_GCE();
        // Length comes from the array actually received, not from the length asked for in a read
        // request.
        length = data.Length;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_DATA (Id:{0}, Len:{1} byte{2})",
            requestId,
            length,
            length != 1 ? "s" : "");
    }

}

/// <summary>
/// Directory-open request: type 11, request id, then the path.
/// </summary>
internal class SftpOpenDirMessage : c_NL {

    private UInt32 requestId;
    private String path;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)11);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, path);
    }

    public SftpOpenDirMessage(UInt32 requestId, String path)
    {
        this.requestId = requestId;
        this.path = path;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_OPENDIR (Id:{0}, Path:'{1}')",
            requestId,
            path);
    }

}

/// <summary>
/// File-remove request: type 13, request id, then the path.
/// </summary>
internal class SftpRemoveMessage : c_NL {

    private UInt32 requestId;
    private String path;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)13);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, path);
    }

    public SftpRemoveMessage(UInt32 requestId, String path)
    {
        this.requestId = requestId;
        this.path = path;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_REMOVE (Id:{0}, Path:'{1}')",
            requestId,
            path);
    }

}

/// <summary>
/// Rename request, type 18. The old path is written before the new one even though the fields are
/// declared the other way round; only the order in c_MGA affects the packet.
/// </summary>
internal class SftpRenameMessage : c_NL {

    private UInt32 requestId;
    private String newPath;
    private String oldPath;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)18);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, oldPath);
        c_NL.c_MGA(writer, newPath);
    }

    public SftpRenameMessage(UInt32 requestId, String oldPath, String newPath)
    {
        this.requestId = requestId;
        this.oldPath = oldPath;
        this.newPath = newPath;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_RENAME (Id:{0}, OldPath:'{1}', NewPath:'{2}')",
            requestId,
            oldPath,
            newPath);
    }

}

/// <summary>
/// Rename sent as an extended request, type 200. After the request id comes the extension-name
/// string, then the old path and the new path.
/// </summary>
internal class SftpPosixRenameMessage : c_NL {

    public const String ExtensionName = "posix-rename@openssh.com";

    private UInt32 requestId;
    private String newPath;
    private String oldPath;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)200);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, ExtensionName);
        c_NL.c_MGA(writer, oldPath);
        c_NL.c_MGA(writer, newPath);
    }

    public SftpPosixRenameMessage(UInt32 requestId, String oldPath, String newPath)
    {
        this.requestId = requestId;
        this.oldPath = oldPath;
        this.newPath = newPath;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_EXTENDED (Id:{0}, Ext:'{1}', OldPath:'{2}', NewPath:'{3}')",
            requestId,
            ExtensionName,
            oldPath,
            newPath);
    }

}

/// <summary>
/// Directory-create request, type 14. It always sends an empty attribute block created in the
/// constructor, encoded by that block's c_MGA together with the stored version reply.
/// </summary>
internal class SftpMakeDirMessage : c_NL {

    private SftpVersionMessage version;
    private UInt32 requestId;
    private String path;
    private ComponentPro.Net.SftpFileAttributes attributes;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)14);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, path);
        attributes.c_MGA(writer, version);
    }

    public SftpMakeDirMessage(UInt32 requestId, String path, SftpVersionMessage version)
    {
        this.version = version;
        this.requestId = requestId;
        this.path = path;
        attributes = new SftpFileAttributes();
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_MKDIR (Id:{0}, Path:'{1}')",
            requestId,
            path);
    }

}

/// <summary>
/// Directory-remove request: type 15, request id, then the path.
/// </summary>
internal class SftpRemoveDirMessage : c_NL {

    private UInt32 requestId;
    private String path;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)15);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, path);
    }

    public SftpRemoveDirMessage(UInt32 requestId, String path)
    {
        this.requestId = requestId;
        this.path = path;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_RMDIR (Id:{0}, Path:'{1}')",
            requestId,
            path);
    }

}

/// <summary>
/// Stat request. When followLinks is true it writes type 17 (logged as SSH_FXP_STAT), otherwise
/// type 7 (SSH_FXP_LSTAT). The flags word is appended only when version is above 3: with version 3
/// the packet ends after the path, and with version 4 the flags follow as a 32-bit value.
/// </summary>
internal class SftpStatMessage : c_NL {

    private Int32 version;
    private Boolean followLinks;
    private UInt32 requestId;
    private String path;
    private ComponentPro.Net.c_HW flags;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, followLinks ? (Byte)17 : (Byte)7);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, path);
        if (version > 3)
            c_NL.c_MGA(writer, (UInt32)flags);
    }

    public SftpStatMessage(UInt32 requestId, String path, Boolean followLinks, ComponentPro.Net.c_HW flags, Int32 version)
    {
        this.version = version;
        this.requestId = requestId;
        this.path = path;
        this.followLinks = followLinks;
        this.flags = flags;
    }

    public override String ToString()
    {
        if (followLinks)
            return String.Format(CultureInfo.InvariantCulture,
                "SSH_FXP_STAT (Id:{0}, Path:'{1}')",
                requestId,
                path);
        else
            return String.Format(CultureInfo.InvariantCulture,
                "SSH_FXP_LSTAT (Id:{0}, Path:'{1}')",
                requestId,
                path);
    }

}

/// <summary>
/// Stat on an open handle, type 8. The same version rule as SftpStatMessage decides whether the
/// flags word is appended.
/// </summary>
internal class SftpFStatMessage : c_NL {

    private Int32 version;
    private UInt32 requestId;
    private Byte[] handle;
    private ComponentPro.Net.c_HW flags;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)8);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, handle, false);
        if (version > 3)
            c_NL.c_MGA(writer, (UInt32)flags);
    }

    public SftpFStatMessage(UInt32 requestId, Byte[] handle, ComponentPro.Net.c_HW flags, Int32 version)
    {
        this.version = version;
        this.requestId = requestId;
        this.handle = handle;
        this.flags = flags;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_FSTAT (Id:{0}, Handle:0x{1})",
            requestId,
            c_NL.c_OLA(handle));
    }

}

/// <summary>
/// Directory-read request, type 12, carrying the handle of an opened directory.
/// </summary>
internal class SftpReadDirMessage : c_NL {

    private UInt32 requestId;
    private Byte[] handle;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)12);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, handle, false);
    }

    public SftpReadDirMessage(UInt32 requestId, Byte[] handle)
    {
        this.requestId = requestId;
        this.handle = handle;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_READDIR (Id:{0}, Handle:0x{1})",
            requestId,
            c_NL.c_OLA(handle));
    }

}

/// <summary>
/// Parsed name reply (type 104) holding a list of SftpFileInfo entries.
/// </summary>
internal class SftpNameMessage : c_NL {

    private UInt32 requestId;
    private ComponentPro.Net.SftpFileInfo[] files;

    public UInt32 RequestId
    {
        get
        {
            return requestId;
        }
    }

    public ComponentPro.Net.SftpFileInfo[] Files
    {
        get
        {
            return files;
        }
    }

    /// <summary>
    /// Reads the request id and an item count, then builds one SftpFileInfo per item from the same
    /// stream. Each entry must consume exactly its own bytes for the next one to start at the right
    /// place. client, path, version and parseOption are passed unchanged to every entry. A count of
    /// zero gives an empty array, not null, so ToString can always use Files.Length.
    /// </summary>
    public SftpNameMessage(ComponentPro.Net.Sftp client, String path, Byte[] buffer, Int32 offset, Int32 count, Encoding encoding, Int32 version, Boolean parseOption)
    {
        c_OO stream = new c_OO(buffer, offset, count, encoding);
        Byte msgType = stream.c_S7B();
        if (msgType != 104)
            throw new InvalidOperationException("Invalid message.");
        requestId = stream.c_FCE();
        UInt32 itemCount = stream.c_FCE();
        ArrayList fileList = new ArrayList();
        for (int i = 0; i < itemCount; i++) {
            SftpFileInfo fileInfo = new SftpFileInfo(client, path, stream, version, parseOption);
            fileList.Add(fileInfo);
        }
        files = (SftpFileInfo[])fileList.ToArray(typeof(SftpFileInfo));
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_NAME (Id:{0}, List:{1} item{2})",
            requestId,
            files.Length,
            files.Length != 1 ? "s" : "");
    }

}

/// <summary>
/// Link-read request: type 19, request id, then the link path.
/// </summary>
internal class SftpReadLinkMessage : c_NL {

    private UInt32 requestId;
    private String path;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)19);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, path);
    }

    public SftpReadLinkMessage(UInt32 requestId, String path)
    {
        this.requestId = requestId;
        this.path = path;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_READLINK (Id:{0}, Path:'{1}')",
            requestId,
            path);
    }

}

/// <summary>
/// Path-resolve request: type 16, request id, then the path.
/// </summary>
internal class SftpRealPathMessage : c_NL {

    private UInt32 requestId;
    private String path;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)16);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, path);
    }

    public SftpRealPathMessage(UInt32 requestId, String path)
    {
        this.requestId = requestId;
        this.path = path;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_REALPATH (Id:{0}, Path:'{1}')",
            requestId,
            path);
    }

}

/// <summary>
/// Attribute-set request by path, type 9. The caller's attribute object is written by its own c_MGA
/// together with the stored version reply.
/// </summary>
internal class SftpSetStatMessage : c_NL {

    private SftpVersionMessage version;
    private UInt32 requestId;
    private String path;
    private ComponentPro.Net.SftpFileAttributes attributes;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)9);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, path);
        attributes.c_MGA(writer, version);
    }

    public SftpSetStatMessage(UInt32 requestId, String path, ComponentPro.Net.SftpFileAttributes attributes, SftpVersionMessage version)
    {
        this.version = version;
        this.requestId = requestId;
        this.path = path;
        this.attributes = attributes;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_SETSTAT (Id:{0}, Path:'{1}')",
            requestId,
            path);
    }

}

/// <summary>
/// Attribute-set request on an open handle, type 10. It follows the same attribute encoding as
/// SftpSetStatMessage.
/// </summary>
internal class SftpFSetStatMessage : c_NL {

    private SftpVersionMessage version;
    private UInt32 requestId;
    private Byte[] handle;
    private ComponentPro.Net.SftpFileAttributes attributes;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)10);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, handle, false);
        attributes.c_MGA(writer, version);
    }

    public SftpFSetStatMessage(UInt32 requestId, Byte[] handle, ComponentPro.Net.SftpFileAttributes attributes, SftpVersionMessage version)
    {
        this.version = version;
        this.requestId = requestId;
        this.handle = handle;
        this.attributes = attributes;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_FSETSTAT (Id:{0}, Handle:0x{1})",
            requestId,
            c_NL.c_OLA(handle));
    }

}

/// <summary>
/// File-open request, type 3. The mode is converted to its numeric flags once in the constructor
/// and written as a 32-bit word after the path. An empty attribute block, created in the
/// constructor, always follows.
/// </summary>
internal class SftpOpenMessage : c_NL {

    private SftpVersionMessage version;
    private UInt32 requestId;
    private String path;
    private UInt32 flags;
    private ComponentPro.Net.SftpFileAttributes attributes;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)3);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, path);
        c_NL.c_MGA(writer, flags);
        attributes.c_MGA(writer, version);
    }

    public SftpOpenMessage(UInt32 requestId, String path, c_NX mode, SftpVersionMessage version)
    {
        this.version = version;
        this.requestId = requestId;
        this.path = path;
        flags = (UInt32)mode;
        attributes = new ComponentPro.Net.SftpFileAttributes();
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_OPEN (Id:{0}, Path:'{1}', Flags:{2})",
            requestId,
            path,
            flags);
    }

}

/// <summary>
/// Read request, type 5, asking for length bytes at offset in an open handle. The offset is written
/// as a 64-bit value and the length as an unsigned 32-bit value.
/// </summary>
internal class SftpReadMessage : c_NL {

    private UInt32 requestId;
    private Byte[] handle;
    private Int64 offset;
    private UInt32 length;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)5);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, handle, false);
        c_NL.c_MGA(writer, offset);
        c_NL.c_MGA(writer, length);
    }

    public SftpReadMessage(UInt32 requestId, Byte[] handle, Int64 offset, Int32 length)
    {
        this.requestId = requestId;
        this.handle = handle;
        this.offset = offset;
        this.length = (UInt32)length;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_READ (Id:{0}, Handle:0x{1}, Offset:{2}, Len:{3})",
            requestId,
            c_NL.c_OLA(handle),
            offset,
            length);
    }

}

/// <summary>
/// Write request, type 6. Only the slice of buffer that starts at bufferOffset and spans count
/// bytes goes into the packet. The constructor keeps a reference to buffer instead of copying it,
/// so the caller must leave those bytes unchanged until c_MGA has run.
/// </summary>
internal class SftpWriteMessage : c_NL {

    private UInt32 requestId;
    private Byte[] handle;
    private Int64 offset;
    private Byte[] buffer;
    private Int32 bufferOffset;
    private Int32 count;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)6);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, handle, false);
        c_NL.c_MGA(writer, offset);
        c_NL.c_MGA(writer, buffer, bufferOffset, count, false);
    }

    public SftpWriteMessage(UInt32 requestId, Byte[] handle, Int64 offset, Byte[] buffer, Int32 bufferOffset, Int32 count)
    {
        this.requestId = requestId;
        this.handle = handle;
        this.offset = offset;
        this.buffer = buffer;
        this.bufferOffset = bufferOffset;
        this.count = count;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_WRITE (Id:{0}, Handle:0x{1}, Offset:{2}, Len:{3} byte{4})",
            requestId,
            c_NL.c_OLA(handle),
            offset,
            count,
            count != 1 ? "s" : "");
    }

}

/// <summary>
/// Close request, type 4, carrying the handle to release.
/// </summary>
internal class SftpCloseMessage : c_NL {

    private UInt32 requestId;
    private Byte[] handle;

    public override void c_MGA(c_PO writer)
    {
        c_NL.c_MGA(writer, (Byte)4);
        c_NL.c_MGA(writer, requestId);
        c_NL.c_MGA(writer, handle, false);
    }

    public SftpCloseMessage(UInt32 requestId, Byte[] handle)
    {
        this.requestId = requestId;
        this.handle = handle;
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_CLOSE (Id:{0}, Handle:0x{1})",
            requestId,
            c_NL.c_OLA(handle));
    }

}

/// <summary>
/// Parsed attribute reply (type 105). After the request id, the rest of the stream is read as one
/// attribute block using the given version.
/// </summary>
internal class SftpAttrsMessage : c_NL {
    private UInt32 requestId;
    private ComponentPro.Net.SftpFileAttributes attributes;

    public UInt32 RequestId
    {
        get
        {
            return requestId;
        }
    }

    public ComponentPro.Net.SftpFileAttributes Attributes
    {
        get
        {
            return attributes;
        }
    }

    public SftpAttrsMessage(Byte[] buffer, Int32 offset, Int32 count, Encoding encoding, Int32 version)
    {
        c_OO stream = new c_OO(buffer, offset, count, encoding);
        Byte msgType = stream.c_S7B();
        if (msgType != 105)
            throw new InvalidOperationException("Invalid message.");
        requestId = stream.c_FCE();
        attributes = new SftpFileAttributes(stream, version);
    }

    public override String ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_ATTRS (Id:{0})",
            requestId);
    }
}

namespace ComponentPro.Net {
    /// <summary>
    /// Represents the connection state of a <see cref="T:ComponentPro.Net.Sftp"/> connection.
    /// </summary>
    /// <remarks>
    /// Use <see cref="P:ComponentPro.Net.Sftp.ConnectionState"/> property to get the connection state of
    /// the specified <see cref="T:ComponentPro.Net.Sftp"/> instance.
    /// </remarks>
    public class SftpConnectionState {

        /// <summary>
        /// Shared state for an open connection with native error code 0. Both fields are readonly,
        /// so this instance cannot be changed.
        /// </summary>
        internal static readonly SftpConnectionState ConnectedState = new SftpConnectionState(true, 0);

        private readonly Boolean connected;
        private readonly Int32 nativeErrorCode;

        /// <summary>
        /// Both values are fixed at construction; there are no setters, so a new state object is
        /// needed to report a different state.
        /// </summary>
        internal SftpConnectionState(Boolean connected, Int32 nativeErrorCode)
        {
            this.connected = connected;
            this.nativeErrorCode = nativeErrorCode;
        }

        /// <summary>
        /// Gets a value indicating whether the connection is open.
        /// </summary>
        /// <value>
        /// <c>true</c> if the connection is open; <c>false</c> otherwise.
        /// </value>
        public Boolean Connected
        {
            get
            {
                return connected;
            }
        }

        /// <summary>
        /// Returns the native error code for the most recently executed operation.
        /// </summary>
        /// <value>
        /// An 32-bit signed integer that is the native error code from the operating system.
        /// </value>
        public Int32 NativeErrorCode
        {
            get
            {
                return nativeErrorCode;
            }
        }

    }

}
