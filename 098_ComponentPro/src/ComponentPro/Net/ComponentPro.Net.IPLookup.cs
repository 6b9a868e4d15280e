using System;
using System.IO;
using System.Reflection;
using System.Net;
using System.Runtime.InteropServices;
using ComponentPro.Licensing.IPLookup;

namespace ComponentPro.Net
{
    /// <summary>
	/// This class provides methods for querying IP and country info.
	/// </summary>
	public class IPLookup : IDisposable
	{
        /// <summary>
        /// Streams to resource files.
        /// </summary>
        private Stream[] fileStreams;

        /// <summary>
        /// Binary readers for the file streams.
        /// </summary>
        private BinaryReader[] binaryReaders;

        /// <summary>
        /// Gets or sets whether need to throw exception if no match found.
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

        /// <summary>
        /// Whether need to throw exception if no match found.
        /// </summary>
        private bool throwIfNotFound;

        /// <summary>
        /// Verifies the license and opens the embedded data files.
        /// </summary>
        private void Init()
        {
            // The licence check runs before any data stream opens, so an expired or invalid
            // licence throws here and no streams are created.
            LicenseManager.Create("ComponentPro.Netkit");
            Assembly asm = Assembly.GetExecutingAssembly();
            // Order matters: index 0 is the IP range table and index 1 the country table, and
            // every lookup addresses them by these positions.
            this.fileStreams = new Stream[] {
                asm.GetManifestResourceStream("ComponentPro.Net.CInfo.IPMap.dat"),
                asm.GetManifestResourceStream("ComponentPro.Net.CInfo.Countries.dat"),
            };
            // Each reader wraps the stream at the same index and shares its position, so seeking
            // the stream moves the reader.
            this.binaryReaders = new BinaryReader[] { 
                new BinaryReader(this.fileStreams[0]),
                new BinaryReader(this.fileStreams[1])
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPLookup"/> class.
        /// </summary>
        public IPLookup()
        {
            Init();
        }

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, 
        /// or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by the <see cref="IPLookup"/>.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            // Closing the readers also closes their streams. Any lookup after this fails on the
            // closed streams.
            if (dispose)
            {
                lock (this)
                {
                    binaryReaders[0].Close();
                    binaryReaders[1].Close();
                }
            }
        }

        #endregion IDisposable Members

        #region Methods

        /// <summary>
        /// Gets the country by country code from the database.
        /// </summary>
        /// <param name="countryCode">The 2-letter or 3-letter country code.</param>
        /// <returns>Country info.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="countryCode"/> is null.</exception>
        /// <exception cref="ArgumentException">The <paramref name="countryCode"/> is not 2 or 
        /// 3 characters length.</exception>
        /// <exception cref="IPLookupNoCountryInfoException">If <see cref="ThrowIfNotFound"/> is true,
        /// the exception will be thrown if no match found.</exception>
        public IPLookupCountry LookupByCountryCode(string countryCode)
        {
            if (countryCode == null)
            {
                throw new ArgumentNullException();
            }

            // Valid countryCode is 2-letter or 3-letter code.
            int len = countryCode.Length;
            if (len != 2 && len != 3)
            {
                throw new ArgumentException(
                    "countryCode should be 2 or 3 characters length.", "countryCode");
            }

            // Codes in the country table are matched in upper case, so "us" and "US" find the same
            // record.
            countryCode = countryCode.ToUpper();

            // With the default ANSI marshalling the record is 3+4+45+4+38+20+22 = 136 bytes, and
            // the country file is read in steps of that size.
            int countryInfoSize = Marshal.SizeOf(typeof(IPLookupCountry));
            byte[] buf = new byte[countryInfoSize];
            IntPtr unmgBuffer = IntPtr.Zero;

            // Both streams are shared by every call, so each lookup must seek and read under this
            // lock, or another thread could move the position mid-record.
            lock (this)
            {
                try
                {
                    // The scan always restarts at record 0, whatever an earlier lookup left
                    // behind.
                    fileStreams[1].Seek(0, SeekOrigin.Begin);
                    unmgBuffer = Marshal.AllocHGlobal(countryInfoSize);

                    // first country info is used for not found.
                    binaryReaders[1].Read(buf, 0, countryInfoSize);
                    Marshal.Copy(buf, 0, unmgBuffer, countryInfoSize);
                    IPLookupCountry notFoundCountry = (IPLookupCountry)
                        Marshal.PtrToStructure(unmgBuffer, typeof(IPLookupCountry));

                    // Linear scan: the first record whose trimmed code matches wins, and a later
                    // duplicate is never reached.
                    while (fileStreams[1].Position < fileStreams[1].Length)
                    {
                        binaryReaders[1].Read(buf, 0, countryInfoSize);
                        Marshal.Copy(buf, 0, unmgBuffer, countryInfoSize);

                        IPLookupCountry cInfo = (IPLookupCountry)
                            Marshal.PtrToStructure(unmgBuffer, typeof(IPLookupCountry));

                        if (len == 2 && cInfo.CountryCode == countryCode)
                        {
                            return cInfo;
                        }

                        if (len == 3 && cInfo.CountryCode3 == countryCode)
                        {
                            return cInfo;
                        }
                    }

                    // Only after the whole table is read without a match is the not-found rule
                    // applied.
                    if (this.throwIfNotFound)
                    {
                        throw new IPLookupNoCountryInfoException(
                            "No information for the specified country code '" + countryCode + "'.");
                    }
                    else
                    {
                        return notFoundCountry;
                    }
                }
                finally
                {
                    if (unmgBuffer != IntPtr.Zero)
                        Marshal.FreeHGlobal(unmgBuffer);
                }
            }
        }

        /// <summary>
        /// Gets the country information for specified host address.
        /// </summary>
        /// <param name="address">The IP address.</param>
        /// <returns>Country info.</returns>
        /// <exception cref="IPLookupNoCountryInfoException">If <see cref="ThrowIfNotFound"/> is true,
        /// the exception will be thrown if no match found.</exception>
        public IPLookupCountry LookupByHostAddress(long address)
        {
            // Index 0 means "no range matched" and also points at the not-found record of the
            // country file.
            ushort countryIndex = 0;

            lock (this)
            {
                fileStreams[0].Seek(0, SeekOrigin.Begin);

                // Each range record is 10 bytes: a 2-byte country index, then start and end
                // addresses, read little-endian. The first range that contains the address wins.
                while (fileStreams[0].Position < fileStreams[0].Length)
                {
                    ushort ci = this.binaryReaders[0].ReadUInt16();
                    uint startAddress = this.binaryReaders[0].ReadUInt32();
                    uint endAddress = this.binaryReaders[0].ReadUInt32();

                    // Both bounds are inclusive. A value outside the unsigned 32-bit range never
                    // matches and ends as index 0.
                    if (address >= startAddress && address <= endAddress)
                    {
                        countryIndex = ci;
                        break;
                    }
                }

                // A range whose own index is 0 is treated the same as no match.
                if (this.throwIfNotFound && countryIndex == 0)
                {
                    throw new IPLookupNoCountryInfoException(
                        "No information for the specified address.");
                }
                else
                {
                    IntPtr unmgBuffer = IntPtr.Zero;

                    try
                    {
                        int countryInfoSize = Marshal.SizeOf(typeof(IPLookupCountry));
                        // The index selects a fixed-size record. For index 5 and 136-byte records
                        // the seek goes to byte 680.
                        this.fileStreams[1].Seek(countryInfoSize * countryIndex, SeekOrigin.Begin);


                        // ReadBytes may return fewer bytes at the end of the file, and
                        // Marshal.Copy then throws instead of filling the record.
                        byte[] buf = this.binaryReaders[1].ReadBytes(countryInfoSize);
                        unmgBuffer = Marshal.AllocHGlobal(countryInfoSize);
                        Marshal.Copy(buf, 0, unmgBuffer, countryInfoSize);

                        return (IPLookupCountry)
                            Marshal.PtrToStructure(unmgBuffer, typeof(IPLookupCountry));
                    }
                    finally
                    {
                        if (unmgBuffer != IntPtr.Zero)
                            Marshal.FreeHGlobal(unmgBuffer);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the country information for specified host address.
        /// </summary>
        /// <param name="address">The IP address.</param>
        /// <returns>Country info.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> is null.</exception>
        /// <exception cref="ArgumentException">The specified address is a IPv6 address, or the
        /// address length isn't 4.</exception>
        /// <exception cref="IPLookupNoCountryInfoException">If <see cref="ThrowIfNotFound"/> is true,
        /// the exception will be thrown if no match found.</exception>
        public IPLookupCountry LookupByHostAddress(IPAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException();
            }

            // Only IPv4 gives 4 bytes. An IPv6 address gives 16 and is rejected here.
            byte[] byteAddress = address.GetAddressBytes();
            if (byteAddress.Length != 4)
            {
                throw new ArgumentException();
            }

            long longAddress = byteAddress[0] * 16777216L
                + byteAddress[1] * 65536L
                + byteAddress[2] * 256
                + byteAddress[3];

            return this.LookupByHostAddress(longAddress);
        }

        /// <summary>
        /// Gets the country information for specified host address.
        /// </summary>
        /// <param name="address">The IP address or host name.</param>
        /// <returns>Country info.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> is null.</exception>
        /// <exception cref="ArgumentException">The specified address is a IPv6 address, or the
        /// address length isn't 4.</exception>
        /// <exception cref="IPLookupNoCountryInfoException">If <see cref="ThrowIfNotFound"/> is true,
        /// the exception will be thrown if no match found.</exception>
        public IPLookupCountry LookupByHostAddress(string address)
        {
            if (address == null)
            {
                throw new ArgumentNullException();
            }

            // Text that parses as an IP literal is looked up directly. Anything else is treated as
            // a host name.
            try
            {
                IPAddress ipAddress = IPAddress.Parse(address);
                return this.LookupByHostAddress(ipAddress);
            }
            catch (FormatException)
            {
                // This is a blocking DNS query, and its exceptions reach the caller. The first
                // IPv4 address is used; with none, no range matches, so the unknown country is used.
                IPHostEntry entry = Dns.GetHostEntry(address);
                foreach (IPAddress ip in entry.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return this.LookupByHostAddress(ip);
                    }
                }
                return this.LookupByHostAddress(-1L);
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Represents the exception that is thrown when no country information was found.
    /// </summary>
    public class IPLookupNoCountryInfoException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IPLookupNoCountryInfoException"/>
        /// class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        internal IPLookupNoCountryInfoException(string message)
            : base(message)
        {
        }
    }
    
    /// <summary>
    /// Represents the country or language. This structure can be used to retrieve 
    /// the information of the country or language.
    /// </summary>
    public struct IPLookupCountry
    {
        /// <summary>
        /// ISO country code, two uppercase letters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        private readonly string countryCode;

        /// <summary>
        /// Three letter country code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        private readonly string countryCode3;

        /// <summary>
        /// A capitalized string of the common English name of the country in.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 45)]
        private readonly string countryName;

        /// <summary>
        /// The ISO Currency code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        private readonly string currencyCode;

        /// <summary>
        /// The name of currency.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 38)]
        private readonly string currencyName;
        
        /// <summary>
        /// City and region have no property docs. They are fixed-width fields like the others and
        /// follow region in the record layout order.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        private readonly string city;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)]
        private readonly string region;


        /// <summary>
        /// Characters used to pad data.
        /// </summary>
        private static readonly char[] paddings = new char[] { '\t', '"', ' ' };

        /// <summary>
        /// Gets the ISO country code, two uppercase letters.
        /// </summary>
        public string CountryCode
        {
            // Stored values are padded with tabs, quotes and spaces; every getter strips these so
            // comparisons see the bare code.
            get { return this.countryCode.Trim(paddings); }
        }

        /// <summary>
        /// Gets the three letter country code.
        /// </summary>
        public string CountryCode3
        {
            get { return this.countryCode3.Trim(paddings); }
        }

        /// <summary>
        /// Gets the capitalized string of the common English name of the country in.
        /// </summary>
        public string CountryName
        {
            get { return this.countryName.Trim(paddings); }
        }

        /// <summary>
        /// Gets the ISO Currency code.
        /// </summary>
        public string CurrencyCode
        {
            get { return this.currencyCode.Trim(paddings); }
        }

        /// <summary>
        /// Gets the name of currency.
        /// </summary>
        public string CurrencyName
        {
            get { return this.currencyName.Trim(paddings); }
        }

        public string City
        {
            get { return this.city.Trim(paddings); }
        }

        public string Region
        {
            get { return this.region.Trim(paddings); }
        }

        /// <summary>
        /// Compares the raw field, not the trimmed one, so only a stored value of exactly "--"
        /// counts as not found.
        /// </summary>
        public bool IsFound
        {
            get { return this.countryCode != "--"; }
        }

        public System.IO.Stream GetFlagImage()
        {
            return GetFlagImage(true);
        }

        public System.IO.Stream GetFlagImage(bool useEmptyImageIfNotFound)
        {
			// The not-found record maps to an empty code, which names no flag resource and so
			// falls through to the fallback image.
			string flagCode = this.countryCode != "--" ?
				this.countryCode.ToLower() : "";
			
            Assembly asm = Assembly.GetExecutingAssembly();
            Stream imageStream = asm.GetManifestResourceStream(
                "ComponentPro.Net.CInfo.Flag_" + flagCode + ".png");

            // Returns null when no flag matches and the fallback is not requested. The caller owns
            // and must dispose the returned stream.
            if (imageStream == null && useEmptyImageIfNotFound)
            {
                imageStream = asm.GetManifestResourceStream("ComponentPro.Net.CInfo.Flag___.png");
            }

            return imageStream;
        }
    }
}
