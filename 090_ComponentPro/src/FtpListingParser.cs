/// <summary>
/// Turns one FTP directory-listing line into an FtpFileInfo, or returns null when no entry can be
/// read from it. Parse sends MachineProcessingList lines straight to ParseMlsd. Other lines are
/// trimmed and passed to the format parsers in a fixed order: ParseEplf, ParseUnix, ParseVms,
/// ParseDos, ParseIbm4690, ParseZos, ParseTandem, ParseTransnet, ParseAs400 and then ParseNameOnly,
/// and the first non-null result wins. The parsers split lines with NextToken, which advances a
/// caller-held position. They read numbers through helpers that return -1, 0 or null instead of
/// throwing. Every entry is built by CreateFileInfo, and its null for an empty name also sends
/// Parse on to the next format.
/// </summary>
internal static class FtpListingParser
{
    /// <summary>
    /// Picks a year for a listing date that carries only a month and a day. It places that month
    /// and day in the previous calendar year. If that moment is less than 350 days ago, the entry
    /// is taken to be from last year; otherwise it is from the current year. A month/day about two
    /// months ahead of today is about 304 days old last year, so it lands in last year. One a month
    /// behind today is about 395 days old, so it lands in the current year.
    /// </summary>
    private static int GuessYear(int month, int day)
    {
        int year;
        try
        {
            int lastYear = System.DateTime.Now.Year - 1;
            System.TimeSpan age = System.DateTime.Now - new System.DateTime(lastYear, month, day);
            if (age.TotalDays < 350d)
            {
                year = lastYear;
            }
            else
            {
                year = lastYear + 1;
            }
        }
        catch
        {
            // Reached when the month/day does not exist in the previous year, such as day 29 of
            // month 2 in a non-leap year or a day past the month's end; such values fall back to
            // the current year.
            year = System.DateTime.Now.Year;
        }
        return year;
    }

    /// <summary>
    /// Returns -1 instead of throwing for null, for any non-digit character (so signs and spaces
    /// are rejected) and for values too large for long. An empty string passes the digit loop but
    /// makes long.Parse throw, so it also yields -1. Callers test for a negative result, and
    /// CreateFileInfo clamps a leftover -1 size to 0.
    /// </summary>
    private static long ParseLong(string text)
    {
        if (text == null)
        {
            return -1L;
        }
        for (int i = 0; i < text.Length; i++)
        {
            if (!char.IsDigit(text[i]))
            {
                return -1L;
            }
        }
        // Digit-only text can still overflow: a run of 20 digits always exceeds long.MaxValue, and
        // the catch turns that into -1.
        try
        {
            return long.Parse(text);
        }
        catch
        {
            return -1L;
        }
    }

