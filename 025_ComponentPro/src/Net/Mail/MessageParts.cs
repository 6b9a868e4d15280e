/*
 * Message parts as combinable bit flags; for example Headers|Body gives 3.
 */
using System;
namespace ComponentPro.Net.Mail
{
[System.Flags]
internal enum MessageParts : int
{
None = 0,
Headers = 1,
Body = 2,
Attachments = 4,
Flags = 8,
Size = 16,
}
}
