// Example for the Email integration pack (126): does the Orchestrator host's part. It finds the activity by its
// [Activity] name, sets the configuration through its [ActivityInput] names, hands it inputs and filters, runs it
// and prints what it publishes, or the error it reports.
// The pack's licence check stays in force: the activity runs it before it connects, and with no licence held the
// example prints its refusal.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Evmeto.IntegrationPack.Email.Activities;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace EmailPackExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: EmailPackExample.exe \"Activity Name\" [config:Setting=Value]... [Input=Value]... " +
                                  "[filter:Name|Relation|Value]... [trust:CERT.pem]...");
                return 2;
            }
            var request = new ActivityRequest();
            var activity = Create(args[0]);
            var trusted = new List<X509Certificate2>();
            foreach (var arg in args.Skip(1))
            {
                if (arg.StartsWith("trust:"))
                    trusted.Add(new X509Certificate2(arg.Substring(6)));
                else if (arg.StartsWith("config:"))
                    SetConfig(activity.Config, Before(arg.Substring(7), '='), After(arg, '='));
                else if (arg.StartsWith("filter:"))
                {
                    var parts = arg.Substring(7).Split('|');
                    request.Filters.Add(new FilterCriteria(parts[0], (Relation)Enum.Parse(typeof(Relation), parts[1]), parts[2]));
                }
                else
                    request.Inputs.Add(Before(arg, '='), After(arg, '='));
            }
            // The test hosts' certificates are self-signed: the host trusts the ones named on the command line.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) =>
                errors == System.Net.Security.SslPolicyErrors.None || trusted.Any(t => t.Thumbprint == new X509Certificate2(cert).Thumbprint);
            var response = new ActivityResponse(request);
            try
            {
                activity.Execute(request, response);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.GetType().Name + ": " + ex.Message);
                return 1;
            }
            Print(response);
            return 0;
        }

        public static ActivityBase Create(string name)
        {
            var type = typeof(ActivityBase).Assembly.GetTypes().FirstOrDefault(t =>
                !t.IsAbstract && t.GetCustomAttribute<ActivityAttribute>()?.Name == name);
            if (type == null) throw new ArgumentException("No activity named " + name);
            var activity = (ActivityBase)Activator.CreateInstance(type);
            activity.Config = new EmailConfiguration();
            return activity;
        }

        /// <summary>Sets a configuration setting by the name its [ActivityInput] gives it, as the host does.</summary>
        public static void SetConfig(EmailConfiguration config, string name, string value)
        {
            var property = typeof(EmailConfiguration).GetProperties().First(p => p.GetCustomAttribute<ActivityInputAttribute>()?.Name == name);
            property.SetValue(config, Convert.ChangeType(value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
        }

        private static void Print(ActivityResponse response)
        {
            foreach (var c in response.Common) Console.WriteLine(c.Key + ": " + c.Value);
            int i = 0;
            foreach (var row in response.Rows)
            {
                Console.WriteLine("[" + i++ + "]");
                foreach (var v in row) Console.WriteLine("  " + v.Key + ": " + v.Value);
            }
            foreach (var line in response.Log) Console.WriteLine(line);
        }

        private static string Before(string s, char c) => s.Substring(0, s.IndexOf(c));
        private static string After(string s, char c) => s.Substring(s.IndexOf(c) + 1);
    }
}
