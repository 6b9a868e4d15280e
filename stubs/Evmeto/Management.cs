// Stand-in for Evmeto.Management's licence check, which no registry serves. It stays in force: a product is
// licensed only when a licence for its key that covers the build date is held, and no key or licence is made
// here, so every run is refused unless a test's own code sets the state.
using System;
using System.Collections.Generic;

namespace Evmeto.Management
{
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message) { }
    }

    public class LicenseValidator
    {
        /// <summary>Product key to the last build date its licence covers (maintenance end).</summary>
        private static readonly Dictionary<string, DateTime> licenses = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        public void Validate(string productKey, DateTime buildDate)
        {
            DateTime coveredUntil;
            lock (licenses)
            {
                if (!licenses.TryGetValue(productKey, out coveredUntil))
                    throw new LicenseException("No license is installed for product " + productKey + ".");
            }
            if (buildDate > coveredUntil)
                throw new LicenseException("The license for product " + productKey + " does not cover builds after " + coveredUntil.ToString("yyyy-MM-dd") + ".");
        }
    }
}
