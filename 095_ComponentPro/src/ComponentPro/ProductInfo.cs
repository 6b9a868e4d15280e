namespace ComponentPro
{
    /// <summary>
    /// Stores product name and version
    /// </summary>
    /// <remarks>Only used by HTML to PDF</remarks>
    sealed class ProductInfo
    {
        /// <summary>
        /// Passed as the product name in license checks, which makes it part of both the key
        /// checksum and the trial file name.
        /// </summary>
        public const string ProductName = "HtmlToPdf";
        public const string ProductVersion = "7.2.40.234";

        public const int ReleaseYear = 2020;
        public const int ReleaseMonth = 3;
        public const int ReleaseDay = 19;
        public const string NetFrameworkVersion = ".NET 4.0 -> 5.0.x";
    }
}
