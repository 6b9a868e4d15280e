/// <summary>
/// Static helpers for archive code. They trim a path root, convert between strings and bytes in a
/// given code page, and copy a bounded number of bytes between streams with progress callbacks.
/// They also pack and unpack MS-DOS date and time values. CopyStream reads through the shared
/// static Buffer.
/// </summary>
internal class ZipUtil
{
    public const int BufferSize = 16384;

    public static string GetRootDirectory(string directory)
    {
        string rootDirectory = System.IO.Path.GetPathRoot(directory);
        if (rootDirectory.Length > 0)
        {
            // trim the backslash off thus turning C:\ into C:
            return rootDirectory.Substring(0, rootDirectory.Length - 1);
        }
        return string.Empty;
    }
    public static byte[] EncodeName(string nameToEncode, int encoding)
    {
        return System.Text.Encoding.GetEncoding(encoding).GetBytes(nameToEncode);
    }
    public static string DecodeBytes(byte[] bytesToDecode, int encoding)
    {
        return System.Text.Encoding.GetEncoding(encoding).GetString(bytesToDecode, 0, bytesToDecode.Length);
    }

    public static void CopyStream(
        System.IO.Stream source,
        System.IO.Stream dest,
        long bytesToFetch,
        System.EventHandler<ComponentPro.Compression.SaveProgressEventArgs> progressEvent,
        object sender,
        ComponentPro.Compression.SaveProgressEventArgs progressArgs)
    {

        int currentBytesRead = 0;
        long totalRead = 0;
        // Each read asks for at most the bytes still owed, so e.g. 40000 bytes arrive as 16384,
        // 16384 and 7232. The loop also stops when the source returns 0, leaving totalRead below
        // bytesToFetch.
        while (totalRead < bytesToFetch && (currentBytesRead = source.Read(Buffer, 0, (int)System.Math.Min(BufferSize, bytesToFetch - totalRead))) > 0)
        {
            long readLeft = bytesToFetch - totalRead;
            if (readLeft > currentBytesRead)
                readLeft = currentBytesRead;
            dest.Write(Buffer, 0, (int)readLeft);
            totalRead += readLeft;
            // BytesProcessed is the running total, not the chunk size, and the same args object is
            // reused for each callback.
            if (progressEvent != null)
            {
                progressArgs.BytesProcessed = totalRead;
                progressEvent(sender, progressArgs);
            }
        }
    }
    internal static byte[] Buffer = new byte[BufferSize];


    public static uint ToDosDateTime(System.DateTime timeToConvert)
    {
        // Seconds are halved into 5 bits, so odd seconds lose one; e.g. 31 s, 45 min and 13 h give
        // 15 | 1440 | 26624 = 28079.
        int hms =
            (timeToConvert.Second >> 1) |
            (timeToConvert.Minute << 5) |
            (timeToConvert.Hour << 11);

        // The year is stored as an offset from 1980 masked to 7 bits, so only years 1980 to 2107
        // round-trip.
        return (uint)(
                        (((timeToConvert.Year - 1980) & 0x7F) << 9 |
                        (timeToConvert.Month << 5) |
                        timeToConvert.Day) << 16 | hms
                    );
    }
    public static void ToDosDateTime(System.DateTime timeToConvert, out ushort dosDate, out ushort dosTime)
    {
        uint windowsDate = ToDosDateTime(timeToConvert);
        // The date is in the high 16 bits and the time in the low 16.
        dosDate = (ushort)(windowsDate >> 0x10);
        dosTime = (ushort)(windowsDate & 0xFFFF);
    }
    public static System.DateTime FromDosDateTime(uint timeToConvert)
    {
        int iDate = (int)(timeToConvert >> 0x10);
        int iTime = (int)(timeToConvert & 0xFFFF);
        try
        {
            // Invalid fields make the DateTime constructor throw (a zero value, for instance, has
            // month 0), and the current time is returned instead. Seconds come back doubled, so
            // they are always even.
            return new System.DateTime(1980 + (iDate >> 9), (iDate >> 5) % 0x10, iDate % 0x20, iTime >> 11, (iTime >> 5) % 0x40, (iTime % 0x20 ) * 2);
        }
        catch
        {
            return System.DateTime.Now;
        }
	 
    }
    public static System.DateTime FromDosDateTime(ushort dosDate, ushort dosTime)
    {
        try
        {
            return new System.DateTime(1980 + (dosDate >> 9), (dosDate >> 5) % 0x10, dosDate % 0x20, dosTime >> 11, (dosTime >> 5) % 0x40, (dosTime % 0x20)*2);
        }
        catch
        {
            return System.DateTime.Now;
        }
    }
    public static string DecodeString(System.Text.Encoding currentEncoding, byte[] codedBytes)
    {
        return currentEncoding.GetString(codedBytes, 0, codedBytes.Length);
    }
}
