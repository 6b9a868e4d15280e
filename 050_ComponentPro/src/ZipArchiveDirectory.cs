/// <summary>
/// Reads and writes the central directory of a zip archive held in ArchiveStream. Read finds the
/// end record by scanning the stream's last bytes backward for its signature, follows the zip64
/// locator and zip64 end record when present, then seeks to the directory and parses each header,
/// name, extra field and comment into Entries, asking Owner for further volumes when spanning. If
/// an unspanned archive has no end record, Entries is rebuilt from a forward scan for local headers
/// instead. WriteDirectory truncates the stream where the old directory began, writes every entry's
/// header, adds zip64 records when any field saturates, and ends with the end record and archive
/// comment. DataOffset counts the bytes ahead of the first local header, such as an SFX stub, and
/// is added to entry offsets that look relative.
/// </summary>
internal class ZipArchiveDirectory : c_A9CA {
    public const ushort HeaderVersion = 1;
    public const ushort HeaderTag = 21838;
    /// <summary>
    /// Code page for names and comments of entries whose c_UBEA(11) is false; the other entries use
    /// UTF-8.
    /// </summary>
    public int CodePage;
    internal System.IO.Stream ArchiveStream;
    /// <summary>
    /// True when ArchiveStream is not Owner.c_HADA, in which case OpenVolume leaves the stream
    /// alone.
    /// </summary>
    internal bool IsExternalStream;
    internal ComponentPro.Compression.Zip Owner;
    private c_KEDA newEntries;
    private c_KEDA entries;
    public string Comment;
    public c_QBEA Zip64Locator;
    public c_PBEA Zip64End;
    public c_OBEA EndRecord;
    /// <summary>
    /// Byte count before the first local header. It is set from the SFX stub length on create, or
    /// measured by DetectDataOffset on read.
    /// </summary>
    public int DataOffset;
    public bool IsZip64;

    /// <summary>
    /// Parses a candidate record at position and accepts it only when its comment length c_WCEA
    /// fits in the bytes that follow the record. Too few bytes for a whole record gives false, and
    /// the stream position is restored either way.
    /// </summary>
    internal bool IsValidEndRecord(c_OBEA record, long position) {
        bool valid = false;
        long saved = ArchiveStream.Position;
        ArchiveStream.Position = position;
        if (ArchiveStream.Length - ArchiveStream.Position >= c_OBEA.c_VXDA()) {
            byte[] buffer = new byte[c_OBEA.c_VXDA()];
            ArchiveStream.Read(buffer, 0, c_OBEA.c_VXDA());
            record.c_UXDA(buffer, 0u);
            if (record.c_WCEA <= ArchiveStream.Length - ArchiveStream.Position) {
                valid = true;
            } else {
                valid = false;
            }
        }
        ArchiveStream.Position = saved;
        return valid;
    }

    /// <summary>
    /// Walks backward through at most the last 65600 bytes, matching the signature in BitConverter
    /// byte order, so the match nearest the end that passes IsValidEndRecord wins. On success,
    /// position holds the record's absolute offset, record is parsed from the tail buffer, and a
    /// non-empty comment is decoded with CodePage into Comment.
    /// </summary>
    internal bool FindEndRecord(ref c_OBEA record, ref long position) {
        position = -1L;
        record.c_EG();
        byte[] signature = System.BitConverter.GetBytes(Owner.c_CJEA());
        long tailLength = System.Math.Min(65600L, ArchiveStream.Length);
        int length = (int)tailLength;
        if (length == 0) {
            return false;
        }
        if (ArchiveStream.Length < length) {
            return false;
        }
        byte[] tail = new byte[length];
        ArchiveStream.Seek(ArchiveStream.Length - length, System.IO.SeekOrigin.Begin);
        ArchiveStream.Read(tail, 0, length);
        long index = length - 1;
        long found = -1L;
        for (; index >= 0L; index--) {
            if (tail[index] == signature[3]) {
                // Checks the three bytes before index against signature[2], [1] and [0]. When all
                // match, k drops below zero and found becomes the offset of signature[0] within
                // tail.
                long k = 2L;
                while (k >= 0L) {
                    if (index - (3L - k) < 0L || tail[index - (3L - k)] != signature[k]) {
                        break;
                    }
                    k--;
                    if (k < 0L) {
                        found = index - 3L;
                    }
                }
                if (k < 0L && IsValidEndRecord(record, ArchiveStream.Length - length + found)) {
                    position = ArchiveStream.Length - length + found;
                    break;
                }
            }
        }
        if (found < 0L || position < 0L || ArchiveStream.Length - found < c_OBEA.c_VXDA()) {
            return false;
        }
        record.c_UXDA(tail, (uint)found);
        if (record.c_WCEA > 0) {
            // The comment follows the fixed c_YCEA-byte record, which is the same length
            // WriteDirectory writes.
            ArchiveStream.Position = position + c_D7CA.c_YCEA;
            byte[] commentBytes = new byte[record.c_WCEA];
            ArchiveStream.Read(commentBytes, 0, record.c_WCEA);
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(CodePage);
            Comment = encoding.GetString(commentBytes, 0, commentBytes.Length);
        }
        return true;
    }

