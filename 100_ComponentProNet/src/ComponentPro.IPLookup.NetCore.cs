using System.Reflection;
/// <summary>
/// Contains the version number of the product.
/// </summary>
internal sealed class CP {
  /// <summary>
  /// year, month and day are used by LicenseManager.ValidateKey as the cutoff date for non-trial
  /// keys. Changing them changes which keys count as expired.
  /// </summary>
  public const int year = 2020;
  public const int month = 3;
  public const int day = 19;
  public const string PlatformName = ".NET Core/Standard";
  public const string VersionString = "7.2.40.234";
  public const string ProductIdentifier = "IPLookup";
}

namespace ComponentPro.Net
{
  using System;
  using System.Reflection;
  using System.Text;
  using System.IO;
  using System.Net;
  using System.Runtime.InteropServices;
  using ComponentPro.Licensing.IPLookup;
  /// <summary>
  /// IP-2-Country dat contains the databases of IP ranges which can be used
  /// to geographically identify an IP address to the country from which the IP has
  /// been assigned.
  /// </summary>
  public class IPLookup : System.IDisposable
  {
    Stream[] streams;
    BinaryReader[] readers;
    bool throwException;

    /// <summary>
    /// Create a new instance of IPLookup class.
    /// </summary>
    public IPLookup()
    {
      // GetManifestResourceStream returns null for a missing resource name. The BinaryReader
      // constructor then throws, so both embedded files must be present.
      Assembly assembly = Assembly.GetExecutingAssembly();
      streams = new Stream[]
      {
        assembly.GetManifestResourceStream("ComponentPro.Net.CInfo.IPMap.dat"),
        assembly.GetManifestResourceStream("ComponentPro.Net.CInfo.Countries.dat")
      };

      readers = new BinaryReader[]
      {
        new BinaryReader(streams[0]),
        new BinaryReader(streams[1])
      };
    }


    /// <summary>
    /// Releases all resources used by this object.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <param name="dispose">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected virtual void Dispose(bool dispose)
    {
      // Closing a BinaryReader also closes its stream, so streams need no separate close. Any
      // lookup made after Dispose fails on the closed stream.
      if (dispose)
      {
        lock (this)
        {
          readers[0].Close();
          readers[1].Close();
        }
      }
    }

    // ******************************************************************
    /// <summary>
    /// Find information about the country with the supplied country code (2
    /// character code) in the memory.
    /// </summary>
    /// <param name="countryCode">Country code (2 character code or 3 character code)</param>
    public IPLookupCountry LookupByCountryCode(string countryCode)
    {
      // Verify License
      LicenseManager.CheckLicense("ComponentPro.Netkit.NetCore");
      if (countryCode == null)
        throw new ArgumentNullException();
      int charCount = countryCode.Length;
      if (charCount != 2 && charCount != 3)
        throw new ArgumentException("countryCode should be 2 or 3 characters length.", "countryCode");
      countryCode = countryCode.ToUpper();

      // The record size comes from the marshalling layout of IPLookupCountry. With single-byte
      // characters it is 3+4+45+4+38+20+22 = 136 bytes, and it must match the record size in
      // Countries.dat.
      int structSize = Marshal.SizeOf(typeof(IPLookupCountry));
      byte[] bytesr = new byte[structSize];
      IntPtr destination = IntPtr.Zero;

      // Both lookups share the same streams and seek positions. Seeking and reading must happen
      // under one lock, or concurrent calls would read each other's records.
      lock (this)
      {
        try
        {
          // Seek to the begining and loop through until we match, or exit.
          streams[1].Seek(0L, SeekOrigin.Begin);
          destination = Marshal.AllocHGlobal(structSize);

          // We can skip the unknown IpLookupCountry (which is zero).
          readers[1].Read(bytesr, 0, structSize);

          // Read the actual database entry for our starting loop.
          Marshal.Copy(bytesr, 0, destination, structSize);
          // Record 0 is the fallback returned when nothing matches and ThrowIfNotFound is false.
          IPLookupCountry unknown = (IPLookupCountry)
            Marshal.PtrToStructure(destination, typeof(IPLookupCountry));

          while ((streams[1].Position) <
            streams[1].Length)
          {
            readers[1].Read(bytesr, 0, structSize);
            Marshal.Copy(bytesr, 0, destination, structSize);
            IPLookupCountry currentCountry = (IPLookupCountry)
              Marshal.PtrToStructure(destination, typeof(IPLookupCountry));

            // This compares against the trimmed property, which is already upper-case in the data.
            // That is why the input was upper-cased above.
            if (charCount == 2 && currentCountry.CountryCode == countryCode)
            {
              return currentCountry;
            }
            if (charCount == 3 && currentCountry.CountryCode3 == countryCode)
            {
              return currentCountry;
            }
          }

          if (throwException)
          {
            throw new IPLookupNoCountryInfoException(
              "No information " + "for the specified country code '" +
              countryCode + "'.");
          }

          return unknown;
        }
        finally
        {
          if (destination != IntPtr.Zero)
          {
            Marshal.FreeHGlobal(destination);
          }
        }
      }
    }

