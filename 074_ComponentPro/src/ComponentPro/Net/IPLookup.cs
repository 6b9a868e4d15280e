using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;

using ComponentPro.Licensing.IPLookup;

namespace ComponentPro.Net
{
	/// <summary>
	/// The component for locating a geographic location by an IP address.
	/// </summary>
	/// <threadsafety instance="true" static="true"/>
	public class IPLookup : IDisposable
	{
		#region Public Implementation
		
		/// <summary>
		/// Initializes a new instance of the <see cref="IPLookup"/> class.
		/// </summary>
		public IPLookup()
		{
			__Initialize();
		}

		/// <summary>
		/// Performs tasks associated with freeing, releasing, or resetting managed
		/// resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Performs tasks associated with freeing, releasing, or resetting managed
		/// resources.
		/// </summary>
		/// <param name="dispose">true to release both managed and unmanaged
		/// resources; false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool dispose)
		{
			if(dispose)
			{
				lock(this)
				{
					_ooBinaries[0].Close();
					_ooBinaries[1].Close();
				}
			}
		}
		
		/// <summary>
		/// Looks the country info up by the country code.
		/// </summary>
		/// <param name="countryCode">A country code. If the argument refer to a known country, 
		/// the return value is a <see cref="IPLookupCountry"/> object describing the country identified by the specified country code;
		/// and if the country code is unknown, the return value is a default object that refer to the unknown country.</param>
		/// <returns>A <see cref="IPLookupCountry"/> object.</returns>
		public IPLookupCountry LookupByCountryCode(string countryCode)
		{
			if (countryCode == null)
			{
				throw new ArgumentNullException();
			}

			int length = countryCode.Length;
			if (length != 2 && length != 3)
			{
				throw new ArgumentException("countryCode should be 2 or 3 characters length.", "countryCode");
			}

			countryCode = countryCode.ToUpper();

			int size = Marshal.SizeOf(typeof(IPLookupCountry));
			byte[] array = new byte[size];
			IntPtr ptr = IntPtr.Zero;

			lock(this)
			{
				try
				{
					// Move to the first country - unknown.
					_ooStreams[__Countries].Seek(0, SeekOrigin.Begin);

					// Read unknown country info.
					ptr = Marshal.AllocHGlobal(size);

					_ooBinaries[__Countries].Read(array, 0, size);
					
					Marshal.Copy(array, 0, ptr, size);
					IPLookupCountry unknown = (IPLookupCountry)Marshal.PtrToStructure(ptr, typeof(IPLookupCountry));

					while (_ooStreams[__Countries].Position < _ooStreams[__Countries].Length)
					{
						_ooBinaries[__Countries].Read(array, 0, size);

						Marshal.Copy(array, 0, ptr, size);
						IPLookupCountry current = (IPLookupCountry)Marshal.PtrToStructure(ptr, typeof(IPLookupCountry));

						if (length == 2 && current.CountryCode == countryCode)
						{
							return current;
						}
						else if (length == 3 && current.CountryCode3 == countryCode)
						{
							return current;
						}
					}

					if (_flThrowException)
					{
						throw new IPLookupNoCountryInfoException("No information for the specified country code '" + countryCode + "'.");
					}

					return unknown;
				}
				finally
				{
					if (ptr != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(ptr);
					}
				}
			}
		}

		/// <summary>
		/// Looks the country info up by the address.
		/// </summary>
		/// <param name="address">An IPv4 address in the form of an integer.</param>
		/// <returns>A <see cref="IPLookupCountry"/> object.</returns>
		public IPLookupCountry LookupByHostAddress(long address)
		{
			ushort id = 0;

			lock(this)
			{
				_ooStreams[__Addresses].Seek(0, SeekOrigin.Begin);

				while (_ooStreams[__Addresses].Position < _ooStreams[__Addresses].Length)
				{
					ushort code = _ooBinaries[__Addresses].ReadUInt16();
					uint begin = _ooBinaries[__Addresses].ReadUInt32();
					uint end = _ooBinaries[__Addresses].ReadUInt32();

					if (address >= begin && address <= end)
					{
						id = code;
						break;
					}
				}

				if (_flThrowException && id == 0)
				{
					throw new IPLookupNoCountryInfoException("No information for the specified address.");
				}

				IntPtr count = IntPtr.Zero;

				try
				{
					int size = Marshal.SizeOf(typeof(IPLookupCountry));

					_ooStreams[__Countries].Seek(size * id, SeekOrigin.Begin);

					byte[] array = _ooBinaries[__Countries].ReadBytes(size);

					count = Marshal.AllocHGlobal(size);
					Marshal.Copy(array, 0, count, size);
					return (IPLookupCountry)Marshal.PtrToStructure(count, typeof(IPLookupCountry));
				}
				finally
				{
					if (count != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(count);
					}
				}
			}
		}

		/// <summary>
		/// Looks the country info up by the address.
		/// </summary>
		/// <param name="address">An instance of the <see cref="IPAddress"/> class that contains the address information.</param>
		/// <returns>A <see cref="IPLookupCountry"/> object.</returns>
		public IPLookupCountry LookupByHostAddress(IPAddress address)
		{
			if (address == null)
				throw new ArgumentNullException();

			byte[] bytes = address.GetAddressBytes();
			if (bytes.Length != 4)
				throw new ArgumentException();

			long val = bytes[0] * 0x1000000L + bytes[1] * 0x10000 + bytes[2] * 0x100 + bytes[3];
			return LookupByHostAddress(val);
		}

