using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using Licensing = ComponentPro.Licensing.IPLookup;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a valid IP address lookup.
    /// </summary>
    public class IPLookup :  IDisposable
    {
        Stream[] IPLookupStreams = null;
        BinaryReader[] IPLookupReaders = null;
        bool throwIfNotFound = false;

        /// <summary>
        /// Slot 0 always holds the range map and slot 1 the country table. Every lookup depends on
        /// this order.
        /// </summary>
        private void Init()
        {
            // Verify the license.
            Licensing.LicenseManager.VerifyLicensedComponent("ComponentPro.Netkit");

            Assembly asmbly = Assembly.GetExecutingAssembly();

            IPLookupStreams = new Stream[2];

            IPLookupStreams[0] = asmbly.GetManifestResourceStream("ComponentPro.Net.CInfo.IPMap.dat");
            IPLookupStreams[1] = asmbly.GetManifestResourceStream("ComponentPro.Net.CInfo.Countries.dat");

            IPLookupReaders = new BinaryReader[2];
            IPLookupReaders[0] = new BinaryReader(IPLookupStreams[0]);
            IPLookupReaders[1] = new BinaryReader(IPLookupStreams[1]);
        }

        /// <summary>
        /// Initializes an instance of the IPLookup class.
        /// </summary>
        public IPLookup()
            : base()
        {
            Init();
        }

#region Implementation of IDisposable

        /// <summary>
        /// Releases all unmanaged and managed resources associated with current object.
        /// </summary>
        public void Dispose()
        {
            // Dispose of the actual "IPLookup" object.
            Dispose(true);

            // Prevent GC from calling Finalize().
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases underlying resources.
        /// </summary>
        /// <param name="dispose">true to release resources, false to ignore and return.</param>
        protected virtual void Dispose(bool dispose)
        {
            // When called with false nothing is released.
            if (dispose)
            {
                lock (this)
                {
                    IPLookupReaders[0].Close();
                    IPLookupReaders[1].Close();
                }
            }
        }

#endregion

        /// <summary>
        /// Looks for information about country which has specified code.
        /// </summary>
        /// <param name="countryCode">A string that contains 2 or 3 characters of a country code. 
        /// Alpha-2 or Alpha-3 country code, valid codes can be found from here http://unstats.un.org/unsd/methods/m49/m49alpha.htm</param>
        /// <returns>An IPLookupCountry that contains information about a specified country.</returns>
        public IPLookupCountry LookupByCountryCode(string countryCode)
        {
            if (countryCode == null)
                throw new System.ArgumentNullException();

            // The length is kept in i and later decides whether the alpha-2 or alpha-3 field is
            // compared.
            int i = countryCode.Length;
            if (i != 2 && i!= 3)
                throw new ArgumentException("countryCode should be 2 or 3 characters length.", "countryCode");

            // Upper-casing lets lower-case input match. It uses the current culture.
            countryCode = countryCode.ToUpper();

            int countrySize = Marshal.SizeOf(typeof(IPLookupCountry));
            byte[] countryArray = new byte[countrySize];
            IntPtr countryPtr = IntPtr.Zero;
            IPLookupCountry country;

            // Both streams are shared by every call. The seek and the reads must not interleave
            // with another thread's or positions get corrupted.
            lock (this)
            {
                try
                {
                    // Seek to beginning of the stream.
                    IPLookupStreams[1].Seek(0, SeekOrigin.Begin);

                    // Unmanaged buffer used to turn the raw bytes into the structure. It is freed
                    // in the finally block even when a match returns early or the not-found
                    // exception is thrown.
                    countryPtr = Marshal.AllocHGlobal(countrySize);

                    // Read first item, which is treated as a default value.
                    IPLookupReaders[1].Read(countryArray, 0, countrySize);
                    Marshal.Copy(countryArray, 0, countryPtr, countrySize);
                    IPLookupCountry defaultCountry = (IPLookupCountry)Marshal.PtrToStructure(countryPtr, typeof(IPLookupCountry));

                    // The loop begins after the default record, so that record is never matched by
                    // code and is only returned as the fallback.
                    while (IPLookupStreams[1].Position < IPLookupStreams[1].Length)
                    {
                        IPLookupReaders[1].Read(countryArray, 0, countrySize);
                        Marshal.Copy(countryArray, 0, countryPtr, countrySize);
                        country = (IPLookupCountry)Marshal.PtrToStructure(countryPtr, typeof(IPLookupCountry));

                        if (i == 2 && country.CountryCode == countryCode)
                            return country;
                        else if (i == 3 && country.CountryCode3 == countryCode)
                            return country;
                    }

                    // The throw happens only after the whole table has been scanned without a
                    // match.
                    if (this.throwIfNotFound)
                        throw new IPLookupNoCountryInfoException("No information for the specified country code '" + countryCode + "'.");

                    return defaultCountry;
                }
                finally
                {
                    if (countryPtr != System.IntPtr.Zero)
                        Marshal.FreeHGlobal(countryPtr);
                }
            }
        }

        /// <summary>
        /// Looks for country which the specified address belongs to.
        /// </summary>
        /// <param name="address">A long that contains integer representation of an IP address.</param>
        /// <returns>An IPLookupCountry that contains information about a country which the specified address belongs to.</returns>
        public IPLookupCountry LookupByHostAddress(long address)
        {
            ushort countryIndex = 0;
            
            lock (this)
            {
                // Seek to beginning of the stream.
                IPLookupStreams[0].Seek(0, SeekOrigin.Begin);
                ushort ccindex;
                uint ipfrom, ipto;

                // Read from/to ranges.
                while (IPLookupStreams[0].Position < IPLookupStreams[0].Length)
                {
                    // Each range record is a 2-byte country index followed by inclusive from/to
                    // bounds of 4 bytes each. The read order must match the file layout.
                    ccindex = IPLookupReaders[0].ReadUInt16();
                    ipfrom = IPLookupReaders[0].ReadUInt32();
                    ipto = IPLookupReaders[0].ReadUInt32();

                    // Stop reading if correct country code is found.
                    if (address >= ipfrom && address <= ipto)
                    {
                        countryIndex = ccindex;
                        break;
                    }
                }

                // An index of 0 is read as "not found", so a range whose stored index is 0 also
                // counts as a miss here.
                if (this.throwIfNotFound && countryIndex == 0)
                    throw new IPLookupNoCountryInfoException("No information for the specified address.");
            
                IntPtr countryPtr = IntPtr.Zero;
            
                try
                {
                    int countrySize = Marshal.SizeOf(typeof(IPLookupCountry));
                    // Country records are fixed-size and addressed by index. Index 0 is the first
                    // record, the same default record that LookupByCountryCode falls back to, so a
                    // miss returns it.
                    IPLookupStreams[1].Seek(countrySize * countryIndex, System.IO.SeekOrigin.Begin);
                
                    byte[] countryArray = IPLookupReaders[1].ReadBytes(countrySize);
                    countryPtr = Marshal.AllocHGlobal(countrySize);
                    Marshal.Copy(countryArray, 0, countryPtr, countrySize);

                    return (IPLookupCountry)Marshal.PtrToStructure(countryPtr, typeof(IPLookupCountry));
                }
                finally
                {
                    if (countryPtr != System.IntPtr.Zero)
                        Marshal.FreeHGlobal(countryPtr);
                }
            }
        }

        /// <summary>
        /// Looks for country which the specified address belongs to.
        /// </summary>
        /// <param name="address">An IPv4 IPAddress to look up.</param>
        /// <returns>An IPLookupCountry that contains information about a country which the specified address belongs to.</returns>
        public IPLookupCountry LookupByHostAddress(IPAddress address)
        {
            if (address == null)
                throw new System.ArgumentNullException();

            byte[] bytes = address.GetAddressBytes();
            // Only IPv4 is accepted. An IPv6 address yields 16 bytes and is rejected here.
            if (bytes.Length != 4)
                throw new ArgumentException();

            long ip = bytes[0] * 16777216L + bytes[1] * 65536L + bytes[2] * 256 + bytes[3];

            return this.LookupByHostAddress(ip);
        }

        /// <summary>
        /// Looks for country which the specified address belongs to.
        /// </summary>
        /// <param name="address">A string with an IP address in format like "127.0.0.1".</param>
        /// <returns>An IPLookupCountry that contains information about a country which the specified address belongs to.</returns>
        public IPLookupCountry LookupByHostAddress(string address)
        {
            if (address == null)
                throw new System.ArgumentNullException();

            try
            {
                IPAddress ipAddress = IPAddress.Parse(address);
                return this.LookupByHostAddress(ipAddress);
            }
            catch (FormatException)
            {
                // Input that is not an IP literal is treated as a host name. Its first IPv4
                // address is used; with none, no range matches, so the unknown country is used.
                IPHostEntry ipE = Dns.GetHostEntry(address);
                foreach (IPAddress ip in ipE.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return this.LookupByHostAddress(ip);
                    }
                }
                return this.LookupByHostAddress(-1L);              
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether exception should be thrown when information is not found.
        /// </summary>
        public bool ThrowIfNotFound
        {
            get
            {
                return this.throwIfNotFound;
            }
            set
            {
                lock (this)
                {
                    this.throwIfNotFound = value;
                }
            }
        }
    }
}
