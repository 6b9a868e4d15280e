/*
 * Three internal identifier kinds: empty, message inbox index, and unique ID.
 */
using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  internal enum ImapIdType {
    Empty,
    MessageInboxIndex,
    UniqueID
  }

}
