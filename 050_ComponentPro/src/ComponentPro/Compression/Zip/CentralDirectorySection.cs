namespace ComponentPro.Compression.Zip
{
    /// <summary>
    /// Defines all the central directory sections that can be read.
    /// </summary>
    internal enum CentralDirectorySection
    {

        /// <summary>
        /// Indicates central directory header sections should not be read.
        /// </summary>
        None,


        /// <summary>
        /// Indicates central directory header sections should be read.
        /// </summary>
        CentralDirectoryHeader,


        /// <summary>
        /// Indicates digital signature section header section should be read. 
        /// </summary>
        DigitalSignature,


        /// <summary>
        /// Indicates zip64 end of central directory locator header section should be read.
        /// </summary>
        Zip64EndOfCentralDirectoryLocator,


        /// <summary>
        /// Indicates zip64 end of central directory section header section should be read.
        /// </summary>
        Zip64EndOfCentralDirectory
    }
} // namespace ComponentPro.Compression.Zip
