/*
 * Public security modes None, Implicit and Explicit, numbered 0 to 2.
 */
using System.Net.Sockets;

namespace ComponentPro.Net
{
        public enum SecurityMode
        {
                None,
                Implicit,
                Explicit
        }
}
