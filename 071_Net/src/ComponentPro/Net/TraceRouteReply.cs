/*
 * Holds one hop of a trace: its number, the address and optional DNS name that answered, and three
 * reply times. The trace client calls Update for each answered probe and stores the times through
 * ReplyTimes by probe index. ToString then formats the hop as one tracert-style line.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net
{
    /// <summary>
    /// An instance of this class contains the information of a trace route hop reply.
    /// </summary>
    public class TraceRouteReply
    {
        private readonly int hop;

        private IPAddress host;

        private string hostName;

        private readonly int[] replyTimes;

        internal TraceRouteReply(int hop)
        {
            this.hop = hop;
            // There is one slot for each of three probes. A slot left at -1 prints as an asterisk.
            this.replyTimes = new int[]{-1, -1, -1};
        }

        public override String ToString()
        {
            if (replyTimes == null)
            {
                return "Not available";
            }

            // When a name is known, the last column reads "address [name]". Host is null only when
            // no probe was answered, and it then reads "Request timed out".
            if (hostName != null)
            {
                // {0,3} right-aligns the hop number in three columns, so hop 7 prints as "  7".
                return string.Format(
                               "{0,3}{1}{2}{3}  {4}",
                               hop,
                               FormatResponseTime(replyTimes[0]),
                               FormatResponseTime(replyTimes[1]),
                               FormatResponseTime(replyTimes[2]),
                               host == null ? "Request timed out" :
                               hostName == null ? host.ToString() :
                               string.Format(
                                      "{0} [{1}]", host, hostName));
            }
            else
            {
                return string.Format(
                               "{0,3}{1}{2}{3}  {4}",
                               hop,
                               FormatResponseTime(replyTimes[0]),
                               FormatResponseTime(replyTimes[1]),
                               FormatResponseTime(replyTimes[2]),
                               host == null ? "Request timed out" :
                               host.ToString());
            }
        }

        private static String FormatResponseTime(int responseTime)
        {
            // A reply measured under one whole millisecond arrives as 0 and prints as "<1 ms".
            if (responseTime == 0)
            {
                return "    <1 ms";
            }
            if (responseTime == -1)
            {
                return "     *   ";
            }
            // {0,6} pads the number to six columns, so 23 gives "    23 ms". That is nine
            // characters, the same width as the two fixed texts.
            return String.Format("{0,6} ms", responseTime);
        }

        public int Hop
        {
            get
            {
                return hop;
            }
        }

        public IPAddress Host
        {
            get
            {
                return host;
            }
        }

        public string HostName
        {
            get
            {
                return hostName;
            }
        }

        internal bool Update(
                IcmpMessageType type,
                int code,
                IPAddress address,
                bool resolveHostName)
        {
            // update host name
            bool destinationReachable = (type == IcmpMessageType.EchoReply);
            // An answer with code 0 always replaces the stored address. An answer with any other
            // code is kept only while no address is stored, so a later code-0 answer overrides an
            // earlier code-1 answer.
            if (code == 0 || host == null)
            {
                host = address;
                if (resolveHostName)
                {
                    try
                    {
                        // A failed reverse lookup is swallowed and hostName is left unchanged. A
                        // returned name that equals the dotted address counts as no name.
                        hostName
                            = Dns.GetHostEntry(address).HostName;
                        if (hostName == address.ToString())
                        {
                            hostName = null;
                        }
                    }
                    catch
                    {
                    }

                }
            }
            // This is true only for an echo reply, meaning the target itself answered. The address
            // update above happens for every type.
            return destinationReachable;
        }

        /// <summary>
        /// Returns the array itself, so writes through it, as the trace client makes for each
        /// probe, change this reply.
        /// </summary>
        public int[] ReplyTimes
        {
            get
            {
                return replyTimes;
            }
        }
    }
}
