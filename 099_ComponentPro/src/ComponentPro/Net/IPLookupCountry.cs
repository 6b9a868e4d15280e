/*
 * Fixed-layout country record, filled by marshalling raw bytes from the embedded country table.
 * Sequential layout with Pack=1 and fixed-length ByValTStr fields makes Marshal.SizeOf equal to
 * the record size that IPLookup uses to step through and index the table. Field order and
 * SizeConst values must therefore match the data exactly. The public properties trim padding from
 * the stored text, and GetFlagImage maps the 2-letter code to an embedded PNG resource.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents a country. The country code, country name, currency name, flag image, etc can be found in this class.
	/// </summary>
    /// <seealso cref="ComponentPro.Net.IPLookup"/>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct IPLookupCountry
	{
	    /// <summary>
	    /// The SizeConst of a ByValTStr includes the terminating null, so 3 holds a 2-letter code
	    /// and 4 holds a 3-letter code.
	    /// </summary>
	    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=3)]
	    private readonly string m_code;
	    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=4)]
	    private readonly string m_code3;
	    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=45)]
	    private readonly string m_name;
	    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=4)]
	    private readonly string m_currencyCode;
	    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=38)]
	    private readonly string m_currencyName;
	    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=20)]
	    private readonly string m_city;
	    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=22)]
	    private readonly string m_region;

	    /// <summary>
	    /// Tabs, quotes and spaces are stripped from both ends, so "\"US\" " is read as "US".
	    /// </summary>
	    private static readonly char[] trimChars = new char[] { '\t', '"', ' ' };

		/// <summary>
		/// Gets the 2-Letter country code.
		/// </summary>
	    public string CountryCode { get { return m_code.Trim(trimChars); } }

		/// <summary>
		/// Gets the 3-Letter country code.
		/// </summary>
	    public string CountryCode3 { get { return m_code3.Trim(trimChars); } }

		/// <summary>
		/// Gets the country name.
		/// </summary>
	    public string CountryName { get { return m_name.Trim(trimChars); } }

		/// <summary>
		/// Gets the ISO 4217 currency code.
		/// </summary>
	    public string CurrencyCode { get { return m_currencyCode.Trim(trimChars); } }

		/// <summary>
		/// Gets the currency name.
		/// </summary>
	    public string CurrencyName { get { return m_currencyName.Trim(trimChars); } }

		/// <summary>
		/// Gets the city name.
		/// </summary>
	    public string City { get { return m_city.Trim(trimChars); } }

		/// <summary>
		/// Gets the region name.
		/// </summary>
	    public string Region { get { return m_region.Trim(trimChars); } }

		/// <summary>
		/// Gets a value indicates if the country information is found.
		/// </summary>
	    public bool IsFound { get { return this.m_code != "--"; } }

        /// <summary>
        /// Gets the flag image of this country. You need to specify a bitmap decoder or PngBitmapEncoder to read a PNG image. This method requires .NET 3.0 or above.
        /// </summary>
        /// <returns>a <see cref="System.IO.Stream"/> object which contains the PNG flag image of this country.</returns>
        /// <example>The following sample code creates an <see cref="System.Windows.Media.Imaging.PngBitmapDecoder"/> from the returned stream:
        /// <code lang="VB">
        /// Dim bitmapDecoder As PngBitmapDecoder = New PngBitmapDecoder(country.GetFlagImage(), BitmapCreateOptions.IgnoreColorProfile Or BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None)
        /// </code>
        /// <code lang="C#">
        /// PngBitmapDecoder bitmapDecoder = new PngBitmapDecoder(country.GetFlagImage(), BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
        /// </code></example>
	    public Stream GetFlagImage()
	    {
	        // Defaults to returning the placeholder flag when no flag exists for this code.
	        return GetFlagImage(true);
	    }

        /// <summary>
        /// Gets the flag image of this country. You need to specify a bitmap decoder or PngBitmapEncoder to read a PNG image. This method requires .NET 3.0 or above.
        /// </summary>
        /// <param name="useEmptyImageIfNotFound">Specifies whether to return an empty flag image or a null reference (<see langword="Nothing"/> in VB.NET) if no country info found.</param>
        /// <returns>a <see cref="System.IO.Stream"/> object which contains the PNG flag image of this country.</returns>
        /// <example>The following sample code creates an <see cref="System.Windows.Media.Imaging.PngBitmapDecoder"/> from the returned stream:
        /// <code lang="VB">
        /// Dim bitmapDecoder As PngBitmapDecoder = New PngBitmapDecoder(country.GetFlagImage(), BitmapCreateOptions.IgnoreColorProfile Or BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None)
        /// </code>
        /// <code lang="C#">
        /// PngBitmapDecoder bitmapDecoder = new PngBitmapDecoder(country.GetFlagImage(), BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
        /// </code></example>
	    public Stream GetFlagImage(bool useEmptyImageIfNotFound)
	    {
	        // The untrimmed code is compared with "--"; "US" becomes resource
	        // "ComponentPro.Net.CInfo.Flag_us.png", and "--" gives an empty code part.
	        string code = (this.m_code != "--")? this.m_code.ToLower() : "";
	        Assembly asm = Assembly.GetExecutingAssembly();

	        // GetManifestResourceStream returns null when the assembly holds no resource with that
	        // name, and the caller owns any stream returned.
	        Stream flagImage = asm.GetManifestResourceStream("ComponentPro.Net.CInfo.Flag_"+code+".png");
	        if (flagImage == null)
	        {
	            if (useEmptyImageIfNotFound)
	            {
	                // Falls back to the placeholder image; the result is still null if that
	                // resource is absent too.
	                flagImage = asm.GetManifestResourceStream("ComponentPro.Net.CInfo.Flag___.png");
	            }
	        }
	        // Null is returned only when no flag was found and no placeholder was taken, either
	        // because useEmptyImageIfNotFound is false or because the placeholder is missing.
	        return flagImage;
	    }
	}
}
