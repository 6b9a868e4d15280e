/*
 * Starts the Imap client's asynchronous move and upload operations and returns the task that
 * c_O.c_XA produces for each. In every group, the fullest overload checks its arguments. It then
 * passes c_O.c_XA this client, a completion callback, userState, a c_Q built over c_DA, an integer
 * and an array holding its own arguments. Shorter overloads fill in defaults
 * (ImapMessageFlags.None, null keywords) and forward step by step to that overload. When no
 * callback is given, they pass the protected On…Completed method instead, which raises the
 * matching event. The two upload events keep their handler chains in bb and bc, which are updated
 * with lock-free compare-exchange loops.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro;

namespace ComponentPro.Net.Mail
{
    public partial class Imap : Component, c_R
    {
        /// <summary>
        /// No member has an explicit value, so Operation0 through Operation38 take the implicit
        /// values 0 to 38, and inserting or reordering a member shifts the value of every member
        /// after it.
        /// </summary>
        private enum OperationKind
        {
            Operation0,
            Operation1,
            Operation2,
            Operation3,
            Operation4,
            Operation5,
            Operation6,
            Operation7,
            Operation8,
            Operation9,
            Operation10,
            Operation11,
            Operation12,
            Operation13,
            Operation14,
            Operation15,
            Operation16,
            Operation17,
            Operation18,
            Operation19,
            Operation20,
            Operation21,
            Operation22,
            Operation23,
            Operation24,
            Operation25,
            Operation26,
            Operation27,
            Operation28,
            Operation29,
            Operation30,
            Operation31,
            Operation32,
            Operation33,
            Operation34,
            Operation35,
            Operation36,
            Operation37,
            Operation38
        }

        /// <summary>
        /// These are the two IMAP LIST wildcards: '*' also matches the hierarchy delimiter, while
        /// '%' stops at it.
        /// </summary>
        private static readonly char[] FolderWildcards = { '*', '%' };
        /// <summary>
        /// Capability names for the base IMAP4 protocol and its rev1 revision.
        /// </summary>
        private static readonly string[] SupportedImapVersions = { "IMAP4", "IMAP4rev1" };

        #region MoveMessageAsync

        /// <summary>
        /// Moves one or more messages to a new folder.
        /// </summary>
        /// <param name="userState">User-defined object for distinguishing this asynchronous operation.</param>
        public Task MoveMessageAsync(ImapMessageSet messageSet, string destinationFolder, AsyncCompletedEventHandler callback, object userState = null)
        {
            // These checks run on the calling thread before any task is created, so a bad argument
            // is thrown from this call rather than reported through a faulted task. Null is tested
            // before Length so the empty check never touches a null string.
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }

            if (destinationFolder == null)
            {
                throw new ArgumentNullException("destinationFolder");
            }

            if (destinationFolder.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "destinationFolder");
            }

            // Moving has no result value, so this uses the non-generic c_XA and passes 19. The
            // upload entry points below use c_XA<string> with 21 to 25, a different integer for
            // each full overload. The array lists the arguments in parameter order.
            return c_O.c_XA(this, callback, userState, new c_Q(c_DA), 19, new object[]
            {
                messageSet,
                destinationFolder
            });
        }

        /// <summary>
        /// Without a caller callback, OnMoveMessageCompleted is passed in its place, so completion
        /// goes to that raiser, which is declared elsewhere in the class.
        /// </summary>
        public Task MoveMessageAsync(ImapMessageSet messageSet, string destinationFolder, object userState = null)
        {
            return MoveMessageAsync(messageSet, destinationFolder, OnMoveMessageCompleted, userState);
        }

        /// <summary>
        /// The index is turned into an ImapMessageSet through ImapMessageSet.c_VSC, then the set
        /// overload runs its own checks. destinationFolder is still validated there, but the index
        /// itself is not range-checked in this file.
        /// </summary>
        public Task MoveMessageAsync(int messageInboxIndex, string destinationFolder, AsyncCompletedEventHandler callback, object userState = null)
        {
            return MoveMessageAsync(ImapMessageSet.c_VSC(messageInboxIndex), destinationFolder, callback, userState);
        }

        public Task MoveMessageAsync(int messageInboxIndex, string destinationFolder, object userState = null)
        {
            return MoveMessageAsync(messageInboxIndex, destinationFolder, OnMoveMessageCompleted, userState);
        }

        /// <summary>
        /// Same as the index form, except the set is built from a unique-id string, which is not
        /// checked here before c_VSC receives it.
        /// </summary>
        public Task MoveMessageAsync(string uniqueId, string destinationFolder, AsyncCompletedEventHandler callback, object userState = null)
        {
            return MoveMessageAsync(ImapMessageSet.c_VSC(uniqueId), destinationFolder, callback, userState);
        }

        public Task MoveMessageAsync(string uniqueId, string destinationFolder, object userState = null)
        {
            return MoveMessageAsync(uniqueId, destinationFolder, OnMoveMessageCompleted, userState);
        }

        #endregion

        #region UploadRawMessageAsync

        /// <summary>
        /// DescriptionAttribute supplies the text that component designers show for this event and
        /// has no effect at run time.
        /// </summary>
        [Description("Occurs after a UploadRawMessageAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<string> UploadRawMessageCompleted
        {
            // Lock-free subscribe. Combine the handler seen last with the new one, and store the
            // result only if bb still holds that handler. If two threads add at once, one exchange
            // wins; the other gets back a delegate that differs from its previous, so it
            // recombines onto the winner's chain and neither handler is lost.
            add
            {
                ExtendedAsyncCompletedEventHandler<string> current = bb;
                ExtendedAsyncCompletedEventHandler<string> previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref bb, (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(previous, value), previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            // This mirrors add with Delegate.Remove. Removing a handler that was never added
            // returns the same chain, so the exchange succeeds at once and the loop ends after one
            // pass.
            remove
            {
                ExtendedAsyncCompletedEventHandler<string> current = bb;
                ExtendedAsyncCompletedEventHandler<string> previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref bb, (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(previous, value), previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// bb is read once into a local so that a concurrent removal of the last handler, which
        /// sets bb to null, cannot happen between the null test and the call.
        /// </summary>
        protected virtual void OnUploadRawMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            ExtendedAsyncCompletedEventHandler<string> handler = bb;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Uploads raw message data from a stream. folder, input and internalDate are required,
        /// while keywords may be null and flags pass through unchecked.
        /// </summary>
        public Task<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "folder");
            }

            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            if (internalDate == null)
            {
                throw new ArgumentNullException("internalDate");
            }

            // Under the base Stream contract, Length throws NotSupportedException for streams that
            // cannot seek, so such input fails here before anything is queued. A stream longer
            // than Int32.MaxValue bytes, such as 3 GB, is refused with InvalidOperationException.
            long length = input.Length;
            if (length > Int32.MaxValue)
            {
                throw new InvalidOperationException("Stream is too long.");
            }

            // The array carries folder, input, flags, internalDate and keywords in that order,
            // with 21 as the integer for this entry point.
            return c_O.c_XA<string>(this, callback, userState, new c_Q(c_DA), 21, new object[]
            {
                folder,
                input,
                flags,
                internalDate,
                keywords
            });
        }

        /// <summary>
        /// This passes OnUploadRawMessageCompleted as the callback, so completion is reported
        /// through the UploadRawMessageCompleted event. The overloads that take a caller callback
        /// pass it in place of this raiser.
        /// </summary>
        public Task<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords, object userState = null)
        {
            return UploadRawMessageAsync(folder, input, flags, internalDate, keywords, OnUploadRawMessageCompleted, userState);
        }

        public Task<string> UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            // Keywords are left out by passing null, which the full overload accepts without a
            // check.
            return UploadRawMessageAsync(folder, input, flags, internalDate, null, callback, userState);
        }

        public Task UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, object userState = null)
        {
            return UploadRawMessageAsync(folder, input, flags, internalDate, null, OnUploadRawMessageCompleted, userState);
        }

        #endregion

        #region UploadMessageAsync

        /// <summary>
        /// All UploadMessageAsync overloads share this event, whether the message comes from a
        /// MailMessage, text fields, a stream or a file path.
        /// </summary>
        [Description("Occurs after a UploadMessageAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<string> UploadMessageCompleted
        {
            // This is the same compare-exchange loop as UploadRawMessageCompleted, but on bc, so
            // the two events keep separate handler chains.
            add
            {
                ExtendedAsyncCompletedEventHandler<string> current = bc;
                ExtendedAsyncCompletedEventHandler<string> previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref bc, (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(previous, value), previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<string> current = bc;
                ExtendedAsyncCompletedEventHandler<string> previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref bc, (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(previous, value), previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Copies bc to a local for the same reason as OnUploadRawMessageCompleted: a concurrent
        /// unsubscribe cannot null the field between the check and the call.
        /// </summary>
        protected virtual void OnUploadMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            ExtendedAsyncCompletedEventHandler<string> handler = bc;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Uploads a MailMessage object. Only folder and message are required, and this path has no
        /// stream-length limit.
        /// </summary>
        public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "folder");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // Passes 22 and the four-element array of folder, message, flags and keywords.
            return c_O.c_XA<string>(this, callback, userState, new c_Q(c_DA), 22, new object[]
            {
                folder,
                message,
                flags,
                keywords
            });
        }

        public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords, object userState = null)
        {
            return UploadMessageAsync(folder, message, flags, keywords, OnUploadMessageCompleted, userState);
        }

        public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            return UploadMessageAsync(folder, message, flags, null, callback, userState);
        }

        public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, object userState = null)
        {
            return UploadMessageAsync(folder, message, flags, null, OnUploadMessageCompleted, userState);
        }

        public Task<string> UploadMessageAsync(string folder, MailMessage message, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            // With no flags given, ImapMessageFlags.None and null keywords are used.
            return UploadMessageAsync(folder, message, ImapMessageFlags.None, null, callback, userState);
        }

        public Task<string> UploadMessageAsync(string folder, MailMessage message, object userState = null)
        {
            return UploadMessageAsync(folder, message, ImapMessageFlags.None, null, OnUploadMessageCompleted, userState);
        }

        /// <summary>
        /// Builds the message from text fields. Only folder is checked, and from, to, subject and
        /// body go into the array as given, nulls included.
        /// </summary>
        public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "folder");
            }

            // Passes 23 with a seven-element array in parameter order.
            return c_O.c_XA<string>(this, callback, userState, new c_Q(c_DA), 23, new object[]
            {
                folder,
                from,
                to,
                subject,
                body,
                flags,
                keywords
            });
        }

        public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords, object userState = null)
        {
            return UploadMessageAsync(folder, from, to, subject, body, flags, keywords, OnUploadMessageCompleted, userState);
        }

        public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            return UploadMessageAsync(folder, from, to, subject, body, flags, null, callback, userState);
        }

        public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, object userState = null)
        {
            return UploadMessageAsync(folder, from, to, subject, body, flags, OnUploadMessageCompleted, userState);
        }

        public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            return UploadMessageAsync(folder, from, to, subject, body, ImapMessageFlags.None, null, callback, userState);
        }

        /// <summary>
        /// Chain: this overload goes to the callback overload with OnUploadMessageCompleted, which
        /// goes to the full overload with ImapMessageFlags.None and null keywords.
        /// </summary>
        public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, object userState = null)
        {
            return UploadMessageAsync(folder, from, to, subject, body, OnUploadMessageCompleted, userState);
        }

        /// <summary>
        /// Uploads from a stream. Unlike UploadRawMessageAsync, this overload takes no internalDate
        /// and does not read input.Length before queuing, so no size limit is enforced here.
        /// </summary>
        public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "folder");
            }

            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Passes 24 with folder, input, flags and keywords.
            return c_O.c_XA<string>(this, callback, userState, new c_Q(c_DA), 24, new object[]
            {
                folder,
                input,
                flags,
                keywords
            });
        }

        public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, string[] keywords, object userState = null)
        {
            return UploadMessageAsync(folder, input, flags, keywords, OnUploadMessageCompleted, userState);
        }

        public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            return UploadMessageAsync(folder, input, flags, null, callback, userState);
        }

        public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, object userState = null)
        {
            return UploadMessageAsync(folder, input, flags, OnUploadMessageCompleted, userState);
        }

        public Task<string> UploadMessageAsync(string folder, Stream input, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            return UploadMessageAsync(folder, input, ImapMessageFlags.None, null, callback, userState);
        }

        /// <summary>
        /// Example trace: UploadMessageAsync("Archive", stream) goes here, then to the
        /// Stream-and-callback overload with OnUploadMessageCompleted, then to the full overload.
        /// That sends c_XA&lt;string&gt; the integer 24 and the array {"Archive", stream, None,
        /// null}.
        /// </summary>
        public Task<string> UploadMessageAsync(string folder, Stream input, object userState = null)
        {
            return UploadMessageAsync(folder, input, OnUploadMessageCompleted, userState);
        }

        /// <summary>
        /// Uploads from a file path. Only a null path is rejected here, and an empty path is passed
        /// through.
        /// </summary>
        public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            if (folder.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "folder");
            }

            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Passes 25 with folder, path, flags and keywords.
            return c_O.c_XA<string>(this, callback, userState, new c_Q(c_DA), 25, new object[]
            {
                folder,
                path,
                flags,
                keywords
            });
        }

        public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, string[] keywords, object userState = null)
        {
            return UploadMessageAsync(folder, path, flags, keywords, OnUploadMessageCompleted, userState);
        }

        public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            return UploadMessageAsync(folder, path, flags, null, callback, userState);
        }

        public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, object userState = null)
        {
            return UploadMessageAsync(folder, path, flags, OnUploadMessageCompleted, userState);
        }

        public Task<string> UploadMessageAsync(string folder, string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            return UploadMessageAsync(folder, path, ImapMessageFlags.None, null, callback, userState);
        }

        public Task<string> UploadMessageAsync(string folder, string path, object userState = null)
        {
            // With two strings and an optional userState, overload resolution picks this path
            // form. The call then forwards through the path-and-callback overload to the full path
            // overload.
            return UploadMessageAsync(folder, path, OnUploadMessageCompleted, userState);
        }

        #endregion

    }
}
