/*
 * Builds a small test network by running the ip tool for each step, and throws on the first step
 * that fails, naming the command and its error output. The constructor first tears down anything
 * left with the same names. Then it links this namespace to the router and the router to the
 * destination, each by a veth pair, and sets addresses and routes so every address in the range
 * goes through the router.
 */
using System;
using System.Diagnostics;

namespace ComponentPro.TraceRoute.Tests
{
    /// <summary>
    /// Builds a route of two hops on this machine (raw ICMP and ip netns need root, as CI runs):
    /// this namespace 10.211.1.1 - router namespace 10.211.1.2 / 10.211.2.1 - destination namespace
    /// 10.211.2.2. The router drops 10.211.9.0/24 silently. All of it is removed on Dispose.
    /// </summary>
    public sealed class Routers : IDisposable
    {
        public const string Router = "10.211.1.2";
        public const string Destination = "10.211.2.2";
        public const string Silent = "10.211.9.9";

        /// <summary>
        /// The process id modulo 10000 keeps names short: pid 123456 gives 3456 and the link ends
        /// trt3456a to trt3456d, within Linux's 15-character interface name limit.
        /// </summary>
        static readonly string Suffix = (Process.GetCurrentProcess().Id % 10000).ToString();
        readonly string router = "trtr" + Suffix;
        readonly string destination = "trtd" + Suffix;
        readonly string link = "trt" + Suffix;

        public Routers()
        {
            // Clears what a previous run with the same suffix left; errors are ignored there.
            Dispose();
            Ip("netns add " + router);
            Ip("netns add " + destination);
            // Creates a veth pair whose second end goes straight into the router namespace.
            Ip("link add " + link + "a type veth peer name " + link + "b netns " + router);
            Ip("-n " + router + " link add " + link + "c type veth peer name " + link + "d netns " + destination);
            Ip("addr add 10.211.1.1/24 dev " + link + "a");
            Ip("link set " + link + "a up");
            // Sends the whole range, Silent included, to the router.
            Ip("route add 10.211.0.0/16 via " + Router);
            Ip("-n " + router + " addr add " + Router + "/24 dev " + link + "b");
            Ip("-n " + router + " addr add 10.211.2.1/24 dev " + link + "c");
            Ip("-n " + router + " link set " + link + "b up");
            Ip("-n " + router + " link set " + link + "c up");
            // The blackhole route drops packets for Silent without any ICMP answer.
            Ip("-n " + router + " route add blackhole 10.211.9.0/24");
            // Forwarding makes the router pass traffic on, and disabling the ICMP rate limit lets
            // every probe get its time-exceeded answer.
            Ip("netns exec " + router + " sysctl -qw net.ipv4.ip_forward=1 net.ipv4.icmp_ratelimit=0");
            Ip("-n " + destination + " addr add " + Destination + "/24 dev " + link + "d");
            Ip("-n " + destination + " link set " + link + "d up");
            // The default route lets replies from the destination get back through the router.
            Ip("-n " + destination + " route add default via 10.211.2.1");
        }

        static void Ip(string arguments, bool check = true)
        {
            ProcessStartInfo start = new ProcessStartInfo("ip", arguments) { UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                // Reading stderr to the end before WaitForExit keeps a full pipe from blocking the
                // child.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (check && process.ExitCode != 0)
                {
                    throw new InvalidOperationException("ip " + arguments + ": " + error);
                }
            }
        }

        public void Dispose()
        {
            // Deleting one veth end also removes its peer, and deleting a namespace removes the
            // interfaces inside it.
            Ip("link del " + link + "a", false);
            Ip("netns del " + router, false);
            Ip("netns del " + destination, false);
        }
    }
}