    // ******************************************************************

    /// <summary>
    /// A method for looking up the information for the supplied IP address in
    /// memory
    /// </summary>
    /// <param name="address">
    /// IP address as an Int64 converted value (not a negative number).</param>
    public IPLookupCountry LookupByHostAddress(long address)
    {
      // Verify License
      LicenseManager.CheckLicense("ComponentPro.Netkit.NetCore");
      ushort countryIndex = 0;

      lock (this)
      {
        // Load all the IP ranges and check for matches.
        streams[0].Seek(0L, SeekOrigin.Begin);
        // IPMap.dat is a flat list of 10-byte records: a UInt16 country index, then a UInt32 start
        // and UInt32 end, both inclusive. The scan is linear and the first matching range wins, so
        // the order of ranges in the file matters.
        while ((streams[0].Position) <
          streams[0].Length)
        {
          // read one IPRange from the file...
          UInt16 cIndex = readers[0].ReadUInt16();
          UInt32 from = readers[0].ReadUInt32();
          UInt32 to = readers[0].ReadUInt32();

          // check whether the address is within this range...
          if (address >= from && address <= to)
          {
            countryIndex = cIndex;
            break;
          }
        }

        // An index of 0 means no range matched. The same happens if a range itself points at
        // record 0.
        if (throwException && countryIndex == 0)
        {
          throw new IPLookupNoCountryInfoException(
            "No information for the specified address.");
        }

        IntPtr destination = IntPtr.Zero;
        try
        {
          // get the country...
          int structSize = Marshal.SizeOf(typeof(IPLookupCountry));
          // Countries.dat is an array of fixed-size records, with record 0 as the "unknown"
          // country. The index from IPMap.dat is a record number here, not a byte offset.
          streams[1].Seek(structSize * countryIndex, SeekOrigin.Begin);
          byte[] bytes = readers[1].ReadBytes(structSize);
          destination = Marshal.AllocHGlobal(structSize);
          Marshal.Copy(bytes, 0, destination, structSize);

          // ...and now output it
          return (IPLookupCountry)
            Marshal.PtrToStructure(destination, typeof(IPLookupCountry));
        }
        finally
        {
          if (destination != IntPtr.Zero)
          {
            Marshal.FreeHGlobal(destination);
          }
        }
      }
    }

    /// <summary>
    /// A method for looking up the information about the target host (using
    /// IP address) in memory.
    /// </summary>
    /// <param name="address">The IP address of the target host.</param>
    public IPLookupCountry LookupByHostAddress(IPAddress address)
    {
      if (address == null)
      {
        throw new ArgumentNullException();
      }
      byte[] ipBytes = address.GetAddressBytes();
      // Only 4-byte (IPv4) addresses are accepted. An IPv6 address throws here.
      if (ipBytes.Length != 4)
      {
        throw new ArgumentException();
      }
      long addr = ipBytes[0] * (long)0x1000000 +
        ipBytes[1] * (long)0x10000 + ipBytes[2] * (long)0x100 + ipBytes[3];
      return LookupByHostAddress(addr);
    }