		/// <summary>
		/// Looks the country info up by the address.
		/// </summary>
		/// <param name="address">A string that contains an IPv4 address in dotted-quad notation or Internet host name.</param>
		/// <returns>A <see cref="IPLookupCountry"/> object.</returns>
		public IPLookupCountry LookupByHostAddress(string address)
		{
			if(address == null)
			{
				throw new ArgumentNullException();
			}

			try
			{
				IPAddress ad = IPAddress.Parse(address);
				return LookupByHostAddress(ad);
			}
			catch (FormatException)
			{
				System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry(address);
				foreach (IPAddress ip in entry.AddressList)
				{
					if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
					{
						return LookupByHostAddress(ip);
					}
				}
				// No IPv4 address: no range matches, so the unknown country is used.
				return LookupByHostAddress(-1L);
			}
		}

		/// <summary>
		/// Gets or sets whether to throw an exception if any information is not found 
		/// while lookuping.
		/// </summary>
		/// <value>true indicate to throw an exception if any information is not found 
		/// while lookuping; otherwise, false. Default is false.</value>
		public bool ThrowIfNotFound
		{
			get { return _flThrowException; }
			
			set
			{
				lock(this)
				{
					_flThrowException = value;
				}
			}
		}

		#endregion
		
		#region Internal Implementation
		
		void __Initialize()
		{
			LicenseManager.__HaveLicense("ComponentPro.Netkit");
			Assembly assembly = Assembly.GetExecutingAssembly();
			_ooStreams = new Stream[] {
				assembly.GetManifestResourceStream("ComponentPro.Net.CInfo.IPMap.dat"),
				assembly.GetManifestResourceStream("ComponentPro.Net.CInfo.Countries.dat")
			};
			_ooBinaries = new BinaryReader[]{
				new BinaryReader(_ooStreams[__Addresses]),
				new BinaryReader(_ooStreams[__Countries])
			};
		}
		
		#endregion
		
		#region Internal
		
		private const int __Addresses = 0;
		private const int __Countries = 1;
		
		private Stream[] _ooStreams;
		
		private BinaryReader[] _ooBinaries;
		
		bool _flThrowException;
		
		#endregion
	}
	
	
	/// <summary>
	/// Contains country information.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct IPLookupCountry
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
		private readonly string _ooCountryCode;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
		private readonly string _ooCountryCode3;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 45)]
		private readonly string _ooCountryName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
		private readonly string _ooCurrencyCode;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 38)]
		private readonly string _ooCurrencyName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
		private readonly string _ooCity;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)]
		private readonly string _ooRegion;
		
		private static readonly char[] _olPaddedChars = new char[] {(char) 9, (char) 34, (char) 32};

		/// <summary>
		/// Gets the 2-letter country code for this country (you can use it to get the country's flag image).
		/// Empty if the information is unavailable.
		/// </summary>
		public string CountryCode
		{
			get { return _ooCountryCode.Trim(_olPaddedChars); }
		}

		/// <summary>
		/// Gets the 3-letter country code for this country.
		/// Empty if the information is unavailable.
		/// </summary>
		public string CountryCode3
		{
			get { return _ooCountryCode3.Trim(_olPaddedChars); }
		}

		/// <summary>
		/// Gets the country name.
		/// Empty if the information is unavailable.
		/// </summary>
		public string CountryName
		{
			get { return _ooCountryName.Trim(_olPaddedChars); }
		}

		/// <summary>
		/// Gets the three-letter ISO 4217 currency code.
		/// Empty if the information is unavailable.
		/// </summary>
		public string CurrencyCode
		{
			get { return _ooCurrencyCode.Trim(_olPaddedChars); }
		}

		/// <summary>
		/// Gets the name of the country's currency.
		/// Empty if the information is unavailable.
		/// </summary>
		public string CurrencyName
		{
			get { return _ooCurrencyName.Trim(_olPaddedChars); }
		}

		/// <summary>
		/// Gets the city name.
		/// Empty if the information is unavailable.
		/// </summary>
		public string City
		{
			get { return _ooCity.Trim(_olPaddedChars); }
		}

		/// <summary>
		/// Gets the region name.
		/// Empty if the information is unavailable.
		/// </summary>
		public string Region
		{
			get { return _ooRegion.Trim(_olPaddedChars); }
		}

		/// <summary>
		/// Gets whether the country information was found.
		/// </summary>
		public bool IsFound
		{
			get { return _ooCountryCode != "--"; }
		}

		/// <summary>
		/// Gets the flag image for this country.
		/// </summary>
		/// <returns>A stream of the resource image.</returns>
		public Stream GetFlagImage()
		{
			return this.GetFlagImage(true);
		}

		/// <summary>
		/// Gets the flag image for this country.
		/// </summary>
		/// <param name="useEmptyImageIfNotFound">true to return an empty flag if not found; otherwise, false.</param>
		/// <returns>A stream of the resource image.</returns>
		public Stream GetFlagImage(bool useEmptyImageIfNotFound)
		{
			string countryCode2 = _ooCountryCode != "--" ? _ooCountryCode.ToLower() : "";
			
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream stream = assembly.GetManifestResourceStream("ComponentPro.Net.CInfo.Flag_" + countryCode2 + ".png");
			
			if (stream == null)
			{
				if (useEmptyImageIfNotFound)
				{
					stream = assembly.GetManifestResourceStream("ComponentPro.Net.CInfo.Flag___.png");
				}
			}
			
			return stream;
		}
	};
	

	/// <summary>
	/// The exception that is thrown when there are no country info found.
	/// </summary>
	public class IPLookupNoCountryInfoException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of <see cref="IPLookupNoCountryInfoException"/> class.
		/// </summary>
		internal IPLookupNoCountryInfoException(string message)
			:base(message)
		{
		}
	}
}
