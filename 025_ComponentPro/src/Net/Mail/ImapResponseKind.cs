/*
 * Four internal response kinds, including a combined command-or-continuation value.
 */
using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  internal enum ImapResponseKind {
    
    Command,
    Continuation,
    Available,
    CommandOrContinuation

  }
}