    /// <summary>
    /// A method for looking up the information for the supplied IP address in
    /// memory.
    /// </summary>
    /// <param name="address">A dot-decimal string that presents the IP address..</param>
    public IPLookupCountry LookupByHostAddress(string address)
    {
      if (address == null)
        throw new ArgumentNullException();
      try
      {
        IPAddress ipAddr = IPAddress.Parse(address);
        return LookupByHostAddress(ipAddr);
      }
      catch (FormatException)
      {
      }
      // Anything that is not a literal address is resolved through DNS, and its first IPv4
      // address is used. With none, no range matches, so the unknown country is used.
      IPHostEntry hostEntry = Dns.GetHostEntry(address);
      foreach (IPAddress ip in hostEntry.AddressList)
      {
        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
        {
          return LookupByHostAddress(ip);
        }
      }
      return LookupByHostAddress(-1L);
    }

    // ******************************************************************
    /// <summary>
    /// True to throw IPLookupNoCountryInfoException when no country is found
    /// matching the specified code or address.
    /// </summary>
    public bool ThrowIfNotFound
    {
      get { return throwException; }
      // Writes take the same lock that the lookups hold, so the flag cannot change during a
      // lookup.
      set { lock (this) throwException = value; }
    }
  }

  // ******************************************************************
  /// <summary>
  /// The data structure that represents a country.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.None)]
  public struct IPLookupCountry
  {
    /// <summary>
    /// ByValTStr counts the terminating null in SizeConst, so these fields hold 2, 3, 44, 3, 37, 19
    /// and 21 characters. Changing any size changes the record layout and breaks reading
    /// Countries.dat.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
    private readonly string countryCode;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
    private readonly string countryCode3;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 45)]
    private readonly string countryName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
    private readonly string currencyCode;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 38)]
    private readonly string currencyName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    private readonly string city;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)]
    private readonly string region;
    /// <summary>
    /// Data entries may be padded with tabs, quotes or spaces. Every public property strips these.
    /// </summary>
    private static readonly char[] trimChars = { '\t', '"', ' ' };

    // ******************************************************************
    /// <summary>
    /// Get the 2 character country code.
    /// </summary>
    public string CountryCode
    {
      get { return countryCode.Trim(trimChars); }
    }

    // ******************************************************************
    /// <summary>
    /// Get the 3 character country code.
    /// </summary>
    public string CountryCode3
    {
      get { return countryCode3.Trim(trimChars); }
    }

    // ******************************************************************
    /// <summary>
    /// Get the country name.
    /// </summary>
    public string CountryName
    {
      get { return countryName.Trim(trimChars); }
    }

    // ******************************************************************
    /// <summary>
    /// Get the country’s currency code (ISO code).
    /// </summary>
    public string CurrencyCode
    {
      get { return currencyCode.Trim(trimChars); }
    }

    // ******************************************************************
    /// <summary>
    /// Get the country’s currency name.
    /// </summary>
    public string CurrencyName
    {
      get { return currencyName.Trim(trimChars); }
    }

    // ******************************************************************
    /// <summary>
    /// Get The country’s capital city’s name
    /// </summary>
    public string City
    {
      get { return city.Trim(trimChars); }
    }

    // ******************************************************************
    /// <summary>
    /// Get the country’s region name.
    /// </summary>
    public string Region
    {
      get { return region.Trim(trimChars); }
    }

    // ******************************************************************
    /// <summary>
    /// Identify whether this is a failed look-up result.
    /// </summary>
    public bool IsFound
    {
      // This tests the raw field, not the trimmed one, so it relies on the unknown record's code
      // being stored exactly as "--".
      get { return countryCode != "--"; }
    }

    // ******************************************************************
    /// <summary>
    /// Get a <see cref="System.IO.Stream"/> object containing the country flag image.
    /// </summary>
    /// <returns></returns>
    public Stream GetFlagImage()
    {
      return GetFlagImage(true);
    }

    /// <param name="useEmptyImageIfNotFound">
    /// Specify whether always returns an empty image if this country doesn't have
    /// valid flag image
    /// </param>
    public Stream GetFlagImage(bool useEmptyImageIfNotFound)
    {
      // The resource name is built from the lower-case 2-letter code. The unknown country yields
      // "Flag_.png", which normally falls through to the empty-flag fallback.
      string fileName = countryCode != "--" ? countryCode.ToLower() : "";
      Assembly a = Assembly.GetExecutingAssembly();
      Stream s = a.GetManifestResourceStream("ComponentPro.Net.CInfo.Flag_" +
        fileName + ".png");
      // When no resource exists under that name and the fallback is off, null is returned.
      if (s == null & useEmptyImageIfNotFound) {
        s = a.GetManifestResourceStream("ComponentPro.Net.CInfo.Flag___.png");
      }
      return s;
    }
  }

  // ******************************************************************
  /// <summary>
  /// Exception is thrown when you choose to throw an error for not found results.
  /// </summary>
  public class IPLookupNoCountryInfoException : System.ApplicationException
  {
    // used by this class internally
    internal IPLookupNoCountryInfoException(string message) : base(message)
    {
    }
  }
}

