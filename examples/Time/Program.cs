/*
 * Asks a time server for the current time over the Daytime, Time or NTP protocol and prints it,
 * optionally setting this computer's clock from an NTP reply. Main checks the arguments, then
 * builds a client for the chosen protocol with the server name and optional port. The NTP path
 * runs either synchronously or through the event-based async call, and both yield the same
 * message, which is printed and, for sync, applied to the clock.
 */
using System;
using System.Threading;
using ComponentPro.Net;

namespace TimeExample
{
    /// <summary>
    /// Runs the Time unit's jobs: TimeExample server [port] [ntp|ntp-async|sync|daytime|time]
    /// (sync sets this computer's clock from the NTP reply, as TimeDemo's Synchronize button does).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The protocol defaults to "ntp" and is read before the check, so omitting the third
            // argument is not an error.
            string protocol = args.Length > 2 ? args[2] : "ntp";
            // Rejected when the server is missing, a given port is not an integer or the protocol
            // is not one of the five names; "host 12x" fails on the port.
            if (args.Length < 1 || (args.Length > 1 && !int.TryParse(args[1], out _)) || Array.IndexOf(new[] { "ntp", "ntp-async", "sync", "daytime", "time" }, protocol) < 0)
            {
                Console.WriteLine("usage: TimeExample server [port] [ntp|ntp-async|sync|daytime|time]");
                return 2;
            }
            ComponentPro.Licensing.Common.LicenseManager.SetLicenseKey(ComponentPro.LicenseKey.Key);
            try
            {
                switch (protocol)
                {
                    case "daytime":
                        DaytimeClient daytime = new DaytimeClient { ServerName = args[0] };
                        if (args.Length > 1) daytime.ServerPort = int.Parse(args[1]);
                        Console.WriteLine("Server's time: {0} UTC", daytime.GetTime());
                        break;
                    case "time":
                        TimeClient time = new TimeClient { ServerName = args[0] };
                        if (args.Length > 1) time.ServerPort = int.Parse(args[1]);
                        Console.WriteLine("Server's time: {0} UTC", time.GetTime());
                        break;
                    // Covers "ntp", "ntp-async" and "sync", which all fetch an NTP message.
                    default:
                        NtpTimeClient client = new NtpTimeClient { ServerName = args[0] };
                        if (args.Length > 1) client.ServerPort = int.Parse(args[1]);
                        NtpMessage msg;
                        if (protocol == "ntp-async")
                        {
                            ManualResetEvent done = new ManualResetEvent(false);
                            Exception error = null;
                            msg = null;
                            // The handler stores either the error or the result and then signals;
                            // the main thread waits on the event, so both values are read only
                            // after completion, and a stored error is rethrown.
                            client.GetTimeCompleted += (sender, e) => { error = e.Error; if (e.Error == null) msg = e.Result; done.Set(); };
                            client.GetTimeAsync();
                            done.WaitOne();
                            if (error != null) throw error;
                        }
                        else
                        {
                            msg = client.GetTime();
                        }
                        // The server's time is estimated as the local clock plus the measured
                        // offset.
                        Console.WriteLine("Server's time: {0}", DateTime.Now.Add(msg.TimeOffset.ToTimeSpan()));
                        Console.WriteLine("Offset: {0}  Round trip: {1}", msg.TimeOffset.ToTimeSpan(), msg.RoundTripDelay.ToTimeSpan());
                        Console.WriteLine("Server's NTP Version: {0}  Stratum: {1}  Mode: {2}  Poll Interval: {3}", msg.ProtocolVersion, msg.Stratum, msg.Mode, msg.PollInterval);
                        Console.WriteLine("Sent at: {0} UTC  Received at: {1} UTC", msg.OriginateTimestamp, msg.DestinationTimestamp);
                        // Runs only after the reply has been printed, using the same message.
                        if (protocol == "sync")
                        {
                            SystemTimeHelper.AdjustTime(msg);
                            Console.WriteLine("System clock set.");
                        }
                        break;
                }
                return 0;
            }
            catch (TimeException ex)
            {
                // Only TimeException is caught, giving exit code 1; other exceptions leave Main
                // uncaught, and a usage error returns 2.
                Console.WriteLine("Error ({0}): {1}", ex.Status, ex.Message);
                return 1;
            }
        }
    }
}