    /// <summary>
    /// Reads the local header at position and its name, decoded with CodePage, and lets
    /// entry.c_LOEA decide whether they match. name receives the decoded name, and the stream
    /// position is restored.
    /// </summary>
    private bool MatchesLocalHeader(c_RBEA entry, ref string name, long position) {
        c_TLEA header = default(c_TLEA);
        long saved;
        bool matches = false;
        saved = ArchiveStream.Position;
        ArchiveStream.Position = position;
        if (ArchiveStream.Length - ArchiveStream.Position >= c_RBEA.c_LHEA()) {
            byte[] buffer = new byte[c_RBEA.c_LHEA()];
            ArchiveStream.Read(buffer, 0, c_RBEA.c_LHEA());
            header.c_UXDA(buffer, 0u);
            byte[] nameBytes = new byte[header.c_QXF];
            ArchiveStream.Read(nameBytes, 0, header.c_QXF);
            name = c_F8CA.c_N7DA(nameBytes, CodePage);
            matches = entry.c_LOEA(header, name);
        }
        ArchiveStream.Position = saved;
        return matches;
    }

    /// <summary>
    /// With c_UCEA zero there is nothing to locate, and DataOffset becomes the end record position.
    /// Otherwise the scan starts at the offset recorded for Entries[0], and DataOffset is the
    /// distance to the first signature whose header matches that entry; for example, a recorded
    /// offset of 0 and a header found at 1000 give 1000. If nothing matches, DataOffset is left
    /// unchanged. The stream is left at the recorded offset.
    /// </summary>
    internal void DetectDataOffset(long endPosition) {
        long count, start, chunkStart, k, match;
        byte[] buffer;
        string name = "";
        if (EndRecord.c_UCEA == 0) {
            DataOffset = (int)endPosition;
            return;
        }
        byte[] signature = System.BitConverter.GetBytes(Owner.c_XJEA());
        buffer = new byte[65535];
        start = Entries[0].c_O9CA;
        ArchiveStream.Position = start;
        while (ArchiveStream.Position < ArchiveStream.Length) {
            chunkStart = ArchiveStream.Position;
            count = System.Math.Min(65535L, ArchiveStream.Length - ArchiveStream.Position);
            // A short read stops the scan rather than searching stale buffer bytes.
            if (ArchiveStream.Read(buffer, 0, (int)count) < count) {
                break;
            }
            int i = 0;
            match = -1L;
            for (; i < count; i++) {
                match = -1L;
                if (buffer[i] == signature[0]) {
                    k = 1L;
                    while (k <= 3L) {
                        if (i + k >= count || buffer[i + k] != signature[k]) {
                            break;
                        }
                        k++;
                        if (k > 3L) {
                            match = i;
                        }
                    }
                    if (match >= 0L) {
                        if (MatchesLocalHeader(Entries[0] as c_RBEA, ref name, chunkStart + match)) {
                            break;
                        }
                        match = -1L;
                    }
                }
            }
            if (match >= 0L) {
                DataOffset = (int)(match + chunkStart - start);
                break;
            }
            // The next chunk starts 4 bytes before this one ended, so a signature split across two
            // chunks is still seen. When that would make no progress, the scan stops instead of
            // looping.
            ArchiveStream.Position = chunkStart + count - 4L;
            if (ArchiveStream.Position <= chunkStart) {
                break;
            }
        }
        ArchiveStream.Position = start;
    }

    public c_KEDA NewEntries {
        get {
            return newEntries;
        }
        set {
            newEntries = value;
        }
    }

    public c_KEDA Entries {
        get {
            return entries;
        }
        set {
            entries = value;
        }
    }