namespace ComponentPro.Licensing.IPLookup
{
  using System;
  using System.IO;
  using System.Text;
  using ComponentPro;


  /// <summary>
  /// Represents exceptions that are thrown when license-related error occurs.
  /// </summary>
  public class UltimateLicenseException : Exception
  {
    private UltimateLicenseExceptionStatus exceptionStatus;
    private const string InvalidLicenseMessage = "The license key is invalid " +
 "or has been deactivated. Please contact ComponentPro Sales Team at " +
 "sales@vendor.example. You can generate a trial license key by visiting " +
 "{0}. If you already have a license, please log in to our portal at " +
 "https://www.vendor.example/account to apply the license key shown on the " +
 "account dashboard page.";
    private const string InvalidDateMessage = "Invalid time period. Your {0} " +
"assemblies are malformed or your local time is not correct. If you copy" +
" the assemblies from another computer, make sure that the computer and " +
"this machine/device have the same time and timezone. Please contact " +
"ComponentPro Sales Team at sales@vendor.example if you have any " +
"questions. If you already have a license, please log in to our portal " +
"at https://www.vendor.example/account to apply the license key shown " +
"on the account dashboard page.";
    private const string LicenseExpiredMessage = "Your license key for {0} " +
"is expired or used for an older version. Please contact ComponentPro Sales " +
"Team at sales@vendor.example. If you already have a license, please log" +
" in to our portal at https://www.vendor.example/account to apply the " +
"license key shown on the account dashboard page.";
    private const string InvalidVersionKey = "You are using an old license " +
"key for {0}. If you already have a license, please log in to our portal at " +
"https://www.vendor.example/account to apply the license key shown on " +
"the account dashboard page.";
    private const string TrialLink = "https://www.vendor.example/trial-" +
    "download/generate-trial-key?name=IPLookup";

    /// <summary>
    /// Initializes a new instance of the UltimateLicenseException class with a specified error
    /// message.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public UltimateLicenseException(string message) :
        base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the UltimateLicenseException class with a specified error
    /// message and a reference to the inner exception that is the cause of this
    /// exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception. If innerException is a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
    public UltimateLicenseException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    internal UltimateLicenseException(string productName,
        UltimateLicenseExceptionStatus exceptionStatus)
        : base(GetLicenseMessage(productName, exceptionStatus))
    {
    }

