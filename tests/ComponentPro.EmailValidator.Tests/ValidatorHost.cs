using System;
using System.Collections.Generic;
using System.Reflection;
using ComponentPro.Licensing.EmailValidator;
using ComponentPro.Net;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.EmailValidator.Tests
{
    /// <summary>
    /// The test hosts: dnsmasq (tests/hosts/dnsmasq) gives the domain ev.zz the mail exchanger localhost, where
    /// tests/hosts/mailbox-smtp accepts good@ev.zz and refuses other mailboxes; dante (tests/hosts/dante) is the SOCKS
    /// proxy, tinyproxy (tests/hosts/tinyproxy) the HTTP CONNECT one. CP_EV_DNS names another DNS server
    /// (address:port) for a run beside a dnsmasq started from older records. The tests begin behind the validator's
    /// licence check: they set its state themselves.
    /// </summary>
    static class ValidatorHost
    {
        public static readonly string DnsServer = Environment.GetEnvironmentVariable("CP_EV_DNS") ?? "127.0.0.1:10053";
        public const int SmtpPort = 16425;
        public const int ClosedPort = 16426;
        public const int SocksPort = 11080;
        public const int HttpProxyPort = 18888;
        public const string Accepted = "good@ev.zz";
        public const string Refused = "nobody@ev.zz";

        public static void SetLicenceState(int state)
        {
            typeof(UltimateLicenseManager).GetField("licenseState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, state);
        }

        public static ComponentPro.Net.EmailValidator Create(ValidationLevel level)
        {
            SetLicenceState(1);
            ComponentPro.Net.EmailValidator validator = new ComponentPro.Net.EmailValidator();
            validator.DnsServers.Clear();
            validator.DnsServers.Add(DnsServer);
            validator.DnsTimeout = 3000;
            validator.SmtpPort = SmtpPort;
            validator.SmtpTimeout = 5000;
            validator.ValidationLevel = level;
            return validator;
        }

        /// <summary>
        /// Validates one address and returns the level it reached with the error that stopped it, as the
        /// EmailValidated event reports them.
        /// </summary>
        public static EmailValidatedEventArgs Validate(ComponentPro.Net.EmailValidator validator, string address)
        {
            EmailValidatedEventArgs validated = null;
            EmailValidatedEventHandler handler = (sender, e) => validated = e;
            validator.EmailValidated += handler;
            try
            {
                ValidationLevel result = validator.Validate(address);
                Xunit.Assert.Equal(result, validated.ValidatedLevel);
            }
            finally
            {
                validator.EmailValidated -= handler;
            }
            return validated;
        }
    }
}
