using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;

using ComponentPro.Licensing.IPLookup;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a class provides methods to get country information of host IP address.
    /// </summary>
    /// <seealso cref="ComponentPro.Net.IPLookupCountry"/>
    public class IPLookup : System.IDisposable
    {
        private const string ipMapResName = "ComponentPro.Net.CInfo.IPMap.dat";
        private const string countriesResName = "ComponentPro.Net.CInfo.Countries.dat";

        private Stream[] streams;
        private BinaryReader[] readers;
        private bool throwIfNotFound;

        private void Init()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            streams = new Stream[] { asm.GetManifestResourceStream(ipMapResName), asm.GetManifestResourceStream(countriesResName) };
            readers = new BinaryReader[] { new BinaryReader(streams[0]), new BinaryReader(streams[1]) };
        }

        /// <summary>
        /// Creates a new instance of <see cref="ComponentPro.Net.IPLookup"/> class.
        /// </summary>
        public IPLookup()
        {
            Init();
		}

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by <see cref="ComponentPro.Net.IPLookup"/>.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="dispose">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                lock (this)
                {
                    readers[0].Close();
                    readers[1].Close();
                }
            }
        }

        #endregion

        /// <summary>
        /// Retrieves the country information by specified country code. 
        /// </summary>
        /// <param name="countryCode">The country code value. Its maximum length is 3 (three characters). Both 2-letter country code and 3-letter country code are accepted. Case-insensitive.</param>
        /// <returns>an <see cref="ComponentPro.Net.IPLookupCountry"/> structure, contains the information (name, code, etc) of the specified country.</returns>
        public IPLookupCountry LookupByCountryCode(string countryCode)
        {
            LicenseManager.CheckLicense("ComponentPro.Netkit.Mac");

            if (countryCode == null) throw new System.ArgumentNullException();

            int codeLength = countryCode.Length;
            if (codeLength != 2 && codeLength != 3)
                throw new System.ArgumentException("countryCode should be 2 or 3 characters length.", "countryCode");
            countryCode = countryCode.ToUpper();

            int size = Marshal.SizeOf(typeof(IPLookupCountry));
            byte[] bytes = new byte[size];
            System.IntPtr ip = System.IntPtr.Zero;

            IPLookupCountry c, defaultC;
            lock (this)
            {
                try
                {
                    streams[1].Seek(0, SeekOrigin.Begin);

                    ip = Marshal.AllocHGlobal(size);
                    readers[1].Read(bytes, 0, size);
                    Marshal.Copy(bytes, 0, ip, size);
                    defaultC = (IPLookupCountry)Marshal.PtrToStructure(ip, typeof(IPLookupCountry));

                    while (streams[1].Position < streams[1].Length)
                    {
                        readers[1].Read(bytes, 0, size);
                        Marshal.Copy(bytes, 0, ip, size);
                        c = (IPLookupCountry)Marshal.PtrToStructure(ip, typeof(IPLookupCountry));
                        if (codeLength == 2 && c.CountryCode == countryCode)
                            return c;
                        else if (codeLength == 3 && c.CountryCode3 == countryCode)
                            return c;
                    }

                    if (this.throwIfNotFound)
                        throw new IPLookupNoCountryInfoException("No information for the specified country code '" + countryCode + "'.");

                    return defaultC;
                }
                finally
                {
                    if (ip != System.IntPtr.Zero)
                        Marshal.FreeHGlobal(ip);
                }
            }
        }

        /// <summary>
        /// Retrieves the country information by specified host IP address (long).
        /// </summary>
        /// <param name="address">The host IP address (long).</param>
        /// <returns>an <see cref="ComponentPro.Net.IPLookupCountry"/> structure, contains the information (name, code, etc) of the specified country.</returns>
        public IPLookupCountry LookupByHostAddress(long address)
        {
            LicenseManager.CheckLicense("ComponentPro.Netkit.Mac");

            ushort countryId = 0;
            lock (this)
            {
                streams[0].Seek(0, SeekOrigin.Begin);
                while (streams[0].Position < streams[0].Length)
                {
                    ushort cId = readers[0].ReadUInt16();
                    uint from = readers[0].ReadUInt32();
                    uint to = readers[0].ReadUInt32();
                    if (address >= from && address <= to)
                    {
                        countryId = cId;
                        break;
                    }
                }

                if (this.throwIfNotFound && countryId == 0)
                {
                    throw new IPLookupNoCountryInfoException("No information for the specified address.");
                }

                System.IntPtr ip = System.IntPtr.Zero;
                try
                {
                    int size = Marshal.SizeOf(typeof(IPLookupCountry));

                    streams[1].Seek(size * countryId, SeekOrigin.Begin);
                    byte[] bytes = readers[1].ReadBytes(size);

                    ip = Marshal.AllocHGlobal(size);
                    Marshal.Copy(bytes, 0, ip, size);
                    return (IPLookupCountry)Marshal.PtrToStructure(ip, typeof(IPLookupCountry));
                }
                finally
                {
                    if (ip != System.IntPtr.Zero)
                        Marshal.FreeHGlobal(ip);
                }
            }
        }

        /// <summary>
        /// Retrieves the country information by specified host IP address (<see cref="System.Net.IPAddress"/> class).
        /// </summary>
        /// <param name="address">The host IP address, represented as an <see cref="System.Net.IPAddress"/> instance.</param>
        /// <returns>an <see cref="ComponentPro.Net.IPLookupCountry"/> structure, contains the information (name, code, etc) of the specified country.</returns>
        public IPLookupCountry LookupByHostAddress(IPAddress address)
        {
            if (address == null) throw new System.ArgumentNullException();

            byte[] bytes = address.GetAddressBytes();
            if (bytes.Length != 4) throw new System.ArgumentException();

            long longAddress = bytes[0] * 256L * 256 * 256 + bytes[1] * 256L * 256 + bytes[2] * 256 + bytes[3];

            return this.LookupByHostAddress(longAddress);
        }

        /// <summary>
        /// Retrieves the country information by specified host IP address (<see cref="System.Net.IPAddress"/> class).
        /// </summary>
        /// <param name="address">The host IP address, represented as a string in IPv4 format, or a host name.</param>
        /// <returns>an <see cref="ComponentPro.Net.IPLookupCountry"/> structure, contains the information (name, code, etc) of the specified country.</returns>
        public IPLookupCountry LookupByHostAddress(string address)
        {
            if (address == null) throw new System.ArgumentNullException();

            try
            {
                IPAddress ip = IPAddress.Parse(address);
                return this.LookupByHostAddress(ip);
            }
            catch (System.FormatException)
            {
                // It's not an IP address. It's maybe a host name.
                var entry = Dns.GetHostEntry(address);
                IPAddress hostAddress = null;
                foreach (IPAddress candidate in entry.AddressList)
                {
                    if (candidate.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        hostAddress = candidate;
                        break;
                    }
                }
                return hostAddress != null ? this.LookupByHostAddress(hostAddress) : this.LookupByHostAddress(-1L);
            }
        }

        /// <summary>
        /// Gets or sets a value indicates to throw an exception or not if no country information is found. false by default.
        /// </summary>
        /// <value><see langword="true"/> if an exception should be thrown if no country information is found; otherwise, <see langword="false"/>.</value>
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