    /// <summary>
    /// AllowHexSpecifier accepts bare hex digits only, not a "0x" prefix, so callers strip it
    /// first. For example, "400" gives 1024. Any parse failure or value above uint.MaxValue returns
    /// defaultValue.
    /// </summary>
    private static uint ParseHex(string text, uint defaultValue)
    {
        try
        {
            return uint.Parse(text, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// True only when every character is a digit. Null gives false, but an empty string gives true,
    /// which is why ParseInt still guards int.Parse with a try.
    /// </summary>
    private static bool IsDigits(string text)
    {
        if (text == null)
        {
            return false;
        }
        for (int i = 0; i < text.Length; i++)
        {
            if (!char.IsDigit(text[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same contract as ParseLong but for int: -1 for null, non-digits, empty text or values above
    /// int.MaxValue. The date parsers rely on -1 making the DateTime constructor throw, and their
    /// catch blocks turn that into a fallback time.
    /// </summary>
    private static int ParseInt(string text)
    {
        if (!IsDigits(text))
        {
            return -1;
        }
        try
        {
            return int.Parse(text);
        }
        catch
        {
            return -1;
        }
    }

    /// <summary>
    /// Read in rows of twelve: entry i stands for month i % 12 + 1. The first row holds the English
    /// abbreviations, later rows hold other spellings of the same months, and null marks a slot
    /// with no spelling. Lookup returns the first match, so the two "jui" entries (indexes 17 and
    /// 18) always resolve to month 6, and both "ago" entries give month 8. Entries are compared
    /// against lowercased input, so they must stay lowercase.
    /// </summary>
    private static readonly string[] MonthNames = new string[]
    {
        "jan",
        "feb",
        "mar",
        "apr",
        "may",
        "jun",
        "jul",
        "aug",
        "sep",
        "oct",
        "nov",
        "dec",
        "gen",
        "fév",
        "mär",
        "avr",
        "mai",
        "jui",
        "jui",
        "aou",
        "set",
        "okt",
        null,
        "dຜ",
        "jän",
        "fev",
        "maa",
        "abr",
        "maj",
        "giu",
        "lug",
        "ago",
        null,
        "out",
        null,
        "dez",
        "ene",
        null,
        null,
        null,
        "mag",
        null,
        null,
        "ago",
        null,
        "ott",
        null,
        "dic",
        null,
        null,
        null,
        null,
        "mei",
        null,
        null,
        "ag",
        null,
        null,
        null,
        "des"
    };

    /// <summary>
    /// Returns 1 to 12 for a three-letter month abbreviation in any spelling the table holds. It
    /// returns 0 when nothing matches or the text is not exactly three characters, so full month
    /// names also give 0. The input is lowercased before comparing, so "MAR" and "Mar" both give 3.
    /// </summary>
    private static int ParseMonth(string text)
    {
        if (text.Length == 3)
        {
            text = text.ToLower();
            for (int i = 0; i < MonthNames.Length; i++)
            {
                if (text == MonthNames[i])
                {
                    // The modulo folds each twelve-entry row back onto the months: "mai" sits at
                    // index 16, 16 % 12 = 4, giving month 5.
                    return i % 12 + 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the next run of characters bounded by spaces or tabs, starting at position. It
    /// advances position to the delimiter just after the token, or to line.Length when the token
    /// ends the line. When only whitespace remains, or position is out of range, it sets position
    /// to -1 and returns null, so every later call also returns null. For example, on "  ab c" from
    /// 0 it skips to index 2, returns "ab" and leaves position at 4.
    /// </summary>
    private static string NextToken(string line, ref int position)
    {
        if (position < 0 || position > line.Length)
        {
            position = -1;
            return null;
        }
        while (true)
        {
            // Testing for the end before reading line[position] stops trailing whitespace from
            // indexing past the line.
            if (position == line.Length)
            {
                position = -1;
                return null;
            }
            if (line[position] != ' ' && line[position] != '\t')
            {
                break;
            }
            position = position + 1;
        }
        int start = position;
        // The first loop guarantees line[position] is non-whitespace here, so a token always has
        // at least one character. The inner end check stops the scan at line.Length.
        while (line[position] != ' ' && line[position] != '\t')
        {
            position = position + 1;
            if (position == line.Length)
            {
                break;
            }
        }
        return line.Substring(start, position - start);
    }

    /// <summary>
    /// Handles lines that begin with '+', followed by comma-terminated facts, a tab and then the
    /// name. Each fact is identified by its first character: '/' marks a directory, 'r' a file, 's'
    /// carries the size and 'm' a modification time in seconds; other letters are skipped. For
    /// "+/,m100,\tdocs" the result is a directory named "docs" with size 0. A line with no tab
    /// yields null, so the next format is tried.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseEplf(ComponentPro.Net.Ftp ftp, string line)
    {
        if (line[0] != '+')
        {
            return null;
        }
        ComponentPro.Net.FtpFileType type = ComponentPro.Net.FtpFileType.File;
        long size = 0L;
        System.DateTime modified = System.DateTime.MinValue;
        // factStart marks the first character of the fact being read. A fact is only acted on when
        // its terminating comma is reached, so a fact directly before the tab without a comma does
        // not change the entry.
        int factStart = 1;
        for (int i = 1; i < line.Length; i++)
        {
            if (line[i] == '\t')
            {
                // Everything after the first tab is the name, spaces included; only facts
                // collected before this point are used.
                string name = line.Substring(i + 1, line.Length - i - 1);
                return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.EpLf, name, size, type, modified, System.DateTime.MinValue, (string)null);
            }
            if (line[i] == ',')
            {
                switch (line[factStart])
                {
                    case '/':
                        type = ComponentPro.Net.FtpFileType.Directory;
                        break;
                    case 'r':
                        type = ComponentPro.Net.FtpFileType.File;
                        break;
                    case 's':
                        // The substring runs from just after the fact letter up to the comma, so
                        // "s280," gives "280". A non-numeric size becomes -1 and is later clamped
                        // to 0.
                        size = ParseLong(line.Substring(factStart + 1, i - factStart - 1));
                        break;
                    case 'm':
                        try
                        {
                            // The seconds plus the fixed offset, multiplied by 10,000,000, gives
                            // DateTime ticks in 100-nanosecond units. The resulting DateTime has
                            // unspecified kind, which ToLocalTime treats as UTC. A malformed or
                            // out-of-range number leaves modified at MinValue through the empty
                            // catch.
                            long seconds = long.Parse(line.Substring(factStart + 1, i - factStart - 1));
                            long epochOffset = 62135596800L;
                            long ticks = (seconds + epochOffset) * 10000000L;
                            modified = new System.DateTime(ticks).ToLocalTime();
                        }
                        catch
                        {
                        }
                        break;
                }
                factStart = i + 1;
            }
        }
        return null;
    }

    /// <summary>
    /// Splits a timestamp into its yyyyMMddHHmmss part and an optional fraction after the dot. The
    /// fraction is parsed together with its leading dot, so ".5" reads as 0.5 and becomes 500
    /// milliseconds. The main part is parsed exactly in the invariant culture; its kind is
    /// unspecified, so ToLocalTime treats it as UTC. A format error in the main part returns
    /// MinValue, while a bad fraction is ignored and the whole seconds are kept.
    /// </summary>
    private static System.DateTime ParseMlsdTime(string text)
    {
        int dot = text.IndexOf('.');
        double milliseconds = 0d;
        string fraction;
        if (dot >= 0)
        {
            fraction = text.Substring(dot);
            try
            {
                milliseconds = double.Parse(fraction, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture);
                milliseconds *= 1000d;
            }
            catch (System.FormatException)
            {
            }
            text = text.Substring(0, dot);
        }
        System.DateTime time;
        System.DateTime result;
        try
        {
            time = System.DateTime.ParseExact(text, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture).ToLocalTime();
            if (milliseconds != 0d)
            {
                time = time.AddMilliseconds(milliseconds);
            }
            result = time;
        }
        catch (System.FormatException)
        {
            result = System.DateTime.MinValue;
        }
        return result;
    }

    /// <summary>
    /// Separates the fact list from the name. The usual separator is "; ": the facts are everything
    /// before it, without that final ';', and the name is everything after it. So
    /// "type=file;size=10; a b.txt" gives facts "type=file;size=10" and name "a b.txt". Without ";
    /// ", the first space splits the line and a ';' is appended to the facts. Null is returned when
    /// neither separator exists or the name is "." or "..", and callers treat null as no entry.
    /// </summary>
    private static string SplitMlsdLine(string line, out string name)
    {
        name = null;
        string facts;
        int separator = line.IndexOf("; ", System.StringComparison.Ordinal);
        if (separator == -1)
        {
            separator = line.IndexOf(' ');
            if (separator == -1)
            {
                return null;
            }
            // The parsing loops treat a last fact with no ';' as running to the end of the facts,
            // so the appended terminator and its absence parse the same way.
            facts = line.Substring(0, separator) + ";";
            name = line.Substring(separator + 1, line.Length - separator - 1);
        }
        else
        {
            facts = line.Substring(0, separator);
            name = line.Substring(separator + 2, line.Length - separator - 2);
        }
        // The current and parent directory names are dropped here, whatever their type fact says.
        if (name == "." || name == "..")
        {
            return null;
        }
        return facts;
    }

    /// <summary>
    /// Reads each key=value fact and builds the entry from them. Keys are matched
    /// case-insensitively and unknown keys are ignored, but a fact without '=' rejects the whole
    /// line. When a fact is absent, size stays 0, the times stay MinValue and the permissions stay
    /// None. Types other than file, dir and cdir give null. A cdir entry also gives null unless
    /// currentDirAsDirectory is set, in which case it is reported as an ordinary directory.
    /// </summary>
    internal static ComponentPro.Net.FtpFileInfo ParseMlsd(ComponentPro.Net.Ftp ftp, string line, bool currentDirAsDirectory)
    {
        string name;
        string facts = SplitMlsdLine(line, out name);
        if (facts == null)
        {
            return null;
        }
        long size = 0L;
        ComponentPro.Net.FtpFileType type = ComponentPro.Net.FtpFileType.File;
        System.DateTime modified = System.DateTime.MinValue;
        System.DateTime created = System.DateTime.MinValue;
        uint attributes = 0u;
        ComponentPro.Net.FtpFilePermissions permissions = ComponentPro.Net.FtpFilePermissions.None;
        string owner = null;
        string group = null;
        int factStart = 0;
        int equals;
        int factEnd;
        string key;
        string value;
        bool isReparsePoint;
        // Each pass consumes one fact: equals is the next '=', factEnd the ';' after it or the end
        // of facts, and factStart moves just past factEnd. For "type=dir;size=0", the first pass
        // reads "type" and "dir" and resumes at index 9.
        while (factStart < facts.Length)
        {
            equals = facts.IndexOf('=', factStart);
            if (equals < 0)
            {
                return null;
            }
            factEnd = facts.IndexOf(';', equals);
            if (factEnd < 0)
            {
                factEnd = facts.Length;
            }
            // Only the key is lowercased; values such as owner and group names keep their case.
            key = facts.Substring(factStart, equals - factStart).ToLower(System.Globalization.CultureInfo.InvariantCulture);
            value = facts.Substring(equals + 1, factEnd - equals - 1);
            factStart = factEnd + 1;
            switch (key)
            {
                case "size":
                    size = ParseLong(value);
                    break;
                case "type":
                    switch (value.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        case "file":
                            type = ComponentPro.Net.FtpFileType.File;
                            break;
                        case "dir":
                            type = ComponentPro.Net.FtpFileType.Directory;
                            break;
                        case "cdir":
                            if (!currentDirAsDirectory)
                            {
                                return null;
                            }
                            type = ComponentPro.Net.FtpFileType.Directory;
                            break;
                        // Any other type value, pdir included, makes the whole line yield no
                        // entry.
                        default:
                            return null;
                    }
                    break;
                case "modify":
                    modified = ParseMlsdTime(value);
                    break;
                case "create":
                    created = ParseMlsdTime(value);
                    break;
                case "unix.owner":
                    owner = value;
                    break;
                case "unix.group":
                    group = value;
                    break;
                case "unix.mode":
                    // The mode is accepted only as 2 to 4 digits with a leading zero and is read
                    // as octal. So "0755" becomes 7*64 + 5*8 + 5 = 493 before the cast to
                    // permission flags; any other form leaves the permissions at None.
                    if (!value.StartsWith("0") || value.Length < 2 || value.Length > 4 || !IsDigits(value))
                    {
                        break;
                    }
                    permissions = (ComponentPro.Net.FtpFilePermissions)System.Convert.ToInt32(value, 8);
                    break;
                case "win32.ea":
                    // The value needs a "0x" prefix and at least one character after it. The
                    // digits after the prefix go to ParseHex, so a bad value leaves attributes at
                    // 0.
                    if (value.StartsWith("0x") && value.Length >= 3)
                    {
                        attributes = ParseHex(value.Substring(2), 0u);
                    }
                    break;
            }
        }
        // Bit 0x400 (1024) is the Windows reparse-point attribute flag, and it is the only part of
        // the win32.ea value that reaches the entry.
        isReparsePoint = (attributes & 1024u) != 0u;
        return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.Mlsd, name, size, type, isReparsePoint, modified, created, (string)null, permissions, owner, group);
    }

    /// <summary>
    /// Walks the same facts as ParseMlsd but returns only the first type value, lowercased and
    /// trimmed. "cdir" and "pdir" map to "dir", anything starting with "os." maps to "file", and
    /// other values pass through unchanged. It returns null when the line cannot be split, the name
    /// is "." or "..", a fact lacks '=', or no type fact exists.
    /// </summary>
    internal static string GetMlsdType(string line)
    {
        string name;
        string facts = SplitMlsdLine(line, out name);
        if (facts == null)
        {
            return null;
        }
        int factStart = 0;
        while (factStart < facts.Length)
        {
            int equals = facts.IndexOf('=', factStart);
            if (equals < 0)
            {
                return null;
            }
            int factEnd = facts.IndexOf(';', equals);
            if (factEnd < 0)
            {
                factEnd = facts.Length;
            }
            string key = facts.Substring(factStart, equals - factStart).ToLower(System.Globalization.CultureInfo.InvariantCulture);
            string value = facts.Substring(equals + 1, factEnd - equals - 1);
            factStart = factEnd + 1;
            if (key == "type")
            {
                string type = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
                if (type == "pdir" || type == "cdir")
                {
                    return "dir";
                }
                if (type.StartsWith("os.", System.StringComparison.Ordinal))
                {
                    return "file";
                }
                return type;
            }
        }
        return null;
    }

    /// <summary>
    /// Parses long-form lines that start with an entry-type letter and a permission string. The
    /// tokens up to the first month name are treated as a sliding window of owner, group, size and
    /// last slots. After the month, it reads the day and a time or year, and takes the rest of the
    /// line as the name. The window indices shift with every extra token, so missing name columns
    /// and "major, minor" device numbers still resolve, as traced below.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseUnix(ComponentPro.Net.Ftp ftp, string line)
    {
        // Lines whose first character is not one of these entry-type letters are left to the other
        // parsers.
        if ("-bcdlpsI".IndexOf(line[0]) < 0)
        {
            return null;
        }
        int position = 0;
        int escapeEnd;
        // Removes every run that starts with the escape character and '[' and ends at the next
        // 'm', so such formatting sequences do not merge into tokens. A run with no closing 'm'
        // rejects the line.
        while ((position = line.IndexOf(AnsiEscapeStart, System.StringComparison.Ordinal)) >= 0)
        {
            escapeEnd = line.IndexOf('m', position);
            if (escapeEnd < 0)
            {
                return null;
            }
            line = line.Substring(0, position) + line.Substring(escapeEnd + 1);
        }
        position = 0;
        long size = 0L;
        string token;
        int year = 0;
        int month = 0;
        int day = 0;
        int hour = 0;
        int minute = 0;
        ComponentPro.Net.FtpFileType type;
        string owner = null;
        string group = null;
        // Only 'd' and 'l' get their own types; '-', 'b', 'c', 'p', 's' and 'I' all become File.
        switch (line[0])
        {
            case 'd':
                type = ComponentPro.Net.FtpFileType.Directory;
                break;
            case 'l':
                type = ComponentPro.Net.FtpFileType.Symlink;
                break;
            default:
                type = ComponentPro.Net.FtpFileType.File;
                break;
        }
        token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        ComponentPro.Net.FtpFilePermissions permissions = ComponentPro.Net.FtpFilePermissions.None;
        ComponentPro.Net.FtpFilePermissions bit;
        int i;
        // Only a 10-character mode string is decoded, reading positions 1 to 9 in order. Position
        // 1 maps to OwnerRead, and each following position maps to the previous flag shifted right
        // by one bit. Any character other than '-' sets the bit, so 's' or 't' also count as set.
        // For "-rw-r-----", positions 1, 2 and 4 are set.
        if (token.Length == 10)
        {
            bit = ComponentPro.Net.FtpFilePermissions.OwnerRead;
            for (i = 1; i < 10; i++)
            {
                if (token[i] != '-')
                {
                    permissions |= bit;
                }
                bit = (ComponentPro.Net.FtpFilePermissions)((int)bit >> 1);
            }
        }
        token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        // Four null padding slots keep the starting indices (owner 0, group 1, size 2, last 3)
        // valid even before any name tokens are read.
        System.Collections.Generic.IList<string> fields = new System.Collections.Generic.List<string>();
        fields.Add(null);
        fields.Add(null);
        fields.Add(null);
        fields.Add(null);
        int ownerIndex = 0;
        int groupIndex = 1;
        int sizeIndex = 2;
        int lastIndex = 3;
        // A "folder" marker in place of the link count leaves slots 2 and 3 null, and the token
        // after it is read and discarded.
        if (token == "folder")
        {
            token = NextToken(line, ref position);
            if (token == null)
            {
                return null;
            }
        }
        else
        {
            // Otherwise the second token, usually the link count, fills slot 2 and the third token
            // fills slot 3; later tokens are appended after them.
            fields[sizeIndex] = token;
            fields[lastIndex] = NextToken(line, ref position);
        }
        // Each non-month token is appended and moves all four indices forward by one. After the
        // loop, lastIndex points at the token just before the month, and sizeIndex, groupIndex and
        // ownerIndex point at the three before it. For "-rw-r--r-- 1 user group 1234 Mar 5 12:34
        // f", the loop appends "group" and "1234" and ends with owner 2, group 3, size 4, last 5.
        while (true)
        {
            token = NextToken(line, ref position);
            if (token == null)
            {
                return null;
            }
            month = ParseMonth(token);
            if (month != 0)
            {
                break;
            }
            ownerIndex = groupIndex;
            groupIndex = sizeIndex;
            sizeIndex = lastIndex;
            lastIndex++;
            fields.Add(token);
        }
        string timeOrYear = NextToken(line, ref position);
        if (timeOrYear == null)
        {
            return null;
        }
        // A token of at most two characters after the month is the day, so the next token is the
        // time or year. The window then slides once more with a null in the last slot. In the
        // example, "5" gives day 5 and moves the window to owner 3, group 4, size 5, last 6, with
        // fields[6] null. A longer token means the day came before the month.
        if (timeOrYear.Length <= 2)
        {
            day = ParseInt(timeOrYear);
            timeOrYear = NextToken(line, ref position);
            if (timeOrYear == null)
            {
                return null;
            }
            ownerIndex = groupIndex;
            groupIndex = sizeIndex;
            sizeIndex = lastIndex;
            lastIndex++;
            fields.Add(null);
        }
        else
        {
            // In "... group 1234 5 Mar 12:34 f", the "5" already sits in the last slot and "1234"
            // in the size slot, so no extra shift is needed.
            day = ParseInt(fields[lastIndex]);
        }
        // A non-numeric or zero day (ParseInt gives -1 or 0) rejects the line.
        if (day <= 0)
        {
            return null;
        }
        // The size is normally in the size slot. If that slot is not numeric, the last slot is
        // tried instead, with owner and group taken one slot later.
        long sizeCandidate = ParseLong(fields[sizeIndex]);
        long lastCandidate = ParseLong(fields[lastIndex]);
        int? ownerField = null;
        int? groupField = null;
        if (sizeCandidate >= 0L)
        {
            // A group-slot token ending in ',' marks a device entry whose size slot holds the
            // minor number. For "root root 4, 64", size becomes 0, and owner and group move back
            // one slot to skip "4,", giving fields[3] and fields[4], both "root". With no owner
            // slot to move back into, both stay unset.
            if (fields[groupIndex] != null && fields[groupIndex].EndsWith(",", System.StringComparison.Ordinal))
            {
                if (ownerIndex > 0)
                {
                    ownerField = ownerIndex - 1;
                    groupField = groupIndex - 1;
                }
                size = 0L;
            }
            else
            {
                // In the plain example, owner is fields[3] "user", group is fields[4] "group" and
                // size is 1234.
                ownerField = ownerIndex;
                groupField = groupIndex;
                size = sizeCandidate;
            }
        }
        else if (lastCandidate >= 0L)
        {
            if (fields[sizeIndex] != null && fields[sizeIndex].EndsWith(",", System.StringComparison.Ordinal))
            {
                ownerField = groupIndex - 1;
                groupField = sizeIndex - 1;
                size = 0L;
            }
            else
            {
                ownerField = groupIndex;
                groupField = sizeIndex;
                size = lastCandidate;
            }
        }
        else
        {
            // Neither slot is numeric, so the size stays 0 and owner and group stay unset.
            size = 0L;
        }
        string singleName;
        // Slots 0 and 1 are padding and slot 2 holds the second token. Both names are used only
        // when the group slot is 4 or beyond, meaning two name tokens came before the size.
        if (groupField.HasValue && groupField.Value >= 4)
        {
            owner = fields[ownerField.Value];
            group = fields[groupField.Value];
        }
        else if (groupField.HasValue && groupField.Value == 3)
        {
            // With the group slot at 3, only one name token exists. It is stored as the group and
            // also as the owner, except "nogroup", which is kept only as the group.
            singleName = group = fields[groupField.Value];
            if (string.CompareOrdinal(singleName, "nogroup") == 0)
            {
                group = singleName;
            }
            else
            {
                owner = singleName;
            }
        }
        // The field after the day is "H:MM", "HH:MM" or a year of four or more characters. A time
        // means the year is missing and GuessYear supplies it; for example, "9:05" gives hour 9,
        // minute 5. Shorter forms that match none of these reject the line.
        if (timeOrYear.Length == 4 && timeOrYear[1] == ':')
        {
            hour = ParseInt(timeOrYear.Substring(0, 1));
            minute = ParseInt(timeOrYear.Substring(2, 2));
        }
        else if (timeOrYear.Length == 5 && timeOrYear[2] == ':')
        {
            hour = ParseInt(timeOrYear.Substring(0, 2));
            minute = ParseInt(timeOrYear.Substring(3, 2));
        }
        else if (timeOrYear.Length >= 4)
        {
            year = ParseInt(timeOrYear);
        }
        else
        {
            return null;
        }
        // Also reached when a year token contained non-digits and ParseInt returned -1.
        if (year <= 0)
        {
            year = GuessYear(month, day);
        }
        System.DateTime modified;
        // A day beyond the month's length retries with day 1 of that month. If that also throws,
        // for instance because of an hour of -1, the time becomes MinValue.
        try
        {
            modified = new System.DateTime(year, month, day, hour, minute, 0);
        }
        catch
        {
            try
            {
                modified = new System.DateTime(year, month, 1, hour, minute, 0);
            }
            catch
            {
                modified = System.DateTime.MinValue;
            }
        }
        // position is just past the time-or-year token, so the name keeps its spaces until the
        // Trim below. If that token ended the line, the name is empty and the entry is dropped.
        string name = line.Substring(position);
        string linkTarget = null;
        if (type == ComponentPro.Net.FtpFileType.Symlink)
        {
            // The last " -> " splits a symlink into name and target, so an arrow inside the name
            // stays with the name. Without an arrow, the whole name is also used as the target.
            position = name.LastIndexOf(" -> ", System.StringComparison.Ordinal);
            if (position > 0)
            {
                linkTarget = name.Substring(position + 4).Trim();
                name = name.Substring(0, position);
            }
            else
            {
                linkTarget = name;
            }
        }
        name = name.Trim();
        ComponentPro.Net.FtpFileInfo result;
        // Returning null for empty, "." or ".." names lets Parse go on to the other formats for
        // this line.
        if (name.Length == 0 || name == "." || name == "..")
        {
            result = null;
        }
        else
        {
            result = CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.Unix, name, size, type, false, modified, System.DateTime.MinValue, linkTarget, permissions, owner, group);
        }
        return result;
    }

    /// <summary>
    /// Reads a "NAME.EXT;version" token, a block count, a day-month-year date and a time. The
    /// version after ';' is dropped, and an upper-case ".DIR" suffix marks a directory and is
    /// removed. Size is 512 bytes per block, so "4" gives 2048. A '%' block field or a date of the
    /// wrong shape returns a VmsError entry that has only a name and type. That entry is non-null,
    /// so Parse stops there.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseVms(ComponentPro.Net.Ftp ftp, string line)
    {
        int position = 0;
        string token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        int separator = token.IndexOf(';');
        if (separator < 0)
        {
            return null;
        }
        long blocks;
        ComponentPro.Net.FtpFileType type = ComponentPro.Net.FtpFileType.File;
        string name = token.Substring(0, separator);
        if (name.EndsWith(".DIR", System.StringComparison.Ordinal))
        {
            type = ComponentPro.Net.FtpFileType.Directory;
            name = name.Substring(0, name.Length - 4);
        }
        token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        long size = 0L;
        blocks = ParseLong(token);
        if (blocks >= 0L)
        {
            size = blocks * 512L;
        }
        else
        {
            // For the "used/allocated" form, the block count after the slash is used.
            separator = token.LastIndexOf('/');
            if (separator > 0)
            {
                // For the slash form, "3/8" reads 8 blocks and gives 4096 bytes; a zero or
                // unreadable count after the slash leaves the size at 0.
                blocks = ParseLong(token.Substring(separator + 1));
                if (blocks > 0L)
                {
                    size = blocks * 512L;
                }
            }
        }
        if (size == 0L && token[0] == '%')
        {
            return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.VmsError, name, 0L, type, System.DateTime.MinValue, System.DateTime.MinValue, (string)null);
        }
        token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        string dateToken = token;
        string[] dateParts;
        int day;
        int month;
        int year;
        string[] timeParts;
        int hour;
        int minute;
        int second;
        System.DateTime modified;
        char[] dateSeparators = new char[] { '-' };

        dateParts = dateToken.Split(dateSeparators);
        if (dateParts.Length != 3)
        {
            return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.VmsError, name, 0L, type, System.DateTime.MinValue, System.DateTime.MinValue, (string)null);
        }
        day = ParseInt(dateParts[0]);
        month = ParseMonth(dateParts[1]);
        year = ParseInt(dateParts[2]);
        token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        // Appending ":00" supplies seconds when the time has only hours and minutes. Splitting on
        // ':' and '.' turns "12:34" into 12, 34, 00 and "12:34:56.78" into 12, 34, 56, 78, 00, so
        // parts[2] is the seconds and any fraction is ignored. A time with no separator gives two
        // parts and rejects the line.
        string timeToken = token + ":00";
        char[] timeSeparators = new char[] { ':', '.' };

        timeParts = timeToken.Split(timeSeparators);
        if (timeParts.Length < 3 || timeParts.Length > 5)
        {
            return null;
        }
        hour = ParseInt(timeParts[0]);
        minute = ParseInt(timeParts[1]);
        second = ParseInt(timeParts[2]);
        try
        {
            // Out-of-range parts, including -1 from ParseInt or month 0 from an unknown
            // abbreviation, make the constructor throw, and the time falls back to MinValue.
            modified = new System.DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            modified = System.DateTime.MinValue;
        }
        return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.Vms, name, size, type, modified, System.DateTime.MinValue, (string)null);
    }

    /// <summary>
    /// Reads lines with a month-day-year date, a time, a size or non-numeric marker, and the name.
    /// Two-digit years below 50 get 2000 added and 50 to 99 get 1900, so "07" is 2007 and "98" is
    /// 1998; four-digit years are kept. A non-numeric size token makes the entry a directory with
    /// size 0. The name is the rest of the line after the delimiter that follows the size, trimmed,
    /// so it may contain spaces.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseDos(ComponentPro.Net.Ftp ftp, string line)
    {
        int position = 0;
        string token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        string dateToken = token;
        string[] dateParts;
        int month;
        int day;
        int year;
        bool hasAmPm;
        bool isPm;
        string[] timeParts;
        int hour;
        int minute;
        int second;
        long size;
        ComponentPro.Net.FtpFileType type;
        System.DateTime modified;
        string name;
        char[] dateSeparators = new char[] { '-' };

        dateParts = dateToken.Split(dateSeparators);
        if (dateParts.Length != 3)
        {
            return null;
        }
        month = ParseInt(dateParts[0]);
        day = ParseInt(dateParts[1]);
        year = ParseInt(dateParts[2]);
        if (year < 50)
        {
            year += 2000;
        }
        else if (year < 100)
        {
            year += 1900;
        }
        token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        hasAmPm = false;
        isPm = false;
        // A trailing 'M' marks a 12-hour time, and the last two characters are cut off as the
        // AM/PM suffix before splitting.
        if (token.EndsWith("M", System.StringComparison.Ordinal))
        {
            hasAmPm = true;
            isPm = token.EndsWith("PM", System.StringComparison.Ordinal);
            token = token.Substring(0, token.Length - 2);
        }
        // ":00" supplies seconds for "HH:MM". When seconds are already present there are four
        // parts, and parts[2] is still the seconds.
        string timeToken = token + ":00";
        char[] timeSeparators = new char[] { ':' };

        timeParts = timeToken.Split(timeSeparators);
        if (timeParts.Length < 3 || timeParts.Length > 4)
        {
            return null;
        }
        hour = ParseInt(timeParts[0]);
        minute = ParseInt(timeParts[1]);
        second = ParseInt(timeParts[2]);
        // 12 becomes 0 first and then PM adds 12, so "12:30PM" is 12:30, "12:30AM" is 00:30 and
        // "01:05PM" is 13:05.
        if (hasAmPm)
        {
            if (hour == 12)
            {
                hour = 0;
            }
            if (isPm)
            {
                hour += 12;
            }
        }
        token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        size = ParseLong(token);
        if (size < 0L)
        {
            size = 0L;
            type = ComponentPro.Net.FtpFileType.Directory;
        }
        else
        {
            type = ComponentPro.Net.FtpFileType.File;
        }
        try
        {
            modified = new System.DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            modified = System.DateTime.MinValue;
        }
        // position + 1 skips the single delimiter after the size token; the Trim removes any
        // further padding.
        name = line.Substring(position + 1).Trim();
        return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.Dos, name, size, type, modified, System.DateTime.MinValue, (string)null);
    }

    /// <summary>
    /// Expects a numeric size first, then other tokens, then a ten-character date that splits on
    /// '-' into month, day and year, then a time and the name. A "DIR" token between the size and
    /// the date marks a directory. Time handling, year adjustment and name extraction follow the
    /// same rules as ParseDos.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseIbm4690(ComponentPro.Net.Ftp ftp, string line)
    {
        int position = 0;
        string token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        long size = ParseLong(token);
        if (size < 0L)
        {
            return null;
        }
        ComponentPro.Net.FtpFileType type = ComponentPro.Net.FtpFileType.File;
        token = NextToken(line, ref position);
        string[] dateParts;
        int month;
        int day;
        int year;
        string[] timeParts;
        int hour;
        int minute;
        int second;
        System.DateTime modified;
        string name;
        char[] dateSeparators;

        // The token right after the size is only checked for "DIR", and the search for the date
        // starts with the token after it. Running out of tokens before a date is found rejects the
        // line.
        while (true)
        {
            if (token == "DIR")
            {
                type = ComponentPro.Net.FtpFileType.Directory;
            }
            token = NextToken(line, ref position);
            if (token == null)
            {
                return null;
            }
            if (token.Length == 10)
            {
                string dateToken = token;
                dateSeparators = new char[] { '-' };

                dateParts = dateToken.Split(dateSeparators);
                if (dateParts.Length == 3)
                {
                    break;
                }
            }
        }
        month = ParseInt(dateParts[0]);
        day = ParseInt(dateParts[1]);
        year = ParseInt(dateParts[2]);
        if (year < 50)
        {
            year += 2000;
        }
        else if (year < 100)
        {
            year += 1900;
        }
        token = NextToken(line, ref position);
        if (token == null)
        {
            return null;
        }
        string timeToken = token + ":00";
        char[] timeSeparators = new char[] { ':' };

        timeParts = timeToken.Split(timeSeparators);
        if (timeParts.Length < 3 || timeParts.Length > 4)
        {
            return null;
        }
        hour = ParseInt(timeParts[0]);
        minute = ParseInt(timeParts[1]);
        second = ParseInt(timeParts[2]);
        try
        {
            modified = new System.DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            modified = System.DateTime.MinValue;
        }
        name = line.Substring(position + 1).Trim();
        return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.Ibm4690, name, size, type, modified, System.DateTime.MinValue, (string)null);
    }

    /// <summary>
    /// Accepts lines of exactly six tokens, taking the fifth as the name and the sixth as a numeric
    /// size; no time is read. A line made only of dashes sets isHeader, which makes Parse stop
    /// without trying ParseAs400 or ParseNameOnly.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseTransnet(ComponentPro.Net.Ftp ftp, string line, out bool isHeader)
    {
        bool allDashes = true;
        int i;
        for (i = 0; i < line.Length; i++)
        {
            if (line[i] != '-')
            {
                allDashes = false;
                break;
            }
        }
        isHeader = false;
        if (allDashes)
        {
            isHeader = true;
            return null;
        }
        int position = 0;
        string first = NextToken(line, ref position);
        if (first == null)
        {
            return null;
        }
        string second = NextToken(line, ref position);
        if (second == null)
        {
            return null;
        }
        string third = NextToken(line, ref position);
        if (third == null)
        {
            return null;
        }
        string fourth = NextToken(line, ref position);
        if (fourth == null)
        {
            return null;
        }
        string fifth = NextToken(line, ref position);
        if (fifth == null)
        {
            return null;
        }
        string sixth = NextToken(line, ref position);
        if (sixth == null)
        {
            return null;
        }
        string seventh = NextToken(line, ref position);
        // A seventh token means the line is not in this format.
        if (seventh != null)
        {
            return null;
        }
        if (first == "Sender" && second == "ID" && third == "St" && fourth == "APRF" && fifth == "SNRF" && sixth == "Service" && seventh == "Ref.")
        {
            isHeader = true;
            return null;
        }
        // A non-numeric size rejects the line, so free text with six words is not taken as an
        // entry.
        long size = ParseLong(sixth);
        if (size < 0L)
        {
            return null;
        }
        return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.Transnet, fifth, size, ComponentPro.Net.FtpFileType.File, System.DateTime.MinValue, System.DateTime.MinValue, (string)null);
    }

    /// <summary>
    /// Reads five columns: name, code, EOF size, date and time. The date is eight or nine
    /// characters in day-month-year form with a three-letter month, and the time is eight
    /// characters in HH:MM:SS form; anything after the time is ignored. The column-title line is
    /// skipped. A date that does not split into three parts still yields an entry with no time, and
    /// a time that does not split into three gives a date-only time.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseTandem(ComponentPro.Net.Ftp ftp, string line)
    {
        int position = 0;
        string fileToken = NextToken(line, ref position);
        if (fileToken == null)
        {
            return null;
        }
        string codeToken = NextToken(line, ref position);
        if (codeToken == null)
        {
            return null;
        }
        string eofToken = NextToken(line, ref position);
        if (eofToken == null)
        {
            return null;
        }
        string dateToken = NextToken(line, ref position);
        if (dateToken == null)
        {
            return null;
        }
        string timeToken = NextToken(line, ref position);
        if (timeToken == null)
        {
            return null;
        }
        if (fileToken == "File" && codeToken == "Code" && eofToken == "EOF" && dateToken == "Last" && timeToken == "Modification")
        {
            return null;
        }
        // Eight or nine characters fit a one- or two-digit day, a three-letter month and a
        // two-digit year with two dashes.
        if (dateToken.Length != 9 && dateToken.Length != 8)
        {
            return null;
        }
        if (timeToken.Length != 8)
        {
            return null;
        }
        string name = fileToken;
        // A non-numeric EOF value gives -1, which CreateFileInfo clamps to 0.
        long size = ParseLong(eofToken);
        string dateText = dateToken;
        string[] dateParts;
        int day;
        int month;
        int year;
        System.DateTime modified;
        string[] timeParts;
        int hour;
        int minute;
        int second;
        char[] dateSeparators = new char[] { '-' };

        dateParts = dateText.Split(dateSeparators);
        if (dateParts.Length != 3)
        {
            return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.TandemGuardian, name, size, ComponentPro.Net.FtpFileType.File, System.DateTime.MinValue, System.DateTime.MinValue, (string)null);
        }
        day = ParseInt(dateParts[0]);
        month = ParseMonth(dateParts[1]);
        year = ParseInt(dateParts[2]);
        // Two-digit years follow the same 50 cutoff as ParseDos.
        if (year < 50)
        {
            year += 2000;
        }
        else if (year < 100)
        {
            year += 1900;
        }
        string timeText = timeToken;
        char[] timeSeparators = new char[] { ':' };

        timeParts = timeText.Split(timeSeparators);
        if (timeParts.Length != 3)
        {
            try
            {
                modified = new System.DateTime(year, month, day);
            }
            catch
            {
                modified = System.DateTime.MinValue;
            }
            return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.TandemGuardian, name, size, ComponentPro.Net.FtpFileType.File, modified, System.DateTime.MinValue, (string)null);
        }
        hour = ParseInt(timeParts[0]);
        minute = ParseInt(timeParts[1]);
        second = ParseInt(timeParts[2]);
        try
        {
            modified = new System.DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            modified = System.DateTime.MinValue;
        }
        return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.TandemGuardian, name, size, ComponentPro.Net.FtpFileType.File, modified, System.DateTime.MinValue, (string)null);
    }


