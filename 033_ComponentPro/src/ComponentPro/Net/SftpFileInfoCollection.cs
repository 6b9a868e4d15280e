/*
 * Typed collection of SftpFileInfo items, adding nothing to its generic base.
 */
using System;
using ComponentPro.IO;

namespace ComponentPro.Net {
    [Serializable]
    public class SftpFileInfoCollection : FileInfoCollection<SftpFileInfo> {
    }
}