    /// <summary>
    /// Owner must be set first because IsExternalStream compares against its stream. On create,
    /// Owner.c_BKEA is reset to 0 and any SFX stub is copied first, so entry data follows it.
    /// </summary>
    public ZipArchiveDirectory(System.IO.Stream stream, bool create, ComponentPro.Compression.Zip owner) {
        Owner = owner;
        Entries = new c_JEDA();
        NewEntries = new c_JEDA();
        ArchiveStream = stream;
        IsExternalStream = !ReferenceEquals(ArchiveStream, Owner.c_HADA);
        IsZip64 = false;
        DataOffset = 0;
        Comment = "";
        InitializeEndRecord();
        if (create) {
            Owner.c_BKEA = 0;
            if (!string.IsNullOrEmpty(Owner.SfxStubFileName)) {
                WriteSfxStub();
            }
        }
    }

    /// <summary>
    /// When spanning with a first-volume limit other than -1, a stub longer than that limit throws
    /// before anything is written. DataOffset becomes the stub length, and the stub file is closed
    /// even if copying fails.
    /// </summary>
    internal void WriteSfxStub() {
        System.IO.FileStream stub = ComponentPro.IO.LongPath.LongFile.Open(Owner.SfxStubFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
        try {
            if (Owner.SpanningMode != ComponentPro.Compression.SpanningMode.None && Owner.VolumeSettings.c_KJEA(0) != -1L && stub.Length > Owner.VolumeSettings.c_KJEA(0)) {
                throw new ComponentPro.Compression.ZipException("Cannot fit SFX stub on volume.", ComponentPro.Compression.ZipExceptionStatus.CannotFitSfxStubOnVolume);
            }
            ComponentPro.Compression.SaveProgressEventArgs progress = new ComponentPro.Compression.SaveProgressEventArgs(Owner.AsyncOperation, ComponentPro.Compression.SaveProgressState.SaveArchive, stub.Length);
            c_F8CA.c_YUBA(stub, ArchiveStream, stub.Length, Owner.c_R9CA, Owner, progress);
            DataOffset = (int)stub.Length;
        } finally {
            stub.Close();
        }
    }

    /// <summary>
    /// Stores the same value that FindEndRecord searches for, so a record written later can be
    /// found again.
    /// </summary>
    internal void InitializeEndRecord() {
        EndRecord.c_HUB = Owner.c_CJEA();
    }

    /// <summary>
    /// Returns the absolute offset of the first occurrence of the signature at or after
    /// startPosition. It returns -1 when there is none or when too few bytes follow it for a full
    /// local header. Only the four signature bytes are checked, and the stream position is
    /// restored.
    /// </summary>
    internal long FindLocalHeader(long startPosition) {
        long count, chunkStart, saved, match, k;
        int i;
        byte[] buffer;
        byte[] signature;
        long found = -1L;
        saved = ArchiveStream.Position;
        ArchiveStream.Position = startPosition;
        signature = System.BitConverter.GetBytes(Owner.c_XJEA());
        buffer = new byte[65535];
        while (ArchiveStream.Position < ArchiveStream.Length) {
            chunkStart = ArchiveStream.Position;
            count = System.Math.Min(65535L, ArchiveStream.Length - ArchiveStream.Position);
            ArchiveStream.Read(buffer, 0, (int)count);
            i = 0;
            match = -1L;
            for (; i < count; i++) {
                match = -1L;
                if (buffer[i] == signature[0]) {
                    k = 1L;
                    while (k <= 3L) {
                        if (i + k >= count || buffer[i + k] != signature[k]) {
                            break;
                        }
                        k++;
                        if (k > 3L) {
                            match = i;
                        }
                    }
                    if (match >= 0L) {
                        break;
                    }
                }
            }
            if (match >= 0L) {
                found = match + chunkStart;
                break;
            }
            ArchiveStream.Position = chunkStart + count - 4L;
            if (ArchiveStream.Position <= chunkStart) {
                break;
            }
        }
        if (found >= 0L && ArchiveStream.Length - found < c_RBEA.c_LHEA()) {
            found = -1L;
        }
        ArchiveStream.Position = saved;
        return found;
    }

    /// <summary>
    /// Only the first entry with c_X4L above zero decides: its offset must be at least DataOffset.
    /// With no such entry the offsets count as valid, and Read skips ApplyDataOffset.
    /// </summary>
    internal bool HasValidOffsets() {
        for (int i = 0; i < Entries.c_OE; i++) {
            c_RBEA entry = (c_RBEA)Entries[i];
            if (entry.c_X4L > 0L) {
                return entry.c_O9CA >= DataOffset;
            }
        }
        return true;
    }

    /// <summary>
    /// Used when no end record exists; if no signature is found at all, it throws. Each header
    /// yields an entry whose offset is its own position, with c_HKEA and c_KFDA zeroed. The entry
    /// gets the Directory attribute when c_V9CA is zero and Archive otherwise. Up to 257 name bytes
    /// are also copied into nameBuffer.
    /// </summary>
    private void ReadLocalHeaders(ref byte[] nameBuffer) {
        ushort length;
        long position = FindLocalHeader(0L);
        if (position < 0L) {
            throw new ComponentPro.Compression.ZipException("Invalid format.", ComponentPro.Compression.ZipExceptionStatus.FileError);
        }
        while (position >= 0L) {
            ArchiveStream.Position = position;
            byte[] buffer = new byte[c_RBEA.c_LHEA()];
            ArchiveStream.Read(buffer, 0, c_RBEA.c_LHEA());
            c_RBEA entry = new c_RBEA();
            entry.c_NHEA(buffer, 0u);
            entry.c_HKEA = 0u;
            entry.c_KFDA = 0;
            if (entry.c_V9CA == 0L) {
                entry.c_B5L = System.IO.FileAttributes.Directory;
            } else {
                entry.c_B5L = System.IO.FileAttributes.Archive;
            }
            entry.c_O9CA = (uint)position;
            length = entry.c_SHEA;
            if (length > 0 && ArchiveStream.Length - ArchiveStream.Position >= length) {
                buffer = new byte[length];
                ArchiveStream.Read(buffer, 0, length);
                System.Array.Copy(buffer, 0, nameBuffer, 0, System.Math.Min(buffer.Length, nameBuffer.Length));
                if (entry.c_UBEA(11)) {
                    entry.c_YTA = c_F8CA.c_S7DA(System.Text.Encoding.UTF8, buffer);
                } else {
                    entry.c_YTA = c_F8CA.c_S7DA(System.Text.Encoding.GetEncoding(CodePage), buffer);
                }
            } else {
                entry.c_YTA = "";
            }
            // From here on names use forward slashes, whatever separator the stored bytes had.
            entry.c_YTA = entry.c_YTA.Replace('\\', '/');
            length = entry.c_UHEA;
            entry.c_H1B = ZipEncryption.GetEncryptionAlgorithm(entry);
            if (length > 0) {
                ArchiveStream.Seek(length, System.IO.SeekOrigin.Current);
            }
            // The search resumes 4 bytes past this signature so the same header is not found
            // again, and the loop ends when FindLocalHeader returns -1.
            position = FindLocalHeader(position + 4L);
            Entries.c_WD(entry);
        }
    }

    /// <summary>
    /// Reads the c_MDEA bytes that end at position into Zip64Locator. When their signature equals
    /// c_D7CA.c_JDEA, position moves back to the locator's start. Zip64Locator is overwritten even
    /// when the check fails.
    /// </summary>
    private bool ReadZip64Locator(ref long position) {
        bool found = false;
        if (position > c_D7CA.c_MDEA) {
            ArchiveStream.Position = position - c_D7CA.c_MDEA;
            byte[] buffer = new byte[c_D7CA.c_MDEA];
            ArchiveStream.Read(buffer, 0, c_D7CA.c_MDEA);
            Zip64Locator.c_UXDA(buffer, 0u);
            if (Zip64Locator.c_HUB == c_D7CA.c_JDEA) {
                found = true;
                position = position - c_D7CA.c_MDEA;
            }
        }
        return found;
    }

    /// <summary>
    /// Reads the zip64 end record at the offset the locator stores, not at position. On a signature
    /// match, position moves back by the record length c_GDEA.
    /// </summary>
    private bool ReadZip64End(ref long position) {
        long signature;
        bool found = false;
        if (position > c_D7CA.c_GDEA) {
            ArchiveStream.Position = Zip64Locator.c_DDEA;
            byte[] buffer = new byte[c_D7CA.c_GDEA];
            ArchiveStream.Read(buffer, 0, c_D7CA.c_GDEA);
            Zip64End.c_UXDA(buffer, 0u);
            signature = c_D7CA.c_EDEA;
            if (signature == Zip64End.c_HUB) {
                found = true;
                position = position - c_D7CA.c_GDEA;
            }
        }
        return found;
    }

    /// <summary>
    /// The steps run in a fixed order: find the end record, then the zip64 records just before it,
    /// then the directory that precedes them, and finally check the data offsets.
    /// </summary>
    public void Read() {
        c_OBEA endRecord = default(c_OBEA);
        long endPosition = 0L;
        byte[] nameBuffer = new byte[257];
        InitializeEndRecord();
        DataOffset = 0;
        uint diskNumber, lastDisk;
        bool found = FindEndRecord(ref endRecord, ref endPosition);
        if (!found) {
            // Without an end record, only an unspanned archive can fall back to scanning local
            // headers; a spanned one throws.
            if (Owner.SpanningMode == ComponentPro.Compression.SpanningMode.None) {
                ReadLocalHeaders(ref nameBuffer);
                return;
            }
            throw new ComponentPro.Compression.ZipException("Cannot open file '{0}'.", ComponentPro.Compression.ZipExceptionStatus.CannotOpenFile);
        }
        EndRecord = endRecord;
        IsZip64 = ReadZip64Locator(ref endPosition);
        if (IsZip64 && !ReadZip64End(ref endPosition)) {
            throw new ComponentPro.Compression.ZipException("Unable to find zip 64 dir end.", ComponentPro.Compression.ZipExceptionStatus.FileError);
        }
        if (IsZip64) {
            diskNumber = Zip64End.c_NCEA;
            // WriteZip64Locator stores 1 in c_KDEA, so a single-volume zip64 archive yields
            // lastDisk 0 here.
            lastDisk = Zip64Locator.c_KDEA - 1u;
        } else {
            diskNumber = EndRecord.c_NCEA;
            lastDisk = EndRecord.c_XCEA;
        }
        if (Owner.SpanningMode != ComponentPro.Compression.SpanningMode.None) {
            OpenVolume(false, false, (int)diskNumber, (int)lastDisk);
        }
        int count;
        if (IsZip64) {
            // Unspanned, the directory start is the position of the zip64 end record minus the
            // stored directory size. Spanned archives use the stored directory offset instead,
            // within the volume just opened.
            if (Owner.SpanningMode == ComponentPro.Compression.SpanningMode.None) {
                ArchiveStream.Position = endPosition - Zip64End.c_TBEA;
            } else {
                ArchiveStream.Position = Zip64End.c_VCEA;
            }
            count = (int)Zip64End.c_UCEA;
        } else {
            if (Owner.SpanningMode == ComponentPro.Compression.SpanningMode.None) {
                ArchiveStream.Position = endPosition - (int)endRecord.c_TBEA;
            } else {
                ArchiveStream.Position = endRecord.c_VCEA;
            }
            Entries.c_FE();
            count = endRecord.c_UCEA;
        }
        byte[] header = new byte[c_RBEA.c_TBEA()];
        byte[] buffer = new byte[1024];
        for (int i = 0; i < count; i++) {
            c_RBEA entry = new c_RBEA();
            // When a spanned volume has fewer bytes left than one header, the next volume is
            // opened before reading.
            if (ArchiveStream.Length - ArchiveStream.Position < c_RBEA.c_TBEA() && Owner.SpanningMode != ComponentPro.Compression.SpanningMode.None) {
                diskNumber++;
                OpenVolume(false, false, (int)diskNumber, (int)lastDisk);
            }
            entry.c_OCEA = ArchiveStream.Position;
            ArchiveStream.Read(header, 0, c_RBEA.c_TBEA());
            entry.c_TOEA(header, 0u);
            long length = entry.c_SHEA;
            if (length > 0L) {
                // The name buffer only grows, to the largest length seen, and is reused for later
                // entries.
                if (length > buffer.Length) {
                    buffer = new byte[length];
                }
                ArchiveStream.Read(buffer, 0, (int)length);
                if (entry.c_UBEA(11)) {
                    entry.c_YTA = c_X6CA.c_TODA(System.Text.Encoding.UTF8.GetString(buffer, 0, (int)length), entry.c_GH());
                } else {
                    entry.c_YTA = c_X6CA.c_TODA(System.Text.Encoding.GetEncoding(CodePage).GetString(buffer, 0, (int)length), entry.c_GH());
                }
            } else {
                entry.c_YTA = "";
            }
            Entries.c_WD(entry);
            c_RBEA current = (c_RBEA)entries[i];
            length = current.c_UHEA;
            // c_OHEA receives the stream and the extra field length, so the entry comment read
            // next starts after those bytes.
            current.c_OHEA(ArchiveStream, (ushort)length);
            length = current.c_DPEA;
            if (length > 0L) {
                if (length > buffer.Length) {
                    buffer = new byte[length];
                }
                ArchiveStream.Read(buffer, 0, (int)length);
                if (current.c_UBEA(11)) {
                    current.c_U9B = System.Text.Encoding.UTF8.GetString(buffer, 0, (int)length);
                } else {
                    current.c_U9B = System.Text.Encoding.GetEncoding(CodePage).GetString(buffer, 0, (int)length);
                }
            } else {
                current.c_U9B = string.Empty;
            }
            // This runs last so that the extra fields consulted by GetEncryptionAlgorithm are
            // already on the entry.
            current.c_H1B = ZipEncryption.GetEncryptionAlgorithm(current);
        }
        // Data offset detection runs only for a single volume; offsets are shifted only if
        // HasValidOffsets rejects them.
        if (lastDisk == 0u) {
            DetectDataOffset(endPosition);
        }
        if (!HasValidOffsets()) {
            ApplyDataOffset();
        }
    }

    internal void OpenVolume(bool isNew, bool isLast, int volumeIndex) {
        OpenVolume(isNew, isLast, volumeIndex, -1);
    }

    /// <summary>
    /// Does nothing for a caller-supplied stream. Otherwise Owner switches volumes and
    /// ArchiveStream is replaced by Owner's current stream.
    /// </summary>
    internal void OpenVolume(bool isNew, bool isLast, int volumeIndex, int lastVolumeIndex) {
        if (!IsExternalStream) {
            Owner.c_YHEA(isNew, isLast, volumeIndex, lastVolumeIndex);
            ArchiveStream = Owner.c_HADA;
        }
    }

    public void Write() {
        WriteDirectory(true);
    }

    public void Write(System.IO.Stream stream) {
        WriteDirectory(true, stream);
    }

    /// <summary>
    /// Passing true skips the search for an existing directory, so the new directory is written at
    /// the stream's end.
    /// </summary>
    public void WriteDirectory(bool append) {
        WriteDirectory(append, null);
    }

    /// <summary>
    /// Writes the zip64 end record at the current position and stores that position in the locator.
    /// Disk fields take the end record's, or the zip64 values set when those are saturated, and
    /// both entry counts hold the full count.
    /// </summary>
    internal void WriteZip64End(long directoryStart) {
        Zip64Locator.c_DDEA = ArchiveStream.Position;
        Zip64End.c_HUB = c_D7CA.c_EDEA;
        // The stored record size leaves out its first 12 bytes.
        Zip64End.c_FDEA = c_D7CA.c_GDEA - 12;
        Zip64End.c_NZL = 45;
        Zip64End.c_LZL = 45;
        // A value of 65535 in the end record means WriteDirectory put the real disk number in
        // Zip64End, so that value is kept.
        Zip64End.c_XCEA = EndRecord.c_XCEA == 65535 ? Zip64End.c_XCEA : EndRecord.c_XCEA;
        Zip64End.c_NCEA = EndRecord.c_NCEA == 65535 ? Zip64End.c_NCEA : EndRecord.c_NCEA;
        Zip64End.c_TCEA = Entries.c_OE;
        Zip64End.c_UCEA = Entries.c_OE;
        // Must run directly after the directory headers, since the size is measured from
        // directoryStart to the current position.
        Zip64End.c_TBEA = ArchiveStream.Position - directoryStart;
        Zip64End.c_VCEA = directoryStart;
        ArchiveStream.Write(Zip64End.c_A5C(), 0, c_D7CA.c_GDEA);
    }

    /// <summary>
    /// Must follow WriteZip64End, which stores the zip64 end record's offset in the locator. The
    /// disk fields are fixed at 0 and 1 regardless of spanning.
    /// </summary>
    internal void WriteZip64Locator() {
        Zip64Locator.c_HUB = c_D7CA.c_JDEA;
        Zip64Locator.c_NCEA = 0u;
        Zip64Locator.c_KDEA = 1u;
        ArchiveStream.Write(Zip64Locator.c_A5C(), 0, c_D7CA.c_MDEA);
    }

    /// <summary>
    /// Adds 8 bytes for each of c_V9CA, c_X4L and c_O9CA that equals 4294967295, and 4 when c_HKEA
    /// is 65535, then 4 more when the sum is non-zero. For example, c_V9CA and c_X4L both saturated
    /// give 8 + 8 + 4 = 20; nothing saturated gives 0.
    /// </summary>
    internal ushort GetZip64ExtraLength(int index) {
        c_RBEA entry = (c_RBEA)Entries[index];
        ushort length = 0;
        if (entry.c_V9CA == 4294967295L) {
            length += 8;
        }
        if (entry.c_X4L == 4294967295L) {
            length += 8;
        }
        if (entry.c_O9CA == 4294967295L) {
            length += 8;
        }
        if (entry.c_HKEA == 65535u) {
            length += 4;
        }
        if (length > 0) {
            length += 4;
        }
        return length;
    }

    internal ushort GetExtraFieldsLength(int index) {
        c_RBEA entry = (c_RBEA)Entries[index];
        return entry.c_BDEA.c_ULEA(c_YBEA.c_ZBEA);
    }

    internal void WriteExtraFields(int index) {
        c_RBEA entry = (c_RBEA)Entries[index];
        // Writes the entry's extra fields straight to ArchiveStream at its current position.
        entry.c_BDEA.c_EWDA(ArchiveStream, 0L, c_YBEA.c_ZBEA);
    }

    /// <summary>
    /// A non-null stream replaces ArchiveStream for later calls too. If no old directory is found
    /// and the stream cannot seek, nothing is written.
    /// </summary>
    public void WriteDirectory(bool append, System.IO.Stream stream) {
        long directoryStart = 0L;
        c_OBEA endRecord = default(c_OBEA);
        byte[] nameBytes;
        if (stream != null) {
            ArchiveStream = stream;
        }
        byte[] commentBytes;
        // FindEndRecord overwrites Comment with the comment stored in the archive, so the caller's
        // comment is saved here and restored below.
        string savedComment = Comment;
        bool found = false;
        if (!append) {
            found = FindEndRecord(ref endRecord, ref directoryStart);
        }
        if (!found) {
            if (!ArchiveStream.CanSeek) {
                return;
            }
            ArchiveStream.Position = ArchiveStream.Length;
        } else {
            long zip64Position = directoryStart;
            // An existing directory is overwritten in place: the write position moves back to its
            // start, found through the zip64 end record when one is present.
            if (ReadZip64Locator(ref zip64Position) && ReadZip64End(ref zip64Position)) {
                ArchiveStream.Position = zip64Position - Zip64End.c_TBEA;
            } else {
                ArchiveStream.Position = directoryStart - EndRecord.c_TBEA;
            }
        }
        Comment = savedComment;
        // Truncation drops the old directory and end records, so no leftover bytes trail the new
        // ones.
        ArchiveStream.SetLength(ArchiveStream.Position);
        directoryStart = ArchiveStream.Position;
        // A disk number of 65535 or more is stored as 65535, and the full value is kept for the
        // zip64 end record.
        if (Owner.c_BKEA < 65535) {
            EndRecord.c_NCEA = (ushort)Owner.c_BKEA;
        } else {
            EndRecord.c_NCEA = 65535;
            Zip64End.c_NCEA = (uint)Owner.c_BKEA;
        }
        int i;
        c_RBEA entry;
        int diskNumber;
        byte[] entryComment;
        for (i = 0; i < Entries.c_OE; i++) {
            entry = (c_RBEA)entries[i];
            diskNumber = Owner.c_BKEA;
            entry.c_OCEA = ArchiveStream.Position;
            // Each write goes through Owner.c_MJEA with the stream and disk number passed by
            // reference, because writing may move to another volume; c_BKEA is refreshed after
            // every write. The header is followed by the name, the extra fields and an optional
            // comment, each encoded as UTF-8 or CodePage in the same way as on reading.
            Owner.c_MJEA(entry.c_SBEA(), c_RBEA.c_TBEA(), ref ArchiveStream, ref diskNumber, entry.c_ACEA(c_YBEA.c_ZBEA) + entry.c_QCEA);
            Owner.c_BKEA = diskNumber;
            if (entry.c_UBEA(11)) {
                nameBytes = System.Text.Encoding.UTF8.GetBytes(entry.c_YTA);
            } else {
                nameBytes = System.Text.Encoding.GetEncoding(CodePage).GetBytes(entry.c_YTA);
            }
            Owner.c_MJEA(nameBytes, entry.c_QCEA, ref ArchiveStream, ref diskNumber);
            Owner.c_BKEA = diskNumber;
            WriteExtraFields(i);
            if (entry.c_U9B != "") {
                if (entry.c_UBEA(11)) {
                    entryComment = System.Text.Encoding.UTF8.GetBytes(entry.c_U9B);
                } else {
                    entryComment = System.Text.Encoding.GetEncoding(CodePage).GetBytes(entry.c_U9B);
                }
                Owner.c_MJEA(entryComment, entryComment.Length, ref ArchiveStream, ref diskNumber);
                Owner.c_BKEA = diskNumber;
            }
        }
        // A value that does not fit its end record field is saturated and forces zip64 records.
        // For example, with Entries.c_OE at 70000 both counts become 65535, and the zip64 end
        // record carries 70000.
        long directorySize = ArchiveStream.Position - directoryStart;
        bool needsZip64 = IsZip64;
        if (Entries.c_OE < 65535) {
            EndRecord.c_TCEA = (ushort)Entries.c_OE;
        } else {
            EndRecord.c_TCEA = 65535;
            needsZip64 = true;
        }
        if (Entries.c_OE < 65535) {
            EndRecord.c_UCEA = (ushort)Entries.c_OE;
        } else {
            EndRecord.c_UCEA = 65535;
            needsZip64 = true;
        }
        if (directorySize < 4294967295L) {
            EndRecord.c_TBEA = (uint)directorySize;
        } else {
            EndRecord.c_TBEA = uint.MaxValue;
            needsZip64 = true;
        }
        if (directoryStart < 4294967295L) {
            EndRecord.c_VCEA = (uint)directoryStart;
        } else {
            EndRecord.c_VCEA = uint.MaxValue;
            needsZip64 = true;
        }
        // The comment length is the byte count of its CodePage encoding, cast to ushort.
        if (Comment != null) {
            EndRecord.c_WCEA = (ushort)c_F8CA.c_DDK(Comment, CodePage).Length;
        } else {
            EndRecord.c_WCEA = 0;
        }
        if (Owner.c_BKEA < 65535) {
            EndRecord.c_XCEA = (ushort)Owner.c_BKEA;
        } else {
            EndRecord.c_XCEA = 65535;
            Zip64End.c_XCEA = (uint)Owner.c_BKEA;
            needsZip64 = true;
        }
        // Zip64 records are also written when the archive was read as zip64 or the stream has
        // reached 4294967295 bytes.
        if (ArchiveStream.Position >= 4294967295L || needsZip64) {
            WriteZip64End(directoryStart);
            WriteZip64Locator();
        }
        EndRecord.c_A5C();
        ArchiveStream.Write(EndRecord.c_A5C(), 0, c_D7CA.c_YCEA);
        // Exactly c_WCEA bytes of the encoded comment are written, matching the length stored in
        // the end record.
        if (!string.IsNullOrEmpty(Comment)) {
            commentBytes = new byte[EndRecord.c_WCEA];
            System.Array.Copy(c_F8CA.c_DDK(Comment, CodePage), 0, commentBytes, 0, EndRecord.c_WCEA);
            ArchiveStream.Write(commentBytes, 0, EndRecord.c_WCEA);
        }
    }

    /// <summary>
    /// Adds DataOffset to the offset of every entry without the Directory attribute; for example,
    /// an offset of 0 becomes 1000 after a 1000-byte stub. Directory entries keep their offsets.
    /// </summary>
    public void ApplyDataOffset() {
        for (int i = 0; i < Entries.c_OE; i++) {
            if ((Entries[i].c_B5L & System.IO.FileAttributes.Directory) == 0) {
                Entries[i].c_O9CA += (uint)DataOffset;
            }
        }
    }

    /// <summary>
    /// When Owner.c_FCDA is set, the search still fills EndRecord and Comment, but the method
    /// reports true whatever it found.
    /// </summary>
    public bool CheckEndRecord() {
        long position = 0L;
        if (!Owner.c_FCDA) {
            return FindEndRecord(ref EndRecord, ref position);
        }
        FindEndRecord(ref EndRecord, ref position);
        return true;
    }

    /// <summary>
    /// True only when Entries.c_OE is positive and the first entry's c_O9CA is above zero; later
    /// entries are not examined.
    /// </summary>
    public bool HasEntryData() {
        if (Entries.c_OE > 0 && Entries[0].c_O9CA > 0L) {
            return true;
        }
        return false;
    }
}