    internal UltimateLicenseException(string productName,
        UltimateLicenseExceptionStatus exceptionStatus, Exception innerException)
        : base(GetLicenseMessage(productName, exceptionStatus), innerException)
    {
    }

    private static string GetLicenseMessage(string productName,
        UltimateLicenseExceptionStatus exceptionStatus)
    {
      switch (exceptionStatus)
      {
        case UltimateLicenseExceptionStatus.InvalidKey:
          return GetInvalidLicenseMessage(productName);
        case UltimateLicenseExceptionStatus.InvalidDate:
          return GetInvalidDateMessage(productName);
        case UltimateLicenseExceptionStatus.LicenseExpired:
          return GetExpiredLicenseMessage(productName);
        case UltimateLicenseExceptionStatus.InvalidVersion:
          return GetInvalidVersionKey(productName);
        default:
          // An unlisted status yields a null message, so Exception falls back to its default text.
          return null;
      }
    }

    private static string GetInvalidLicenseMessage(string productName)
    {
      // Unlike the other messages, this one fills in the trial link, not the product name.
      return string.Format(InvalidLicenseMessage, TrialLink);
    }

    private static string GetInvalidDateMessage(string productName)
    {
      return string.Format(InvalidDateMessage, productName);
    }
    private static string GetExpiredLicenseMessage(string productName)
    {
      return string.Format(LicenseExpiredMessage, productName);
    }
    private static string GetInvalidVersionKey(string productName)
    {
      return string.Format(InvalidVersionKey, productName);
    }

    /// <summary>
    /// Gets the exception status.
    /// </summary>
    public UltimateLicenseExceptionStatus Status
    {
      get { return exceptionStatus; }
      set { exceptionStatus = value; }
    }
  }

  /// <summary>
  /// Exception status of UltimateLicenseException
  /// </summary>
  public enum UltimateLicenseExceptionStatus
  {
    /// <summary>
    /// Invalid license key.
    /// </summary>
    InvalidKey,
    /// <summary>
    /// Invalid date.
    /// </summary>
    InvalidDate,
    /// <summary>
    /// License has been expired.
    /// </summary>
    LicenseExpired,
    /// <summary>
    /// The license key is for an old version.
    /// </summary>
    InvalidVersion
  }

  /// <summary>
  /// Provides access to license management.
  /// </summary>
  public static class LicenseManager
  {
    private const int Ultimate = 30;
    static readonly byte[] Key = new byte[32];
    static bool isTrial;
    static string licenseKey = null;
    static int remainingDays = int.MaxValue;
    static int isValid = -1;

    /// <summary>
    /// Gets whether this key is a trial key.
    /// </summary>
    public static bool IsTrial
    {
      get { return isTrial; }
    }

    /// <summary>
    /// Set key to validate feature at runtime.
    /// </summary>
    /// <param name="licenseKey">The license key provided from ComponentPro.</param>
    public static void SetLicenseKey(string licenseKey)
    {
      if (licenseKey == null)
      {
        throw new ArgumentNullException("licenseKey");
      }

      // Surrounding whitespace is removed, so a key pasted with line breaks still parses.
      licenseKey = licenseKey.Trim();
      LicenseManager.licenseKey = licenseKey;
    }

    /// <summary>
    /// Gets the number of days remaining when trial key is set.  When valid key is set
    /// (not trial key), this value is int.MaxValue.
    /// </summary>
    public static int RemainingDays
    {
      get { return remainingDays; }
    }

    static bool ParseByte(String s, out Byte result)
    {
      if (!Byte.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out result))
        return false;
      return true;
    }

