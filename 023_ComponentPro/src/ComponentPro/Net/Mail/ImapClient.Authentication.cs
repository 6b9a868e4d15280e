/*
 * Implements the IMAP AUTHENTICATE exchanges (DIGEST-MD5, CRAM-MD5, LOGIN and an SSPI loop that
 * announces NTLM or GSSAPI), single-message data fetches, a liveness probe on the socket, and the
 * Begin/End plumbing for asynchronous calls. Each exchange follows one pattern: SendCommand
 * returns a tag, then every ReceiveResponse for that exchange reads against that tag and is
 * followed by AssertResponse before its Description is used. Every Begin overload packs its
 * arguments into an object array in a fixed order and hands them, with a MethodInfo taken from
 * c_LM, to BeginInvokeMethod. BeginInvokeMethod and EndInvokeMethod share pending-operation state
 * guarded by a lock on c_Q2B, so only one asynchronous call can run at a time. The short overloads
 * use the matching On...Completed method as the callback, which raises the event, through
 * SynchronizingObject when one is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Net.Security;
using System.Security.Cryptography;
using System.IO;

using ComponentPro;
using ComponentPro.Licensing;
using ComponentPro.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Security.Authentication;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides members for connecting to an IMAP4 server, searching, downloading, uploading e-mail messages.
	/// In addition to managing e-mail messages, it also allows you to manage IMAP mailbox easily.
	/// </summary>
	public partial class ImapClient : Component
	{
		/// <summary>
		/// Runs DIGEST-MD5 under one tag in three client sends: the AUTHENTICATE command, a reply
		/// computed from the server's challenge and the credentials, and an empty line once the
		/// server's second reply has passed the check on the same c_QM object. Only the last read
		/// expects the final tagged status, so every step must succeed before the server reports
		/// the outcome.
		/// </summary>
		private ImapResponse AuthenticateDigestMD5(string userName, string password)
		{
			try
			{
				// Send client authentication initiation request by sending: 'AUTHENTICATE DIGEST-MD5' command
				string tag = SendCommand(null, "AUTHENTICATE", "DIGEST-MD5");

				// Receive client authentication initiation response from server.
				ImapResponse response = ReceiveResponse("AUTHENTICATE", c_GM.B, tag, false);

				AssertResponse(null, response);

				// At this point, we should have a challenge string in response.Description
				// Create our own response:
				c_QM digestMD5 = new c_QM(response.Description, "imap");
				// The c_QM instance is built from the challenge and the service string "imap", and
				// is kept for the check on the server's next reply, so it must outlive both round
				// trips.
				string digestResponse = digestMD5.c_MEF(userName, password);

				// perform the authentication
				SendLine(digestResponse);

				// Receive response - should involve the message 'rspauth'
				response = ReceiveResponse("AUTHENTICATE", c_GM.B, tag, false);
				AssertResponse(null, response);

				// Let's check it.
				if (!digestMD5.c_LEF(response.Description))
					throw new ImapException("Bad DIGEST-MD5 response was received from the server.", MailClientExceptionStatus.OperationFailure);

				// Okay, all is cool, let's tell the server we acknowledge the response info
				SendLine("");

				// get the response
				response = ReceiveResponse("AUTHENTICATE", c_GM.A, tag, false);

				// make sure the server accepted our command
				AssertResponse("AUTHENTICATE", response);

				// The returned response is the final tagged reply, already asserted against the
				// AUTHENTICATE command.
				return response;
			}
			catch (CryptographicException ex)
			{
				// Only CryptographicException is translated, into an ImapException with
				// OperationFailure status; ImapException and socket errors leave this method
				// unchanged.
				throw new ImapException(ex.Message, ex, MailClientExceptionStatus.OperationFailure);
			}
		}

		/// <summary>
		/// Completes CRAM-MD5 in one round trip: the base64 challenge is decoded, digested with an
		/// object keyed by the password bytes, rendered as lowercase hex, prefixed with the user
		/// name and a space, then base64-encoded and sent before the final tagged status is read.
		/// </summary>
		private ImapResponse AuthenticateCramMD5(string userName, string password)
		{
			// Send client authentication initiation request by sending: 'AUTHENTICATE CRAM-MD5' command
			string tag = SendCommand(null, "AUTHENTICATE", "CRAM-MD5");

			// Receive client authentication initiation response from server.
			ImapResponse response = ReceiveResponse("AUTHENTICATE", c_GM.B, tag, false);

			// Make sure the server is done sending challenge info.
			AssertResponse(null, response);

			// decode the returned response
			byte[] challenge = Convert.FromBase64String(response.Description);
			// A Description that is not valid base64 makes Convert.FromBase64String throw
			// FormatException, which is not caught in this method.
			string challengeDecoded = c_CRC.GetString(challenge, 0, challenge.Length);

			// Create a CRAM-MD5 cryptographic digest.
			c_PM cramMD5 = new c_PM(c_CRC.GetBytes(password));

			// Hash the MD5 hashcode result in received challenge text using our unhashed password as the key.
			byte[] digestedChallenge = cramMD5.c_GKE(c_CRC.GetBytes(challengeDecoded));

			// Create the final string and convert it to a Base64 string
			string challengeHashedString = BitConverter.ToString(digestedChallenge).Replace("-", "").ToLower(CultureInfo.InvariantCulture);
			// BitConverter gives "AB-01" for digest bytes {0xAB, 0x01}; removing dashes and
			// lowering gives "ab01", so for user "joe" the line before base64 is "joe ab01".
			byte[] userNameAndChallenge = c_CRC.GetBytes(userName + " " + challengeHashedString);

			// Convert userName and challenge response to base64 string
			string challengeResponse = Convert.ToBase64String(userNameAndChallenge, 0, userNameAndChallenge.Length);

			// Perform the authentication
			SendLine(challengeResponse);

			// Receive authentication status response from server. 
			response = ReceiveResponse("AUTHENTICATE", c_GM.A, tag, false);

			// Make sure the server accepted our userName and challenge response info.
			AssertResponse("AUTHENTICATE", response);

			return response;
		}

		/// <summary>
		/// LOGIN answers two continuation replies in order, the user name and then the password,
		/// each sent as base64 of its c_CRC bytes, and only the third read expects the tagged final
		/// status.
		/// </summary>
		private ImapResponse AuthenticateLogin(string userName, string password)
		{
			// Send client authentication initiation request by sending: 'AUTHENTICATE LOGIN' command
			string tag = SendCommand(null, "AUTHENTICATE", "LOGIN");

			// Receive client authentication initiation response from server.
			ImapResponse response = ReceiveResponse("AUTHENTICATE", c_GM.B, tag, false);

			// Make sure the server is done sending challenge info.
			AssertResponse(null, response);


			// Convert userName to base64 string
			byte[] username = c_CRC.GetBytes(userName);
			// The parameter is overwritten with its base64 form because the plain value is not
			// used again.
			userName = Convert.ToBase64String(username, 0, username.Length);

			// Send the user name response
			SendLine(userName);

			// Receive authentication status response from server. 
			response = ReceiveResponse("AUTHENTICATE", c_GM.B, tag, false);

			// Make sure the server is done sending challenge info.
			AssertResponse(null, response);


			// Convert password to base64 string
			byte[] pass = c_CRC.GetBytes(password);
			// The mask passed to SendLine is a run of asterisks as long as the encoded password,
			// so an encoded value of 8 characters yields "********".
			password = Convert.ToBase64String(pass, 0, pass.Length);

			// Send the password response
			SendLine(password, "".PadRight(password.Length, '*'));

			// Receive authentication status response from server. 
			response = ReceiveResponse("AUTHENTICATE", c_GM.A, tag, false);

			// Make sure the server accepted our password response.
			AssertResponse("AUTHENTICATE", response);

			return response;
		}

		/// <summary>
		/// Builds a c_TA context, then loops: each pass produces a token from the server's last
		/// payload, sends it in base64, and reads a new challenge while the context reports more. A
		/// final read decides whether the exchange ended with Ok or needs one more wrapped reply.
		/// The context is disposed on every exit.
		/// </summary>
		private ImapResponse AuthenticateSspi(MailClientAuthenticationMethod method, string userName, string password, c_U cred)
		{
			c_OM category = c_OM.Method;
			TraceEventType eventType = TraceEventType.Verbose;

			// The method name is upper-cased with invariant culture, so SaslNtlm is traced as
			// "SASLNTLM".
			Trace(eventType, category, "Attempting {0} authentication.", method.ToString().ToUpper(CultureInfo.InvariantCulture));

			c_TA ctx = null;

			try
			{
				string mechanism;
				// For NTLM the context targets ServerName with the caller's user name and password
				// and no domain, and the mechanism announced to the server is "NTLM".
				if (method == MailClientAuthenticationMethod.SaslNtlm)
				{
					ctx = new c_TA(
							"NTLM",
							c_WA.Client,
							ServerName,
							c_VA.None,
							userName,
							password,
							null);
					mechanism = "NTLM";
				}
				else
				{
					// With no credential object supplied, one is built from "Negotiate" and the
					// given user name and password before its values are read.
					if (cred == null)
						cred = c_U.c_WLC("Negotiate", null, userName, password, null);
					// Positions 0 to 4 of the credential are read with "as string", so any
					// non-string value becomes null rather than throwing.
					string spn = cred.c_DNC(0) as string;
					string package = cred.c_DNC(1) as string;
					// userName and password are replaced by the credential's own values, so the
					// caller's arguments matter here only when cred was built above.
					userName = cred.c_DNC(2) as string;
					password = cred.c_DNC(3) as string;
					string domainName = cred.c_DNC(4) as string;
					// When position 1 gives no value and position 0 is not "NTLM", a name is
					// derived from ServerName: with ServerName "srv" it becomes "smtp/srv" if
					// c_I8E contains "Microsoft Exchange", otherwise "imap/srv".
					if (package == null && spn != "NTLM")
					{
						bool isExchange = c_I8E.IndexOf("Microsoft Exchange") >= 0;
						if (isExchange)
							package = "smtp/" + ServerName;
						else
							package = "imap/" + ServerName;
					}

					ctx = new c_TA(
							spn,
							c_WA.None,
							package,
							c_VA.Confidentiality | c_VA.ReplayDetection,
							userName,
							password,
							domainName);
					// Every method other than SaslNtlm announces GSSAPI, whatever values the
					// credential supplied.
					mechanism = "GSSAPI";

				} //else method == SaslNTLM

				// tag and response live outside the loop because the reads after it need the same
				// tag.
				string tag = null;
				ImapResponse response = null;

				byte[] inBuffer = null;
				bool more = false;
				while (true)
				{
					// The first pass has a null input buffer; later passes feed the server's
					// decoded challenge.
					byte[] outBuffer = ctx.c_STC(inBuffer, out more);

					// The AUTHENTICATE command goes out only on the first pass, after the first
					// token is built, so a failure building that token happens before anything is
					// sent; nulling mechanism stops it being sent again.
					if (mechanism != null)
					{
						tag = SendCommand(null, "AUTHENTICATE", mechanism);
						response = ReceiveResponse("AUTHENTICATE", c_GM.B, tag, false);
						AssertResponse(null, response);
						mechanism = null;
					} //if mechanism != null

					// A null token is still answered with an empty line, because the server waits
					// for a reply to every continuation.
					if (outBuffer != null)
						SendLine(Convert.ToBase64String(outBuffer, 0, outBuffer.Length));
					else
						SendLine("");

					// When the context reports no more steps, the loop stops without reading,
					// leaving the next server reply to the read after the loop.
					if (!more) break;

					response = ReceiveResponse("AUTHENTICATE", c_GM.B, tag, false);
					AssertResponse("AUTHENTICATE", response);
					// The next token is computed from this decoded payload on the following pass.
					inBuffer = Convert.FromBase64String(response.Description);
				} //while

				// This read uses c_GM.D, unlike the other reads, and its result is either the
				// final status or one more payload; the State test below tells them apart.
				response = ReceiveResponse("AUTHENTICATE", c_GM.D, tag, false);
				AssertResponse("AUTHENTICATE", response);
				// A non-Ok state means the server sent data to process: it is decoded and passed
				// through c_H0C, then a 4-byte buffer whose first byte is 1 is passed through
				// c_J0C, sent in base64, and a last tagged status is read.
				if (response.State != MailServerResponseState.Ok)
				{
					inBuffer = Convert.FromBase64String(response.Description);
					int outLength;

					inBuffer = ctx.c_H0C(inBuffer, out outLength);

					byte[] outBuffer = new byte[4];
					outBuffer[0] = 1;
					outLength = -2147483647;
					outBuffer = ctx.c_J0C(outBuffer, outLength, out more);

					SendLine(Convert.ToBase64String(outBuffer, 0, outBuffer.Length));
					response = ReceiveResponse("AUTHENTICATE", c_GM.A, tag, false);
					AssertResponse("AUTHENTICATE", response);
				} //if response.category != ok
				return response;
			}
			finally
			{
				// ctx is null only if building the context threw, so the check keeps the finally
				// block from masking that exception.
				if (ctx != null)
					ctx.Dispose();
			}
		}

		/// <summary>
		/// Validates the arguments, returns an empty collection early for an empty set or an empty
		/// folder, then builds an optional partial range and delegates to PerformFetch and
		/// PerformDescendingUidSortCheck. c_Q8E runs before the try and c_S8E in the finally, so
		/// every path past c_Q8E reaches c_S8E.
		/// </summary>
		private ImapMessageCollection FetchItems(
			ImapMessageIdSet messageSet,
			int fetchOptions,
			bool uidIsSequenceNumber,
			long txnOffset,
			int txnLength)
		{
			if (fetchOptions == 0)
				throw new ArgumentException("No fields specified.", "fields");
			if (messageSet == null)
				throw new ArgumentNullException("messageSet");
			// An empty set returns before c_Q8E, so no server traffic and no c_S8E call happen.
			if (messageSet.Count == 0)
				return new ImapMessageCollection();

			c_Q8E();
			try
			{
				c_C9E();

				if (c_F8E == null)
					throw new InvalidOperationException("No folder is selected.");

				// An empty folder is refreshed with NOOP and rechecked, so messages that arrived
				// since selection are still fetched.
				if (c_F8E.TotalMessages == 0)
				{
					c_BAF("NOOP");
					if (c_F8E.TotalMessages == 0)
						return new ImapMessageCollection();
				}

				// Clone the UIDVALIDITY value in case user breaks the connection.
				uint uidValidity = (uint)c_F8E.UidValidity;

				string range;
				// Worked cases: offset 0, length 100 gives "0.100"; offset 10, length -1 gives
				// "10.2147483647"; offset 0, length -1 and offset -1, length 5 both give no range
				// with txnOffset set to -1.
				if (txnOffset > 0 || (txnLength >= 0 && txnOffset >= 0))
				{
					if (txnLength >= 0)
						range = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", txnOffset, txnLength);
					else
						range = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", txnOffset, int.MaxValue);
				} // if range
				else
				{
					txnOffset = -1;
					range = null;
				} // else no range


				ImapMessageCollection messages = new ImapMessageCollection();
				PerformFetch(messages, messageSet, fetchOptions, uidValidity, uidIsSequenceNumber, range, txnOffset);
				PerformDescendingUidSortCheck(messages, fetchOptions);

				return messages;
			}
			catch (Exception ex)
			{
				// HandleException runs before the bare throw, which rethrows the same exception
				// with its stack intact.
				HandleException(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Reports connection loss by returning, not throwing, a SocketException, and returns null
		/// while the link looks alive. For a c_MA wrapper it probes with a zero-byte non-blocking
		/// send; other socket types are judged by c_FNC.
		/// </summary>
		private SocketException CheckIfConnected()
		{
			c_Q8E();
			try
			{
				c_B9E();
				c_Y baseSocket = c_JSC.c_MPC;

				c_MA socket = baseSocket as c_MA;

				if (socket != null)
				{
					Socket socketImpl = socket.c_MPC;
					bool blockMode = socketImpl.Blocking;

					try
					{
						socketImpl.Blocking = false;
						// A zero-byte send puts no data on the wire but surfaces socket errors;
						// non-blocking mode keeps the probe from waiting.
						socketImpl.Send(new byte[1], 0, SocketFlags.None);
					}
					catch (SocketException ex)
					{
						int nativeError = ex.NativeErrorCode;
						// Native code 10035 is tolerated and treated as still connected; any other
						// code disconnects the client and returns the exception.
						if (nativeError != 10035)
						{
							Disconnect();

							return ex;
						}
					}

					// The original blocking mode is restored on the path where the connection is
					// kept.
					socketImpl.Blocking = blockMode;
					return null;
				}

				if (baseSocket.c_FNC() != c_V.Connected)
				{
					// A new SocketException with native code 10054 is returned to the caller, not
					// thrown.
					return new SocketException(10054);
				}

				return null;
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Fetches one message by number through FetchItems, then returns c_JFF when fetchOptions
		/// equals c_P8E and c_KFF otherwise; a missing message or null data throws ImapException
		/// with OperationFailure status.
		/// </summary>
		private byte[] GetMessageData(int messageNumber, int fetchOptions, long txnOffset, int txnLength)
		{
			ImapMessageIdSet messageSet = ImapMessageIdSet.c_Y0E(messageNumber);
			ImapMessageCollection messages = FetchItems(messageSet, fetchOptions, false, txnOffset, txnLength);

			ImapMessage x = messages.Find(messageNumber);

			if (x == null)
				throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);

			byte[] data;
			if (fetchOptions == c_P8E)
			{
				data = x.c_JFF;
			}
			else
			{
				data = x.c_KFF;
			}

			if (data == null)
				throw new ImapException("No message data found in response.", MailClientExceptionStatus.OperationFailure);

			return data;
		}
		/// <summary>
		/// Same lookup by UID: the set is built from the uid string and the message is found by uid
		/// in the returned collection.
		/// </summary>
		private byte[] GetMessageData(string uid, int fetchOptions, long txnOffset, int txnLength)
		{
			ImapMessageIdSet messageSet = ImapMessageIdSet.c_Y0E(uid);
			ImapMessageCollection messages = FetchItems(messageSet, fetchOptions, false, txnOffset, txnLength);

			ImapMessage x = messages.Find(uid);

			if (x == null)
				throw new ImapException("Message not found.", MailClientExceptionStatus.OperationFailure);

			byte[] data;
			if (fetchOptions == c_P8E)
			{
				data = x.c_JFF;
			}
			else
			{
				data = x.c_KFF;
			}

			if (data == null)
				throw new ImapException("No message data found in response.", MailClientExceptionStatus.OperationFailure);

			return data;
		}

		/// <summary>
		/// Downloads a whole message, since offset and length -1 make FetchItems send no range, and
		/// parses it into a c_WL, setting c_DN flags from the IgnoreUnparsableHeaders and
		/// IgnoreUnparsableSignatures options in c_GPC first.
		/// </summary>
		internal c_WL c_NFF(int messageNumber)
		{
			MemoryStream stream = new MemoryStream(GetMessageData(messageNumber, c_O8E, -1, -1));
			c_WL message = new c_WL();
			if ((c_GPC & ImapOptions.IgnoreUnparsableHeaders) != 0)
				message.c_Y7A |= c_DN.D;
			if ((c_GPC & ImapOptions.IgnoreUnparsableSignatures) != 0)
				message.c_Y7A |= c_DN.F;
			message.c_J4C(stream);
			return message;
		}
		internal c_WL c_NFF(string uid)
		{
			MemoryStream stream = new MemoryStream(GetMessageData(uid, c_O8E, -1, -1));
			c_WL message = new c_WL();
			// Here the header flag is assigned rather than OR-ed, so c_Y7A starts from either
			// c_DN.D or 0 before the signature flag is added.
			message.c_Y7A = (c_GPC & ImapOptions.IgnoreUnparsableHeaders) != 0 ? c_DN.D : 0;
			if ((c_GPC & ImapOptions.IgnoreUnparsableSignatures) != 0)
				message.c_Y7A |= c_DN.F;
			message.c_J4C(stream);
			return message;
		}

		/// <summary>
		/// Returns whatever MethodsValidator.Validate reports for the type c_LM, which holds the
		/// MethodInfo values the Begin and End methods use.
		/// </summary>
		internal static string ValidateMethods()
		{
			return MethodsValidator.Validate(typeof(c_LM));
		}

		/// <summary>
		/// Specifies the object used to marshal event-handler calls when they are rised.
		/// </summary>
		[Description("Specifies the object used to marshal event-handler calls when they are rised."), Category("Behavior"), DefaultValueAttribute((string)null)]
		public ISynchronizeInvoke SynchronizingObject
		{
			// In design mode with no value set, the designer's root component is cached in c_FPC
			// if it implements ISynchronizeInvoke; after that the getter returns the cached value.
			// At run time it returns only what was set, possibly null.
			get
			{
				if (c_FPC == null && DesignMode)
				{
					IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
					if (host != null)
					{
						object rootComponent = host.RootComponent;
						if (rootComponent != null && rootComponent is ISynchronizeInvoke)
						{
							c_FPC = (ISynchronizeInvoke)rootComponent;
						}
					}
				}
				return c_FPC;
			}
			set
			{
				c_FPC = value;
			}
		}

		/// <summary>
		/// Under the lock on c_Q2B, rejects the call if an operation is pending (c_W7E set or c_V7E
		/// non-null) or the client is disposed, then creates the result object and publishes it as
		/// the pending one. c_F2B runs before the fields are set, so if it throws, later Begin
		/// calls are not blocked.
		/// </summary>
		IAsyncResult BeginInvokeMethod(AsyncCallback callback, object state, MethodInfo method, params object[] parameters)
		{
			IAsyncResult currentResult;
			object parametersLock = c_Q2B;
			lock (parametersLock)
			{
				if (c_W7E)
				{
					throw new ImapException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
				}
				if (c_V7E != null)
				{
					throw new ImapException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
				}
				if (c_O1B == MailClientState.Disposed)
				{
					throw new ObjectDisposedException(c_RS, "ImapClient object was disposed.");
				}
				c_A asyncResult = new c_A(this, method, callback, state, parameters);
				asyncResult.c_F2B();
				c_V7E = asyncResult;
				c_W7E = true;
				currentResult = c_V7E;
			}
			return currentResult;
		}

		/// <summary>
		/// Accepts only a c_A result that matches the pending one, or any c_A when none is pending;
		/// gets the outcome from c_H2B, clears all three busy fields under the lock so a new Begin
		/// call may start, and raises an outcome that is an Exception.
		/// </summary>
		object EndInvokeMethod(IAsyncResult asyncResult, MethodInfo method)
		{
			c_A aAsyncResult = asyncResult as c_A;

			if (aAsyncResult == null || method == null || (c_V7E != null && aAsyncResult != c_V7E))
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", method.Name), "asyncResult");
			}

			object result = aAsyncResult.c_H2B(this, method);

			object lockBusy = c_Q2B;
			lock (lockBusy)
			{
				c_V7E = null;
				c_W7E = false;
				c_X7E = false;
			}
			Exception ex = result as Exception;
			if (ex != null)
			{
				ImapException imapEx = ex as ImapException;

				// An ImapException is rethrown as a new ImapException built from it; any other
				// exception is wrapped with AsyncCallError status and kept as the inner exception.
				if (imapEx != null)
					throw new ImapException(imapEx);

				throw new ImapException("Asynchronous call exception.", ex, MailClientExceptionStatus.AsyncCallError);
			}

			return result;
		}

		/// <summary>
		/// Occurs after a BeginAuthenticate call has been completed.
		/// </summary>
		[Description("Occurs after a BeginAuthenticate call has been completed.")]
		public event EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> AuthenticateCompleted
		{
			// Lock-free subscribe: the handler is combined with a snapshot of q, and
			// CompareExchange stores the result only if q still equals the snapshot; otherwise the
			// loop retries with the newer value, so concurrent subscriptions are not lost.
			add
			{
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> authenticateCompleted = q;
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> comparand;
				do
				{
					comparand = authenticateCompleted;
					EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> value2 = (EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>)Delegate.Combine(comparand, value);
					authenticateCompleted = Interlocked.CompareExchange(ref q, value2, comparand);
				}
				while (authenticateCompleted != comparand);
			}
			// Unsubscribe uses the same compare-and-swap retry, with Delegate.Remove in place of
			// Combine.
			remove
			{
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> authenticateCompleted = q;
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> comparand;
				do
				{
					comparand = authenticateCompleted;
					EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> value2 = (EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>)Delegate.Remove(comparand, value);
					authenticateCompleted = Interlocked.CompareExchange(ref q, value2, comparand);
				}
				while (authenticateCompleted != comparand);
			}
		}

		/// <summary>
		/// Default callback for BeginAuthenticate: with c_FPC set the handlers are queued through
		/// its BeginInvoke and this method does not wait; otherwise they run on the thread that
		/// completed the operation.
		/// </summary>
		protected virtual void OnAuthenticateCompleted(IAsyncResult asyncResult)
		{
			if (q != null)
			{
				if (c_FPC != null)
				{
					c_FPC.BeginInvoke(q, new object[2] { this, new ComponentPro.AsyncMethodCompletedEventArgs(asyncResult) });
				}
				else
				{
					q(this, new ComponentPro.AsyncMethodCompletedEventArgs(asyncResult));
				}
			}
		}


		/// <summary>
		/// The result value is discarded, but a failure in the operation still surfaces here as an
		/// exception from EndInvokeMethod.
		/// </summary>
		public void EndAuthenticate(IAsyncResult asyncResult)
		{
			EndInvokeMethod(asyncResult, c_LM.c_FXC);
		}

		/// <summary>
		/// The method is the only argument, passed with c_LM.c_OFF.
		/// </summary>
		public IAsyncResult BeginAuthenticate(MailClientAuthenticationMethod method, AsyncCallback callback, object state)
		{
			object[] array = new object[1];
			array[0] = method;
			return BeginInvokeMethod(callback, state, c_LM.c_OFF, array);
		}

		public IAsyncResult BeginAuthenticate(MailClientAuthenticationMethod method, object state)
		{
			return BeginAuthenticate(method, new AsyncCallback(OnAuthenticateCompleted), state);
		}

		public IAsyncResult BeginAuthenticate(MailClientAuthenticationMethod method)
		{
			return BeginAuthenticate(method, new AsyncCallback(OnAuthenticateCompleted), null);
		}

		/// <summary>
		/// The five values are packed in this fixed order for c_LM.c_PFF, so reordering them
		/// changes which argument lands where.
		/// </summary>
		public IAsyncResult BeginAuthenticate(SspiAuthenticationMethod method, string targetName, string userName, string password, string domainName, AsyncCallback callback, object state)
		{
			object[] array = new object[5];
			array[0] = method;
			array[1] = targetName;
			array[2] = userName;
			array[3] = password;
			array[4] = domainName;
			return BeginInvokeMethod(callback, state, c_LM.c_PFF, array);
		}

		public IAsyncResult BeginAuthenticate(SspiAuthenticationMethod method, string targetName, string userName, string password, string domainName, object state)
		{
			return BeginAuthenticate(method, targetName, userName, password, domainName, new AsyncCallback(OnAuthenticateCompleted), state);
		}

		public IAsyncResult BeginAuthenticate(SspiAuthenticationMethod method, string targetName, string userName, string password, string domainName)
		{
			return BeginAuthenticate(method, targetName, userName, password, domainName, new AsyncCallback(OnAuthenticateCompleted), null);
		}

		/// <summary>
		/// A whitespace-only value such as "   " trims to length zero and is rejected like an empty
		/// one; the array order userName, password, method goes with c_LM.c_FXC.
		/// </summary>
		public IAsyncResult BeginAuthenticate(string userName, string password, MailClientAuthenticationMethod method, AsyncCallback callback, object state)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Trim().Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (password == null)
				throw new ArgumentNullException("password");
			if (password.Trim().Length == 0)
				throw new ArgumentException("String cannot have zero length.", "password");


			object[] array = new object[3];
			array[0] = userName;
			array[1] = password;
			array[2] = method;
			return BeginInvokeMethod(callback, state, c_LM.c_FXC, array);
		}

		public IAsyncResult BeginAuthenticate(string userName, string password, MailClientAuthenticationMethod method, object state)
		{
			return BeginAuthenticate(userName, password, method, new AsyncCallback(OnAuthenticateCompleted), state);
		}

		public IAsyncResult BeginAuthenticate(string userName, string password, MailClientAuthenticationMethod method)
		{
			return BeginAuthenticate(userName, password, method, new AsyncCallback(OnAuthenticateCompleted), null);
		}

		/// <summary>
		/// Overloads without a method use MailClientAuthenticationMethod.Auto.
		/// </summary>
		public IAsyncResult BeginAuthenticate(string userName, string password, AsyncCallback callback, object state)
		{
			return BeginAuthenticate(userName, password, MailClientAuthenticationMethod.Auto, callback, state);
		}

		public IAsyncResult BeginAuthenticate(string userName, string password, object state)
		{
			return BeginAuthenticate(userName, password, MailClientAuthenticationMethod.Auto, new AsyncCallback(OnAuthenticateCompleted), state);
		}

		public IAsyncResult BeginAuthenticate(string userName, string password)
		{
			return BeginAuthenticate(userName, password, MailClientAuthenticationMethod.Auto, new AsyncCallback(OnAuthenticateCompleted), null);
		}

		/// <summary>
		/// Occurs after a BeginNoop call has been completed.
		/// </summary>
		[Description("Occurs after a BeginNoop call has been completed.")]
		public event EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> NoopCompleted
		{
			// Same compare-and-swap subscription as AuthenticateCompleted, on the field r.
			add
			{
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> noopCompleted = r;
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> comparand;
				do
				{
					comparand = noopCompleted;
					EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> value2 = (EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>)Delegate.Combine(comparand, value);
					noopCompleted = Interlocked.CompareExchange(ref r, value2, comparand);
				}
				while (noopCompleted != comparand);
			}
			remove
			{
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> noopCompleted = r;
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> comparand;
				do
				{
					comparand = noopCompleted;
					EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> value2 = (EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>)Delegate.Remove(comparand, value);
					noopCompleted = Interlocked.CompareExchange(ref r, value2, comparand);
				}
				while (noopCompleted != comparand);
			}
		}

		/// <summary>
		/// Raises NoopCompleted through c_FPC when it is set, otherwise directly on the completing
		/// thread.
		/// </summary>
		protected virtual void OnNoopCompleted(IAsyncResult asyncResult)
		{
			if (r != null)
			{
				if (c_FPC != null)
				{
					c_FPC.BeginInvoke(r, new object[2] { this, new ComponentPro.AsyncMethodCompletedEventArgs(asyncResult) });
				}
				else
				{
					r(this, new ComponentPro.AsyncMethodCompletedEventArgs(asyncResult));
				}
			}
		}

		/// <summary>
		/// Overloads without a duration pass 1, the smallest value the duration overload accepts.
		/// </summary>
		public IAsyncResult BeginNoop(AsyncCallback callback, object state)
		{
			object[] array = new object[1];
			array[0] = 1;
			return BeginInvokeMethod(callback, state, c_LM.c_QFF, array);
		}

		public IAsyncResult BeginNoop(object state)
		{
			return BeginNoop(new AsyncCallback(OnNoopCompleted), state);
		}

		public IAsyncResult BeginNoop()
		{
			return BeginNoop(new AsyncCallback(OnNoopCompleted), null);
		}

		/// <summary>
		/// A duration below 1, such as 0, throws before any operation becomes pending.
		/// </summary>
		public IAsyncResult BeginNoop(int duration, AsyncCallback callback, object state)
		{
			if (duration < 1)
				throw new ArgumentOutOfRangeException("duration", duration, "Argument is out of range of valid values.");

			object[] array = new object[1];
			array[0] = duration;
			return BeginInvokeMethod(callback, state, c_LM.c_QFF, array);
		}

		public IAsyncResult BeginNoop(int duration, object state)
		{
			return BeginNoop(duration, new AsyncCallback(OnNoopCompleted), state);
		}

		public IAsyncResult BeginNoop(int duration)
		{
			return BeginNoop(duration, new AsyncCallback(OnNoopCompleted), null);
		}

		/// <summary>
		/// The outcome of EndInvokeMethod is unboxed as bool.
		/// </summary>
		public bool EndNoop(IAsyncResult asyncResult)
		{
			return (bool)EndInvokeMethod(asyncResult, c_LM.c_QFF);
		}

		/// <summary>
		/// Occurs after a BeginConnect call has been completed.
		/// </summary>
		[Description("Occurs after a BeginConnect call has been completed.")]
		public event EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> ConnectCompleted
		{
			// Same compare-and-swap subscription as the other events, on the field s.
			add
			{
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> connectCompleted = s;
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> comparand;
				do
				{
					comparand = connectCompleted;
					EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> value2 = (EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>)Delegate.Combine(comparand, value);
					connectCompleted = Interlocked.CompareExchange(ref s, value2, comparand);
				}
				while (connectCompleted != comparand);
			}
			remove
			{
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> connectCompleted = s;
				EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> comparand;
				do
				{
					comparand = connectCompleted;
					EventHandler<ComponentPro.AsyncMethodCompletedEventArgs> value2 = (EventHandler<ComponentPro.AsyncMethodCompletedEventArgs>)Delegate.Remove(comparand, value);
					connectCompleted = Interlocked.CompareExchange(ref s, value2, comparand);
				}
				while (connectCompleted != comparand);
			}
		}

		/// <summary>
		/// Raises ConnectCompleted through c_FPC when it is set, otherwise directly on the
		/// completing thread.
		/// </summary>
		protected virtual void OnConnectCompleted(IAsyncResult asyncResult)
		{
			if (s != null)
			{
				if (c_FPC != null)
				{
					c_FPC.BeginInvoke(s, new object[2] { this, new ComponentPro.AsyncMethodCompletedEventArgs(asyncResult) });
				}
				else
				{
					s(this, new ComponentPro.AsyncMethodCompletedEventArgs(asyncResult));
				}
			}
		}

		/// <summary>
		/// Validates the host and a port from 1 to 65535, such as 143, then queues the connect with
		/// SecurityMode.None as the third argument.
		/// </summary>
		public IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			if (serverName == null)
				throw new ArgumentNullException("serverName");
			if (serverName.Trim().Length == 0)
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			if (serverPort < 1 || serverPort > 65535)
				throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");


			object[] array = new object[3];
			array[0] = serverName;
			array[1] = serverPort;
			array[2] = SecurityMode.None;
			return BeginInvokeMethod(callback, state, c_LM.c_INC, array);
		}

		public IAsyncResult BeginConnect(string serverName, int serverPort, object state)
		{
			return BeginConnect(serverName, serverPort, new AsyncCallback(OnConnectCompleted), state);
		}

		public IAsyncResult BeginConnect(string serverName, int serverPort)
		{
			return BeginConnect(serverName, serverPort, new AsyncCallback(OnConnectCompleted), null);
		}

		/// <summary>
		/// Overloads without a port use DefaultPort and go through the same validation.
		/// </summary>
		public IAsyncResult BeginConnect(string serverName, AsyncCallback callback, object state)
		{
			return BeginConnect(serverName, DefaultPort, callback, state);
		}

		public IAsyncResult BeginConnect(string serverName, object state)
		{
			return BeginConnect(serverName, DefaultPort, state);
		}

		public IAsyncResult BeginConnect(string serverName)
		{
			return BeginConnect(serverName, DefaultPort);
		}

		/// <summary>
		/// Same as the plain overload but passes the caller's SecurityMode in the third argument
		/// slot.
		/// </summary>
		public IAsyncResult BeginConnect(string serverName, int serverPort, SecurityMode security, AsyncCallback callback, object state)
		{
			if (serverName == null)
				throw new ArgumentNullException("serverName");
			if (serverName.Trim().Length == 0)
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			if (serverPort < 1 || serverPort > 65535)
				throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");


			object[] array = new object[3];
			array[0] = serverName;
			array[1] = serverPort;
			array[2] = security;
			return BeginInvokeMethod(callback, state, c_LM.c_INC, array);
		}

		public IAsyncResult BeginConnect(string serverName, int serverPort, SecurityMode security, object state)
		{
			return BeginConnect(serverName, serverPort, security, new AsyncCallback(OnConnectCompleted), state);
		}

		public IAsyncResult BeginConnect(string serverName, int serverPort, SecurityMode security)
		{
			return BeginConnect(serverName, serverPort, security, new AsyncCallback(OnConnectCompleted), null);
		}

		/// <summary>
		/// The outcome of EndInvokeMethod is cast to string as the connect result.
		/// </summary>
		public string EndConnect(IAsyncResult asyncResult)
		{
			return (string)EndInvokeMethod(asyncResult, c_LM.c_INC);
		}
	} // End of class ImapClient
}
