using System;
namespace ComponentPro.Net {
    /// <summary>
    /// A collection of FtpFileInfo objects.
    /// </summary>
    [global::System.Serializable()]
    public class FtpFileInfoCollection : global::ComponentPro.IO.FileInfoCollection<FtpFileInfo> {
        /// <summary>
        /// Initializes a new instance of the <see cref="FtpFileInfoCollection" /> class.
        /// </summary>
        public FtpFileInfoCollection() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpFileInfoCollection" /> class.
        /// </summary>
        public FtpFileInfoCollection(string[] rawList)
            : this(rawList, FtpListingType.List) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpFileInfoCollection" /> class.
        /// </summary>
        public FtpFileInfoCollection(string[] rawList, FtpListingType listingType)
            : this() {
            // A null array is rejected, but an empty array just leaves the collection empty.
            if (rawList == null)
                throw new global::System.ArgumentNullException("rawList");

            // Each raw line goes through one shared parser state in order, so a line can depend on
            // the lines before it; empty and null elements are passed on to it unchanged.
            global::c_u states = new global::c_u(this, listingType);
            for (int i = 0; i < rawList.Length; i++) {
                states.c_2fb37a89(rawList[i]);
            }
        }
    }
}