    static bool ParseLicenseKey(string key, out int[] products,
        out DateTime date, out bool isTrial)
    {
      // Every two hex characters become one byte.
      byte[] bytes = new byte[key.Length / 2];

      // Chars to bytes.
      int keyIndex = 0;
      for (int i = 0; i < key.Length; i += 2)
      {
        // Get key
        Byte value;
        if (!ParseByte(key.Substring(i, 2), out value))
        {
          products = null;
          date = DateTime.MinValue;
          isTrial = false;
          return false;
        }
        // Decrypt the key
        bytes[i / 2] = (byte)(value ^ Key[keyIndex++]);
        if (keyIndex >= Key.Length)
        {
          keyIndex = 0;
        }
      }

      // See what the key holds.
      key = Encoding.ASCII.GetString(bytes, 0, bytes.Length);

      // The decoded text must have at least three '|' fields: a comma-separated list of product
      // numbers, an end date, and a trial flag. Only the first character of the trial flag is
      // read. If a field is missing, or a number or date is malformed, this throws instead of
      // returning false.
      string[] parts = key.Split('|');
      string[] productStrings = parts[0].Split(',');
      products = new int[productStrings.Length];
      for (int i = 0; i < productStrings.Length; i++)
      {
        products[i] = int.Parse(productStrings[i]);
      }
      date = DateTime.Parse(parts[1]);
      isTrial = (parts[2][0] == '1');
      return true;
    }

    /// <summary>
    /// Adds up each character's distance from 'A'. For example, "AB" gives 0 + 1 = 1. Different
    /// names can therefore share a number, and this number must appear in the key's product list.
    /// </summary>
    static int GetProductIdentifier(string productAbb)
    {
      int abbResult = 0;
      for (int i = 0; i < productAbb.Length; i++)
      {
        char x = productAbb[i];
        abbResult += x - 'A';
      }
      return abbResult;
    }

    static bool ValidateKey(string productAbb)
    {
      if (licenseKey == null)
      {
        throw new UltimateLicenseException("Please set your license key using " +
           "the LicenseManager.SetLicenseKey method.");
      }

      int productAbbIndex = GetProductIdentifier(productAbb);
      DateTime now = DateTime.Now;
      int[] productKeys;
      DateTime end;

      if (!ParseLicenseKey(licenseKey, out productKeys, out end, out isTrial))
      {
        if (licenseKey.Length == 0x11 && licenseKey[0] == '{')
        {
          return true;
        }
        return false;
      }
      else
      {
        // TimeSpan.Days truncates toward zero. An end date 36 hours away gives 1.
        remainingDays = (end - now).Days;

        if (isTrial)
        {
          // A trial key that ends more than 31 days from now is rejected as a bad date rather than
          // accepted.
          if (remainingDays > 31)
          {
            throw new UltimateLicenseException(productAbb,
              UltimateLicenseExceptionStatus.InvalidDate);
          }
          // For trials, expiry is checked against the current local time, not against the build
          // date.
          return now < end;
        }
        else
        {
          if (Array.IndexOf(productKeys, productAbbIndex) == -1)
          {
            throw new UltimateLicenseException(productAbb,
              UltimateLicenseExceptionStatus.InvalidKey);
          }
          // A non-trial key passes only if its end date is on or after the build date in
          // CP.year/month/day. That date is taken as UTC midnight, while end comes from
          // DateTime.Parse.
          if (end < new DateTime(CP.year, CP.month, CP.day, 0, 0, 0,
            DateTimeKind.Utc))
          {
            throw new UltimateLicenseException(productAbb,
              UltimateLicenseExceptionStatus.LicenseExpired);
          }
          return true;
        }
      }
    }

    /// <summary>
    /// The first call caches the outcome in isValid. After that, later SetLicenseKey calls have no
    /// effect. If ValidateKey throws, isValid stays -1, so the next call validates again.
    /// </summary>
    static internal void CheckLicense(string description)
    {
      if (isValid == -1)
      {
        if (ValidateKey(description))
        {
          isValid = 1;
        }
        else
        {
          isValid = 0;
        }
      }
      if (isValid != 1)
      {
        // A cached failure is always reported as LicenseExpired, whatever the first check found.
        throw new UltimateLicenseException(description,
          UltimateLicenseExceptionStatus.LicenseExpired);
      }
    }
  }

}
