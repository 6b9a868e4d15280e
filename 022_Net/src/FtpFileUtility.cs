/*
 * Turns one line of a raw FTP directory listing into an FtpFileInfo, or into null when the line is
 * a header, a "." or ".." entry, or matches no known layout. ParseListingLine is the entry point.
 * It sends MLSD lines straight to the facts parser and trims every other line before offering it
 * to a fixed chain of format parsers, each of which returns null to pass the line on to the next.
 * The parsers share a small toolkit: FetchArgument walks space- or tab-separated tokens through a
 * ref cursor, ParseSign and GetInt turn digit strings into numbers with -1 as the failure value,
 * and CheckMonth maps month abbreviations in several languages. Every successful parse ends in
 * CreateFileInfo, which clamps sizes and rejects empty names; apart from the read-only month table
 * and escape prefix, nothing is kept between calls.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

#region Using Directives

using ComponentPro.Net;

#endregion

// ReSharper disable once CheckNamespace
static class FtpFileUtility
{
    /// <summary>
    /// Picks the year for a listing date that gives a time instead of a year. It measures how far
    /// now is past the same month and day in the previous year: under 350 days means last year,
    /// otherwise the current year. For example, a December 10 entry read in early March is about 83
    /// days past, so last year is returned; a March 1 entry read on March 2 is about 366 days past,
    /// so the current year is returned. A date that cannot exist last year, such as February 29 in
    /// a non-leap year, throws and falls back to the current year.
    /// </summary>
    static int GetCurrentMonthYear(int month, int day)
    {
        int year;
        try
        {
            TimeSpan delta;
            year = DateTime.Now.Year - 1;
            delta = DateTime.Now - new DateTime(year, month, day);
            if (delta.TotalDays < 350)
                return year;
            else
                return year + 1;
        }
        catch
        {
            return DateTime.Now.Year;
        }
    }

    /// <summary>
    /// Returns the digit string as a long, or -1 in four cases: null, any non-digit character (so
    /// signs and spaces are rejected), an empty string, or a value too large for long. The last two
    /// make long.Parse throw, and the catch maps that to -1. Callers treat any negative result as
    /// "not a number".
    /// </summary>
    static long ParseSign(string str)
    {
        if (str == null)
            return -1;

        for (var i = 0; i < str.Length; i++)
            if (!char.IsDigit(str[i]))
                return -1;

        try
        {
            return long.Parse(str);
        }
        catch
        {
            return -1;
        }
    }

    /// <summary>
    /// Parses the text after the first two characters as hexadecimal and returns defVal when that
    /// text is not valid hex or overflows uint. For example, "0x400" gives 1024. The caller checks
    /// for the "0x" prefix and a length of at least three before calling.
    /// </summary>
    static uint ParseHexSign(string str, uint defVal)
    {
        uint val;
        if (!uint.TryParse(str.Substring(2), 
                           NumberStyles.HexNumber, 
                           CultureInfo.InvariantCulture, 
                           out val))
        {
            val = defVal;
        }

        return val;
    }

    /// <summary>
    /// True only when every character is a digit; an empty string also passes, so GetInt relies on
    /// int.Parse to reject it.
    /// </summary>
    static bool IsDigitsString(string str)
    {
        if (str == null)
            return false;

        for (var i = 0; i < str.Length; i++)
            if (!char.IsDigit(str[i]))
                return false;

        return true;
    }

    /// <summary>
    /// Uses the same -1 convention as ParseSign but for int: null, non-digits, empty text and
    /// overflow all give -1. The parsers then reject a -1 day directly, or the DateTime constructor
    /// throws on it and the time falls back to MinValue.
    /// </summary>
    static int GetInt(string str)
    {
        if (!IsDigitsString(str))
            return -1;

        try
        {
            return int.Parse(str);
        }
        catch
        {
            return -1;
        }
    }

    /// <summary>
    /// Month abbreviations laid out in rows of twelve, so an entry's index modulo 12 gives its
    /// month, and null fills a slot that has no abbreviation in that row. CheckMonth scans from the
    /// start and returns the first match, so for a repeated abbreviation only its first position
    /// counts.
    /// </summary>
    static readonly string[] c_Months =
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
        "gen", // it / es
        "fév", // fr
        "mär", // de
        "avr", // fr
        "mai", // fr
        "jui", // fr
        "jui", // fr
        "aou", // fr
        "set", // it
        "okt", // no
        null,
        "dຜ",
        "jän", // de
        "fev", // pt
        "maa", // fi
        "abr", // es
        "maj", // sv
        "giu", // it
        "lug", // it
        "ago", // it
        null,
        "out", // pt
        null,
        "dez", // pt
        "ene", // es
        null,
        null,
        null,
        "mag", // it
        null,
        null,
        "ago", // es
        null,
        "ott", // it
        null,
        "dic", // es
        null,
        null,
        null,
        null,
        "mei", // nl
        null,
        null,
        "ag",
        null,
        null,
        null,
        "des"
    };

    /// <summary>
    /// Matches only three-character tokens, lowercased with the current culture, against c_Months
    /// and returns index % 12 + 1. For "Mär" the match is at index 14, giving 14 % 12 + 1 = 3, and
    /// "okt" at index 21 gives 10. Any other length or no match returns 0, which the Unix parser
    /// uses to tell the month token from the tokens before it.
    /// </summary>
    static int CheckMonth(string month)
    {
        if (month.Length == 3)
        {
            month = month.ToLower();
            for (int i = 0; i < c_Months.Length; i++)
                if (month == c_Months[i])
                    return i%12 + 1;
        }

        return 0;
    }

    /// <summary>
    /// Returns the next token delimited by spaces or tabs, starting at start, and leaves start on
    /// the delimiter after the token or at str.Length. For example, on "ab  cd" with start 0 it
    /// returns "ab" and leaves start at 2; the next call skips to 4 and returns "cd" with start 6.
    /// When start is out of range or only whitespace remains, it sets start to -1 and returns null,
    /// so every later call on the same cursor also returns null.
    /// </summary>
    static string FetchArgument(string str, ref int start)
    {
        if (start < 0 || start > str.Length)
        {
            start = -1;
            return null;
        }

        if (start == str.Length)
        {
            start = -1;
            return null;
        }

        while (str[start] == ' ' || str[start] == '\t')
        {
            start++;
            if (start == str.Length)
            {
                start = -1;
                return null;
            }
        }

        int vst = start;
        while (str[start] != ' ' && str[start] != '\t')
        {
            start++;
            if (start == str.Length)
                break;
        }

        return str.Substring(vst, start - vst);
    }

    /// <summary>
    /// Parses lines that begin with '+': facts ending in commas up to the first tab, then the entry
    /// name after that tab. A fact's first character sets its meaning: '/' directory, 'r' file, 's'
    /// size, 'm' modification time in seconds; other facts are skipped. For example,
    /// "+s1024,r,\treport.txt" yields a 1024-byte file named report.txt. A line with no tab returns
    /// null.
    /// </summary>
    static FtpFileInfo ParseListingEpLf(Ftp ftpClient, string str)
    {
        if (str[0] != '+')
            return null;

        FtpFileType type = FtpFileType.File;
        long size = 0;
        DateTime modified = DateTime.MinValue;

        int factStart = 1;
        for (int i = 1; i < str.Length; i++)
        {
            if (str[i] == '\t')
            {
                string entryName = str.Substring(i+1, str.Length - i - 1);
                return CreateFileInfo(ftpClient, str, FtpFileOs.EpLf, entryName,
                    size, type, modified, DateTime.MinValue, null);
            }

            // Only a fact closed by a comma is read; factStart then moves past the comma, and any
            // text between the last comma and the tab is ignored.
            if (str[i] == ',')
            {
                switch (str[factStart])
                {
                    case '/': type = FtpFileType.Directory; break;
                    case 'r': type = FtpFileType.File; break;
                    case 's':
                        size = ParseSign(str.Substring(factStart + 1, i - factStart - 1));
                        break;
                    case 'm':
                        try
                        {
                            // The seconds count gets a fixed offset and is multiplied by ten
                            // million, the number of DateTime ticks per second. ToLocalTime then
                            // treats the unspecified-kind result as UTC. If the value fails to
                            // parse or gives an out-of-range tick count, the catch leaves modified
                            // at MinValue.
                            long filetime = long.Parse(str.Substring(factStart + 1, i - factStart - 1));
                            filetime += 62135596800;
                            filetime *= 10000000;
                            modified = new DateTime(filetime).ToLocalTime();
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
    /// Parses an MLSD time of the form yyyyMMddHHmmss with an optional fraction. The fraction, dot
    /// included, is parsed invariantly and scaled to milliseconds, so ".25" adds 250 ms; if the
    /// fraction fails to parse, no milliseconds are added. The remaining digits are parsed exactly,
    /// and ToLocalTime treats the unspecified-kind result as UTC. Any format error in the main part
    /// gives DateTime.MinValue.
    /// </summary>
    static DateTime ParseModifyTime(string str)
    {
        int p = str.IndexOf('.');
        double ms = 0.0;
        if (p >= 0)
        {
            var timeSpan = str.Substring(p);
            try
            {
                ms = double.Parse(timeSpan, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                ms *= 1000;
            }
            catch (FormatException)
            {
            }
            str = str.Substring(0, p);
        }
        DateTime result;
        try
        {
            result = DateTime.ParseExact(
                str, "yyyyMMddHHmmss", CultureInfo.InvariantCulture).ToLocalTime();
            if (ms != 0)
                result = result.AddMilliseconds(ms);
        }
        catch (FormatException)
        {
            result = DateTime.MinValue;
        }

        return result;
    }

    /// <summary>
    /// Splits an MLSD line into its facts and its name at the first "; ", so the name keeps any
    /// spaces after that point. Without "; " the first space is used and a ';' is appended to the
    /// facts. For example, "type=file;size=10; a b.txt" gives facts "type=file;size=10" and name "a
    /// b.txt". Returns null when there is no separator or the name is "." or "..", which drops
    /// those entries.
    /// </summary>
    static string ParseFacts(string str, out string name)
    {
        name = null;

        string facts;
        int sepPos = str.IndexOf("; ", StringComparison.Ordinal);
        if (sepPos == -1)
        {
            sepPos = str.IndexOf(' ');
            if (sepPos == -1)
                return null;

            facts = str.Substring(0, sepPos) + ";";
            name = str.Substring(sepPos + 1, str.Length - sepPos - 1);
        }
        else
        {
            facts = str.Substring(0, sepPos);
            name = str.Substring(sepPos + 2, str.Length - sepPos - 2);
        }

        if (name == "." || name == "..")
            return null;

        return facts;
    }

    /// <summary>
    /// Builds an FtpFileInfo from an MLSD line by walking the name=value pairs, separated by ';',
    /// in the facts part. Fact names are compared in lower case; unknown facts are ignored, but a
    /// pair without '=' rejects the whole line. Entries whose type is link, pdir or any unlisted
    /// value return null, and cdir is kept as a directory only when listCdirAsDir is set. Missing
    /// facts leave size 0, type File and both times at MinValue.
    /// </summary>
    internal static FtpFileInfo ParseListingMlsdLineFact(Ftp ftpClient, string str, bool listCdirAsDir)
    {
        string name;
        string facts = ParseFacts(str, out name);
        if (facts == null)
            return null;

        long size = 0;
        FtpFileType type = FtpFileType.File;
        DateTime modified = DateTime.MinValue;
        DateTime created = DateTime.MinValue;
        uint win32attr = 0;
        FtpFilePermissions permissions = FtpFilePermissions.None;
        string ownerName = null;
        string groupName = null;

        int start = 0;
        while (start < facts.Length)
        {
            int eqPos = facts.IndexOf('=', start);
            if (eqPos < 0)
                return null;

            int semPos = facts.IndexOf(';', eqPos);
            if (semPos < 0)
                semPos = facts.Length;

            string name2 = facts.Substring(start, eqPos - start).ToLower(CultureInfo.InvariantCulture);
            string value = facts.Substring(eqPos + 1, semPos - eqPos - 1);
            // start moves past the ';', so a trailing ';' ends the loop with start equal to the
            // facts length rather than producing an empty pair.
            start = semPos + 1;

            switch (name2)
            {
                case "size": size = ParseSign(value); break;
                case "type":
                    switch (value.ToLower(CultureInfo.InvariantCulture))
                    {
                        case "file": type = FtpFileType.File; break;
                        case "dir": type = FtpFileType.Directory; break;
                        case "link": return null;
                        case "cdir":
                            if (!listCdirAsDir)
                                return null;
                            type = FtpFileType.Directory;
                            break;
                        case "pdir": return null;
                        default: return null;
                    }
                    break;

                case "modify": modified = ParseModifyTime(value); break;
                case "create": created = ParseModifyTime(value); break;
                case "unix.owner": ownerName = value; break;
                case "unix.group": groupName = value; break;
                // The mode is accepted only as 2 to 4 digits with a leading 0. The text is read as
                // octal and the number cast straight to FtpFilePermissions, so "0644" becomes 420.
                case "unix.mode":
                    if (value.StartsWith("0") && value.Length >= 2 && value.Length <= 4 && IsDigitsString(value))
                        permissions = (FtpFilePermissions)Convert.ToInt32(value, 8);
                    break;

                case "win32.ea":
                    if (value.StartsWith("0x") && value.Length >= 3)
                        win32attr = ParseHexSign(value, 0);
                    break;
            }
        }

        // Only bit 1024 of the win32.ea value is used, to set the hidden flag; the rest of the
        // attribute value is not kept.
        bool isHidden = ((win32attr & 1024u) != 0);

        return CreateFileInfo(ftpClient, str, FtpFileOs.Mlsd, name, size, type, isHidden, 
            modified, created, null, permissions, ownerName, groupName);
    }

    /// <summary>
    /// Runs the same fact scan as ParseListingMlsdLineFact but returns only the normalized type.
    /// "pdir" and "cdir" become "dir", any "os."-prefixed type becomes "file", and other values are
    /// returned lowercased and trimmed. Unlike the full parser, it reports pdir entries instead of
    /// dropping them. Returns null when the line has no usable name, a pair lacks '=', or there is
    /// no type fact.
    /// </summary>
    internal static string ParseListingMlsdLineType(string str)
    {
        string name;
        var facts = ParseFacts(str, out name);
        if (facts == null)
            return null;

        int start = 0;
        while (start < facts.Length)
        {
            int eqPos = facts.IndexOf('=', start);
            if (eqPos < 0)
                return null;

            int semPos = facts.IndexOf(';', eqPos);
            if (semPos < 0)
                semPos = facts.Length;

            string name2 = facts.Substring(start, eqPos - start).ToLower(CultureInfo.InvariantCulture);
            string value = facts.Substring(eqPos + 1, semPos - eqPos - 1);
            start = semPos + 1;

            if (name2 == "type")
            {
                value = value.ToLower(CultureInfo.InvariantCulture).Trim();
                if (value == "pdir" || value == "cdir")
                    return "dir";
                else if (value.StartsWith("os.", StringComparison.Ordinal))
                    return "file";
                return value;
            }
        }

        return null;
    }

    /// <summary>
    /// Parses ls-style lines, accepted only when the first character is one of "-bcdlpsI". Tokens
    /// before the month go into args, and four indices track which of them are owner, group, size
    /// and day. Because the indices slide with every extra token, listings with or without a group
    /// column, or with comma-separated device numbers, are all handled.
    /// </summary>
    static FtpFileInfo ParseListingUnixLine(Ftp ftpClient, string str)
    {
        if ("-bcdlpsI".IndexOf(str[0]) < 0)
            return null;

	    // Removes every ANSI escape sequence, from the ESC '[' prefix through the next 'm'; a
	    // prefix with no closing 'm' rejects the line.
	    int ustart = 0;
	    while ((ustart = str.IndexOf(c_Uncolorizer, StringComparison.Ordinal)) >= 0)
	    {
			var end = str.IndexOf('m', ustart);
			if (end < 0)
				return null;
			str = str.Substring(0, ustart) + str.Substring(end + 1);
	    }
		
        int start = 0;
        long size = 0, hour = 0;

        FtpFileType type;
        // 'd' gives a directory and 'l' a symlink; every other accepted leading character gives a
        // file.
        switch (str[0])
        {
            case 'd': type = FtpFileType.Directory; break;
            case 'l': type = FtpFileType.Symlink; break;
            default:  type = FtpFileType.File; break;
        }

        // The first token is the mode string; when it is exactly ten characters, the nine
        // characters after the type letter set the permission bits.
        var attr = FetchArgument(str, ref start);
        if (attr == null)
            return null;

        FtpFilePermissions permissions = FtpFilePermissions.None;
        if (attr.Length == 10)
        {
            // Each character other than '-' sets the current mask bit, and the mask shifts right
            // one bit per character, so the nine flags land on consecutive bits going down from
            // OwnerRead. For example, "rw-r--r--" sets the first, second, fourth and seventh of
            // those bits.
            FtpFilePermissions mask = FtpFilePermissions.OwnerRead;
            for (var i = 1; i < 10; i++)
            {
                if (attr[i] != '-')
                    permissions |= mask;
                mask = (FtpFilePermissions)((int)mask >> 1);
            }
        }

        // The second token normally fills args[2], with the token after it in args[3]; if the
        // second token is "folder", it is skipped and args stays empty.
        attr = FetchArgument(str, ref start);
        if (attr == null)
            return null;

        // args holds every token before the month, and the four named indices point into it. Each
        // shifts right by one for each extra token, so when the month is found they address the
        // slots before the name, the month or day, the size or day, and the day or time.
        IList<string> args = new List<string>();
        args.Add(null);
        args.Add(null);
        args.Add(null);
        args.Add(null);

        // name predecessor:
        int yPred = 0;

        // month/day predecessor:
        int mdPred = 1;

        // month predecessor/size/day/hour/++ combined
        int mShSdhPred = 2;

        // day/day successor/hour/hour successor combined
        int dhsPred = 3;

        if (attr == "folder")
        {
            attr = FetchArgument(str, ref start);
            if (attr == null)
                return null;
        }
        else
        {
            args[mShSdhPred] = attr;
            args[dhsPred] = FetchArgument(str, ref start);
        }

        // Tokens are read until one is a month; each non-month token is appended and all four
        // indices shift by one. Example "-rw-r--r-- 1 owner group 1234 Jan 10 12:30 file.txt":
        // args[2]="1" and args[3]="owner", then "group" and "1234" go to args[4] and args[5]. That
        // leaves yPred=2, mdPred=3, mShSdhPred=4 and dhsPred=5 when "Jan" gives month 1.
        int month = 0;
        for (;;)
        {
            attr = FetchArgument(str, ref start);
            if (attr == null)
                return null;

            month = CheckMonth(attr);
            if (month != 0)
                break;

            yPred = mdPred;
            mdPred = mShSdhPred;
            mShSdhPred = dhsPred;
            dhsPred++;
			
            args.Add(attr);
        }

        // A token of at most two characters after the month is the day; the next token is then the
        // time or year, and the indices shift once more over an appended null. In the example,
        // "10" is the day, token becomes "12:30", and the indices move to 3, 4, 5, 6. A longer
        // token means the day came before the month and is read from args[dhsPred], as in "1234 10
        // Jan 2020".
        string token = FetchArgument(str, ref start);
        if (token == null)
            return null;

        int dayValue;
        int groupIndex;
        int ownerIndex;
        if (token.Length <= 2)
        {
            dayValue = GetInt(token);
            token = FetchArgument(str, ref start);
            if (token == null)
                return null;

            yPred = mdPred;
            mdPred = mShSdhPred;
            mShSdhPred = dhsPred;
            dhsPred++;

            args.Add(null);
        }
        else
        {
            dayValue = GetInt(args[dhsPred]);
        }
        // A day that is not a positive number rejects the line.
        if (dayValue <= 0)
            return null;

        // The size is taken from args[mShSdhPred], or else from args[dhsPred]. If the token before
        // it ends with ',', the line shows a comma-separated number pair, as in "crw-r--r-- 1 root
        // root 4, 64 Jan 10 12:30 tty". There size becomes 0 and owner and group come from one
        // slot further left: args[3] and args[4]. In the plain example, ownerIndex 3 and
        // groupIndex 4 give "owner" and "group", and size is 1234.
        long result, result2;
        result = ParseSign(args[mShSdhPred]);
        result2 = ParseSign(args[dhsPred]);
        if (result >= 0)
        {
            if (args[mdPred] != null && args[mdPred].EndsWith(",", StringComparison.Ordinal))
            {
                if (yPred > 0)
                {
                    ownerIndex = yPred - 1;
                    groupIndex = mdPred - 1;
                }
                else
                {
                    ownerIndex = 0;
                    groupIndex = 0;
                }
                size = 0;
            }
            else
            {
                ownerIndex = yPred;
                groupIndex = mdPred;
                size = result;
            }
        }
        else if (result2 >= 0)
        {
            if (args[mShSdhPred] != null && args[mShSdhPred].EndsWith(",", StringComparison.Ordinal))
            {
                ownerIndex = mdPred - 1;
                groupIndex = mShSdhPred - 1;
                size = 0;
            }
            else
            {
                ownerIndex = mdPred;
                groupIndex = mShSdhPred;
                size = result2;
            }
        }
        else
        {
            size = 0;
            ownerIndex = 0;
            groupIndex = 0;
        }

        string ownerName = null, groupName = null;
        // With the group at index 4 or later, both owner and group are taken. At index 3 there was
        // only one name column before the size; it becomes the group, and also the owner unless it
        // is "nogroup". Lower indices leave both null.
        if (groupIndex >= 4)
        {
            ownerName = args[ownerIndex];
            groupName = args[groupIndex];
        }
        else if (groupIndex == 3)
        {
            groupName = args[groupIndex];
            if (String.CompareOrdinal(groupName, "nogroup") != 0)
                ownerName = groupName;
        }

        // The token after the day is either a time, "H:mm" or "HH:mm", filling sixo and sithirty
        // with hour and minute, or a number of four or more characters stored in hour as the year.
        // Shorter tokens reject the line.
        int sixo = 0, sithirty = 0;
        if (token.Length == 4 && token[1] == ':')
        {
            sixo = GetInt(token.Substring(0, 1));
            sithirty = GetInt(token.Substring(2, 2));
        }
        else if (token.Length == 5 && token[2] == ':')
        {
            sixo = GetInt(token.Substring(0, 2));
            sithirty = GetInt(token.Substring(3, 2));
        }
        else if (token.Length >= 4)
        {
            hour = GetInt(token);
        }
        else
        {
            return null;
        }

        // When no year was given, or it failed to parse, GetCurrentMonthYear supplies one from the
        // month and day.
        if (hour <= 0)
            hour = GetCurrentMonthYear(month, dayValue);

        DateTime modified;
        // If the day does not fit the month, such as 31 in a 30-day month, the date is retried
        // with day 1; if that also fails, the time is MinValue.
        try
        {
            modified = new DateTime((int)hour, month, dayValue,
                sixo, sithirty, 0);
        }
        catch
        {
            try
            {
                modified = new DateTime((int)hour, month, 1, sixo, sithirty, 0);
            }
            catch
            {
                modified = DateTime.MinValue;
            }
        }

        // The name is everything after the time or year token, so inner spaces survive. For a
        // symlink, the text after the last " -> " is the target; without an arrow, the whole name
        // is also used as the target.
        string name = str.Substring(start);
        string symlinkFullPath = null;
        if (type == FtpFileType.Symlink)
        {
            start = name.LastIndexOf(" -> ", StringComparison.Ordinal);
            if (start > 0)
            {
                symlinkFullPath = name.Substring(start + 4).Trim();
                name = name.Substring(0, start);
            }
            else
            {
                symlinkFullPath = name;
            }
        }
        name = name.Trim();

        // Empty, "." and ".." names return null, so those entries are left out.
        return name.Length == 0 || name == "." || name == ".." ? null : 
            CreateFileInfo(ftpClient, str, FtpFileOs.Unix, name,
                           size, type, false, modified, DateTime.MinValue, 
                           symlinkFullPath, permissions, ownerName, groupName);
    }

    /// <summary>
    /// Parses VMS-style lines: a "NAME.EXT;version" token, a size in 512-byte blocks, a dd-MMM-yyyy
    /// date and a time. The part before ';' is the name, and a ".DIR" suffix, matched
    /// case-sensitively, marks a directory and is removed. A first token without ';' rejects the
    /// line, so layouts without that token fall through to the later parsers.
    /// </summary>
    static FtpFileInfo ParseListingVms(Ftp ftpClient, string str)
    {
        int start = 0;
        var name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        var semicolonIndex = name.IndexOf(';');
        if (semicolonIndex < 0)
            return null;

        var type = FtpFileType.File;
        var x = name.Substring(0, semicolonIndex);
        if (x.EndsWith(".DIR", StringComparison.Ordinal))
        {
            type = FtpFileType.Directory;
            x = x.Substring(0, x.Length - 4);
        }

        name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        long size = 0;
        long eval = ParseSign(name);
        if (eval >= 0)
        {
            size = eval * 512;  // blocks of 512 bytes
        }
        else
        {
            // For "used/allocated" the size is taken from the block count after the '/'.
            semicolonIndex = name.LastIndexOf('/');
            if (semicolonIndex > 0)
            {
                eval = ParseSign(name.Substring(semicolonIndex + 1));
                if (eval > 0)
                    size = eval * 512;
            }
        }

        // A zero size whose token starts with '%' yields a VmsError entry holding only the name
        // and type; a date that does not split into three parts does the same.
        if (size == 0 && name[0] == '%')
            return CreateFileInfo(ftpClient, str, FtpFileOs.VmsError, x, 0, type,
                DateTime.MinValue, DateTime.MinValue, null);

        name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        string[] dateStr = name.Split('-');
        if (dateStr.Length != 3)
        {
            return CreateFileInfo(ftpClient, str, FtpFileOs.VmsError, x, 0, type, 
                DateTime.MinValue, DateTime.MinValue, null);
        }

        int day   = GetInt(dateStr[0]);
        int month = CheckMonth(dateStr[1]);
        int year  = GetInt(dateStr[2]);

        name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        // ":00" is appended so a time without seconds still has three parts. Splitting on ':' and
        // '.' then gives three parts for "12:30" and five for "12:30:45.00", and any count outside
        // 3 to 5 rejects the line. Out-of-range fields make the DateTime constructor throw, and
        // the time falls back to MinValue.
        string[] timeStr = (name + ":00").Split(':', '.');
        if (timeStr.Length < 3 || timeStr.Length > 5)
            return null;

        int hour   = GetInt(timeStr[0]);
        int minute = GetInt(timeStr[1]);
        int second = GetInt(timeStr[2]);

        DateTime modified;
        try
        {
            modified = new DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            modified = DateTime.MinValue;
        }

        return CreateFileInfo(ftpClient, str, FtpFileOs.Vms, x, size, type, 
            modified, DateTime.MinValue, null);
    }

    /// <summary>
    /// Parses DOS-style lines: an MM-dd-yy date, a time with optional AM or PM, then a size or a
    /// non-numeric marker, then the name. A size token that is not a digit string makes the entry a
    /// directory with size 0.
    /// </summary>
    static FtpFileInfo ParseListingDos(Ftp ftpClient, string str)
    {
        int start = 0;
        var name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        string[] dateStr = name.Split('-');
        if (dateStr.Length != 3)
            return null;

        int month = GetInt(dateStr[0]);
        int day   = GetInt(dateStr[1]);
        int year  = GetInt(dateStr[2]);

        // Two-digit years below 50 go to the 2000s and 50 to 99 to the 1900s, so "20" becomes 2020
        // and "98" becomes 1998; larger values are kept as given.
        if (year < 50)
            year += 2000;
        else if (year < 100)
            year += 1900;

        name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        bool am = false, pm = false;
        // A trailing "M" marks a 12-hour time. The last two characters are cut off, hour 12
        // becomes 0, and PM adds 12, so "03:45PM" gives hour 15, "12:10AM" hour 0 and "12:10PM"
        // hour 12.
        if (name.EndsWith("M", StringComparison.Ordinal))
        {
            am = true;
            pm = name.EndsWith("PM", StringComparison.Ordinal);
            name = name.Substring(0, name.Length - 2);
        }

        string[] timeStr = (name + ":00").Split(':');
        if (timeStr.Length < 3 || timeStr.Length > 4)
            return null;

        int hour = GetInt(timeStr[0]);
        int minute = GetInt(timeStr[1]);
        int second = GetInt(timeStr[2]);

        if (am)
        {
            if (hour == 12)
                hour = 0;
            if (pm) 
                hour += 12;
        }

        name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        long size = ParseSign(name);
        
        var type = FtpFileType.File;
        if (size < 0)
        {
            size = 0;
            type = FtpFileType.Directory;
        }

        DateTime modified;
        try
        {
            modified = new DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            modified = DateTime.MinValue;
        }

        // start sits on the delimiter after the size token, so skipping one character and trimming
        // gives the rest of the line as the name, inner spaces included.
        name = str.Substring(start+1).Trim();
        return CreateFileInfo(ftpClient, str, FtpFileOs.Dos, name, size, type, 
            modified, DateTime.MinValue, null);
    }

    /// <summary>
    /// Parses lines that start with a numeric size and later contain a ten-character MM-dd-yyyy
    /// date, followed by a time and the name. Tokens between the size and the date are scanned, and
    /// any of them equal to "DIR" marks a directory. Reaching the end of the line without such a
    /// date rejects it.
    /// </summary>
    static FtpFileInfo ParseListingIbm4690(Ftp ftpClient, string str)
    {
        int start = 0;
        var name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        long size = ParseSign(name);
        if (size < 0)
            return null;

        var type = FtpFileType.File;

        name = FetchArgument(str, ref start);

        string[] dateStr;
        for (;;)
        {
            if (name == "DIR")
                type = FtpFileType.Directory;

            name = FetchArgument(str, ref start);
            if (name == null)
                return null;

            if (name.Length == 10)
            {
                dateStr = name.Split('-');
                if (dateStr.Length == 3)
                    break;
            }
        }

        int month = GetInt(dateStr[0]);
        int day =   GetInt(dateStr[1]);
        int year =  GetInt(dateStr[2]);

        if (year < 50)
            year += 2000;
        else if (year < 100)
            year += 1900;

        name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        // Times may be "HH:mm" or "HH:mm:ss"; the appended ":00" fills missing seconds, so both
        // forms give three or four parts.
        string[] timeStr = (name + ":00").Split(':');
        if (timeStr.Length < 3 || timeStr.Length > 4)
            return null;

        int hour = GetInt(timeStr[0]);
        int minute = GetInt(timeStr[1]);
        int second = GetInt(timeStr[2]);

        DateTime modified;
        try
        {
            modified = new DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            modified = DateTime.MinValue;
        }

        name = str.Substring(start+1).Trim();
        return CreateFileInfo(ftpClient, str, FtpFileOs.Ibm4690, name, size, type, 
            modified, DateTime.MinValue, null);
    }

    /// <summary>
    /// A line made only of '-' characters is a header separator: listHeader is set and null is
    /// returned, and ParseListingLine then stops without trying later parsers. Other lines must
    /// have exactly six tokens, with a seventh rejecting the line. The fifth token is taken as the
    /// name, and the sixth must parse as a long size.
    /// </summary>
    static FtpFileInfo ParseListingTransnet(Ftp ftpClient, string str, out bool listHeader)
    {
        var skip = true;
        int i;
        for (i = 0; i < str.Length; i++)
        {
            if (str[i] != '-')
            {
                skip = false;
                break;
            }
        }
        listHeader = false;
        if (skip)
        {
            listHeader = true;
            return null;
        }

        int start = 0;
        var a = FetchArgument(str, ref start);
        if (a == null)
            return null;

        var b = FetchArgument(str, ref start);
        if (b == null)
            return null;

        var c = FetchArgument(str, ref start);
        if (c == null)
            return null;

        var d = FetchArgument(str, ref start);
        if (d == null)
            return null;

        var e = FetchArgument(str, ref start);
        if (e == null)
            return null;

        var f = FetchArgument(str, ref start);
        if (f == null)
            return null;

        var g = FetchArgument(str, ref start);
        if (g != null)
            return null;

        if (a == "Sender" &&
            b == "ID" &&
            c == "St" &&
            d == "APRF" &&
            e == "SNRF" &&
            f == "Service" &&
            g == "Ref.")
        {
            listHeader = true;
            return null;
        }
        long size;
        if (!long.TryParse(f, out size))
            return null;

        return CreateFileInfo(ftpClient, str, FtpFileOs.Transnet, 
            e, size, FtpFileType.File, DateTime.MinValue, DateTime.MinValue, null);
    }

    /// <summary>
    /// Parses five-token lines whose fourth token is an 8- or 9-character d-MMM-yy date and whose
    /// fifth is an 8-character HH:mm:ss time. The column header line is rejected. The first token
    /// is the name and the third the size, and every entry is a file. A date that does not split
    /// into three parts gives no time, and a time that does not split into three gives midnight of
    /// the date.
    /// </summary>
    static FtpFileInfo ParseListingTandemGuardian(Ftp ftpClient, string str)
    {
        int start = 0;
        var a = FetchArgument(str, ref start);
        if (a == null)
            return null;

        var b = FetchArgument(str, ref start);
        if (b == null)
            return null;

        var c = FetchArgument(str, ref start);
        if (c == null)
            return null;

        var d = FetchArgument(str, ref start);
        if (d == null)
            return null;

        var e = FetchArgument(str, ref start);
        if (e == null)
            return null;

        if (a == "File" &&
            b == "Code" &&
            c == "EOF" &&
            d == "Last" &&
            e == "Modification")
            return null;

        if (d.Length != 9 && d.Length != 8)
            return null;

        if (e.Length != 8)
            return null;

        
        var name = a;
        var size = ParseSign(c);
        var dsplit = d.Split('-');
        if (dsplit.Length != 3)
        {
            return CreateFileInfo(ftpClient, str, FtpFileOs.TandemGuardian, 
			    name, size, FtpFileType.File, DateTime.MinValue, 
				DateTime.MinValue, null);
        }
        var day = GetInt(dsplit[0]);
        var month = CheckMonth(dsplit[1]);
        var year = GetInt(dsplit[2]);

        if (year < 50)
            year += 2000;
        else if (year < 100)
            year += 1900;

        DateTime lastModification;
        var tsplit = e.Split(':');
        if (tsplit.Length != 3)
        {
            try
            {
                lastModification = new DateTime(year, month, day);
            }
            catch
            {
                lastModification = DateTime.MinValue;
            }
            return CreateFileInfo(ftpClient, str, FtpFileOs.TandemGuardian, 
                 name, size, FtpFileType.File, lastModification, DateTime.MinValue, null);
        }
        var hour = GetInt(tsplit[0]);
        var minute = GetInt(tsplit[1]);
        var second = GetInt(tsplit[2]);

        try
        {
            lastModification = new DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            lastModification = DateTime.MinValue;
        }
        return CreateFileInfo(ftpClient, str, FtpFileOs.TandemGuardian, 
            name, size, FtpFileType.File, lastModification, DateTime.MinValue, null);
    }

    /// <summary>
    /// Accepts lines whose third token is a ten-character value starting "19" or "20", and rejects
    /// the header line starting "Volume Unit Referred". All remaining tokens are read: the last is
    /// the name, and the one before it must be PS, PO or PO-E. Entries are files with size 0 and no
    /// time.
    /// </summary>
    static FtpFileInfo ParseListingZos(Ftp ftpClient, string str)
    {
        int start = 0;
        var a = FetchArgument(str, ref start);
        if (a == null)
            return null;

        var b = FetchArgument(str, ref start);
        if (b == null)
            return null;

        var c = FetchArgument(str, ref start);
        if (c == null)
            return null;

        if (a == "Volume" &&
            b == "Unit" &&
            c == "Referred")
            return null;

        if (c.Length != 10)
            return null;

        string name2;

        string prevToken = null, prevPrevToken = null;
        while ((name2 = FetchArgument(str, ref start)) != null)
        {
            prevPrevToken = prevToken;
            prevToken = name2;
        }
        switch (prevPrevToken)
        {
            case "PS":
            case "PO":
            case "PO-E":
                break;
            default:
                return null;
        }
        if (!c.StartsWith("20", StringComparison.Ordinal) &&
            !c.StartsWith("19", StringComparison.Ordinal))
            return null;

        return CreateFileInfo(ftpClient, str, FtpFileOs.Zos, 
            prevToken, 0, FtpFileType.File, DateTime.MinValue, DateTime.MinValue, null);
    }

    /// <summary>
    /// Parses six-token lines: a first token, a size, an 8-character date, an 8-character time, a
    /// type starting '*', and the name. Only the sixth token becomes the name, so text after it is
    /// dropped. The first token is passed to CreateFileInfo as the owner name, not as permissions.
    /// </summary>
    static FtpFileInfo ParseListingAs400(Ftp ftpClient, string str)
    {
        int start = 0;
        var permissions = FetchArgument(str, ref start);
        if (permissions == null)
            return null;

        var a = FetchArgument(str, ref start);
        if (a == null)
            return null;

        var date = FetchArgument(str, ref start);
        if (date == null)
            return null;

        var time = FetchArgument(str, ref start);
        if (time == null)
            return null;

        var type = FetchArgument(str, ref start);
        if (type == null)
            return null;

        var name = FetchArgument(str, ref start);
        if (name == null)
            return null;

        if (date.Length != 8 ||
            time.Length != 8 ||
            type.Length == 0 ||
            type[0] != '*' ||
            name.Length == 0)
            return null;

        var dsplit = date.Split('.', '/', '-');
        if (dsplit.Length != 3)
            return null;

        int day;
        int month;
        int year;

        // Without a configured As400DateFormat, the separator at position 2 sets the field order:
        // '.' means dd.MM.yy, '/' MM/dd/yy and '-' yy-MM-dd. So "15.01.20" gives day 15, month 1,
        // year 20. Any other character there rejects the line.
        if ((ftpClient == null) || (ftpClient.As400DateFormat == null))
        {
            switch (date[2])
            {
                case '.':
                    day = GetInt(dsplit[0]);
                    month = GetInt(dsplit[1]);
                    year = GetInt(dsplit[2]);
                    break;
                case '/':
                    month = GetInt(dsplit[0]);
                    day = GetInt(dsplit[1]);
                    year = GetInt(dsplit[2]);
                    break;
                case '-':
                    year = GetInt(dsplit[0]);
                    month = GetInt(dsplit[1]);
                    day = GetInt(dsplit[2]);
                    break;
                default:
                    return null;
            }
        }
        else
        {
            // With a configured format, each lowercased character names the field at the same
            // position in the split date, so "dmy" reads day, month, year in that order. Any
            // character other than m, d or y throws InvalidOperationException instead of returning
            // null.
            string lowerFormat = ftpClient.As400DateFormat.ToLower(CultureInfo.InvariantCulture);
            year = day = month = 0;
            for (int i = 0; i < lowerFormat.Length; i++)
            {
                switch (lowerFormat[i])
                {
                    case 'm':
                        month = GetInt(dsplit[i]);
                        break;
                    case 'd':
                        day = GetInt(dsplit[i]);
                        break;
                    case 'y':
                        year = GetInt(dsplit[i]);
                        break;
                    default:
                        throw new InvalidOperationException("invalid character in As400ListingDateFormat.");
                }
            }
        }

        var ssplit = time.Split(':');
        if (ssplit.Length != 3)
            return null;

        int hour =   GetInt(ssplit[0]);
        int minute = GetInt(ssplit[1]);
        int second = GetInt(ssplit[2]);

        // Years below 80 are taken as 20xx and all others as 19xx, so 20 becomes 2020 and 95
        // becomes 1995.
        if (year < 80)
            year += 2000;
        else
            year += 1900;

        DateTime modified;
        try
        {
            modified = new DateTime(year, month, day, hour, minute, second);
        }
        catch
        {
            modified = DateTime.MinValue;
        }

        var isize = ParseSign(a);

        FtpFileType fileType;
        // "*DIR" entries become directories with trailing '/' removed from the name.
        if (type == "*DIR")
        {
            fileType = FtpFileType.Directory;
            name = name.TrimEnd('/');
            isize = 0; // returned size is garbage after all
        }
        else
        {
            fileType = FtpFileType.File;
        }

        return CreateFileInfo(ftpClient, str, FtpFileOs.As400, name, 
            isize, fileType, false, modified, DateTime.MinValue, 
            null, FtpFilePermissions.None, permissions, null);
    }

    /// <summary>
    /// Last resort: the whole trimmed line becomes a file name when it contains none of space, '$',
    /// ':', '[', ']', '&lt;' or '&gt;'; otherwise it returns null.
    /// </summary>
    static FtpFileInfo ParseListingUnknown(Ftp ftpClient, string cwd)
    {
        return (cwd.IndexOfAny(new[] { ' ', '$', ':', '[', ']', '<', '>' }) < 0) ? CreateFileInfo(ftpClient, cwd, FtpFileOs.Unknown, cwd, 
                           0, FtpFileType.File, DateTime.MinValue, DateTime.MinValue, 
                           null) : null;
    }

    /// <summary>
    /// Shorthand for the full overload, with hidden false, no permissions and no owner or group.
    /// </summary>
    static FtpFileInfo CreateFileInfo(
        Ftp ftpClient, string rawInfo, FtpFileOs os, string name, long size, 
        FtpFileType type, DateTime modifiedTime, DateTime createdTime, 
        string symlinkPath)
    {
        return CreateFileInfo(ftpClient, rawInfo, os, name, size, type, false, 
            modifiedTime, createdTime, symlinkPath, FtpFilePermissions.None, null, null);
    }

    /// <summary>
    /// Turns the -1 "not a number" value from ParseSign, or any other negative size, into 0. A null
    /// or empty name returns null, so callers can pass parse results straight through.
    /// </summary>
    static FtpFileInfo CreateFileInfo(
        Ftp ftpClient, string rawInfo, FtpFileOs os, string name, long size, FtpFileType type, 
        bool hidden, DateTime modifiedTime, DateTime createdTime, string symlinkPath, 
        FtpFilePermissions permissions, string ownerName, string groupName)
    {
        if (size < 0)
            size = 0;
        if (string.IsNullOrEmpty(name))
            return null;
        return new FtpFileInfo(ftpClient, rawInfo, os, name, size,
            type, hidden, modifiedTime, createdTime, symlinkPath, permissions, 
            ownerName, groupName);
    }

    /// <summary>
    /// Entry point; the listing line arrives in currentDirectory. For the MachineProcessingList
    /// command the line goes untrimmed to the facts parser, which reads ListCdirAsDir from
    /// ftpClient.ServerInfo, so ftpClient must be set for that command. All other lines are
    /// trimmed, and those shorter than two characters return null.
    /// </summary>
    public static FtpFileInfo ParseListingLine(Ftp ftpClient, string currentDirectory, FtpListingCommand command)
    {
        if (currentDirectory == null)
            return null;

        if (command == FtpListingCommand.MachineProcessingList)
            return ParseListingMlsdLineFact(
                ftpClient,
                currentDirectory,
                ftpClient.ServerInfo.ListCdirAsDir);

        currentDirectory = currentDirectory.Trim();
        if (currentDirectory.Length < 2)
            return null;

        // Parsers are tried in a fixed order and the first non-null result wins.
        // ParseListingUnknown accepts nearly any single-word line, so moving it earlier would stop
        // every parser after it from ever being reached.
        FtpFileInfo fileInfo;

        fileInfo = ParseListingEpLf(ftpClient, currentDirectory);
        if (fileInfo != null)
            return fileInfo;

        fileInfo = ParseListingUnixLine(ftpClient, currentDirectory);
        if (fileInfo != null)
            return fileInfo;

        fileInfo = ParseListingVms(ftpClient, currentDirectory);
        if (fileInfo != null)
            return fileInfo;

        fileInfo = ParseListingDos(ftpClient, currentDirectory);
        if (fileInfo != null)
            return fileInfo;

        fileInfo = ParseListingIbm4690(ftpClient, currentDirectory);
        if (fileInfo != null)
            return fileInfo;

        fileInfo = ParseListingZos(ftpClient, currentDirectory);
        if (fileInfo != null)
            return fileInfo;

        fileInfo = ParseListingTandemGuardian(ftpClient, currentDirectory);
        if (fileInfo != null)
            return fileInfo;

        // thirdAttempt is true for a separator line of dashes; returning here keeps the AS/400 and
        // catch-all parsers from turning that line into an entry.
        bool thirdAttempt;
        fileInfo = ParseListingTransnet(ftpClient, currentDirectory, out thirdAttempt);
        if (fileInfo != null)
            return fileInfo;
        if (thirdAttempt)
            return null;

        fileInfo = ParseListingAs400(ftpClient, currentDirectory);
        if (fileInfo != null)
            return fileInfo;

        fileInfo = ParseListingUnknown(ftpClient, currentDirectory);
        if (fileInfo != null)
            return fileInfo;

        return null;
    }

    /// <summary>
    /// ESC followed by '[', the prefix of an ANSI escape sequence that ParseListingUnixLine strips.
    /// </summary>
    const string c_Uncolorizer = "\x1b[";
}
