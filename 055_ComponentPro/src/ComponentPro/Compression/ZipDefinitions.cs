/*
 * Holds constants shared by the compression code: item kind codes, buffered IO window sizes and
 * gzip header values; GetInstance creates a single instance on first call.
 */
namespace ComponentPro.Compression
{
    internal class ZipDefinitions
    {
        private static ZipDefinitions _sig;

        private ZipDefinitions() { ; }

        public static ZipDefinitions GetInstance()
        {
            if (_sig == null)
                _sig = new ZipDefinitions();

            return _sig;
        }

        public const int ZIP_BLOCK = 0;
        public const int ZIP_ITEM = 1;
        public const int ZIP_STORE = 2;
        public const int ZIP_ARCHIVE = 3;
        public const int ZIP_COMMENT = 4;

        // Buffered IO
        public const int ZIP_BASIC_WINDOW = 1 << 20; // 1048576
        public const int ZIP_WINDOW = 3 * ZIP_BASIC_WINDOW / 2; // 1572864
        public const int ZIP_BASIC_WINDOW_SMALLER = ZIP_BASIC_WINDOW >> 1; // 524288

        // SPECIFICATIONS RELATED.
        public const byte DEFLATE = 8;
        public const byte OS_ID = 4;
        /// <summary>
        /// These are the gzip identification bytes 31 and 139 (0x1F, 0x8B) that begin every gzip
        /// member, and GzipFileHeader.Read reads them into its ID1 and ID2 fields.
        /// </summary>
        public const byte ID1 = 31; // 001f
        public const byte ID2 = 139; // 008b

    }
}
