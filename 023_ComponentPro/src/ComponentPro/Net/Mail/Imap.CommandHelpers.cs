using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Sockets;
using ComponentPro.Net.Security;
namespace ComponentPro.Net.Mail
{
public partial class Imap : Component, IExtendedAsyncComponent
{
private void __store_flags (ImapMessageSet messageSet, ImapFlagModifier flagModifier, ImapMessageFlags flags, string[] keywords)
{
// An empty set sends nothing to the server. This avoids sending a STORE with an empty message set.
if (messageSet.Count == 0) {
return;
} // end if
this.__lock_command();
try {
this.__check_logged_in();
if (this.c_DPE == null) {
throw new InvalidOperationException("No folder is selected.");
} // end if
StringBuilder cmd = new StringBuilder("FLAGS");
// Replace sends a bare FLAGS. Remove becomes -FLAGS, and every other modifier value becomes +FLAGS
// (add).
switch (flagModifier) {
case ImapFlagModifier.Replace:
break;
case ImapFlagModifier.Remove:
cmd.Insert(0, "-");
break;
default:
cmd.Insert(0, "+");
break;
}
StringBuilder flagList = ImapUtil.ConvertFlagsToString(flags, keywords);
// The selected folder's UID validity goes into the set's string form. A set tied to a different
// validity can therefore be caught before anything is sent.
uint validity = (uint)this.c_DPE.UidValidity;
StringBuilder arg = messageSet.ToStringBuilder(validity);
// UID sets must be sent with the UID-prefixed form of the command. Sequence-number sets use the
// plain command.
if (messageSet.Kind == ImapMessageSetKind.Uid)
this.__execute_command("UID STORE", new object[] { arg, cmd, flagList });
else
this.__execute_command("STORE", new object[] { arg, cmd, flagList });
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
} // end method
private ImapCopyMessageReference __copy_messages (ImapMessageSet messageSet, string folder)
{
// An empty set sends no command and returns null, the same result as a server without CopyUid.
if (messageSet.Count == 0) {
return null;
} // end if
this.__lock_command();
uint validity;
StringBuilder arg;
ImapResponse rsp;
ImapResponseLine line;
ImapParameterList par;
uint dest_validity;
string source_msg_set;
string dest_msg_set;
uint[] source_msg_ids;
uint[] dest_msg_ids;
ImapCopyMessageReference copy_ref_ = (ImapCopyMessageReference)null;
try {
this.__check_logged_in();
if (this.c_DPE == null) {
throw new InvalidOperationException("No folder is selected.");
} // end if
validity = (uint)this.c_DPE.UidValidity;
arg = messageSet.ToStringBuilder(validity);
if (messageSet.Kind == ImapMessageSetKind.Uid)
rsp = this.__execute_command("UID COPY", new object[] { arg, ImapUtil.QuoteMailbox(folder) });
else
rsp = this.__execute_command("COPY", new object[] { arg, ImapUtil.QuoteMailbox(folder) });
// COPYUID data is parsed only when both feature masks include CopyUid. Otherwise the copy still
// runs, but null is returned instead of a reference.
if ((this.c_BPE & this.c_FQE & ImapFeatures.CopyUid) != 0) {
line = rsp.FindResult("OK", "COPYUID");
if (line == null || line.Parameters == null)
throw new ImapException(string.Format((IFormatProvider)CultureInfo.InvariantCulture, "Missing expected '{0}' response.", (object)"COPYUID"), MailClientExceptionStatus.InvalidResponse);
// The COPYUID parameters are the destination UID validity, the source UID set and the destination
// UID set, in that order. Fewer than two parameters is a parse error.
par = ImapParameterList.Parse(line.Parameters, rsp, this.c_DAA);
if (par.Count < 2)
throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
dest_validity = ImapUtil.ParseUid(par.GetString(0), 0U);
source_msg_set = par.GetString(1);
dest_msg_set = par.GetString(2);
source_msg_ids = ImapUtil.ParseMessageSet(source_msg_set);
dest_msg_ids = ImapUtil.ParseMessageSet(dest_msg_set);
// The reference pairs the source folder's validity, taken before the copy, with the destination
// validity reported by the server. It maps the parsed source ids to the destination ids by
// position.
copy_ref_ = new ImapCopyMessageReference(validity, dest_validity, source_msg_ids, dest_msg_ids);
} // end if
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
return copy_ref_;
}
private string __append_message (string cmd, MimeMessage message, ImapMessageFlags msgFlags, string[] keywords)
{
this.__lock_command();
try {
this.__check_logged_in();
// The message is cloned before it is appended, so the append step works on a copy and not on the
// caller's instance.
return this.__append(cmd, (MimeMessage)message.Clone(), msgFlags, keywords);
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
}
private string __append_message (string cmd, MailMessage message, ImapMessageFlags msgFlags, string[] keywords)
{
this.__lock_command();
try {
this.__check_logged_in();
return this.__append((cmd), message.GetMimeSourceMessage(), msgFlags, keywords);
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
}
private string __append_message (
string cmd,
string from,
string to,
string date,
string subject,
ImapMessageFlags msgFlags,
string[] keywords)
{
MimeMessage message = new MimeMessage();
// A null or empty From or To leaves that header out. Neither is required.
if (from != null && from.Length > 0) {
message.Header.Add("From", from);
} // end if
if (to != null && to.Length > 0) {
message.Header.Add("To", to);
} // end if
// The Date header is always set to the local time at which the message is built. A non-empty date
// argument goes into ExtDate alongside it and does not replace it.
message.Date = new MailDateTime(DateTime.Now);
message.Id = new MessageIdentifier();
if (date != null && date.Length > 0) {
message.ExtDate = date;
} // end if
// A null subject is stored as an empty subject, so the message always has a subject.
if (subject == null)
subject = "";
message.SetSubject(subject);
this.__lock_command();
try {
this.__check_logged_in();
return this.__append((cmd), message, msgFlags, keywords);
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
}
private string __append_message (string cmd, Stream message, ImapMessageFlags msgFlags, string[] keywords)
{
this.__lock_command();
try {
this.__check_logged_in();
MimeMessage newMessage = new MimeMessage();
// Full read mode loads the whole stream or string before the append. Note that the stream and
// string overloads, unlike the fetch path, do not apply the config's invalid-header or
// invalid-MIME tolerance.
newMessage.ReadMode = MimeReadMode.Full;
newMessage.Load(message);
return this.__append((cmd), newMessage, msgFlags, keywords);
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
}
private string __append_message (string cmd, string raw, ImapMessageFlags msgFlags, string[] keywords)
{
this.__lock_command();
try {
this.__check_logged_in();
MimeMessage newMessage = new MimeMessage();
newMessage.ReadMode = MimeReadMode.Full;
newMessage.Load(raw);
return this.__append((cmd), newMessage, msgFlags, keywords);
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
}
private string __append_dated_message (
string cmd,
Stream message,
ImapMessageFlags msgFlags,
MailDateTime msgDate,
string[] keywords)
{
this.__lock_command();
try {
this.__check_logged_in();
return this.__append((cmd), message, msgFlags, msgDate, keywords);
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
}
private void __prepare_command (string name, object[] parameters)
{
this.__lock_command();
try {
this.__check_connected();
// The name check ignores case. For a bare UID command, a leading string parameter is treated as
// the subcommand (for example "UID" plus "FETCH" gives "UID FETCH") and is taken out of the
// argument list.
bool is_uid = string.Compare(name, "UID", true, CultureInfo.InvariantCulture) == 0;
int idx = 0;
if (is_uid && parameters.Length > 0 && parameters[0] is string) {
name = name + " " + parameters[0];
idx = 1;
} // end if
// Example: name "UID" with parameters {"FETCH", "1:5", "FLAGS"} gives three minus one, so two
// arguments are formatted. The error messages report indexes into the caller's original array.
object[] args = new object[parameters.Length - idx];
for (int i = 0; i < args.Length; i++) {
object param = parameters[i + idx];
if (param == null)
throw new ArgumentException(string.Format((IFormatProvider)CultureInfo.InvariantCulture, "Parameter at index '{0}' is null.", (object)(i + idx)), nameof(parameters));
// Only byte arrays, which are passed through as they are, and strings, which are wrapped in a
// StringBuilder, are accepted. Null or any other type throws before any state is changed.
if (param is byte[]) {
args[i] = param;
continue;
} else if (param is string) {
args[i] = new StringBuilder(param.ToString());
continue;
} else {
throw new ArgumentException(string.Format((IFormatProvider)CultureInfo.InvariantCulture, "Unsupported parameters type '{0}' at index '{1}'.", (object)param.GetType().ToString(), (object)(i + idx)), nameof(parameters));
} // end if
} // end for
// The formatted command and its upper-cased name are kept until the execute step. Calling prepare
// again overwrites an earlier prepared command.
this.c_MMA = this.__format_cmd(null, name, args);
this.c_YX = name.ToUpper(CultureInfo.InvariantCulture);
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
}
private ImapResponse __execute_prepared_command ()
{
this.__lock_command();
try {
this.__check_connected();
// Uses the large write timeout because a prepared command may carry literal byte-array data.
ImapResponse response = this.__issue_cmd(this.c_YX, ImapTimeout.LargeWriteTimeout, this.c_MMA, false);
this.__send_cmd(this.c_YX, response, false);
return response;
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
// The prepared command is cleared whether it succeeds or fails, so each prepare can be executed
// only once.
this.c_YX = (string)null;
this.c_MMA = (string)null;
this.__unlock_command();
}// end try
}
/// <summary>
/// Returns null when the connection looks alive, or the SocketException that describes the failure.
/// It throws only when there is no connection at all, via the connected check.
/// </summary>
private System.Net.Sockets.SocketException __check_connection ()
{
this.__lock_command();
try {
this.__check_connected();
Connection connection = this.c_W9.Connection;
NetworkConnection networkConnection = connection as NetworkConnection;
if (networkConnection != null) {
System.Net.Sockets.Socket socket = networkConnection.Socket;
// A network connection without a socket counts as healthy, and null is returned.
if (networkConnection.Socket == null)
return (System.Net.Sockets.SocketException)null;
bool blocking = socket.Blocking;
try {
socket.Blocking = false;
// A zero-byte send on a non-blocking socket probes the connection without putting any data on the
// wire and without waiting for the peer.
socket.Send(new byte[1], 0, System.Net.Sockets.SocketFlags.None);
} catch (System.Net.Sockets.SocketException ex) {
int error = ex.NativeErrorCode;
// Every socket error except this one code closes the client and is returned to the caller. This
// code counts as a live connection, so execution falls through to the blocking-mode restore.
if (error != 10035) {
this.__close();
return ex;
} // end if
} // end try
// The caller's blocking mode is put back only on the success path and the tolerated-error path.
// When a fatal error closes the client, the mode stays non-blocking.
socket.Blocking = blocking;
return (System.Net.Sockets.SocketException)null;
} else {
// Connections that are not socket-based are checked only by state. Any state other than Connected
// is reported as a synthetic SocketException with this code, and the client is not closed here.
if (connection != null && connection.GetState() != ConnectionState.Connected)
return new System.Net.Sockets.SocketException(10054);
return (System.Net.Sockets.SocketException)null;
} // end if
} catch (Exception ex) {
this.__check_ex(ex);
throw;
} finally {
this.__unlock_command();
}// end try
}
/// <summary>
/// Fetches a single message, given by the int or string identifier, and returns its raw bytes.
/// Throws if the server returns nothing for it.
/// </summary>
private byte[] __fetch_data (int message, int bodyParts, long emitSize, int emitFlags)
{
ImapMessageSet msgSet = ImapMessageSet.FromMessageUid(message);
ImapMessageCollection messages = this.__issue_fetch(msgSet, bodyParts, false, emitSize, emitFlags);
ImapMessage msg = messages.Find(message);
if (msg == null)
throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);
byte[] data;
// A header-only fetch reads the header/body response buffer. Every other part selection reads the
// full MIME response. Either one missing is an error rather than an empty result.
if (bodyParts == c_PRE)
data = msg.HeaderOrBodyResponse;
else
data = msg.MimeResponse;
if (data == null)
throw new ImapException("No message data found in response.", MailClientExceptionStatus.OperationFailure);
return (data);
}
private byte[] __fetch_data (string message, int bodyParts, long emitSize, int emitFlags)
{
ImapMessageSet msgSet = ImapMessageSet.FromMessageUid(message);
ImapMessageCollection messages = this.__issue_fetch(msgSet, bodyParts, false, emitSize, emitFlags);
ImapMessage msg = messages.Find(message);
if (msg == null)
throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);
byte[] data;
if (bodyParts == c_PRE)
data = msg.HeaderOrBodyResponse;
else
data = msg.MimeResponse;
if (data == null)
throw new ImapException("No message data found in response.", MailClientExceptionStatus.OperationFailure);
return (data);
}
private long __download_message (int message, Stream @out, long emitSize, int emitFlags)
{
byte[] data = this.__fetch_data(message, c_QRE, emitSize, emitFlags);
// The whole message is buffered in memory before it is written to the stream. The return value is
// the byte count written, and the stream is not flushed or closed.
@out.Write(data, 0, data.Length);
return data.Length;
}
private long __download_message (string message, Stream @out, long emitSize, int emitFlags)
{
byte[] data = this.__fetch_data(message, c_QRE, emitSize, emitFlags);
@out.Write(data, 0, data.Length);
return data.Length;
}
private long __download_message (int message, string fileName, long emitSize, int emitFlags)
{
// The file stream is disposed, and so closed, even when the fetch or the write throws.
using (Stream stream = FileUtil.CreateFile(fileName, new FileUtil.CreateFileHandler(this.__create_local_file))) {
return this.__download_message(message, stream, emitSize, emitFlags);
} // end using
}
private long __download_message (string message, string fileName, long emitSize, int emitFlags)
{
using (Stream stream = FileUtil.CreateFile(fileName, new FileUtil.CreateFileHandler(this.__create_local_file))) {
return this.__download_message(message, stream, emitSize, emitFlags);
} // end using
}
private MimeMessage __fetch_mime_message (int message)
{
// Passing -1 for both the emit size and the flags means no progress limits or flags are applied to
// this fetch.
MemoryStream mem = new MemoryStream(this.__fetch_data(message, c_QRE, -1L, -1));
MimeMessage newMessage = new MimeMessage();
// Lenient parsing is enabled only through Config. With the default settings, malformed headers or
// MIME can make Load throw.
if (this.Config.AcceptInvalidHeaders) {
newMessage.ReadMode |= MimeReadMode.AcceptInvalidHeaders;
} // end if
if (this.Config.AcceptInvalidMime) {
newMessage.ReadMode |= MimeReadMode.AcceptInvalidMime;
} // end if
newMessage.Load((Stream)mem);
return newMessage;
}
private MimeMessage __fetch_mime_message (string message)
{
MemoryStream mem = new MemoryStream(this.__fetch_data(message, c_QRE, -1L, -1));
MimeMessage newMessage = new MimeMessage();
if (this.Config.AcceptInvalidHeaders) {
newMessage.ReadMode |= MimeReadMode.AcceptInvalidHeaders;
} // end if
if (this.Config.AcceptInvalidMime) {
newMessage.ReadMode |= MimeReadMode.AcceptInvalidMime;
} // end if
newMessage.Load((Stream)mem);
return newMessage;
}
private MailMessage __download_mail_message (int message)
{
MimeMessage newMessage = this.__get_mime_message(message);
return new MailMessage(newMessage);
}
private MailMessage __download_mail_message (string message)
{
MimeMessage newMessage = this.__get_mime_message(message);
return new MailMessage(newMessage);
}
private long __download_header (int message, Stream @out)
{
byte[] data = this.__fetch_data(message, c_PRE, -1L, -1);
@out.Write(data, 0, data.Length);
return data.Length;
}
private long __download_header (string message, Stream @out)
{
byte[] data = this.__fetch_data(message, c_PRE, -1L, -1);
@out.Write(data, 0, data.Length);
return data.Length;
}
private byte[] __download_part (ImapMessageSet messageSet, string param, Stream @out, bool throwException)
{
MemoryStream mem;
// With no output stream, the part is collected in memory and returned as bytes. With a caller
// stream, the data goes there and null is returned even on success.
if (@out == null)
@out = mem = new MemoryStream();
else
mem = null;
bool result = this.__fetch_part(messageSet, param, false, @out);
// When the fetch fails, the method either throws or returns null, depending on throwException.
// Null is therefore ambiguous when a caller stream is given.
if (!result) {
if (throwException)
throw new ImapException("Error while downloading message part.", MailClientExceptionStatus.OperationFailure);
return (byte[])null;
} // end if
if (mem != null)
return mem.ToArray();
return (byte[])null;
}
private ImapMessageCollection __list_messages (ImapMessageSet messageSet, ImapEnvelopeParts options)
{
// The envelope options value is passed as the fetch's part selector. The true flag marks this as a
// multi-message listing, and the fetched data is parsed only afterward.
ImapMessageCollection messages = this.__issue_fetch(messageSet, (int)options, true, 0L, -1);
messages.ParseFetchedData(options);
return messages;
}
private ImapMessage __get_message_info(int message, ImapEnvelopeParts options)
{
ImapMessageCollection messages = this.__issue_fetch(ImapMessageSet.FromMessageUid(message), (int)options, false, 0L, -1);
ImapMessage msg = messages.Find(message);
if (msg == null)
throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);
// Parsing is deferred until the requested message has been found in the fetch result.
msg.ParseFetchedData(options);
return msg;
}
private ImapMessage __get_message_info(string message, ImapEnvelopeParts options)
{
ImapMessageCollection messages = this.__issue_fetch(ImapMessageSet.FromMessageUid(message), (int)options, false, 0L, -1);
ImapMessage msg = messages.Find(message);
if (msg == null)
throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);
msg.ParseFetchedData(options);
return msg;
}
AsyncOperation IExtendedAsyncComponent.CurrentOperation {
get {
return this.c_TBA;
}
set {
this.c_TBA = value;
}
}
/// <summary>
/// Static entry point for every background operation. The methodId selects the private worker, and
/// param must hold the exact types and order used by the matching public Async method, because the
/// casts here will throw otherwise.
/// </summary>
private static object __dispatch_async(object target, AsyncOperation asyncOperation, int methodId, params object[] param)
{
Imap imap = (Imap)target;
switch ((AsyncMethod)methodId)
{
case AsyncMethod.Connect:
return imap.__connect((string)param[0], (int)param[1], null, (SecurityMode)param[2], asyncOperation);
case AsyncMethod.Disconnect:
return imap.__disconnect();
case AsyncMethod.Shutdown:
imap.__shutdown(null);
return null;
case AsyncMethod.Authenticate:
imap.__authenticate((string)param[0], (string)param[1], (ImapAuthenticationMethod)param[2]);
return null;
case AsyncMethod.AuthenticateSspi:
imap.__authenticate((SspiCredential)param[0]);
return null;
case AsyncMethod.AuthenticateWithMethod:
imap.__authenticate((ImapAuthenticationMethod)param[0]);
return null;
case AsyncMethod.KeepAlive:
return imap.__keep_alive((int)param[0]);
case AsyncMethod.PrepareCommand:
imap.__prepare_command((string)param[0], (object[])param[1]);
return null;
case AsyncMethod.ExecutePreparedCommand:
return imap.__execute_prepared_command();
case AsyncMethod.DeleteMessages:
imap.__delete_messages((ImapMessageSet)param[0]);
return null;
case AsyncMethod.SetFlags:
imap.__store_flags((ImapMessageSet)param[0], (ImapFlagModifier)param[1], (ImapMessageFlags)param[2], (string[])param[3]);
return null;
case AsyncMethod.DownloadMessage:
return imap.__download_message((int)param[0], (Stream)param[1], (long)param[2], (int)param[3]);
case AsyncMethod.DownloadMessageByUid:
return imap.__download_message((string)param[0], (Stream)param[1], (long)param[2], (int)param[3]);
case AsyncMethod.DownloadMessageToFile:
return imap.__download_message((int)param[0], (string)param[1], (long)param[2], (int)param[3]);
case AsyncMethod.DownloadMessageByUidToFile:
return imap.__download_message((string)param[0], (string)param[1], (long)param[2], (int)param[3]);
case AsyncMethod.DownloadMailMessage:
return imap.__download_mail_message((int)param[0]);
case AsyncMethod.DownloadMailMessageByUid:
return imap.__download_mail_message((string)param[0]);
case AsyncMethod.DownloadHeader:
return imap.__download_header((int)param[0], (Stream)param[1]);
case AsyncMethod.DownloadHeaderByUid:
return imap.__download_header((string)param[0], (Stream)param[1]);
case AsyncMethod.DownloadMessagePart:
return imap.__download_part((ImapMessageSet)param[0], (string)param[1], (Stream)param[2], (bool)param[3]);
case AsyncMethod.GetMessageInfo:
return imap.__get_message_info((int)param[0], (ImapEnvelopeParts)param[1]);
case AsyncMethod.GetMessageInfoByUid:
return imap.__get_message_info((string)param[0], (ImapEnvelopeParts)param[1]);
case AsyncMethod.SearchMessages:
return imap.__search_messages((ImapMessageSet)param[0], (ImapEnvelopeParts)param[1], (ImapCriterion[])param[2]);
case AsyncMethod.ListMessages:
return imap.__list_messages((ImapMessageSet)param[0], (ImapEnvelopeParts)param[1]);
case AsyncMethod.SelectFolder:
return imap.__select_folder((string)param[0]);
case AsyncMethod.ListFolders:
return imap.__list_folders((string)param[0], (bool)param[1], (bool)param[2]);
// Subscribed and unsubscribed listings share one worker. The distinction has to come from the
// flags in param.
case AsyncMethod.ListSubscribedFolders:
return imap.__list_folders((string)param[0], (bool)param[1], (bool)param[2]);
case AsyncMethod.GetFolder:
return imap.__get_folder((string)param[0]);
case AsyncMethod.CloseFolder:
imap.__close_folder((bool)param[0]);
return null;
case AsyncMethod.SubscribeFolder:
imap.__subscribe_folder((string)param[0], (bool)param[1]);
return null;
case AsyncMethod.Purge:
imap.__purge();
return null;
case AsyncMethod.ExecuteCommand:
return imap.__execute_raw_command((string)param[0], (object[])param[1]);
case AsyncMethod.CopyMessages:
return imap.__copy_messages((ImapMessageSet)param[0], (string)param[1]);
case AsyncMethod.AppendDatedMessage:
return imap.__append_dated_message((string)param[0], (Stream)param[1], (ImapMessageFlags)param[2], (MailDateTime)param[3], (string[])param[4]);
case AsyncMethod.AppendMailMessage:
return imap.__append_message((string)param[0], (MailMessage)param[1], (ImapMessageFlags)param[2], (string[])param[3]);
case AsyncMethod.AppendHeaders:
return imap.__append_message((string)param[0], (string)param[1], (string)param[2], (string)param[3], (string)param[4], (ImapMessageFlags)param[5], (string[])param[6]);
case AsyncMethod.AppendStream:
return imap.__append_message((string)param[0], (Stream)param[1], (ImapMessageFlags)param[2], (string[])param[3]);
case AsyncMethod.AppendRaw:
return imap.__append_message((string)param[0], (string)param[1], (ImapMessageFlags)param[2], (string[])param[3]);
default:
// An unknown id is a programming error, and the message includes c_UEA for context.
throw(new System.ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", (object)methodId, (object)c_UEA)));
}
}
[Description("Occurs when an asynchronous authentication operation completes.")]
public event AsyncCompletedEventHandler AuthenticateCompleted {
// Lock-free subscribe: the swap is retried until no other thread has changed the delegate between
// the read and the compare-exchange.
add {
AsyncCompletedEventHandler current = this.l;
AsyncCompletedEventHandler previous;
do {
previous = current;
AsyncCompletedEventHandler combined = (AsyncCompletedEventHandler)Delegate.Combine(previous, value);
current = System.Threading.Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.l, combined, previous);
} while (current != previous);
}
remove {
AsyncCompletedEventHandler current = this.l;
AsyncCompletedEventHandler previous;
do {
previous = current;
AsyncCompletedEventHandler removed = (AsyncCompletedEventHandler)Delegate.Remove(previous, value);
current = System.Threading.Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.l, removed, previous);
} while (current != previous);
}
}
/// <summary>
/// Raises the <see cref="E:AuthenticateCompleted"/> event.
/// </summary>
protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e){
// The handler is copied into a local first, so an unsubscribe on another thread between the null
// check and Invoke cannot cause a null call.
AsyncCompletedEventHandler _ = this.l;
if (_ != null)
_.Invoke(sender, e);
}
/// <summary>
/// Authenticates against an IMAP server using the specified authentication method.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="authenticationMethod">One of the enumerated AuthenticationMethod values that specifies the authentication method to use.</param>
/// <param name="callback">Receives the results of the operation.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(ImapAuthenticationMethod authenticationMethod, AsyncCompletedEventHandler callback, object userState=null){
return AsyncExecutor.ExecuteAsync(this, callback, userState, new AsyncMethodInvoker(__dispatch_async), (int)AsyncMethod.AuthenticateWithMethod, new object[] { authenticationMethod });
}
/// <summary>
/// Authenticates against an IMAP server using the specified authentication method.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="authenticationMethod">One of the enumerated AuthenticationMethod values that specifies the authentication method to use.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(ImapAuthenticationMethod authenticationMethod, object userState=null){
// Overloads without a callback route completion through OnAuthenticateCompleted, which raises the
// AuthenticateCompleted event.
return this.AuthenticateAsync(authenticationMethod, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
}
/// <summary>
/// Authenticates against an IMAP server using the specified token.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="token">The token to authenticate with.</param>
/// <param name="authenticationMethod">One of the enumerated AuthenticationMethod values that specifies the authentication method to use.</param>
/// <param name="callback">Receives the results of the operation.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(string token, ImapAuthenticationMethod authenticationMethod, AsyncCompletedEventHandler callback, object userState=null){
// Token logins accept only OAuth20. The token is passed in the password slot with a null user
// name.
if ((token) == null)
throw new ArgumentNullException(nameof(token));
// Tokens, user names and passwords that are only whitespace are rejected here, before any
// background work is queued.
if (((token).Trim().Length) == 0)
throw new System.ArgumentException("Argument cannot be empty.", nameof(token));
if (((authenticationMethod)) != ImapAuthenticationMethod.OAuth20)
throw new ImapException(string.Format("Authentication method {0} is not token-based.", (object)(authenticationMethod)), MailClientExceptionStatus.OperationFailure);
return AsyncExecutor.ExecuteAsync(this, callback, userState, new AsyncMethodInvoker(__dispatch_async), (int)AsyncMethod.Authenticate, new object[] { null, token, authenticationMethod });
}
/// <summary>
/// Authenticates against an IMAP server using the specified token.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="token">The token to authenticate with.</param>
/// <param name="authenticationMethod">One of the enumerated AuthenticationMethod values that specifies the authentication method to use.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(string token, ImapAuthenticationMethod authenticationMethod, object userState=null){
return this.AuthenticateAsync(token, authenticationMethod, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
}
/// <summary>
/// Authenticates against an IMAP server using the specified credentials.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="userName">The credential's username.</param>
/// <param name="password">The credential's password.</param>
/// <param name="authenticationMethod">One of the enumerated AuthenticationMethod values that specifies the authentication method to use.</param>
/// <param name="callback">Receives the results of the operation.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(string userName, string password, ImapAuthenticationMethod authenticationMethod, AsyncCompletedEventHandler callback, object userState=null){
if ((userName) == null)
throw new ArgumentNullException(nameof(userName));
if (((userName).Trim().Length) == 0)
throw new System.ArgumentException("Argument cannot be empty.", nameof(userName));
if (password == null)
throw new ArgumentNullException(nameof(password));
if (((password).Trim().Length) == 0)
throw new System.ArgumentException("Argument cannot be empty.", nameof(password));
return AsyncExecutor.ExecuteAsync(this, callback, userState, new AsyncMethodInvoker(__dispatch_async), (int)AsyncMethod.Authenticate, new object[] { userName, password, authenticationMethod });
}
/// <summary>
/// Authenticates against an IMAP server using the specified credentials.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="userName">The credential's username.</param>
/// <param name="password">The credential's password.</param>
/// <param name="authenticationMethod">One of the enumerated AuthenticationMethod values that specifies the authentication method to use.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(string userName, string password, ImapAuthenticationMethod authenticationMethod, object userState=null){
return this.AuthenticateAsync(userName, password, authenticationMethod, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
}
/// <summary>
/// Authenticates against an IMAP server using SSPI with the specified credentials.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="method">One of the enumerated SspiAuthenticationMethod values that specifies the SSPI authentication method to use.</param>
/// <param name="targetName">The target SPN.</param>
/// <param name="userName">The credential's username.</param>
/// <param name="password">The credential's password.</param>
/// <param name="domain">The Windows domain where the authentication to occur.</param>
/// <param name="callback">Receives the results of the operation.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(SspiAuthenticationMethod method, string targetName, string userName, string password, string domain, AsyncCompletedEventHandler callback, object userState=null){
return AsyncExecutor.ExecuteAsync(this, callback, userState, new AsyncMethodInvoker(__dispatch_async), (int)AsyncMethod.AuthenticateSspi, new object[] { new SspiCredential(method, targetName, userName, password, domain) });
}
/// <summary>
/// Authenticates against an IMAP server using SSPI with the specified credentials.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="method">One of the enumerated SspiAuthenticationMethod values that specifies the SSPI authentication method to use.</param>
/// <param name="targetName">The target SPN.</param>
/// <param name="userName">The credential's username.</param>
/// <param name="password">The credential's password.</param>
/// <param name="domain">The Windows domain where the authentication to occur.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(SspiAuthenticationMethod method, string targetName, string userName, string password, string domain, object userState=null){
return this.AuthenticateAsync(method, targetName, userName, password, domain, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
}
/// <summary>
/// Authenticates against an IMAP server using the specified credentials.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="userName">The credential's username.</param>
/// <param name="password">The credential's password.</param>
/// <param name="callback">Receives the results of the operation.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(string userName, string password, AsyncCompletedEventHandler callback, object userState=null){
// The default method is Auto.
return this.AuthenticateAsync(userName, password, ImapAuthenticationMethod.Auto, callback, userState);
}
/// <summary>
/// Authenticates against an IMAP server using the specified credentials.
/// The call of this method does not block until the authentication is completed.
/// </summary>
/// <param name="userName">The credential's username.</param>
/// <param name="password">The credential's password.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task AuthenticateAsync(string userName, string password, object userState=null){
return this.AuthenticateAsync(userName, password, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
}
[Description("Occurs when an asynchronous ConnectAsync operation completes.")]
public event ExtendedAsyncCompletedEventHandler<string> ConnectCompleted {
add {
ExtendedAsyncCompletedEventHandler<string> current = this.m;
ExtendedAsyncCompletedEventHandler<string> previous;
do {
previous = current;
ExtendedAsyncCompletedEventHandler<string> combined = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(previous, value);
current = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.m, combined, previous);
} while (current != previous);
}
remove {
ExtendedAsyncCompletedEventHandler<string> current = this.m;
ExtendedAsyncCompletedEventHandler<string> previous;
do {
previous = current;
ExtendedAsyncCompletedEventHandler<string> removed = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(previous, value);
current = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.m, removed, previous);
} while (current != previous);
}
}
/// <summary>
/// Raises the <see cref="E:ConnectCompleted"/> event.
/// </summary>
protected virtual void OnConnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e){
ExtendedAsyncCompletedEventHandler<string> _ = this.m;
if (_ != null)
_.Invoke(sender, e);
}
/// <summary>
/// Establishes a connection with an IMAP server listening on the specified host machine name and the default port, 143.
/// The call of this method does not block until the connection is completed.
/// </summary>
/// <param name="serverName">The host name of the IMAP service to which you intend the connection.</param>
/// <param name="callback">Receives the results of the operation.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task<string> ConnectAsync(string serverName, ExtendedAsyncCompletedEventHandler<string> callback, object userState=null){
// Uses DefaultPort and the default SecurityMode value.
return this.ConnectAsync(serverName, Imap.DefaultPort, default(SecurityMode), callback, userState);
}
/// <summary>
/// Establishes a connection with an IMAP server listening on the specified host machine name and the default port, 143.
/// The call of this method does not block until the connection is completed.
/// </summary>
/// <param name="serverName">The host name of the IMAP service to which you intend the connection.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task<string> ConnectAsync(string serverName, object userState=null){
// Completion is reported through the ConnectCompleted event.
return this.ConnectAsync(serverName, new ExtendedAsyncCompletedEventHandler<string>(this.OnConnectCompleted), userState);
}
/// <summary>
/// Establishes a connection with an IMAP server listening on the specified host machine name and port number.
/// The call of this method does not block until the connection is completed.
/// </summary>
/// <param name="serverName">The host name of the IMAP service to which you intend the connection.</param>
/// <param name="serverPort">The port number of the IMAP service to which you intend the connection.</param>
/// <param name="callback">Receives the results of the operation.</param>
/// <param name="userState">User-defined value that will be returned in the callback method.</param>
/// <returns>Task object with the result of the operation.</returns>
public Task<string> ConnectAsync(string serverName, int serverPort, ExtendedAsyncCompletedEventHandler<string> callback, object userState=null){
return this.ConnectAsync(serverName, serverPort, default(SecurityMode), callback, userState);
}
}
}
