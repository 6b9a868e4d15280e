/// <summary>
/// Holds the entries of a gzip stream and writes their headers and trailers back. The constructor
/// ties a GzipHeaderReader to the read stream with the default OEM code page and starts with empty
/// item and backup collections. EnsureCentralDirectoryRead parses one header from the stream's
/// current position and appends the resulting GzipEntry. Both WriteCentralDirectory overloads walk
/// ItemsArray in order. For each entry they rewrite its header at RelativeLocalHeaderOffset in that
/// entry's own DestinationStream, then write the 8-byte trailer after the compressed data. Each
/// DestinationStream must therefore be seekable, and each entry's offset and sizes must already be
/// set.
/// </summary>
internal class GzipCentralDirectory : ComponentPro.Compression.CentralDirectory
{
    readonly GzipHeaderReader ZipReader;
    readonly int m_Encoding;
    ArchiveEntryCollection _ItemsArray;
    ArchiveEntryCollection _ItemsArrayBackup;
    public GzipCentralDirectory(System.IO.Stream readStream)
    {
        m_Encoding = ComponentPro.Compression.ArchiverBase.DefaultOemCodePage;
        ZipReader = new GzipHeaderReader(readStream, m_Encoding);
        ItemsArray = new ComponentPro.Compression.ItemsCollection();
        ItemsArrayBackup = new ComponentPro.Compression.ItemsCollection();
    }
    public override ArchiveEntryCollection ItemsArray
    {
        get { return _ItemsArray; }
        set { _ItemsArray = value; }
    }
    public override ArchiveEntryCollection ItemsArrayBackup
    {
        get { return _ItemsArrayBackup; }
        set { _ItemsArrayBackup = value; }
    }
    public override void EnsureCentralDirectoryRead()
    {
        GzipEntry ItemToRead = new GzipEntry();
        ZipReader.ReadHeaderFromFile(ref ItemToRead);
        ItemsArray.Add(ItemToRead);
    }
    public override void WriteCentralDirectory()
    {
        for (int xCounter = 0; xCounter < ItemsArray.Count; ++xCounter)
        {
            ReadLocalFileDataForCurrentItem(((GzipEntry)ItemsArray[xCounter]).DestinationStream, xCounter);
        }
    }
    public override void WriteCentralDirectory(System.IO.Stream destinationStream)
    {
        for (int xCounter = 0; xCounter < ItemsArray.Count; ++xCounter)
        {
            ReadLocalFileDataForCurrentItem(((GzipEntry)ItemsArray[xCounter]).DestinationStream, xCounter);
        }
    }
    private void ReadLocalFileDataForCurrentItem( System.IO.Stream destinationStream, int currentElement)
    {
        GzipEntry currentZippedItem = (GzipEntry)ItemsArray[currentElement];

        destinationStream.Seek(currentZippedItem.RelativeLocalHeaderOffset, System.IO.SeekOrigin.Begin);


        currentZippedItem.WriteLocalHeader(destinationStream, 0);

        // The trailer position is computed from the offset rather than taken from where the header
        // write ended. E.g. offset 0, a 20-byte header and 100 compressed bytes put the trailer at
        // byte 120, just past the compressed data, which this method leaves untouched.
        destinationStream.Seek(currentZippedItem.RelativeLocalHeaderOffset + currentZippedItem.GetLocalFileHeaderSize() + currentZippedItem.CompressedSize, System.IO.SeekOrigin.Begin);

        byte[] advancedEncryptionCode = new byte[8];

        System.IO.BinaryWriter bw = new System.IO.BinaryWriter( new System.IO.MemoryStream(advancedEncryptionCode));
        // Trailer: CRC-32, then the uncompressed size modulo 2^32, both little-endian, which is
        // what GzipHeaderReader reads from the last 8 bytes. E.g. a size of 0x140000000 is stored as
        // 0x40000000.
        bw.Write(currentZippedItem.Crc32);
        bw.Write((uint)(currentZippedItem.UncompressedSize % 0x100000000));
        if (!ArchiverCommon.WriteToStream(advancedEncryptionCode, 0, advancedEncryptionCode.Length, destinationStream))
            throw new ComponentPro.Compression.ZipException("Failed to compress file '{0}'.");
    }
}
