/*
 * Runs the server side of an SCP transfer on a session. c_8db453d8 reads the -t, -f, -p, -d and -r
 * flags and a single path, then either receives with RunSink or sends with RunSource. In sink mode
 * ProcessSinkLine handles one C, D, E or T line per call until the client stops. In source mode
 * SendItem walks the item tree, wrapping directories in D and E lines and passing files to
 * SendFile, which writes the T and C headers and the data. Every header the server sends waits for
 * ReadAck. currentPath, directoryDepth, the two times and the 8192-byte buffer are shared across
 * these steps.
 */
using System;

internal partial class ScpCommand : c_de {
    private bool recursive;
    private readonly char[] invalidPathChars;
    private readonly char[] wildcardChars;
    /// <summary>
    /// Last path segment holding a wildcard, split off the path in c_8db453d8; null when the source
    /// path has no '?' or '*'.
    /// </summary>
    private string fileMask;
    private bool targetIsDirectory;
    private bool preserveTimes;
    /// <summary>
    /// Raised by each D and lowered by each E, in both directions; in sink mode an E at depth 0
    /// ends the session.
    /// </summary>
    private int directoryDepth;
    private readonly c_w pathHelper;
    private DateTime modifiedTime;
    private DateTime accessedTime;
    private bool timesReceived;
    private readonly c_o fileSystem;
    private bool isWinScp;
    /// <summary>
    /// Reused for every chunk that SendFile writes; it is zero-filled before padding a short file.
    /// </summary>
    private readonly byte[] buffer;
    private readonly char[] separatorChars;
    private readonly c_db commandLine;
    private string currentPath;
    public ScpCommand(c_e session, c_db commandLine) : base(session) {
        this.fileSystem = session.get_CproIServerOperationCore();
        this.pathHelper = this.fileSystem.c_76c07223();
        this.currentPath = session.get_CproString1();
        this.buffer = new byte[8192];
        this.commandLine = commandLine;
        string client;
        session.get_CproDictionaryG2().TryGetValue("SSH_CLIENT", out client);
        // isWinScp turns on the one-hour daylight saving shifts in SendFile and in the T case of
        // ProcessSinkLine.
        if (client != null && client.StartsWith("WinSCP")) {
            this.isWinScp = true;
        }
        // Both separators are used by IsValidName to reject names that would reach outside the
        // current directory.
        this.separatorChars = new char[] { this.pathHelper.get_DirectorySeparatorChar(), this.pathHelper.get_AltDirectorySeparatorChar() };
        this.invalidPathChars = this.pathHelper.c_877b7698();
        this.wildcardChars = new char[] { '?', '*' };
    }
    /// <summary>
    /// Always writes the status byte. For a nonzero status it also passes a "scp:" message to
    /// c_a30b4fc, with trailing periods trimmed. For example, (1, "a.txt", "Invalid file name.")
    /// writes byte 1 followed by "scp: a.txt: Invalid file name". A null message becomes "Internal
    /// error".
    /// </summary>
    private void SendStatus(byte status, string path, string message) {
        this.get_WriteStream().WriteByte(status);
        if (status != 0) {
            if (message == null) {
                message = "Internal error";
            } else {
                message = message.TrimEnd('.');
            }
            if (path != null) {
                this.c_a30b4fc("scp: {0}: {1}", new object[] { path, message });
                return;
            }
            this.c_a30b4fc("scp: {0}", new object[] { message });
        }
    }
    /// <summary>
    /// The first zero byte tells the client the sink is ready. Lines are then handled until
    /// c_cc4ade4c returns null or ProcessSinkLine returns false.
    /// </summary>
    private void RunSink() {
        this.SendStatus(0, null, null);
        string line;
        do {
            line = this.c_cc4ade4c();
            if (line == null) {
                return;
            }
        } while (this.ProcessSinkLine(line));
    }
    /// <summary>
    /// A nonzero byte is followed by a text line, which is read as the peer's message and put into
    /// the thrown ScpException. Stream.ReadByte returns -1 at end of stream, so a closed stream
    /// also throws, with code -1.
    /// </summary>
    private void ReadAck() {
        int code = this.get_ReadStream().ReadByte();
        if (code != 0) {
            string message = this.c_cc4ade4c();
            throw new ScpException("Error " + code + " reported by the SCP sink (" + message + ").");
        }
    }
    /// <summary>
    /// ReadAck comes first because the receiving side announces readiness with a zero byte before
    /// any header is sent. An ScpException from any later ack ends the whole transfer here.
    /// </summary>
    private void RunSource() {
        try {
            this.ReadAck();
            c_x item;
            try {
                item = this.fileSystem.c_2b64e712(this.currentPath);
            } catch (c_y ex) {
                this.SendStatus(2, this.currentPath, ex.Message);
                return;
            }
            if (item == null) {
                this.SendStatus(2, this.currentPath, "No such file or directory.");
            } else {
                // With -d, a target that is not c_z.b clears both directory mode and recursion.
                // Without -d, only a c_z.a item can be sent unless -r was given.
                if (this.targetIsDirectory) {
                    if (item.get_ItemType() != c_z.b) {
                        this.targetIsDirectory = false;
                        this.recursive = false;
                    }
                } else if (item.get_ItemType() != c_z.a && !this.recursive) {
                    this.SendStatus(2, this.currentPath, "Not a regular file.");
                    return;
                }
                // isRoot is true only when a wildcard mask was split off. The root directory then
                // sends no D and E lines of its own, and only its matching children are sent.
                this.SendItem(item, this.currentPath, this.fileMask, this.fileMask != null);
            }
        } catch (ScpException ex) {
            this.c_8615a04f(ex);
        }
    }
    /// <summary>
    /// Returns false after reporting a c_y failure with status 2, and that return stops the rest of
    /// SendItem's walk.
    /// </summary>
    private bool SendFile(c_x item, string path) {
        try {
            if (this.preserveTimes) {
                this.modifiedTime = item.get_CproDateTime1();
                this.accessedTime = item.get_CproDateTime2();
                if (this.isWinScp) {
                    // For WinSCP clients, each time that falls in daylight saving time locally is
                    // moved back one hour. The T case of ProcessSinkLine moves it forward by the
                    // same hour.
                    if (this.modifiedTime.ToLocalTime().IsDaylightSavingTime()) {
                        this.modifiedTime = this.modifiedTime.AddHours(-1.0);
                    }
                    if (this.accessedTime.ToLocalTime().IsDaylightSavingTime()) {
                        this.accessedTime = this.accessedTime.AddHours(-1.0);
                    }
                }
                this.c_a30b4fc("T{0} 0 {1} 0", new object[] { c_bg.c_5706cd0c(this.modifiedTime), c_bg.c_5706cd0c(this.accessedTime) });
                this.ReadAck();
            }
            // The reader is always finished through c_cfa1c227, which receives whether the copy
            // loop completed.
            c_dm reader = this.fileSystem.c_e50b09fc(path, c_v.c, c_u.a);
            bool success = false;
            long remaining;
            try {
                remaining = item.get_CproInt64();
                // The header always carries mode 0700, the item's length and its name. After the
                // header, the sender must write exactly that many bytes.
                this.c_a30b4fc("C0700 {0} {1}", new object[] { remaining, item.get_CproString1() });
                this.ReadAck();
                // Each chunk is at most the buffer size. A read that returns 0 ends the loop early
                // and leaves remaining above zero.
                while (remaining > 0) {
                    this.c_686abd92();
                    int count = (int)Math.Min(remaining, this.buffer.Length);
                    count = reader.c_19bbef13(this.buffer, 0, count);
                    if (count == 0) {
                        break;
                    }
                    this.get_WriteStream().Write(this.buffer, 0, count);
                    remaining -= count;
                }
                success = true;
            } finally {
                reader.c_cfa1c227(success);
            }
            // The C header already promised the full length, so any shortfall is padded with zeros
            // to keep the stream aligned. For example, with 10000 declared and only 6000 read,
            // 4000 zero bytes follow.
            Array.Clear(this.buffer, 0, this.buffer.Length);
            while (remaining > 0) {
                this.c_686abd92();
                int count = (int)Math.Min(remaining, this.buffer.Length);
                this.get_WriteStream().Write(this.buffer, 0, count);
                remaining -= count;
            }
            // A zero byte after the data marks the end of the file; the peer's acknowledgement is
            // then awaited.
            this.get_WriteStream().WriteByte(0);
            this.ReadAck();
            return true;
        } catch (c_y ex) {
            this.SendStatus(2, path, ex.Message);
            return false;
        }
    }
    private bool SendItem(c_x item, string path, string mask, bool isRoot) {
        try {
            string name = item.get_CproString1();
            // Empty, "." and ".." names are treated as sent, so a walk never climbs or loops on
            // them.
            if (name.Length == 0 || name == "." || name == "..") {
                return true;
            }
            switch (item.get_ItemType()) {
            case c_z.a:
                return this.SendFile(item, path);
            case c_z.b:
                if (!isRoot) {
                    // A path ending in "/." keeps "." as the announced name instead of the item's
                    // real name.
                    string directoryName = path.EndsWith("/.") ? "." : name;
                    this.directoryDepth++;
                    this.c_a30b4fc("D0700 0 {0}", new object[] { directoryName });
                    this.ReadAck();
                }
                if (mask == null) {
                    mask = "*";
                }
                // A non-recursive, non-root directory is sent as an empty D and E pair without
                // listing its children.
                if (this.recursive || isRoot) {
                    c_dl listing = this.fileSystem.c_d7597d3a(path, mask);
                    try {
                        while (true) {
                            c_x child = listing.c_bf850f7f();
                            if (child == null) {
                                break;
                            }
                            // Children with the c_48.f or c_48.a flag are skipped.
                            if ((child.get_Enum48_0() & (c_48.f | c_48.a)) != 0) {
                                continue;
                            }
                            // Any failing child aborts the whole walk, and the finally block still
                            // releases the listing.
                            if (!this.SendItem(child, this.pathHelper.c_41794192(path, child.get_CproString1()), null, false)) {
                                return false;
                            }
                        }
                    } finally {
                        listing.c_cfa1c227(true);
                    }
                }
                // Closes the D opened above and restores the depth.
                if (!isRoot) {
                    this.c_a30b4fc("E", new object[0]);
                    this.ReadAck();
                    this.directoryDepth--;
                }
                return true;
            }
            return true;
        } catch (c_y ex) {
            this.SendStatus(2, path, ex.Message);
            return false;
        }
    }
    /// <summary>
    /// Returns true to keep reading lines and false to end the sink. Status 1 is always paired with
    /// continuing and status 2 with stopping. The only exceptions are the D case, which sends 0,
    /// and the C case, whose result comes from c_b8d41ef5.
    /// </summary>
    private bool ProcessSinkLine(string line) {
        if (line.Length == 0) {
            this.SendStatus(2, null, "Invalid line received.");
            return false;
        }
        char command = line[0];
        string target = this.currentPath;
        bool result;
        try {
            switch (command) {
            case 'C': {
                string[] parts = this.ParseCopyCommand(line);
                long length;
                if (parts == null) {
                    result = false;
                } else if (long.TryParse(parts[1], out length) && length >= 0) {
                    string fileName = parts[2];
                    if (!this.IsValidName(fileName, false)) {
                        this.SendStatus(1, fileName, "Invalid file name.");
                        result = true;
                    } else {
                        target = this.pathHelper.c_41794192(this.currentPath, fileName);
                        c_x existing = this.fileSystem.c_2b64e712(target);
                        // A c_z.a item, or no item at all, is handed to c_b8d41ef5. Any other
                        // existing item is refused, but the sink keeps running.
                        if (existing != null && existing.get_ItemType() != c_z.a) {
                            this.SendStatus(1, target, "Cannot create a file because a directory with an identical name already exists.");
                            result = true;
                        } else {
                            result = this.c_b8d41ef5(target, length);
                        }
                    }
                } else {
                    this.SendStatus(2, null, "Invalid file length.");
                    result = false;
                }
                break;
            }
            case 'D': {
                string[] parts = this.ParseCopyCommand(line);
                if (parts == null) {
                    result = false;
                } else {
                    string directoryName = parts[2];
                    if (!this.IsValidName(directoryName, true)) {
                        this.SendStatus(1, directoryName, "Invalid directory name.");
                        result = true;
                    } else {
                        target = this.pathHelper.c_41794192(this.currentPath, directoryName);
                        c_x existing = this.fileSystem.c_2b64e712(target);
                        // A missing directory is created. An existing c_z.b item is reused. Only
                        // after either outcome does the sink move into the directory and
                        // acknowledge.
                        if (existing == null) {
                            this.fileSystem.c_e390cd42(target);
                        } else if (existing.get_ItemType() != c_z.b) {
                            this.SendStatus(1, target, "A file with an identical name already exists.");
                            result = true;
                            break;
                        }
                        this.currentPath = target;
                        this.directoryDepth++;
                        this.SendStatus(0, null, null);
                        result = true;
                    }
                }
                break;
            }
            // The acknowledgement is sent before the depth check, so the final E is still answered
            // before the sink stops.
            case 'E':
                this.SendStatus(0, null, null);
                if (this.directoryDepth == 0) {
                    result = false;
                } else {
                    if (this.directoryDepth > 0) {
                        this.currentPath = this.pathHelper.c_41794192(this.currentPath, "..");
                    }
                    this.directoryDepth--;
                    result = true;
                }
                break;
            case 'T': {
                // Expects "T<mtime> 0 <atime> 0". For example, "T1000 0 2000 0" splits into
                // ["1000","0","2000","0"], and tokens 0 and 2 are parsed by c_bg.c_3542d14b.
                string[] times = line.Substring(1).Split(' ');
                if (times.Length != 4) {
                    this.SendStatus(2, null, "Invalid number of arguments.");
                    result = false;
                } else if (c_bg.c_3542d14b(times[0], out this.modifiedTime) && c_bg.c_3542d14b(times[2], out this.accessedTime)) {
                    if (this.isWinScp) {
                        if (this.modifiedTime.ToLocalTime().IsDaylightSavingTime()) {
                            this.modifiedTime = this.modifiedTime.AddHours(1.0);
                        }
                        if (this.accessedTime.ToLocalTime().IsDaylightSavingTime()) {
                            this.accessedTime = this.accessedTime.AddHours(1.0);
                        }
                    }
                    this.timesReceived = true;
                    this.SendStatus(0, null, null);
                    result = true;
                } else {
                    this.SendStatus(2, null, "Invalid time.");
                    result = false;
                }
                break;
            }
            // An unknown command letter is refused with status 1, and reading continues.
            default:
                this.SendStatus(1, null, "Unsupported SCP command.");
                result = true;
                break;
            }
        } catch (c_y ex) {
            this.SendStatus(1, target, ex.Message);
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Rejects null, empty, "..", invalid characters and separators. "." is accepted only when
    /// allowCurrent is set, which is the case for D lines.
    /// </summary>
    private bool IsValidName(string name, bool allowCurrent) {
        if (name == null || name.Length == 0) {
            return false;
        }
        if (name == ".") {
            return allowCurrent;
        }
        return !(name == "..") && name.IndexOfAny(this.invalidPathChars) < 0 && name.IndexOfAny(this.separatorChars) < 0;
    }
    /// <summary>
    /// Expects "X" plus four mode characters, a space, a length, a space and a name. For example,
    /// "C0644 12 a.txt" has its second space at index 8, giving ["0644","12","a.txt"]. A missing or
    /// empty length field makes space -1 or 6.
    /// </summary>
    private string[] ParseCopyCommand(string line) {
        if (line.Length >= 6 && line[5] == ' ') {
            int space = line.IndexOf(' ', 6);
            if (space <= 6) {
                this.SendStatus(2, null, "Invalid length.");
                return null;
            }
            string[] parts = new string[3];
            parts[0] = line.Substring(1, 4);
            parts[1] = line.Substring(6, space - 6);
            parts[2] = line.Substring(space + 1);
            return parts;
        }
        this.SendStatus(2, null, "Invalid command.");
        return null;
    }
    protected override void c_8db453d8() {
        try {
            bool sinkMode = this.commandLine.c_4031394f("t") != null;
            bool sourceMode = this.commandLine.c_4031394f("f") != null;
            this.preserveTimes = this.commandLine.c_4031394f("p") != null;
            this.targetIsDirectory = this.commandLine.c_4031394f("d") != null;
            this.recursive = this.commandLine.c_4031394f("r") != null;
            // True when both or neither of -t and -f are given. Each failure below calls
            // c_7670c5ee(1) before its status.
            if (sinkMode == sourceMode) {
                this.c_7670c5ee(1);
                if (!sinkMode) {
                    this.SendStatus(2, null, "Client mode is not currently supported.");
                } else {
                    this.SendStatus(2, null, "Cannot act both as the source and the sink.");
                }
            } else if (this.commandLine.get_CproListG1().Count > 1) {
                this.c_7670c5ee(1);
                this.SendStatus(2, null, "More than one target or source specified.");
            } else if (this.commandLine.get_CproListG1().Count == 0) {
                this.c_7670c5ee(1);
                this.SendStatus(2, null, "No target or source specified.");
            } else {
                string path = this.commandLine.get_CproListG1()[0];
                if (path.IndexOfAny(this.invalidPathChars) >= 0) {
                    this.c_7670c5ee(1);
                    this.SendStatus(2, null, "Invalid path.");
                } else {
                    this.currentPath = this.pathHelper.c_41794192(this.currentPath, path);
                    if (sinkMode) {
                        c_x item;
                        // A target without '/' that is not an existing c_z.b item is replaced by
                        // its parent, so a bare file name receives into the current directory.
                        if (path.IndexOf('/') < 0) {
                            item = this.fileSystem.c_2b64e712(this.currentPath);
                            if (item == null || item.get_ItemType() != c_z.b) {
                                this.currentPath = this.pathHelper.c_41794192(this.currentPath, "..");
                            }
                        }
                        // The directory is resolved again because the step above may have changed
                        // currentPath. A missing one is created, and one that is not c_z.b stops
                        // the command.
                        item = this.fileSystem.c_2b64e712(this.currentPath);
                        if (item == null) {
                            try {
                                this.fileSystem.c_e390cd42(this.currentPath);
                            } catch (c_y ex) {
                                this.c_7670c5ee(1);
                                this.SendStatus(2, this.currentPath, ex.Message);
                                return;
                            }
                        } else if (item.get_ItemType() != c_z.b) {
                            this.c_7670c5ee(1);
                            this.SendStatus(2, null, "Target is a file.");
                            return;
                        }
                        this.RunSink();
                    } else {
                        // The appended "/." makes SendItem announce the root with the name ".".
                        if (path.EndsWith("/.") || path.EndsWith("/./")) {
                            this.currentPath += "/.";
                        }
                        int index = this.currentPath.LastIndexOfAny(this.wildcardChars);
                        if (index >= 0) {
                            index = this.currentPath.LastIndexOf('/');
                            this.fileMask = this.currentPath.Substring(index + 1);
                            this.currentPath = this.currentPath.Substring(0, index);
                            this.targetIsDirectory = true;
                        } else {
                            this.fileMask = null;
                        }
                        this.RunSource();
                    }
                }
            }
        } catch (Exception ex) {
            this.c_8615a04f(ex);
            this.c_7670c5ee(1);
            this.SendStatus(2, null, "Internal server error.");
        }
    }
    /// <summary>
    /// Thrown only by ReadAck; RunSource catches it.
    /// </summary>
    private class ScpException : Exception {
        public ScpException(string message) : base(message) {
        }
    }
}
