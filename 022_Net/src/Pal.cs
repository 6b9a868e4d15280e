/*
 * Turns one line of a server's directory listing into an FtpFileInfo, or null when the line is a
 * header, separator, dot entry or unparsable. FileInfoClientRefine is the entry point. It sends
 * MLSx lines to the fact parser. It trims every other line and tries a fixed chain of format
 * parsers (EPLF, Unix, VMS, DOS, IBM 4690, z/OS, Tandem, Transnet, AS/400, then a bare-name
 * fallback), and the first non-null result wins. Most parsers read columns through UnixPiece, a
 * whitespace tokenizer that advances a shared index. They read numbers through the FactFile
 * helpers, which return -1 on bad input. Every successful parse ends in CreateFileInfo, which
 * rejects empty names and clamps negative sizes.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

using ComponentPro;

using ComponentPro.Net;

internal static class Pal
{
    // ======================================================================
    //  Utility methods for attempting to work out the year in a date for
    //  listing files that do not include the year.  This is a problem for
    //  any listing results, but particularly for Unix-style listing results.
    //  A date in the previous year that lies less than 350 days back is
    //  taken to be in that year, otherwise the current year is used.
    // ======================================================================
    static int GuessYear(int month, int day)
    {
        try
        {
            // Example: if now is early February, a December entry is about 50 days back in last
            // year and stays there, while a January entry is about 390 days back and moves to this
            // year.
            int year = DateTime.Now.Year - 1;
            TimeSpan diff = DateTime.Now - new DateTime(year, month, day);
            if (diff.TotalDays < 350.0) return year;
            return year + 1;
        }
        catch
        {
            // Building the date throws, for example, for 29 February when last year is not a leap
            // year, or for a month or day of -1 from a failed parse; the current year is used
            // then.
            return DateTime.Now.Year;
        }
    }

    // ======================================================================
    //  Fact file methods.
    // ======================================================================
    static long FactFileLong(string str)
    {
        // Returns -1 as the error value for null input, any non-digit character (including a
        // sign), an empty string (Int64.Parse throws on it) or a value too big for a long.
        if (str == null) return -1;
        // fact file integers are never in the scientific notation
        for (int ctr = 0; ctr < str.Length; ctr++)
        {
            if (!Char.IsDigit(str[ctr])) return -1;
        }
        try
        {
            return Int64.Parse(str);
        }
        catch
        {
            return -1;
        }
    }

    static uint FactFileFflag(string str, uint backup)
    {
        uint val;

        // Expects a prefix of two characters, such as "0x", and parses the rest as hex, so "0x400"
        // gives 1024; the caller checks that the length is at least 3, because Substring(2) throws
        // on shorter strings.
        if (!UInt32.TryParse(str.Substring(2), NumberStyles.HexNumber,
            CultureInfo.InvariantCulture, out val))
            val = backup;

        return val;
    }

    /// <summary>
    /// Only checks that every character is a digit, so an empty string passes here and is left for
    /// Int32.Parse to reject.
    /// </summary>
    static bool IsFactFileInt(string str)
    {
        if (str == null) return false;
        // fact file integers are never in the scientific notation
        for (int ctr = 0; ctr < str.Length; ctr++)
        {
            if (!Char.IsDigit(str[ctr])) return false;
        }

        return true;
    }

    /// <summary>
    /// Gives -1 for null, non-digit, empty or overflowing input; callers rely on -1 making DateTime
    /// construction throw or a "&lt;= 0" check fail.
    /// </summary>
    static int FactFileInt(string str)
    {
        if (!IsFactFileInt(str)) return -1;

        try
        {
            return Int32.Parse(str);
        }
        catch
        {
            return -1;
        }
    }

    // ======================================================================
    //  Unix-style listing methods.
    // ======================================================================
    static readonly string[] MonthCodes =  {
        "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec", // English
        "gen", "fév", "mär", "avr", "mai", "jui", "jui", "aou", "set", "okt", null, "dຜ", // Italian, German, French
        "jän", "fev", "maa", "abr", "maj", "giu", "lug", "ago", null, "out", null, "dez", // Swedish, Portugese, Finnish, Spanish
        "ene", null, null, null, "mag", null, null, "ago", null, "ott", null, "dic", // Spanish, misc
        null, null, null, null, "mei", null, null, "ag", null, null, null, "des" }; // Misc 


    /// <summary>
    /// The table has twelve columns per row, so index modulo 12 gives the month: "AGO" is
    /// lower-cased to "ago" at index 31, and 31 % 12 + 1 = 8. The first match wins, so a code that
    /// appears twice maps to its earlier column. Any string that is not three characters long, or
    /// is not found, gives 0.
    /// </summary>
    static int UnixMonth(string str)
    {
        if (str.Length != 3) return 0;
        str = str.ToLower();

        for (int i = 0; i < MonthCodes.Length; i++)
        {
            if (str == MonthCodes[i])
                return (i % 12) + 1;
        }

        return 0;
    }

    /// <summary>
    /// Skips spaces and tabs from idx, returns the run of non-blank characters there, and leaves
    /// idx on the blank after it or at str.Length. Example: "ab  cd" gives "ab" (idx 2), then "cd"
    /// (idx 6), then null with idx set to -1. Once idx is -1, every later call returns null.
    /// </summary>
    static string UnixPiece(string str, ref int idx)
    {
        if (idx < 0 || idx > str.Length)
        {
            idx = -1;
            return null;
        }

        if (idx == str.Length)
        {
            idx = -1;
            return null;
        }

        while (true)
        {
            if (str[idx] != ' ' && str[idx] != '\t') break;
            idx++;
            if (idx == str.Length)
            {
                idx = -1;
                return null;
            }
        }

        int start = idx;
        while (true)
        {
            if (str[idx] == ' ' || str[idx] == '\t') break;
            idx++;
            if (idx == str.Length) break;
        }

        return str.Substring(start, idx - start);
    }

    /// <summary>
    /// ESC followed by '[' starts an ANSI terminal sequence; UnixListingParse removes these
    /// sequences from colored listings.
    /// </summary>
    private static readonly string AnsiEsc = new string(new char[] { (char)27, '[' });

    // ======================================================================
    //  Parse an EPLF format line.
    // ======================================================================
    static FtpFileInfo FactListingParse(Ftp client, string line)
    {
        // EPLF lines are "+" followed by comma-terminated facts, a tab, and the name; the caller
        // guarantees at least two characters, so line[0] is safe.
        if (line[0] != '+') return null;

        FtpFileType ftype = FtpFileType.File;
        long fsize = 0;
        DateTime mtime = DateTime.MinValue;

        // split marks the first character of the current fact; each comma closes the fact from
        // split to ctr, and its first letter selects the case.
        int split = 1;
        // use somewhat regular format
        for (int ctr = 1; ctr < line.Length; ctr++)
        {
            if (line[ctr] == '\t')
            {
                // A fact is handled only when a comma ends it, so the last fact before the tab
                // must also end in a comma to count. A line with no tab at all gives null.
                string fname = line.Substring(ctr + 1, line.Length - ctr - 1);
                return CreateFileInfo(client, line, FtpFileOs.EpLf, fname, fsize,
                    ftype, mtime, DateTime.MinValue, null);
            }
            else if (line[ctr] == ',')
            {
                switch (line[split])
                {
                    case 's': // size, file only
                        fsize = FactFileLong(line.Substring(split + 1, ctr - split - 1));
                        break;
                    case '/': // type=dir
                        ftype = FtpFileType.Directory;
                        break;
                    case 'r': // type=file
                        ftype = FtpFileType.File;
                        break;
                    case 'm':// modification time, seconds since 1970
                        try
                        {
                            long fticks = Int64.Parse(line.Substring(split + 1, ctr - split - 1));
                            // This is the number of seconds from DateTime's year 1 to 1970. Adding
                            // it turns Unix seconds into DateTime ticks, and ToLocalTime treats
                            // the unspecified kind as UTC. A value that does not parse leaves
                            // mtime at MinValue.
                            const long UnixEpochSeconds = 62135596800L;
                            fticks = (fticks + UnixEpochSeconds) * TimeSpan.TicksPerSecond;
                            mtime = (new DateTime(fticks)).ToLocalTime();
                        }
                        catch { }
                        break;
                    default: break;
                }
                split = ctr + 1;
            }
        }

        return null;
    }

    #region MLSx

    /// <summary>
    /// Takes an MLSx time of yyyyMMddHHmmss with an optional fractional part. Everything from the
    /// dot on is cut off before the exact parse, so the fraction cannot break the fixed format.
    /// </summary>
    static DateTime MlsxTimePart(string time)
    {
        int dotpos = time.IndexOf('.');
        double fractMills = 0;
        if (dotpos >= 0)
        {
            string fractSecondsString = time.Substring(dotpos);
            try
            {
                fractMills = Double.Parse(fractSecondsString, NumberStyles.None, CultureInfo.InvariantCulture);
                    // Will return a fraction of 1.  We scale this.
                fractMills = fractMills * 1000;
            }
            catch (FormatException) { }
            // Strip the fractional seconds
            time = time.Substring(0, dotpos);
        }

        // Parse standard format.
        DateTime mtime;
        try
        {
            // The parsed value is treated as UTC and converted to local time. A value of the wrong
            // length or with out-of-range fields gives MinValue rather than an exception.
            mtime = DateTime.ParseExact(time, "yyyyMMddHHmmss",
                CultureInfo.InvariantCulture).ToLocalTime();
            if (fractMills != 0)
                // Add in the milliseconds if given
                mtime = mtime.AddMilliseconds(fractMills);
        }
        catch (FormatException) { return DateTime.MinValue; }

        return mtime;
    }

    /// <summary>
    /// The canonical form ends the facts with "; " before the name: "type=file;size=10; a.txt"
    /// gives spec "type=file;size=10" and name "a.txt". Without "; ", the first space splits them
    /// and a ';' is added, so the fact loop sees the same shape.
    /// </summary>
    private static string SplitMlsxField(string line, out string name)
    {
        name = null;

        string spec;
        int nsep = line.IndexOf("; ", StringComparison.Ordinal);
        if (nsep == -1)
        {
            // Not canonical: facts and name separated by a single space
            nsep = line.IndexOf(' ');
            if (nsep == -1) return null;
            spec = line.Substring(0, nsep) + ";";
            name = line.Substring(nsep + 1, line.Length - nsep - 1);
        }
        else
        {
            spec = line.Substring(0, nsep);
            name = line.Substring(nsep + 2, line.Length - nsep - 2);
        }
        // Dot entries are dropped here, before any fact is read, so both fact parsers return null
        // for them whatever their type is.
        if (name == "." || name == "..")
            return null;
        return spec;
    }

    /// <summary>
    /// Reads the facts from SplitMlsxField as name=value pairs. Fact names are compared in lower
    /// case, and facts the switch does not know are ignored. A fact without '=' rejects the whole
    /// line.
    /// </summary>
    internal static FtpFileInfo MachineProcessingListingParse(Ftp client, string line, bool enableCdirPdirFiles)
    {
        string name;
        string spec = SplitMlsxField(line, out name);
        if (spec == null)
            return null;

        long size = 0;
        FtpFileType ftype = FtpFileType.File;
        DateTime mtime = DateTime.MinValue,
                 ctime = DateTime.MinValue;
        uint winattr = 0;
        FtpFilePermissions uattr = FtpFilePermissions.None;
        string owner = null,
               group = null;

        int pos = 0;
        // pos jumps past each ';'. For "size=10;type=dir", the first pass reads size=10 and the
        // second reads type=dir, which ends at spec.Length.
        while (pos < spec.Length)
        {
            int pos2 = spec.IndexOf('=', pos);
            if (pos2 < 0)
                return null;
            int pos3 = spec.IndexOf(';', pos2);
            if (pos3 < 0)
                pos3 = spec.Length;

            string factName = spec.Substring(pos, pos2 - pos).ToLower(CultureInfo.InvariantCulture);
            string factValue = spec.Substring(pos2+1, pos3 - pos2 - 1);
            pos = pos3 + 1; 

            switch (factName)
            {
                case "size":
                    size = FactFileLong(factValue);
                    break;

                case "type":
                    switch (factValue.ToLower(CultureInfo.InvariantCulture))
                    {
                        case "file":
                            ftype = FtpFileType.File;
                            break;
                        case "dir":
                            ftype = FtpFileType.Directory;
                            break;
                        // Links, parent-directory entries and any unrecognised type (including
                        // os.* types) give null, so those entries never reach the caller's list.
                        case "link":
                            return null;
                        case "cdir":
                            if (enableCdirPdirFiles)
                                // This allows building of some legacy algorithms which need the CDIR/PDIR files to be returned
                                ftype = FtpFileType.Directory;
                            else
                                return null;       // current dir
                            break;
                        case "pdir":
                            return null;       // parent dir
                        default:
                            return null;
                    }
                    break;

                case "modify":
                    mtime = MlsxTimePart(factValue);
                    break;

                case "create":
                    ctime = MlsxTimePart(factValue);
                    break;

                case "unix.owner":
                    owner = factValue;
                    break;

                case "unix.group":
                    group = factValue;
                    break;

                case "unix.mode":
                    // Best support unix perms
                    if (factValue.StartsWith("0") && factValue.Length >= 2 && factValue.Length <= 4 && IsFactFileInt(factValue))
                    {
                        uattr = (FtpFilePermissions)Convert.ToInt32(factValue, 8);
                    }
                    break;

                case "win32.ea":
                    if (factValue.StartsWith("0x") && factValue.Length >= 3)
                        winattr = FactFileFflag(factValue, 0);
                    break;
            }
        }

        // Only bit 0x400 of the win32.ea value is used, and it sets the hidden flag. When the fact
        // is missing, winattr stays 0 and the entry is not hidden.
        bool hidden = ((winattr & 0x400) != 0);
        return CreateFileInfo(client, line, FtpFileOs.Mlsd, name, size, ftype, hidden, 
            mtime, ctime, null, uattr, owner, group);
    }

    /// <summary>
    /// Uses the same fact walk as MachineProcessingListingParse but stops at the first type fact.
    /// It normalises cdir and pdir to "dir" and os.* to "file". It returns null when there is no
    /// type fact, the facts are malformed, or the name is a dot entry.
    /// </summary>
    internal static string MachineProcessingListingGetType(string line)
    {
        string name;
        string spec = SplitMlsxField(line, out name);
        if (spec == null)
            return null;

        int pos = 0;
        while (pos < spec.Length)
        {
            int pos2 = spec.IndexOf('=', pos);
            if (pos2 < 0)
                return null;
            int pos3 = spec.IndexOf(';', pos2);
            if (pos3 < 0)
                pos3 = spec.Length;

            string factName = spec.Substring(pos, pos2 - pos).ToLower(CultureInfo.InvariantCulture);
            string factValue = spec.Substring(pos2 + 1, pos3 - pos2 - 1);
            pos = pos3 + 1;

            if (factName == "type")
            {
                string type = factValue.ToLower(CultureInfo.InvariantCulture).Trim();
                if (type == "pdir" || type == "cdir")
                    return "dir";
                if (type.StartsWith("os.", StringComparison.Ordinal))
                    return "file";
                return type;
            }
        }

        return null;
    }

    #endregion

    // ======================================================================
    //  Parse a regular unix format line.
    // ======================================================================
    //
    //  I have been unable to find documentation on different flavors of unix listing
    //  results, so this is here to handle lots of the different leading characters
    //  that show up on our first set of test servers...
    //
    static FtpFileInfo UnixListingParse(Ftp client, string line)
    {
        // The first character must be one of the Unix type letters; this is what keeps other
        // formats out of this parser.
        if ("-bcdlpsI".IndexOf(line[0]) < 0) return null;

        int idx = 0;
        int backoff;
        // Each ESC '[' up to and including the next 'm' is removed. "\x1b[01;34mdocs\x1b[0m"
        // becomes "docs". An unterminated sequence rejects the line.
        while ((idx = line.IndexOf(AnsiEsc, StringComparison.Ordinal)) >= 0)
        {
            backoff = line.IndexOf('m', idx);
            if (backoff < 0) return null;
            line = line.Substring(0, idx) + line.Substring(backoff + 1);
        }

        idx = 0;
        long size = 0;

        string token;
        int umonth = 0;
        int day = 0;
        int ayear = 0;
        int uhr = 0;
        int umin = 0;
        FtpFileType fileType;
        string owner = null;
        string group = null;

        // first character tells us what type it is
        switch (line[0])
        {
            case 'd': fileType = FtpFileType.Directory; break;
            case 'l': fileType = FtpFileType.Symlink; break;
            default: fileType = FtpFileType.File; break;
        }
        token = UnixPiece(line, ref idx);
        if (token == null) return null;
        FtpFilePermissions perm = FtpFilePermissions.None;
        // Only a ten-character mode string is decoded. Positions 1 to 9 are checked, with the mask
        // moving down one bit from OwnerRead at each position. Any character other than '-' sets
        // its bit, so in "-rwxr-x---" positions 1, 2, 3, 4 and 6 are set.
        if (token.Length == 10)
        {
            FtpFilePermissions mask = FtpFilePermissions.OwnerRead;
            for (int i = 1; i < 10; i++)
            {
                if (token[i] != '-') perm |= mask;
                mask = (FtpFilePermissions)((int)mask >> 1);
            }
        }

        token = UnixPiece(line, ref idx);
        if (token == null) return null;

        // tokenList starts with four null slots, and tokenIndex0..3 form a window over the last
        // four tokens before the month. When a token is added, all four indexes move up by one, so
        // after the month tokenIndex3 holds the token just before it.
        IList<string> tokenList = new List<string>();
        tokenList.Add(null); tokenList.Add(null); tokenList.Add(null); tokenList.Add(null);
        int tokenIndex0 = 0, tokenIndex1 = 1, tokenIndex2 = 2, tokenIndex3 = 3;

        // With a "folder" marker, the next token is consumed and nothing is stored. Otherwise the
        // link count goes into slot 2 and the next token (normally the owner) into slot 3.
        if (token == "folder")
        {
            token = UnixPiece(line, ref idx);
            if (token == null) return null;
        }
        else
        {
            // got a number... process normally
            tokenList[tokenIndex2] = token;
            tokenList[tokenIndex3] = UnixPiece(line, ref idx);
        }

        // Every token before a recognised month is added to the list. A line with no month token
        // runs out of tokens and gives null.
        while (true)
        {
            token = UnixPiece(line, ref idx);
            if (token == null) return null;
            umonth = UnixMonth(token);
            if (umonth != 0) break;
            tokenIndex0 = tokenIndex1;
            tokenIndex1 = tokenIndex2;
            tokenIndex2 = tokenIndex3;
            ++tokenIndex3;
            tokenList.Add(token);
        }

        string ftoken = UnixPiece(line, ref idx);
        if (ftoken == null) return null;
        // When the token after the month has at most two characters, it is the day. The window
        // moves once more over an added null, so the size sits at tokenIndex2. Trace "1 user group
        // 1234 Jan 5 12:00": the window ends on user, group, 1234, null.
        if (ftoken.Length <= 2)
        {
            day = FactFileInt(ftoken);
            ftoken = UnixPiece(line, ref idx);
            if (ftoken == null) return null;

            tokenIndex0 = tokenIndex1;
            tokenIndex1 = tokenIndex2;
            tokenIndex2 = tokenIndex3;
            ++tokenIndex3;
            tokenList.Add(null);
        }
        else
        {
            // Otherwise the day came before the month (as in "5 Jan") and is the last token in the
            // window, and this ftoken is the time or year.
            day = FactFileInt(tokenList[tokenIndex3]);
        }

        if (day <= 0) return null;

        // ilsize is tried first. siz4ls, one slot later, is used only when ilsize is not a number.
        long ilsize = FactFileLong(tokenList[tokenIndex2]);
        long siz4ls = FactFileLong(tokenList[tokenIndex3]);

        int sizeIndex = -1, spaceIndex = -1;
        // A token ending in ',' before the number marks a device's "major, minor" pair. The size
        // is then 0, and owner and group are read one slot earlier than usual. For "root sys 4,
        // 64" this gives root and sys.
        if (ilsize >= 0)
        {
            if (tokenList[tokenIndex1] != null && tokenList[tokenIndex1].EndsWith(",", StringComparison.Ordinal))
            {
                if (tokenIndex0 > 0)
                {
                    sizeIndex = tokenIndex0 - 1;
                    spaceIndex = tokenIndex1 - 1;
                }
                size = 0;
            }
            else
            {
                sizeIndex = tokenIndex0;
                spaceIndex = tokenIndex1;
                size = ilsize;
            }
        }
        else if (siz4ls >= 0)
        {
            if (tokenList[tokenIndex2] != null && tokenList[tokenIndex2].EndsWith(",", StringComparison.Ordinal))
            {
                sizeIndex = tokenIndex1 - 1;
                spaceIndex = tokenIndex2 - 1;
                size = 0;
            }
            else
            {
                sizeIndex = tokenIndex1;
                spaceIndex = tokenIndex2;
                size = siz4ls;
            }
        }
        else
        {
            size = 0;
        }


        // sizeIndex and spaceIndex hold the owner and group positions. From slot 4 on, both
        // columns were present. At slot 3, only one column sat between the link count and the
        // size.
        if (spaceIndex != -1 && spaceIndex >= 4)
        {
            owner = tokenList[sizeIndex];
            group = tokenList[spaceIndex];
        }
        else if (spaceIndex != -1 && spaceIndex == 3)
        {
            // With a single column, group always takes that token, and owner takes it too unless
            // it is "nogroup".
            string groupOrOwner;
            group = groupOrOwner = tokenList[spaceIndex];

            if (String.CompareOrdinal(groupOrOwner, "nogroup") == 0)
                group = groupOrOwner;
            else
                owner = groupOrOwner;
        }

        // "h:mm" and "hh:mm" are times and mean the year is missing. Any other token of four or
        // more characters is taken as a year, and shorter tokens reject the line.
        if (ftoken.Length == 4 && ftoken[1] == ':')
        {
            uhr = FactFileInt(ftoken.Substring(0, 1));
            umin = FactFileInt(ftoken.Substring(2, 2));
        }
        else if (ftoken.Length == 5 && ftoken[2] == ':')
        {
            uhr = FactFileInt(ftoken.Substring(0, 2));
            umin = FactFileInt(ftoken.Substring(3, 2));
        }
        else if (ftoken.Length >= 4)
        {
            ayear = FactFileInt(ftoken);
        }
        else
        {
            return null;
        }

        // With no year, or a year that failed to parse, GuessYear picks the year from the month
        // and day.
        if (ayear <= 0) ayear = GuessYear(umonth, day);

        DateTime modTime;
        try
        {
            modTime = new DateTime(ayear, umonth, day, uhr, umin, 0);
        }
        catch
        {
            // An invalid day, such as 31 in a 30-day month, falls back to the first of that month.
            // Only when that also fails does the date become MinValue.
            try { modTime = new DateTime(ayear, umonth, 1, uhr, umin, 0); }
            catch { modTime = DateTime.MinValue; }
        }

        // The name is the rest of the line after the time or year token, not a single token, so
        // spaces inside names are kept. A line that ends at that token gives an empty name and
        // null.
        string fileName = line.Substring(idx);
        string linkName = null;
        if (fileType == FtpFileType.Symlink)
        {
            // pull out a "name -> linkname" property of a symlink
            idx = fileName.LastIndexOf(" -> ", StringComparison.Ordinal);
            // The last " -> " separates a symlink's name from its target; when there is no arrow,
            // the target is set to the whole name.
            if (idx > 0)
            {
                linkName = fileName.Substring(idx + 4).Trim();
                fileName = fileName.Substring(0, idx);
            }
            else linkName = fileName;
        }

        fileName = fileName.Trim();
        // Empty names and the "." and ".." entries give null, so they are left out of the results.
        return (fileName.Length == 0 || fileName == "." || fileName == "..") ? null :
            CreateFileInfo(client, line, FtpFileOs.Unix, fileName, size, fileType, false,
            modTime, DateTime.MinValue, linkName, perm, owner, group);
    }

    // ======================================================================
    //  Parse a VMS format line.
    // ======================================================================
    //
    static FtpFileInfo VmsListingParse(Ftp client, string line)
    {
        int idx;
        string token;

        idx = 0;

        // The first token must contain the ';' version separator: "DATA.DIR;1" is a directory
        // named "DATA", and "A.TXT;3" is a file named "A.TXT".
        token = UnixPiece(line, ref idx);
        if (token == null) return null;

        int pos = token.IndexOf(';');
        if (pos < 0) return null;

        FtpFileType ftype = FtpFileType.File;

        string name = token.Substring(0, pos);
        if (name.EndsWith(".DIR", StringComparison.Ordinal))
        {
            ftype = FtpFileType.Directory;
            name = name.Substring(0, name.Length - 4);
        }

        token = UnixPiece(line, ref idx);
        if (token == null) return null;

        long size = 0;

        long nsize = FactFileLong(token);
        // A plain number is a block count at 512 bytes per block, so 4 gives 2048. Otherwise a
        // "used/allocated" pair is read, and the block count after '/' gives the size.
        if (nsize >= 0)
        {
            size = nsize * 512;
        }
        else
        {
            pos = token.LastIndexOf('/');
            if (pos > 0)
            {
                nsize = FactFileLong(token.Substring(pos + 1));
                if (nsize > 0) size = nsize * 512;
            }
        }

        // A zero size with a '%' token means the server printed a message instead of a size. An
        // entry of type VmsError is returned so the line still reaches the caller.
        if (size == 0 && token[0] == '%')
            // VMS non-multinet error message
            return CreateFileInfo(client, line, FtpFileOs.VmsError, name, 0,
                ftype, DateTime.MinValue, DateTime.MinValue, null);

        token = UnixPiece(line, ref idx);
        if (token == null) return null;
        // The date is day-MMM-year, with the month read by UnixMonth. A token without exactly two
        // dashes is also treated as a message line.
        string[] ymd = token.Split('-');
        if (ymd.Length != 3)
            // VMS non-multinet error message
            return CreateFileInfo(client, line, FtpFileOs.VmsError, name, 0,
                ftype, DateTime.MinValue, DateTime.MinValue, null);

        int mday = FactFileInt(ymd[0]);
        int umonth = UnixMonth(ymd[1]);
        int ayear = FactFileInt(ymd[2]);

        token = UnixPiece(line, ref idx);
        if (token == null) return null;
        // Adding ":00" lets "hh:mm" gain zero seconds: "12:30" gives three parts, and
        // "12:30:15.25" gives five. Anything outside 3 to 5 parts rejects the line.
        string[] hms = (token + ":00").Split(':', '.');
        if (hms.Length < 3 || hms.Length > 5)
            return null;

        int uhour = FactFileInt(hms[0]);
        int uminute = FactFileInt(hms[1]);
        int usecond = FactFileInt(hms[2]);

        DateTime modTime;
        try
        {
            modTime = new DateTime(ayear, umonth, mday, uhour, uminute, usecond);
        }
        catch
        {
            modTime = DateTime.MinValue;
        }

        return CreateFileInfo(client, line, FtpFileOs.Vms, name,
            size, ftype, modTime, DateTime.MinValue, null);
    }

    static FtpFileInfo DosListingParse(Ftp client, string line)
    {
        // Expects "MM-dd-yy time size-or-<DIR> name". A first token that does not split into three
        // dash-separated parts rejects the line, so this parser stays out of the Unix and VMS
        // shapes.
        int idx2 = 0;
        string token = UnixPiece(line, ref idx2);

        if (token == null)
            return null;

        string[] mdy = token.Split('-');
        if (mdy.Length != 3)
            return null;

        int umonth = FactFileInt(mdy[0]);
        int mday = FactFileInt(mdy[1]);
        int ayear = FactFileInt(mdy[2]);

        // Two-digit years below 50 go to 2000 onward, and 50 to 99 go to the 1900s; four-digit
        // years are kept as they are.
        if (ayear < 50)
            ayear += 2000;
        else if (ayear < 100)
            ayear += 1900;

        token = UnixPiece(line, ref idx2);
        if (token == null)
            return null;

        bool pmHour = false;
        bool amHour = false;

        // pmHour marks any AM or PM suffix, and amHour marks PM in particular. Both suffix letters
        // are cut off before the split.
        if (token.EndsWith("M", StringComparison.Ordinal))
        {
            pmHour = true;
            amHour = token.EndsWith("PM", StringComparison.Ordinal);
            token = token.Substring(0, token.Length - 2);
        }

        string[] ymd = (token + ":00").Split(':');
        if (ymd.Length < 3 || ymd.Length > 4)
            return null;

        int uhour = FactFileInt(ymd[0]);
        int uminute = FactFileInt(ymd[1]);
        int usecond = FactFileInt(ymd[2]);

        // 12 becomes 0, and PM adds 12: "12:15AM" gives hour 0, "12:15PM" gives 12, and "01:30PM"
        // gives 13.
        if (pmHour)
        {
            if (uhour == 12) uhour = 0;
            if (amHour) uhour += 12;
        }

        token = UnixPiece(line, ref idx2);
        if (token == null)
            return null;

        long size = FactFileLong(token);

        FtpFileType ftype;
        // A size column that is not a number, such as "<DIR>", makes the entry a directory of size
        // 0.
        if (size < 0)
        {
            size = 0;
            ftype = FtpFileType.Directory;
        }
        else
        {
            ftype = FtpFileType.File;
        }

        DateTime modTime;
        try
        {
            modTime = new DateTime(ayear, umonth, mday, uhour, uminute, usecond);
        }
        catch
        {
            modTime = DateTime.MinValue;
        }


        // idx2 sits on the blank after the size column, so skipping one character and trimming
        // leaves the name with its inner spaces.
        string fname = line.Substring(idx2 + 1).Trim();
        return CreateFileInfo(client, line, FtpFileOs.Dos, fname, size, ftype, modTime, DateTime.MinValue, null);
    }

    static FtpFileInfo Ibm4690ListingParse(Ftp client, string line)
    {
        // IBM 4690 lines start with a numeric size; a non-numeric first token rejects the line.
        int idx2 = 0;
        string token = UnixPiece(line, ref idx2);
        if (token == null)
            return null;

        long size = FactFileLong(token);
        if (size < 0)
            return null;

        FtpFileType ftype = FtpFileType.File;

        token = UnixPiece(line, ref idx2);
        if (token == null)
            return null;

        // Watch for the DIR marker, which indicates a subdir.
        string[] mdy;
        // Tokens are skipped until one has ten characters and three dash-separated parts, which is
        // taken as the date. A "DIR" token anywhere before that marks a directory. Running out of
        // tokens gives null.
        while (true)
        {
            if (token == "DIR")
                ftype = FtpFileType.Directory;

            token = UnixPiece(line, ref idx2);
            if (token == null)
                return null;

            if (token.Length == 10)
            {
                mdy = token.Split('-');
                if (mdy.Length == 3)
                {
                    break;
                }
            }
        }

        // These are in month-day-year order; the pivot below affects only years under 100.
        int umonth = FactFileInt(mdy[0]);
        int mday = FactFileInt(mdy[1]);
        int ayear = FactFileInt(mdy[2]);

        // two-digit years
        if (ayear < 50)
            ayear += 2000;
        else if (ayear < 100)
            ayear += 1900;

        token = UnixPiece(line, ref idx2);
        if (token == null)
            return null;

        // The time gets the same ":00" padding as in the DOS format, so "hh:mm" and "hh:mm:ss" are
        // both accepted.
        string[] hms = (token + ":00").Split(':');
        if (hms.Length < 3 || hms.Length > 4)
            return null;

        int uhour = FactFileInt(hms[0]);
        int uminute = FactFileInt(hms[1]);
        int usecond = FactFileInt(hms[2]);

        DateTime modTime;
        try
        {
            modTime = new DateTime(ayear, umonth, mday, uhour, uminute, usecond);
        }
        catch
        {
            modTime = DateTime.MinValue;
        }

        string fname = line.Substring(idx2 + 1).Trim();
        return CreateFileInfo(client, line, FtpFileOs.Ibm4690, fname, size, ftype, 
            modTime, DateTime.MinValue, null);
    }

    // Parses a Transnet listing: exactly six columns, the fifth being the file name
    // and the sixth its size. Lines made of dashes only are separators and are skipped.
    static FtpFileInfo TransnetListingParse(Ftp client, string line, out bool skipRecord)
    {
        // An empty line also counts as all dashes, but the caller never passes one, because it
        // rejects lines under two characters.
        bool allDashes = true;
        for (int ctr = 0; ctr < line.Length; ctr++)
        {
            if (line[ctr] != '-') { allDashes = false; break; }
        }
        skipRecord = false;
        if (allDashes) { skipRecord = true; return null; }

        int idx2 = 0;
        string token1 = UnixPiece(line, ref idx2);
        if (token1 == null)
            return null;

        string token2 = UnixPiece(line, ref idx2);
        if (token2 == null)
            return null;

        string token3 = UnixPiece(line, ref idx2);
        if (token3 == null)
            return null;

        string token4 = UnixPiece(line, ref idx2);
        if (token4 == null)
            return null;

        // This is the file name
        string token5 = UnixPiece(line, ref idx2);
        if (token5 == null)
            return null;

        string token6 = UnixPiece(line, ref idx2);
        if (token6 == null)
            return null;

        // A seventh token means the line is not this format, so exactly six columns are required.
        string token7 = UnixPiece(line, ref idx2);
        if (token7 != null)
            return null;

        long size;
        if (!long.TryParse(token6, out size))
            return null;

        return CreateFileInfo(client, line, FtpFileOs.Transnet, token5, size, FtpFileType.File, DateTime.MinValue, DateTime.MinValue, null);
    }

    // Parses a Nonstop GUARDIAN format listing with a dd-MMM-yy date and an hh:mm:ss time.
    static FtpFileInfo TandemGuardianListingParse(Ftp client, string line)
    {
        int idx2 = 0;
        string filename = UnixPiece(line, ref idx2);
        if (filename == null)
            return null;

        string filecode = UnixPiece(line, ref idx2);
        if (filecode == null)
            return null;

        string filesEof = UnixPiece(line, ref idx2);
        if (filesEof == null)
            return null;

        string lastDate = UnixPiece(line, ref idx2);
        if (lastDate == null)
            return null;

        string lastTime = UnixPiece(line, ref idx2);
        if (lastTime == null)
            return null;

        // The column header row is recognised by its five words and skipped.
        if (filename == "File" && filecode == "Code" && filesEof == "EOF" && lastDate == "Last" && lastTime == "Modification")
        {
            return null;
        }
        else if (lastDate.Length == 9 || lastDate.Length == 8)
        {
            // A date of 8 or 9 characters ("d-MMM-yy" or "dd-MMM-yy") must come with an
            // eight-character "hh:mm:ss" time; other lines give null.
            if (lastTime.Length != 8)
                return null;

            string fname = filename;

            long size = FactFileLong(filesEof);

            //dd-MMM-yy format
            string[] mdy = lastDate.Split('-');
            // When the date does not split into three parts, the entry is still returned with no
            // time.
            if (mdy.Length != 3)
                return CreateFileInfo(client, line, FtpFileOs.TandemGuardian, fname, size, FtpFileType.File, DateTime.MinValue, DateTime.MinValue, null);

            int uday = FactFileInt(mdy[0]);
            int umonth = UnixMonth(mdy[1]);
            int uyear = FactFileInt(mdy[2]);

            if (uyear < 50)
                uyear += 2000;
            else if (uyear < 100)
                uyear += 1900;

            string[] hms = lastTime.Split(':');
            // When the time does not split into three parts, only the date is kept, or MinValue if
            // the date is invalid.
            if (hms.Length != 3)
            {
                DateTime ymd;
                try
                {
                    ymd = new DateTime(uyear, umonth, uday);
                }
                catch
                {
                    ymd = DateTime.MinValue;
                }

                return CreateFileInfo(client, line, FtpFileOs.TandemGuardian, fname, size, FtpFileType.File, ymd, DateTime.MinValue, null);
            }

            int uhour = FactFileInt(hms[0]);
            int uminute = FactFileInt(hms[1]);
            int usecond = FactFileInt(hms[2]);

            DateTime modTime;
            try
            {
                modTime = new DateTime(uyear, umonth, uday, uhour, uminute, usecond);
            }
            catch
            {
                modTime = DateTime.MinValue;
            }

            return CreateFileInfo(client, line, FtpFileOs.TandemGuardian, fname, size, FtpFileType.File, modTime, DateTime.MinValue, null);
        }

        return null;
    }

    static FtpFileInfo ZosListingParse(Ftp client, string line)
    {
        int idx2 = 0;

        // The first three columns are volume, unit and the ten-character referred date; the header
        // row starting "Volume Unit Referred" is skipped.
        string volume = UnixPiece(line, ref idx2);
        if (volume == null)
            return null;

        string unit = UnixPiece(line, ref idx2);
        if (unit == null)
            return null;

        string referred = UnixPiece(line, ref idx2);
        if (referred == null)
            return null;

        if (volume == "Volume" && unit == "Unit" && referred == "Referred")
            return null;

        if (referred.Length != 10)
            return null;

        string ext = null;
        string org = null;
        string dsname;
        // All remaining tokens are read. ext ends as the last token, which is the data set name,
        // and org as the one before it, which is the organisation.
        while (true)
        {
            dsname = UnixPiece(line, ref idx2);
            if (dsname == null)
                break;
            org = ext;
            ext = dsname;
        }

        string orgCopy = org;
        string orgCmp = orgCopy;
        // Only PS, PO and PO-E organisations are accepted, and the referred date must start with
        // 19 or 20. Size and times are not read, so they stay 0 and MinValue.
        if (orgCmp == null || ((orgCmp != "PS") && (orgCmp != "PO") && (orgCmp != "PO-E")))
            return null;

        if (!referred.StartsWith("20", StringComparison.Ordinal) && !referred.StartsWith("19", StringComparison.Ordinal))
            return null;

        return CreateFileInfo(client, line, FtpFileOs.Zos, ext, 0, FtpFileType.File, DateTime.MinValue, DateTime.MinValue, null);
    }

    static FtpFileInfo As400ListingParse(Ftp client, string line)
    {
        int idx2 = 0;

        // The columns are owner, size, an eight-character date, an eight-character time, an object
        // type starting with '*', and the name.
        string owner = UnixPiece(line, ref idx2);
        if (owner == null)
            return null;

        string sizeToken = UnixPiece(line, ref idx2);
        if (sizeToken == null)
            return null;

        string date = UnixPiece(line, ref idx2);
        if (date == null)
            return null;

        string time = UnixPiece(line, ref idx2);
        if (time == null)
            return null;

        string objectType = UnixPiece(line, ref idx2);
        if (objectType == null)
            return null;

        string fname = UnixPiece(line, ref idx2);
        if (fname == null)
            return null;

        if (date.Length != 8 || time.Length != 8 || objectType.Length == 0 || objectType[0] != '*' || fname.Length == 0)
            return null;

        string[] ymd = date.Split('.', '/', '-');
        if (ymd.Length != 3)
            return null;

        int umonth, uday, uyear;
        // With no configured format, the separator at position 2 picks the order: '.' is
        // day.month.year, '/' is month/day/year, and '-' is year-month-day.
        if (client == null || client.As400DateFormat == null)
        {
            switch (date[2])
            {
                case '.':
                    uday = FactFileInt(ymd[0]);
                    umonth = FactFileInt(ymd[1]);
                    uyear = FactFileInt(ymd[2]);
                    break;
                case '/':
                    umonth = FactFileInt(ymd[0]);
                    uday = FactFileInt(ymd[1]);
                    uyear = FactFileInt(ymd[2]);
                    break;
                case '-':
                    uyear = FactFileInt(ymd[0]);
                    umonth = FactFileInt(ymd[1]);
                    uday = FactFileInt(ymd[2]);
                    break;
                default:
                    return null;
            }
        }
        else
        {
            // Each letter of the configured format names the part at the same position, so "ymd"
            // reads year, month, day.
            string format = client.As400DateFormat.ToLower(CultureInfo.InvariantCulture);
            uyear = uday = umonth = 0;
            for (int i = 0; i < format.Length; i++)
            {
                switch (format[i])
                {
                    case 'm': umonth = FactFileInt(ymd[i]); break;
                    case 'd': uday = FactFileInt(ymd[i]); break;
                    case 'y': uyear = FactFileInt(ymd[i]); break;
                    default:
                        // This exception is not caught anywhere in this class, so it leaves
                        // FileInfoClientRefine and ends the parse of the line.
                        throw new InvalidOperationException("invalid character in As400ListingDateFormat.");
                }
            }
        }

        string[] hms = time.Split(':');
        if (hms.Length != 3)
            return null;

        int uhour = FactFileInt(hms[0]);
        int uminute = FactFileInt(hms[1]);
        int usecond = FactFileInt(hms[2]);

        // The date is eight characters, so the year has two digits: below 80 means 2000 onward,
        // otherwise the 1900s, and 95 gives 1995.
        if (uyear < 80)
            uyear += 2000;
        else
            uyear += 1900;

        DateTime modTime;
        try
        {
            modTime = new DateTime(uyear, umonth, uday, uhour, uminute, usecond);
        }
        catch
        {
            modTime = DateTime.MinValue;
        }

        long ul = FactFileLong(sizeToken);
        FtpFileType ft;

        // For a *DIR object, trailing slashes are trimmed from the name and the size is set to 0.
        if (objectType == "*DIR")
        {
            ft = FtpFileType.Directory;
            fname = fname.TrimEnd('/');
            ul = 0;
        }
        else
            ft = FtpFileType.File;

        return CreateFileInfo(client, line, FtpFileOs.As400, fname, ul, ft, false,
            modTime, DateTime.MinValue, null, FtpFilePermissions.None, owner, null);
    }

    static FtpFileInfo UnknownListingParse(Ftp client, string line)
    {
        // The fallback accepts a line as a bare file name only if it has no space or listing
        // punctuation, so "readme.txt" becomes a file of that name.
        if (line.IndexOfAny(new char[] { ' ', '$', ':', '[', ']', '<', '>' }) >= 0)
            return null;
        return CreateFileInfo(client, line, FtpFileOs.Unknown, line, 0L, FtpFileType.File,
            DateTime.MinValue, DateTime.MinValue, null);
    }

    /// <summary>
    /// Shorter overload: the entry is not hidden, has no permissions and has no owner or group.
    /// </summary>
    private static FtpFileInfo CreateFileInfo(Ftp client, string line, FtpFileOs os,
       string name, long size, FtpFileType type, DateTime mtime, DateTime ctime, string symlink)
    {
        return CreateFileInfo(client, line, os, name, size, type, false, mtime, ctime, symlink,
            FtpFilePermissions.None, null, null);
    }

    private static FtpFileInfo CreateFileInfo(Ftp client, string line, FtpFileOs os,
        string name, long size, FtpFileType type, bool hidden, DateTime mtime, DateTime ctime,
        string symlink, FtpFilePermissions upermissions, string uowner, string ugroup)
    {
        // Negative sizes (the -1 error value from FactFileLong) become 0, so a size that fails to
        // parse never rejects an entry.
        if (size < 0) size = 0;
        // A null or empty name gives null, which the callers read as "no entry".
        if (String.IsNullOrEmpty(name))
            return null;
        return new FtpFileInfo(client, line, os, name, size,
            type, hidden, mtime, ctime, symlink, upermissions, uowner, ugroup);
    }

    public static FtpFileInfo FileInfoClientRefine(Ftp client, string line, FtpListingCommand
        listingCommand)
    {
        if (line == null) return null;

        // MLSx lines skip the trimming and the format chain entirely; client is dereferenced for
        // the option, so it must not be null on this path.
        if (listingCommand == FtpListingCommand.MachineProcessingList)
            return MachineProcessingListingParse(client, line,
                client.OptionInternalMachineProcessingList.EnableMachineProcessingListingParsing);
        // Trimming and the two-character minimum let the parsers below index line[0] and line[1]
        // without checking.
        line = line.Trim();
        if (line.Length < 2) return null;

        // EPLF format
        FtpFileInfo res = FactListingParse(client, line);
        // The order of the chain matters: each parser returns null for lines outside its format,
        // and the first non-null result is used.
        if (res != null) return res;

        // Unix format
        res = UnixListingParse(client, line);
        if (res != null) return res;

        // VMS format
        res = VmsListingParse(client, line);
        if (res != null) return res;

        // DOS format
        res = DosListingParse(client, line);
        if (res != null) return res;

        // IBM 4690 format
        res = Ibm4690ListingParse(client, line);
        if (res != null) return res;

        // IBM z/OS format
        res = ZosListingParse(client, line);
        if (res != null) return res;

        // Tandem Nonstop Guardian format
        res = TandemGuardianListingParse(client, line);
        if (res != null) return res;

        // Transnet format
        bool skipRecord;
        // Besides its result, the Transnet parser reports dash-only separator lines through
        // skipRecord.
        res = TransnetListingParse(client, line, out skipRecord);
        if (res != null) return res;
        // A separator line must stop here; otherwise UnknownListingParse would accept the dashes
        // as a file name.
        if (skipRecord) return null;

        // IBM AS/400 format
        res = As400ListingParse(client, line);
        if (res != null) return res;

        // Lines that no format matched are given to the bare-name fallback, which returns null if
        // any listing punctuation is present.
        return UnknownListingParse(client, line);
    }
}
