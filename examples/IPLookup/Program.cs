// Example: looks up each argument (an IPv4 address, an address as a number, a host name, or a 2- or 3-letter country
// code) with ComponentPro.Net.IPLookup and prints the country it finds.
using System;
using System.Net;
using ComponentPro.Licensing.IPLookup;
using ComponentPro.Net;

namespace ComponentPro
{
    static class LicenseKey
    {
        public const string Key = "{TrialLicenseKey}";
    }

    static class Program
    {
        static int Main(string[] args)
        {
            // With no arguments the program prints usage and exits with 1. It exits with 0 when
            // every lookup succeeds and with 2 when at least one fails.
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: IPLookup.exe <IPv4 address | number | host name | country code> ...");
                return 1;
            }
            // The key is set once, before the lookup object is created and used for every
            // argument.
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            int failures = 0;
            using (IPLookup lookup = new IPLookup())
            {
                foreach (string arg in args)
                {
                    try
                    {
                        long number;
                        IPLookupCountry country;
                        if (long.TryParse(arg, out number))
                            country = lookup.LookupByHostAddress(number);
                        else if ((arg.Length == 2 || arg.Length == 3) && !arg.Contains("."))
                            country = lookup.LookupByCountryCode(arg);
                        else
                            country = lookup.LookupByHostAddress(arg);
                        // The flag stream may be null. In that case 0 is printed as its length,
                        // and the using statement skips disposal.
                        using (System.IO.Stream flag = country.GetFlagImage())
                            Console.WriteLine("{0}: {1} {2} {3} ({4}, {5}, flag {6} bytes)", arg, country.CountryCode,
                                country.CountryCode3, country.CountryName, country.City, country.Region,
                                flag == null ? 0 : flag.Length);
                    }
                    catch (Exception ex)
                    {
                        // A failed argument is counted and reported, and the loop goes on with the
                        // remaining arguments.
                        failures++;
                        Console.WriteLine("{0}: {1}: {2}", arg, ex.GetType().Name, ex.Message);
                    }
                }
            }
            return failures == 0 ? 0 : 2;
        }
    }
}