    /// <summary>
    /// Accepts a line whose third token is ten characters long and starts with "19" or "20", and
    /// whose second-to-last token is PS, PO or PO-E. The last token is taken as the name. Size is 0
    /// and the times are left at MinValue. The column-title line is skipped.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseZos(ComponentPro.Net.Ftp ftp, string line)
    {
        int position = 0;
        string volume = NextToken(line, ref position);
        if (volume == null)
        {
            return null;
        }
        string unit = NextToken(line, ref position);
        if (unit == null)
        {
            return null;
        }
        string referred = NextToken(line, ref position);
        if (referred == null)
        {
            return null;
        }
        if (volume == "Volume" && unit == "Unit" && referred == "Referred")
        {
            return null;
        }
        if (referred.Length != 10)
        {
            return null;
        }
        string last = null;
        string previous = null;
        string token;
        // Reads to the end while keeping only the last two tokens, so the name is always the final
        // token and previous holds the one before it.
        while (true)
        {
            token = NextToken(line, ref position);
            if (token == null)
            {
                break;
            }
            previous = last;
            last = token;
        }
        string organization = previous;
        if (organization == null || organization != "PS" && organization != "PO" && organization != "PO-E")
        {
            return null;
        }
        if (!referred.StartsWith("20", System.StringComparison.Ordinal) && !referred.StartsWith("19", System.StringComparison.Ordinal))
        {
            return null;
        }
        return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.Zos, last, 0L, ComponentPro.Net.FtpFileType.File, System.DateTime.MinValue, System.DateTime.MinValue, (string)null);
    }

    /// <summary>
    /// Reads owner, size, an eight-character date, an eight-character time, an object type starting
    /// with '*' and the name, each as one token. Without a configured As400DateFormat, the
    /// separator at index 2 picks the field order. A '.' means day.month.year, a '/' means
    /// month/day/year and a '-' means year-month-day. "*DIR" entries become directories with size 0
    /// and trailing '/' removed from the name. The owner is kept and the group left null.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseAs400(ComponentPro.Net.Ftp ftp, string line)
    {
        int position = 0;
        string owner = NextToken(line, ref position);
        if (owner == null)
        {
            return null;
        }
        string sizeToken = NextToken(line, ref position);
        if (sizeToken == null)
        {
            return null;
        }
        string dateToken = NextToken(line, ref position);
        if (dateToken == null)
        {
            return null;
        }
        string timeToken = NextToken(line, ref position);
        if (timeToken == null)
        {
            return null;
        }
        string objectType = NextToken(line, ref position);
        if (objectType == null)
        {
            return null;
        }
        string name = NextToken(line, ref position);
        if (name == null)
        {
            return null;
        }
        if (dateToken.Length != 8 || timeToken.Length != 8 || objectType.Length == 0 || objectType[0] != '*' || name.Length == 0)
        {
            return null;
        }
        string dateText = dateToken;
        string[] dateParts;
        int day;
        int month;
        int year;
        string format;
        int i;
        string[] timeParts;
        int hour;
        int minute;
        int second;
        System.DateTime modified;
        long size;
        ComponentPro.Net.FtpFileType type;
        char[] dateSeparators = new char[] { '.', '/', '-' };

        dateParts = dateText.Split(dateSeparators);
        if (dateParts.Length != 3)
        {
            return null;
        }
        // A null ftp falls back to the separator rule as well.
        if (ftp == null || ftp.As400DateFormat == null)
        {
            switch (dateToken[2])
            {
                case '.':
                    day = ParseInt(dateParts[0]);
                    month = ParseInt(dateParts[1]);
                    year = ParseInt(dateParts[2]);
                    break;
                case '/':
                    month = ParseInt(dateParts[0]);
                    day = ParseInt(dateParts[1]);
                    year = ParseInt(dateParts[2]);
                    break;
                case '-':
                    year = ParseInt(dateParts[0]);
                    month = ParseInt(dateParts[1]);
                    day = ParseInt(dateParts[2]);
                    break;
                default:
                    return null;
            }
        }
        else
        {
            // With a configured format, letter i names the role of dateParts[i], so "dmy" reads
            // day, month and year in that order. Any letter other than m, d or y throws
            // InvalidOperationException, which is not caught here or in Parse.
            format = ftp.As400DateFormat.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            year = 0;
            month = 0;
            day = 0;
            for (i = 0; i < format.Length; i++)
            {
                switch (format[i])
                {
                    case 'm':
                        month = ParseInt(dateParts[i]);
                        break;
                    case 'd':
                        day = ParseInt(dateParts[i]);
                        break;
                    case 'y':
                        year = ParseInt(dateParts[i]);
                        break;
                    default:
                        throw new System.InvalidOperationException("invalid character in As400ListingDateFormat.");
                }
            }
        }
        string timeText = timeToken;
        char[] timeSeparators = new char[] { ':' };

        timeParts = timeText.Split(timeSeparators);
        if (timeParts.Length != 3)
        {
            return null;
        }
        hour = ParseInt(timeParts[0]);
        minute = ParseInt(timeParts[1]);
        second = ParseInt(timeParts[2]);
        // With the usual two-digit parts of an eight-character date, "05" becomes 2005 and "95"
        // becomes 1995.
        if (year < 80)
        {
            year += 2000;
        }
        else
        {
            year += 1900;
        }
        try
        {
            modified = new System.DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            modified = System.DateTime.MinValue;
        }
        size = ParseLong(sizeToken);
        // The object type is compared exactly, so only "*DIR" marks a directory; every other '*'
        // type is a file with the parsed size.
        if (objectType == "*DIR")
        {
            type = ComponentPro.Net.FtpFileType.Directory;
            string directoryName = name;
            char[] trailing = new char[] { '/' };

            name = directoryName.TrimEnd(trailing);
            size = 0;
        }
        else
        {
            type = ComponentPro.Net.FtpFileType.File;
        }
        return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.As400, name, size, type, false, modified, System.DateTime.MinValue, null, ComponentPro.Net.FtpFilePermissions.None, owner, null);
    }

    /// <summary>
    /// Last resort: a line with none of space, $, :, [, ], &lt; or &gt; is taken whole as a bare
    /// file name with no size or time. Lines containing any of them give null.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo ParseNameOnly(ComponentPro.Net.Ftp ftp, string line)
    {
        if (line.IndexOfAny(new char[]{' ', '$', ':', '[', ']', '<', '>'}) < 0)
        {
            return CreateFileInfo(ftp, line, ComponentPro.Net.FtpFileOs.Unknown, line, 0L, ComponentPro.Net.FtpFileType.File, System.DateTime.MinValue, System.DateTime.MinValue, (string)null);
        }
        return null;
    }

    /// <summary>
    /// Overload for formats without reparse, permission, owner or group data. It passes false, None
    /// and nulls to the full overload.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo CreateFileInfo(ComponentPro.Net.Ftp ftp, string line, ComponentPro.Net.FtpFileOs os, string name, long size, ComponentPro.Net.FtpFileType type, System.DateTime modified, System.DateTime created, string linkTarget)
    {
        return CreateFileInfo(ftp, line, os, name, size, type, false, modified, created, linkTarget, ComponentPro.Net.FtpFilePermissions.None, null, null);
    }

    /// <summary>
    /// Common exit for every parser. A negative size, which is the -1 failure value from ParseLong,
    /// becomes 0. A null or empty name returns null, so Parse moves on to the next format instead
    /// of producing a nameless entry. The untouched line is stored with the parsed values.
    /// </summary>
    private static ComponentPro.Net.FtpFileInfo CreateFileInfo(ComponentPro.Net.Ftp ftp, string line, ComponentPro.Net.FtpFileOs os, string name, long size, ComponentPro.Net.FtpFileType type, bool isReparsePoint, System.DateTime modified, System.DateTime created, string linkTarget, ComponentPro.Net.FtpFilePermissions permissions, string owner, string group)
    {
        if (size < 0L)
        {
            size = 0L;
        }
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        return new ComponentPro.Net.FtpFileInfo(ftp, line, os, name, size, type, isReparsePoint, modified, created, linkTarget, permissions, owner, group);
    }

    /// <summary>
    /// Entry point for one listing line. MachineProcessingList lines go to ParseMlsd untrimmed, and
    /// parseCurrentDir decides whether the cdir entry is returned. Every other line is trimmed,
    /// rejected when shorter than two characters, and offered to each format parser in turn until
    /// one returns an entry.
    /// </summary>
    public static ComponentPro.Net.FtpFileInfo Parse(ComponentPro.Net.Ftp ftp, string line, ComponentPro.Net.FtpListingType command, bool parseCurrentDir = true)
    {
        ComponentPro.Net.FtpFileInfo result;
        if (line == null)
        {
            return null;
        }
        if (command == ComponentPro.Net.FtpListingType.MachineProcessingList)
        {
            return ParseMlsd(ftp, line, parseCurrentDir);
        }
        line = line.Trim();
        // The two-character minimum also ensures line[0] exists for the parsers that read it
        // without a length check.
        if (line.Length < 2)
        {
            return null;
        }
        // Order matters because some parsers accept loose input. ParseVms returns error entries
        // for any first token with ';' and a bad block or date field, and ParseNameOnly accepts
        // any line without spaces, so it comes last.
        result = ParseEplf(ftp, line);
        if (result != null)
        {
            return result;
        }
        result = ParseUnix(ftp, line);
        if (result != null)
        {
            return result;
        }
        result = ParseVms(ftp, line);
        if (result != null)
        {
            return result;
        }
        result = ParseDos(ftp, line);
        if (result != null)
        {
            return result;
        }
        result = ParseIbm4690(ftp, line);
        if (result != null)
        {
            return result;
        }
        result = ParseZos(ftp, line);
        if (result != null)
        {
            return result;
        }
        result = ParseTandem(ftp, line);
        if (result != null)
        {
            return result;
        }
        bool isHeader;
        result = ParseTransnet(ftp, line, out isHeader);
        if (result != null)
        {
            return result;
        }
        // Stopping here keeps a dash-only separator line, which has no spaces, from being returned
        // by ParseNameOnly as a file name.
        if (isHeader)
        {
            return null;
        }
        result = ParseAs400(ftp, line);
        if (result != null)
        {
            return result;
        }
        result = ParseNameOnly(ftp, line);
        if (result != null)
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// The escape control character followed by '['. ParseUnix removes every run from this marker
    /// through the next 'm'.
    /// </summary>
    private static readonly string AnsiEscapeStart = string.Concat(string.Empty, '\u001B', '[');
}
