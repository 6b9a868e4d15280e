using System;
using System.IO;
using System.Net;
using System.Reflection;
using ComponentPro.Licensing.IPLookup;
using ComponentPro.Net;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.IPLookup.Tests
{
    public class IPLookupTests : IDisposable
    {
        static readonly Type Manager = typeof(LicenseManager);
        readonly ComponentPro.Net.IPLookup lookup;

        // The tests begin behind the licence check: they put the manager into its licensed state themselves.
        static void SetManagerState(string key, int isValid)
        {
            Manager.GetField("licenseKey", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, key);
            Manager.GetField("isValid", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, isValid);
        }

        public IPLookupTests()
        {
            SetManagerState(null, 1);
            lookup = new ComponentPro.Net.IPLookup();
        }

        public void Dispose()
        {
            lookup.Dispose();
        }

        [Fact]
        public void AddressAsTextAddressAndNumber()
        {
            Assert.Equal("US", lookup.LookupByHostAddress("192.0.2.7").CountryCode);
            Assert.Equal("Germany", lookup.LookupByHostAddress(IPAddress.Parse("198.51.100.1")).CountryName);
            // 203.0.113.255 is the last address of the range: the end is inclusive.
            Assert.Equal("JPN", lookup.LookupByHostAddress(203L << 24 | 113 << 8 | 255).CountryCode3);
        }

        [Fact]
        public void HostNameGoesThroughTheResolver()
        {
            IPLookupCountry country = lookup.LookupByHostAddress("localhost");
            Assert.True(country.IsFound);
            Assert.Equal(lookup.LookupByHostAddress("127.0.0.1").CountryCode, country.CountryCode);
        }

        [Fact]
        public void CountryByTwoAndThreeLetterCode()
        {
            IPLookupCountry two = lookup.LookupByCountryCode("br");
            Assert.Equal("Brazil", two.CountryName);
            Assert.Equal("BRL", two.CurrencyCode);
            Assert.Equal("Tokyo", lookup.LookupByCountryCode("JPN").City);
            Assert.Throws<ArgumentException>(() => lookup.LookupByCountryCode("USAX"));
        }

        [Fact]
        public void NoCountryGivesTheDefaultRecordOrTheException()
        {
            IPLookupCountry none = lookup.LookupByHostAddress("10.1.2.3");
            Assert.False(none.IsFound);
            Assert.Equal("--", none.CountryCode);
            Assert.False(lookup.LookupByCountryCode("QQ").IsFound);

            lookup.ThrowIfNotFound = true;
            Assert.Throws<IPLookupNoCountryInfoException>(() => lookup.LookupByHostAddress("10.1.2.3"));
            Assert.Throws<IPLookupNoCountryInfoException>(() => lookup.LookupByCountryCode("QQQ"));
            Assert.Throws<ArgumentException>(() => lookup.LookupByHostAddress(IPAddress.IPv6Loopback));
        }

        [Fact]
        public void FlagImageAndItsPlaceholder()
        {
            using (Stream flag = lookup.LookupByCountryCode("DE").GetFlagImage(false))
            {
                byte[] head = new byte[4];
                flag.Read(head, 0, 4);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, head);
            }
            IPLookupCountry unknown = lookup.LookupByHostAddress("10.0.0.1");
            Assert.Null(unknown.GetFlagImage(false));
            using (Stream placeholder = unknown.GetFlagImage())
                Assert.NotNull(placeholder);
        }

        [Fact]
        public void LicenceCheckDecides()
        {
            SetManagerState(null, -1);
            UltimateLicenseException noKey = Assert.Throws<UltimateLicenseException>(() => lookup.LookupByCountryCode("US"));
            Assert.Contains("SetLicenseKey", noKey.Message);

            // A key that is neither hex nor the 17-character placeholder form is refused, and the verdict is kept.
            SetManagerState(null, -1);
            LicenseManager.SetLicenseKey("not a licence key");
            Assert.Throws<UltimateLicenseException>(() => lookup.LookupByCountryCode("US"));
            LicenseManager.SetLicenseKey("{TrialLicenseKey}");
            Assert.Throws<UltimateLicenseException>(() => lookup.LookupByCountryCode("US"));

            // The programs' placeholder key takes the code's own path for 17-character keys that start with '{'.
            SetManagerState(null, -1);
            LicenseManager.SetLicenseKey(" {TrialLicenseKey}\n");
            Assert.Equal("US", lookup.LookupByCountryCode("US").CountryCode);
        }
    }
}
