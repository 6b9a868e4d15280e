/*
 * Turns one line of an FTP directory listing into an FtpFileInfo, or into null when the line is
 * not an entry. Parse is the entry point: MLSD lines go to ParseMlsd, and any other line is
 * trimmed and offered to a fixed chain of format parsers (EPLF, Unix, VMS, DOS, IBM 4690, z/OS,
 * Tandem, Transnet, AS/400, then a bare-name fallback), where the first non-null result wins. Each
 * parser walks the line with NextToken and converts fields with ParseInt, ParseLong, GetMonth and
 * the date helpers, which report failure as -1, 0, false or DateTime.MinValue instead of throwing.
 * Every parser builds its result through CreateFileInfo, whose null for an empty name makes Parse
 * move on to the next format. Only the AS/400 parser reads settings from the Ftp instance.
 */
namespace ComponentProInternal
{
    using ComponentPro.Net;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Holds no per-call state; the two static fields are only read.
    /// </summary>
    internal static class FtpListingParser
    {
        /// <summary>
        /// Start of an ANSI terminal escape sequence. ParseUnix deletes each such sequence up to
        /// its closing 'm' so that colour codes in a listing don't end up inside tokens.
        /// </summary>
        private static readonly string AnsiEscapePrefix = "\u001B[";
        /// <summary>
        /// Lowercase three-letter month abbreviations laid out in rows of twelve. GetMonth maps a
        /// match at index i to month (i % 12) + 1, so entries in the same column name the same
        /// month; for example "okt" at index 21 gives 21 % 12 = 9, which is month 10. Null slots
        /// never match.
        /// </summary>
        private static readonly string[] MonthNames = new string[] { 
            "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec", "gen", "fév", "mär", "avr", 
            "mai", "jui", "jui", "aou", "set", "okt", null, "dຜ", "jän", "fev", "maa", "abr", "maj", "giu", "lug", "ago", 
            null, "out", null, "dez", "ene", null, null, null, "mag", null, null, "ago", null, "ott", null, "dic", 
            null, null, null, null, "mei", null, null, "ag", null, null, null, "des"
         };

        /// <summary>
        /// Accepts only text of exactly ten characters in yyyy-MM-dd form. On failure, date keeps
        /// the value set first and false is returned, so callers must check the result before using
        /// date.
        /// </summary>
        private static bool TryParseIsoDate(string text, out DateTime date)
        {
            date = new DateTime(0x7d0, 1, 1);
            if (text.Length != 10)
            {
                return false;
            }
            try
            {
                // ParseExact yields an unspecified kind; the date is kept as listed, without
                // conversion to local time.
                date = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Short form for parsers that only know the name, size, type, time and link target: the
        /// entry is not flagged as a symlink and gets no creation time, permissions, owner or
        /// group.
        /// </summary>
        private static FtpFileInfo CreateFileInfo(Ftp ftp, string rawLine, FtpFileOs os, string name, long size, FtpFileType type, DateTime modified, string symlinkTarget)
        {
            return CreateFileInfo(ftp, rawLine, os, name, size, type, false, modified, DateTime.MinValue, symlinkTarget, FtpFilePermissions.None, null, null);
        }

        /// <summary>
        /// Every result is built here. A negative size, which is how ParseLong reports a failed
        /// number, becomes 0. A null or empty name yields null instead of an entry, and Parse then
        /// tries the next format.
        /// </summary>
        private static FtpFileInfo CreateFileInfo(Ftp ftp, string rawLine, FtpFileOs os, string name, long size, FtpFileType type, bool isSymlink, DateTime modified, DateTime created, string symlinkTarget, FtpFilePermissions permissions, string owner, string group)
        {
            if (size < 0L)
            {
                size = 0L;
            }
            if ((name == null) || (name.Length <= 0))
            {
                return null;
            }
            return new FtpFileInfo(ftp, rawLine, os, name, size, type, isSymlink, modified, created, symlinkTarget, permissions, owner, group);
        }

        /// <summary>
        /// Returns -1 for anything that is not all digits, including null. An empty string passes
        /// IsDigits but int.Parse throws on it, and a value above int.MaxValue overflows, so both
        /// of these also give -1. Callers pass -1 into DateTime constructors, whose exception then
        /// marks the date as unknown.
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
        /// Same contract as ParseInt for 64-bit values: -1 for null, non-digit characters, empty
        /// text or overflow. So "&lt;DIR&gt;" or "1,024" gives -1 and "0" gives 0. Several parsers
        /// treat a negative result as "this token is not a size".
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
        /// Only three-character names are looked up, after lowercasing, so "Jan" and "JAN" both
        /// give 1. Any other length or unknown text gives 0, which ParseUnix uses to mean "not a
        /// month token".
        /// </summary>
        private static int GetMonth(string name)
        {
            if (name.Length == 3)
            {
                name = name.ToLower();
                for (int i = 0; i < MonthNames.Length; i++)
                {
                    if (name == MonthNames[i])
                    {
                        return ((i % 12) + 1);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the next run of characters delimited by spaces or tabs. Position is left on the
        /// delimiter that ended the token, or on line.Length at the end, ready for the next call.
        /// When no token remains, it returns null and sets position to -1, so every later call also
        /// returns null. For example, for "a  b" from position 0 it returns "a" with position 1;
        /// the next call skips both spaces and returns "b" with position 4.
        /// </summary>
        private static string NextToken(string line, ref int position)
        {
            if ((position < 0) || (position > line.Length))
            {
                position = -1;
                return null;
            }
            // A position exactly at the end means the previous token ended the line.
            if (position == line.Length)
            {
                position = -1;
                return null;
            }
            while ((line[position] == ' ') || (line[position] == '\t'))
            {
                position++;
                if (position == line.Length)
                {
                    position = -1;
                    return null;
                }
            }
            int start = position;
            while (line[position] != ' ')
            {
                if (line[position] == '\t')
                {
                    break;
                }
                position++;
                if (position == line.Length)
                {
                    break;
                }
            }
            return line.Substring(start, position - start);
        }

        /// <summary>
        /// Reads only the type fact of an MLSD line and returns its value lowercased and trimmed;
        /// for example "type=Dir;size=0; docs" gives "dir". Fact names match case-insensitively.
        /// Returns null when there is no type fact, when SplitFacts rejects the line, or when the
        /// name is "." or "..".
        /// </summary>
        internal static string GetMlsdType(string line)
        {
            string name;
            string facts = SplitFacts(line, out name);
            if (facts == null)
            {
                return null;
            }
            int i = 0;
            while (i < facts.Length)
            {
                // A fact without '=' ends the scan with null, even if a type fact comes later.
                int equalsIndex = facts.IndexOf('=', i);
                if (equalsIndex < 0)
                {
                    return null;
                }
                // A fact runs to the next ';' or, for the last fact, to the end of the text; i
                // then jumps past that ';'.
                int index = facts.IndexOf(';', equalsIndex);
                if (index < 0)
                {
                    index = facts.Length;
                }
                string factName = facts.Substring(i, equalsIndex - i).ToLower(CultureInfo.InvariantCulture);
                string factValue = facts.Substring(equalsIndex + 1, (index - equalsIndex) - 1);
                i = index + 1;
                if (factName == "type")
                {
                    return factValue.ToLower(CultureInfo.InvariantCulture).Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// Picks a year for Unix entries that show a time instead of a year. It takes last year's
        /// date with the given month and day, keeps last year if that date is less than 350 days
        /// ago, and otherwise uses the current year. For example, on 1 March an entry for 20
        /// December is about 70 days past last year's 20 December, so last year is chosen. An entry
        /// for 10 February is about 384 days past, so the current year is chosen.
        /// </summary>
        private static int GuessYear(int month, int day)
        {
            try
            {
                int year = DateTime.Now.Year - 1;
                if ((DateTime.Now - new DateTime(year, month, day)).TotalDays < 350.0)
                {
                    return year;
                }
                return (year + 1);
            }
            catch
            {
                return DateTime.Now.Year;
            }
        }

        /// <summary>
        /// True for a non-null string in which every character is a digit, so the empty string
        /// counts as digits. char.IsDigit accepts any Unicode decimal digit, not only ASCII ones.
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
        /// Reads the first six tokens as owner, size, date, time, object type and name. The date
        /// and time must be eight characters each and the object type must start with '*'. Any
        /// missing field or failed check returns null so that Parse can move on.
        /// </summary>
        private static FtpFileInfo ParseAs400(Ftp ftp, string line)
        {
            FtpFileType type;
            int index = 0;
            string owner = NextToken(line, ref index);
            if (owner == null)
            {
                return null;
            }
            string sizeText = NextToken(line, ref index);
            if (sizeText == null)
            {
                return null;
            }
            string dateText = NextToken(line, ref index);
            if (dateText == null)
            {
                return null;
            }
            string timeText = NextToken(line, ref index);
            if (timeText == null)
            {
                return null;
            }
            string objectType = NextToken(line, ref index);
            if (objectType == null)
            {
                return null;
            }
            string name = NextToken(line, ref index);
            if (name == null)
            {
                return null;
            }
            if ((((dateText.Length != 8) || (timeText.Length != 8)) || ((objectType.Length == 0) || (objectType[0] != '*'))) || (name.Length == 0))
            {
                return null;
            }
            // Splitting on '.', '/' or '-' gives the three date parts whichever of these
            // separators the line uses.
            string[] dateParts = dateText.Split(new char[] { '.', '/', '-' });
            if (dateParts.Length != 3)
            {
                return null;
            }
            int year = 0;
            int month = 0;
            int day = 0;
            // When As400DateFormat is set, its i-th letter says what the i-th date part holds. For
            // example, "dmy" reads "31.12.23" as day 31, month 12 and year 23. The letters are
            // compared in lowercase. Any letter other than y, m or d throws
            // InvalidOperationException, and that exception is not caught by Parse.
            if (ftp.Config.As400DateFormat != null)
            {
                string format = ftp.Config.As400DateFormat.ToLower(CultureInfo.InvariantCulture);
                for (int i = 0; i < format.Length; i++)
                {
                    switch (format[i])
                    {
                        case 'y':
                            year = ParseInt(dateParts[i]);
                            break;

                        case 'm':
                            month = ParseInt(dateParts[i]);
                            break;

                        case 'd':
                            day = ParseInt(dateParts[i]);
                            break;

                        default:
                            throw new InvalidOperationException("invalid character in As400DateFormat.");
                    }
                }
            }
            else
            {
                // Without a configured format, the character at index 2 picks the layout: '-'
                // means yy-mm-dd, '.' means dd.mm.yy and '/' means mm/dd/yy. Any other character
                // rejects the line.
                switch (dateText[2])
                {
                    case '-':
                        year = ParseInt(dateParts[0]);
                        month = ParseInt(dateParts[1]);
                        day = ParseInt(dateParts[2]);
                        break;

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

                    default:
                        return null;
                }
            }
            string[] timeParts = timeText.Split(new char[] { ':' });
            if (timeParts.Length != 3)
            {
                return null;
            }
            int hour = ParseInt(timeParts[0]);
            int minute = ParseInt(timeParts[1]);
            int second = ParseInt(timeParts[2]);
            // Two-digit years pivot at 80: 23 becomes 2023 and 95 becomes 1995.
            if (year < 80)
            {
                year += 0x7d0;
            }
            else
            {
                year += 0x76c;
            }
            DateTime modified;
            // Invalid components, including -1 from a failed ParseInt, make the constructor throw.
            // The entry then keeps DateTime.MinValue as its time instead of being dropped.
            try
            {
                modified = new DateTime(year, month, day, hour, minute, second);
            }
            catch
            {
                modified = DateTime.MinValue;
            }
            long size = ParseLong(sizeText);
            // A *DIR object becomes a directory with size 0 and any trailing '/' removed from its
            // name; every other object type is a file.
            if (objectType == "*DIR")
            {
                type = FtpFileType.Directory;
                name = name.TrimEnd(new char[] { '/' });
                size = 0;
            }
            else
            {
                type = FtpFileType.File;
            }
            return CreateFileInfo(ftp, line, FtpFileOs.As400, name, (long)size, type, false, modified, DateTime.MinValue, null, FtpFilePermissions.None, owner, null);
        }

        /// <summary>
        /// Reads DOS-style lines: a dash-separated month-day-year date, a time with an optional
        /// AM/PM suffix, then either a byte count or a non-numeric marker such as &lt;DIR&gt;, then
        /// the name.
        /// </summary>
        private static FtpFileInfo ParseDos(Ftp ftp, string line)
        {
            int index = 0;
            string token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            string[] dateParts = token.Split(new char[] { '-' });
            if (dateParts.Length != 3)
            {
                return null;
            }
            int month = ParseInt(dateParts[0]);
            int day = ParseInt(dateParts[1]);
            int year = ParseInt(dateParts[2]);
            // Years below 50 become 20xx and years from 50 to 99 become 19xx; four-digit years
            // pass through unchanged.
            if (year < 50)
            {
                year += 0x7d0;
            }
            else if (year < 100)
            {
                year += 0x76c;
            }
            token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            bool hasMeridiem = false;
            bool isPm = false;
            // An AM/PM suffix is stripped before splitting; for example "10:30PM" becomes "10:30".
            // Then ":00" is appended so that seconds default to 0, giving the parts 10, 30 and 00.
            // A time that already has seconds, such as "10:30:15", gives four parts, of which the
            // first three are used.
            if (token.EndsWith("M", StringComparison.Ordinal))
            {
                hasMeridiem = true;
                isPm = token.EndsWith("PM", StringComparison.Ordinal);
                token = token.Substring(0, token.Length - 2);
            }
            string[] timeParts = (token + ":00").Split(new char[] { ':' });
            if ((timeParts.Length < 3) || (timeParts.Length > 4))
            {
                return null;
            }
            int hour = ParseInt(timeParts[0]);
            int minute = ParseInt(timeParts[1]);
            int second = ParseInt(timeParts[2]);
            // Converts 12-hour times: 12 first becomes 0, then PM adds 12. So 12AM gives 0, 12PM
            // gives 12 and 10PM gives 22.
            if (hasMeridiem)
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
            token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            // A size token that is not a number, such as <DIR>, marks a directory with size 0.
            long size = ParseLong(token);
            FtpFileType type = FtpFileType.File;
            if (size < 0L)
            {
                size = 0L;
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
            // The name is everything after the delimiter that ended the size token, trimmed, so
            // names containing spaces are kept whole.
            string name = line.Substring(index + 1).Trim();
            return CreateFileInfo(ftp, line, FtpFileOs.Dos, name, size, type, modified, null);
        }

        /// <summary>
        /// Parses EPLF lines: '+', then comma-terminated facts, a tab, and the name. Each fact is
        /// handled when its closing comma is reached, according to its first character: '/' for
        /// directory, 'r' for file, 's' for size and 'm' for modification time in Unix seconds; 'i'
        /// and unknown facts are ignored. For example, "+m100,/,\tdocs" gives a directory named
        /// docs. A fact without a comma before the tab is ignored, and a line without a tab returns
        /// null.
        /// </summary>
        private static FtpFileInfo ParseEplf(Ftp ftp, string line)
        {
            if (line[0] != '+')
            {
                return null;
            }
            FtpFileType type = FtpFileType.File;
            long size = 0L;
            DateTime date = DateTime.MinValue;
            int factStart = 1;
            for (int i = 1; i < line.Length; i++)
            {
                if (line[i] == '\t')
                {
                    string name = line.Substring(i + 1, (line.Length - i) - 1);
                    return CreateFileInfo(ftp, line, FtpFileOs.EpLf, name, size, type, date, null);
                }
                if (line[i] == ',')
                {
                    switch (line[factStart])
                    {
                        case '/':
                            type = FtpFileType.Directory;
                            break;

                        case 'i':
                            break;

                        case 'm':
                            try
                            {
                                long ticks = long.Parse(line.Substring(factStart + 1, (i - factStart) - 1));
                                // Adds the seconds between DateTime's zero point and the Unix
                                // epoch, then scales by 10,000,000 ticks per second. ToLocalTime
                                // treats the result as UTC, so 100 becomes 100 seconds after the
                                // epoch, shown in local time. A bad number or an out-of-range tick
                                // count leaves date at MinValue.
                                ticks = (ticks + 62135596800L) * 10000000L;
                                date = new DateTime(ticks).ToLocalTime();
                            }
                            catch
                            {
                            }
                            break;

                        case 'r':
                            type = FtpFileType.File;
                            break;

                        case 's':
                            // A size that does not fit long, or is not all digits, becomes -1 and
                            // is reported as 0.
                            size = ParseLong(line.Substring(factStart + 1, (i - factStart) - 1));
                            break;

                        default:
                            break;
                    }
                    factStart = i + 1;
                }
            }
            return null;
        }

        /// <summary>
        /// Lines start with a byte count. Tokens are then skipped until one is a ten-character,
        /// dash-separated month-day-year date, and any skipped token equal to DIR marks a
        /// directory. A time token follows, and the rest of the line is the name.
        /// </summary>
        private static FtpFileInfo ParseIbm4690(Ftp ftp, string line)
        {
            int index = 0;
            string token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            // A first token that is not all digits rejects the line at once.
            long size = ParseLong(token);
            if (size < 0L)
            {
                return null;
            }
            FtpFileType type = FtpFileType.File;
            token = NextToken(line, ref index);
            string[] dateParts;
            while (true)
            {
                if (token == "DIR")
                {
                    type = FtpFileType.Directory;
                }
                token = NextToken(line, ref index);
                if (token == null)
                {
                    return null;
                }
                if (token.Length == 10)
                {
                    dateParts = token.Split(new char[] { '-' });
                    if (dateParts.Length == 3)
                    {
                        break;
                    }
                }
            }
            int month = ParseInt(dateParts[0]);
            int day = ParseInt(dateParts[1]);
            int year = ParseInt(dateParts[2]);
            if (year < 50)
            {
                year += 0x7d0;
            }
            else if (year < 100)
            {
                year += 0x76c;
            }
            token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            // Time handling is the same as in ParseDos but without AM/PM: ":00" is appended, so
            // "10:30" gets seconds 0.
            string[] timeParts = (token + ":00").Split(new char[] { ':' });
            if ((timeParts.Length < 3) || (timeParts.Length > 4))
            {
                return null;
            }
            int hour = ParseInt(timeParts[0]);
            int minute = ParseInt(timeParts[1]);
            int second = ParseInt(timeParts[2]);
            DateTime modified;
            try
            {
                modified = new DateTime(year, month, day, hour, minute, second);
            }
            catch
            {
                modified = DateTime.MinValue;
            }
            // The rest of the line after the time token, trimmed, is the name.
            string name = line.Substring(index + 1).Trim();
            return CreateFileInfo(ftp, line, FtpFileOs.Ibm4690, name, size, type, modified, null);
        }

        public static FtpFileInfo Parse(Ftp ftp, string line, FtpListingType listingType, bool includeCurrentDirectory)
        {
            if (line == null)
            {
                return null;
            }
            // MLSD lines skip the trim below, so leading or trailing spaces in the name are kept.
            if (listingType == FtpListingType.MachineProcessingList)
            {
                return ParseMlsd(ftp, line, includeCurrentDirectory);
            }
            line = line.Trim();
            // Lines shorter than two characters are never entries. This check also lets the
            // parsers below read line[0] without checking the length themselves.
            if (line.Length < 2)
            {
                return null;
            }
            // Order matters: a line accepted by an earlier parser never reaches a later one. EPLF
            // needs a leading '+' and Unix needs a leading type character, so both reject most
            // other lines at once.
            FtpFileInfo info = ParseEplf(ftp, line);
            if (info != null)
            {
                return info;
            }
            info = ParseUnix(ftp, line);
            if (info != null)
            {
                return info;
            }
            info = ParseVms(ftp, line);
            if (info != null)
            {
                return info;
            }
            info = ParseDos(ftp, line);
            if (info != null)
            {
                return info;
            }
            info = ParseIbm4690(ftp, line);
            if (info != null)
            {
                return info;
            }
            info = ParseZos(ftp, line);
            if (info != null)
            {
                return info;
            }
            info = ParseTandem(ftp, line);
            if (info != null)
            {
                return info;
            }
            // A line of only dashes, which ParseTransnet flags as a header, returns null here, so
            // it never reaches the AS/400 parser or the bare-name fallback.
            bool isHeader = false;
            info = ParseTransnet(ftp, line, out isHeader);
            if (info != null)
            {
                return info;
            }
            if (isHeader)
            {
                return null;
            }
            info = ParseAs400(ftp, line);
            if (info != null)
            {
                return info;
            }
            // As a last resort, a line with no spaces and no listing punctuation is taken as a
            // bare file name.
            info = ParseUnknown(ftp, line);
            if (info != null)
            {
                return info;
            }
            return null;
        }

        /// <summary>
        /// Splits an MLSD line into its fact list and its name at the first "; ", or at the first
        /// space if there is no "; ". For example, "size=5;type=file; a b" gives facts
        /// "size=5;type=file" and name "a b", and "type=dir docs" gives "type=dir" and "docs".
        /// Returns null when there is no separator at all, and also for "." and "..", which makes
        /// both callers drop those entries.
        /// </summary>
        private static string SplitFacts(string line, out string name)
        {
            name = null;
            int index = line.IndexOf("; ", StringComparison.Ordinal);
            string facts = null;
            if (index == -1)
            {
                index = line.IndexOf(' ');
                if (index == -1)
                {
                    return null;
                }
                facts = line.Substring(0, index);
                name = line.Substring(index + 1, (line.Length - index) - 1);
            }
            else
            {
                facts = line.Substring(0, index);
                name = line.Substring(index + 2, (line.Length - index) - 2);
            }
            if ((name == ".") || (name == ".."))
            {
                return null;
            }
            return facts;
        }

        /// <summary>
        /// Walks the facts as name=value pairs separated by ';', matching names case-insensitively
        /// and ignoring unknown ones. A fact without '=' rejects the whole line. Among the known
        /// facts, only type can reject a line: an unrecognised value returns null, and so does cdir
        /// when includeCurrentDirectory is false.
        /// </summary>
        internal static FtpFileInfo ParseMlsd(Ftp ftp, string line, bool includeCurrentDirectory)
        {
            string name;
            string facts = SplitFacts(line, out name);
            if (facts == null)
            {
                return null;
            }
            long size = 0L;
            FtpFileType type = FtpFileType.File;
            DateTime modified = DateTime.MinValue;
            DateTime created = DateTime.MinValue;
            uint attributes = 0;
            FtpFilePermissions permissions = FtpFilePermissions.None;
            string owner = null;
            string group = null;
            int position = 0;
            while (position < facts.Length)
            {
                int equalsIndex = facts.IndexOf('=', position);
                if (equalsIndex < 0)
                {
                    return null;
                }
                int index = facts.IndexOf(';', equalsIndex);
                if (index < 0)
                {
                    index = facts.Length;
                }
                string factName = facts.Substring(position, equalsIndex - position).ToLower(CultureInfo.InvariantCulture);
                string factValue = facts.Substring(equalsIndex + 1, (index - equalsIndex) - 1);
                position = index + 1;
                switch (factName)
                {
                    case "size":
                        size = ParseLong(factValue);
                        break;

                    case "type":
                        // In "type=OS.unix=slink:target" the value keeps its second '=', because
                        // only the first '=' separates a fact's name from its value. Any slink
                        // form is turned into the symlink value matched below.
                        if (factValue.StartsWith("os.unix=slink:", StringComparison.OrdinalIgnoreCase))
                        {
                            factValue = "os.unix=symlink";
                        }
                        switch (factValue.ToLower(CultureInfo.InvariantCulture))
                        {
                            case "file":
                                type = FtpFileType.File;
                                break;

                            case "dir":
                                type = FtpFileType.Directory;
                                break;

                            case "os.unix=symlink":
                            case "link":
                                type = FtpFileType.Symlink;
                                break;

                            // cdir names the listed directory itself; it is returned as a
                            // directory only when includeCurrentDirectory is set.
                            case "cdir":
                                if (!includeCurrentDirectory)
                                {
                                    return null;
                                }
                                type = FtpFileType.Directory;
                                break;

                            default:
                                return null;
                        }
                        break;

                    case "modify":
                        modified = ParseMlsdTime(factValue);
                        break;

                    case "create":
                        created = ParseMlsdTime(factValue);
                        break;

                    case "unix.owner":
                        owner = factValue;
                        break;

                    case "unix.group":
                        group = factValue;
                        break;

                    case "unix.mode":
                        // Only an octal value with a leading zero and two to four digits is
                        // accepted. For example, "0755" gives 493, which is cast straight to
                        // FtpFilePermissions; "755" is ignored.
                        if (((factValue.StartsWith("0") && (factValue.Length >= 2)) && (factValue.Length <= 4)) && IsDigits(factValue))
                        {
                            permissions = (FtpFilePermissions)Convert.ToInt32(factValue, 8);
                        }
                        break;

                    case "win32.ea":
                        // The win32.ea value is read as hexadecimal after its "0x" prefix; a bad
                        // value leaves attributes at 0.
                        if (factValue.StartsWith("0x") && (factValue.Length >= 3))
                        {
                            attributes = ParseHex(factValue, 0);
                        }
                        break;

                    default:
                        break;
                }
            }
            // Bit 0x400 in those attributes overrides the type fact and marks the entry as a
            // symlink. The isSymlink argument below is true exactly when the final type is
            // Symlink.
            if ((attributes & 0x400) != 0)
            {
                type = FtpFileType.Symlink;
            }
            return CreateFileInfo(ftp, line, FtpFileOs.Mlsd, name, size, type, type == FtpFileType.Symlink, modified, created, null, permissions, owner, group);
        }

        /// <summary>
        /// Parses yyyyMMddHHmmss with an optional fraction of a second. The fraction, kept with its
        /// dot, is parsed as a decimal and scaled to milliseconds, so a suffix of ".25" adds 250
        /// ms. ParseExact gives an unspecified kind, which ToLocalTime treats as UTC. An unparsable
        /// main part returns DateTime.MinValue, while an unparsable fraction is ignored.
        /// </summary>
        private static DateTime ParseMlsdTime(string text)
        {
            DateTime time;
            double milliseconds = 0.0;
            int index = text.IndexOf('.');
            if (index >= 0)
            {
                string fraction = text.Substring(index);
                try
                {
                    milliseconds = double.Parse(fraction, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                    milliseconds *= 1000.0;
                }
                catch (FormatException)
                {
                }
                text = text.Substring(0, index);
            }
            try
            {
                DateTime parsed = DateTime.ParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture).ToLocalTime();
                if (milliseconds != 0.0)
                {
                    parsed = parsed.AddMilliseconds(milliseconds);
                }
                time = parsed;
            }
            catch (FormatException)
            {
                return DateTime.MinValue;
            }
            return time;
        }

        /// <summary>
        /// Accepts a line only if it contains none of these characters: space, '$', ':', '[', ']',
        /// '&lt;' or '&gt;'. The whole line is then taken as a file name with size 0 and no time.
        /// </summary>
        private static FtpFileInfo ParseUnknown(Ftp ftp, string line)
        {
            if (line.IndexOfAny(new char[] { 
            ' ', '$', ':', '[', ']', '<', '>'
         }) < 0)
            {
                return CreateFileInfo(ftp, line, FtpFileOs.Unknown, line, 0L, FtpFileType.File, DateTime.MinValue, null);
            }
            return null;
        }

        /// <summary>
        /// Reads the name, file code, EOF size, date and time tokens, and skips the column header
        /// line. The date must be 8 or 9 characters in day-month name-year form, and the time must
        /// be 8 characters. If the date does not split into three parts, the entry is kept without
        /// a time; if the time does not split, only the date is used. Every entry is a file.
        /// </summary>
        private static FtpFileInfo ParseTandem(Ftp ftp, string line)
        {
            int index = 0;
            string first = NextToken(line, ref index);
            if (first == null)
            {
                return null;
            }
            string second = NextToken(line, ref index);
            if (second == null)
            {
                return null;
            }
            string third = NextToken(line, ref index);
            if (third == null)
            {
                return null;
            }
            string dateText = NextToken(line, ref index);
            if (dateText == null)
            {
                return null;
            }
            string timeText = NextToken(line, ref index);
            if (timeText == null)
            {
                return null;
            }
            // The column header line is rejected before any length checks are made.
            if ((((first == "File") && (second == "Code")) && ((third == "EOF") && (dateText == "Last"))) && (timeText == "Modification"))
            {
                return null;
            }
            if ((dateText.Length != 9) && (dateText.Length != 8))
            {
                return null;
            }
            if (timeText.Length != 8)
            {
                return null;
            }
            string fileName = first;
            // The third column is the EOF byte count; a non-numeric value becomes -1 and is stored
            // as 0.
            long size = ParseLong(third);
            string[] dateParts = dateText.Split(new char[] { '-' });
            if (dateParts.Length != 3)
            {
                return CreateFileInfo(ftp, line, FtpFileOs.TandemGuardian, fileName, size, FtpFileType.File, DateTime.MinValue, null);
            }
            int day = ParseInt(dateParts[0]);
            // The month is a name looked up with GetMonth. An unknown name gives 0, and the
            // DateTime constructor below then fails to MinValue. Two-digit years pivot at 50.
            int month = GetMonth(dateParts[1]);
            int year = ParseInt(dateParts[2]);
            if (year < 50)
            {
                year += 0x7d0;
            }
            else if (year < 100)
            {
                year += 0x76c;
            }
            string[] timeParts = timeText.Split(new char[] { ':' });
            DateTime modified;
            if (timeParts.Length != 3)
            {
                try
                {
                    modified = new DateTime(year, month, day);
                }
                catch
                {
                    modified = DateTime.MinValue;
                }
                return CreateFileInfo(ftp, line, FtpFileOs.TandemGuardian, fileName, size, FtpFileType.File, modified, null);
            }
            int hour = ParseInt(timeParts[0]);
            int minute = ParseInt(timeParts[1]);
            int secondOfMinute = ParseInt(timeParts[2]);
            try
            {
                modified = new DateTime(year, month, day, hour, minute, secondOfMinute);
            }
            catch
            {
                modified = DateTime.MinValue;
            }
            return CreateFileInfo(ftp, line, FtpFileOs.TandemGuardian, fileName, size, FtpFileType.File, modified, null);
        }

        /// <summary>
        /// Accepts exactly six tokens: four leading columns that are not checked, then the name and
        /// a numeric size. A seventh token or a non-numeric size rejects the line. A line of only
        /// dashes sets isHeader, so Parse stops without trying the remaining formats.
        /// </summary>
        private static FtpFileInfo ParseTransnet(Ftp ftp, string line, out bool isHeader)
        {
            bool onlyDashes = true;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] != '-')
                {
                    onlyDashes = false;
                    break;
                }
            }
            isHeader = false;
            if (onlyDashes)
            {
                isHeader = true;
                return null;
            }
            int index = 0;
            string first = NextToken(line, ref index);
            if (first == null)
            {
                return null;
            }
            string second = NextToken(line, ref index);
            if (second == null)
            {
                return null;
            }
            string third = NextToken(line, ref index);
            if (third == null)
            {
                return null;
            }
            string fourth = NextToken(line, ref index);
            if (fourth == null)
            {
                return null;
            }
            string name = NextToken(line, ref index);
            if (name == null)
            {
                return null;
            }
            string sizeText = NextToken(line, ref index);
            if (sizeText == null)
            {
                return null;
            }
            string extra = NextToken(line, ref index);
            if (extra != null)
            {
                return null;
            }
            if ((((first == "Sender") && (second == "ID")) && ((third == "St") && (fourth == "APRF"))) && ((name == "SNRF") && (sizeText == "Service")) && (extra == "Ref."))
            {
                isHeader = true;
                return null;
            }
            long size = ParseLong(sizeText);
            if (size < 0L)
            {
                return null;
            }
            return CreateFileInfo(ftp, line, FtpFileOs.Transnet, name, size, FtpFileType.File, DateTime.MinValue, null);
        }

        /// <summary>
        /// Drops the first two characters, normally "0x", and parses the rest as hexadecimal; for
        /// example "0x400" gives 1024. Any failure, including text that is too short or a value
        /// that overflows uint, returns defaultValue.
        /// </summary>
        private static uint ParseHex(string text, uint defaultValue)
        {
            try
            {
                return uint.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Parses ls -l style lines. The first character sets the type: 'l' is a symlink, 'd' is a
        /// directory, and any other character in "-bcdlpsI" is a file. The number of columns
        /// between the link count and the date varies. So the columns are collected into fields
        /// while the indexes of the newest four are tracked, and owner, group and size are found
        /// relative to the date rather than from the start of the line.
        /// </summary>
        private static FtpFileInfo ParseUnix(Ftp ftp, string line)
        {
            if ("-bcdlpsI".IndexOf(line[0]) < 0)
            {
                return null;
            }
            int index = 0;
            while ((index = line.IndexOf(AnsiEscapePrefix, StringComparison.Ordinal)) >= 0)
            {
                int end = line.IndexOf('m', index);
                if (end < 0)
                {
                    return null;
                }
                line = line.Substring(0, index) + line.Substring(end + 1);
            }
            index = 0;
            long size = 0L;
            int year = 0;
            int month = 0;
            int day = 0;
            int hour = 0;
            int minute = 0;
            string owner = null;
            string group = null;
            FtpFileType type = (line[0] == 'l') ? FtpFileType.Symlink : ((line[0] != 'd') ? FtpFileType.File : FtpFileType.Directory);
            string token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            FtpFilePermissions permissions = FtpFilePermissions.None;
            // A ten-character mode string such as "-rwxr-xr-x" is decoded from position 1. Each
            // character other than '-' sets the current flag, which starts at OwnerRead and is
            // shifted right one bit per position. The nine characters therefore map to nine
            // successively lower bits. Any other length leaves permissions at None.
            if (token.Length == 10)
            {
                FtpFilePermissions flag = FtpFilePermissions.OwnerRead;
                for (int i = 1; i < 10; i++)
                {
                    if (token[i] != '-')
                    {
                        permissions |= flag;
                    }
                    flag = (FtpFilePermissions)((int)flag >> 1);
                }
            }
            token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            // fields starts with four nulls so that the four window indexes are valid even for
            // short lines. fourthLast, thirdLast, secondLast and last always point at the newest
            // four entries.
            IList<string> fields = new List<string>();
            for (int j = 0; j < 4; j++)
            {
                fields.Add(null);
            }
            int fourthLast = 0;
            int thirdLast = 1;
            int secondLast = 2;
            int last = 3;
            if (token == null)
            {
                return null;
            }
            // When the link-count column reads "folder", the token after it is skipped. Otherwise
            // the link count and the next token fill the last two window slots.
            if (token == "folder")
            {
                if (NextToken(line, ref index) == null)
                {
                    return null;
                }
            }
            else
            {
                fields[secondLast] = token;
                fields[last] = NextToken(line, ref index);
            }
            // Tokens are appended until a month name or an ISO date appears, and the window slides
            // with each one. For "-rw-r--r-- 1 user group 1024 Jan 5 10:30 file.txt" the loop adds
            // "group" and "1024" and stops at "Jan" (month 1). At that point fields is [null,
            // null, "1", "user", "group", "1024"] and last is 5.
            while (true)
            {
                token = NextToken(line, ref index);
                if (token == null)
                {
                    break;
                }
                month = GetMonth(token);
                if (month != 0)
                {
                    break;
                }
                DateTime date;
                if (TryParseIsoDate(token, out date))
                {
                    year = date.Year;
                    month = date.Month;
                    day = date.Day;
                    break;
                }
                fourthLast = thirdLast;
                thirdLast = secondLast;
                secondLast = last;
                last++;
                fields.Add(token);
            }
            // After a month name, the next token is either the day (one or two characters) or a
            // time or year. After an ISO date, it is already the time or year.
            string timeOrYear = NextToken(line, ref index);
            if (timeOrYear == null)
            {
                return null;
            }
            if (year == 0)
            {
                // A short token is the day, and the time or year is read next. A null is appended
                // so that the size column stays in secondLast. In the example, day is 5,
                // timeOrYear is "10:30" and fields[secondLast] is "1024".
                if (timeOrYear.Length <= 2)
                {
                    day = ParseInt(timeOrYear);
                    timeOrYear = NextToken(line, ref index);
                    if (timeOrYear == null)
                    {
                        return null;
                    }
                    fourthLast = thirdLast;
                    thirdLast = secondLast;
                    secondLast = last;
                    last++;
                    fields.Add(null);
                }
                else
                {
                    // Otherwise the day was printed before the month and is the last collected
                    // field. For example, "1024 5 Jan 10:30" gives day 5, with the size still in
                    // secondLast.
                    day = ParseInt(fields[last]);
                }
            }
            // A missing or unparsable day, which ParseInt reports as -1, rejects the line.
            if (day <= 0)
            {
                return null;
            }
            // The size is the number nearest the date. In the example, secondLast holds "1024", so
            // size is 1024, the owner is fourthLast ("user") and the group is thirdLast ("group").
            long secondLastNumber = ParseLong(fields[secondLast]);
            long lastNumber = ParseLong(fields[last]);
            int? ownerIndex = null;
            int? groupIndex = null;
            if (secondLastNumber >= 0L)
            {
                // A field before the number that ends in ',' means a device entry that prints
                // "major, minor" instead of a size, as in "root tty 4, 0". Size then becomes 0,
                // and owner and group move one slot further back. If fourthLast is 0, there is no
                // room for them and they stay unset.
                if ((fields[thirdLast] != null) && fields[thirdLast].EndsWith(",", StringComparison.Ordinal))
                {
                    if (fourthLast > 0)
                    {
                        ownerIndex = new int?(fourthLast - 1);
                        groupIndex = new int?(thirdLast - 1);
                    }
                    size = 0L;
                }
                else
                {
                    ownerIndex = new int?(fourthLast);
                    groupIndex = new int?(thirdLast);
                    size = secondLastNumber;
                }
            }
            else if (lastNumber >= 0L)
            {
                // Here the number sits in last, which happens after an ISO date because no day
                // slot was appended. So "user group 1024 <ISO date>" gives size 1024, owner "user"
                // and group "group". The same comma rule applies, one slot later.
                if ((fields[secondLast] != null) && fields[secondLast].EndsWith(",", StringComparison.Ordinal))
                {
                    ownerIndex = new int?(thirdLast - 1);
                    groupIndex = new int?(secondLast - 1);
                    size = 0L;
                }
                else
                {
                    ownerIndex = new int?(thirdLast);
                    groupIndex = new int?(secondLast);
                    size = lastNumber;
                }
            }
            else
            {
                // With no number near the date, size is 0 and owner and group stay unset, because
                // a null groupIndex fails both tests below.
                size = 0L;
            }
            // A groupIndex of 4 or more means that both the owner and the group were collected
            // after the initial nulls.
            if (groupIndex >= 4)
            {
                owner = fields[ownerIndex.Value];
                group = fields[groupIndex.Value];
            }
            else if (groupIndex == 3)
            {
                // A groupIndex of 3 means only one name column exists. It is stored as the group,
                // and also as the owner unless it reads "nogroup".
                string single;
                group = single = fields[groupIndex.Value];
                if (string.CompareOrdinal(single, "nogroup") == 0)
                {
                    group = single;
                }
                else
                {
                    owner = single;
                }
            }
            // A time of "h:mm" or "hh:mm" means the year was omitted; for example "9:05" gives
            // hour 9 and minute 5. Any other token of four or more characters is read as the year;
            // shorter tokens reject the line.
            if ((timeOrYear.Length == 4) && (timeOrYear[1] == ':'))
            {
                hour = ParseInt(timeOrYear.Substring(0, 1));
                minute = ParseInt(timeOrYear.Substring(2, 2));
            }
            else if ((timeOrYear.Length == 5) && (timeOrYear[2] == ':'))
            {
                hour = ParseInt(timeOrYear.Substring(0, 2));
                minute = ParseInt(timeOrYear.Substring(3, 2));
            }
            else
            {
                if (timeOrYear.Length < 4)
                {
                    return null;
                }
                year = ParseInt(timeOrYear);
            }
            // When neither an ISO date nor the listing supplied a year, GuessYear provides one. A
            // failed year parse, which gives -1, also ends up here.
            if (year <= 0)
            {
                year = GuessYear(month, day);
            }
            DateTime modified;
            // If the day does not exist in that month, such as day 31 in month 2, the first of the
            // month is used. If even that fails, the time becomes MinValue.
            try
            {
                modified = new DateTime(year, month, day, hour, minute, 0);
            }
            catch
            {
                try
                {
                    modified = new DateTime(year, month, 1, hour, minute, 0);
                }
                catch
                {
                    modified = DateTime.MinValue;
                }
            }
            // The name is the rest of the line after the time or year token, so embedded spaces
            // are kept. For symlinks the text is split at the last " -> ", so "a -> b" gives name
            // "a" and target "b". Without an arrow, the whole rest is also used as the target.
            string name = line.Substring(index);
            string symbolicLink = null;
            if (type == FtpFileType.Symlink)
            {
                index = name.LastIndexOf(" -> ", StringComparison.Ordinal);
                if (index > 0)
                {
                    symbolicLink = name.Substring(index + 4).Trim();
                    name = name.Substring(0, index);
                }
                else
                {
                    symbolicLink = name;
                }
            }
            name = name.Trim();
            // Empty names and the "." and ".." entries are dropped.
            if (((name.Length != 0) && (name != ".")) && (name != ".."))
            {
                return CreateFileInfo(ftp, line, FtpFileOs.Unix, name, size, type, false, modified, DateTime.MinValue, symbolicLink, permissions, owner, group);
            }
            return null;
        }

        /// <summary>
        /// Parses VMS lines: a name with ';' and a version, a size in blocks, a day-month name-year
        /// date and a time. The part of the first token before ';' is the name. A .DIR suffix marks
        /// a directory and is removed, so "DOCS.DIR;1" becomes the directory "DOCS".
        /// </summary>
        private static FtpFileInfo ParseVms(Ftp ftp, string line)
        {
            int index = 0;
            string token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            int separator = token.IndexOf(';');
            if (separator < 0)
            {
                return null;
            }
            FtpFileType type = FtpFileType.File;
            string fileName = token.Substring(0, separator);
            if (fileName.EndsWith(".DIR", StringComparison.Ordinal))
            {
                type = FtpFileType.Directory;
                fileName = fileName.Substring(0, fileName.Length - 4);
            }
            token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            long size = 0L;
            long blocks = ParseLong(token);
            if (blocks >= 0L)
            {
                // A plain number counts 512-byte blocks; for "used/allocated" the block count after
                // '/' is used.
                size = blocks * 512L;
            }
            else
            {
                separator = token.LastIndexOf('/');
                if (separator > 0)
                {
                    blocks = ParseLong(token.Substring(separator + 1));
                    if (blocks > 0L)
                    {
                        size = blocks * 512L;
                    }
                }
            }
            // A size token starting with '%' that produced no size is still returned, as a
            // VmsError entry with size 0 and no time. A date token that does not split into three
            // parts is handled the same way.
            if ((size == 0L) && (token[0] == '%'))
            {
                return CreateFileInfo(ftp, line, FtpFileOs.VmsError, fileName, 0L, type, DateTime.MinValue, null);
            }
            token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            string[] dateParts = token.Split(new char[] { '-' });
            if (dateParts.Length != 3)
            {
                return CreateFileInfo(ftp, line, FtpFileOs.VmsError, fileName, 0L, type, DateTime.MinValue, null);
            }
            // The month is a name looked up with GetMonth. The year is used as written, with no
            // two-digit pivot.
            int day = ParseInt(dateParts[0]);
            int month = GetMonth(dateParts[1]);
            int year = ParseInt(dateParts[2]);
            token = NextToken(line, ref index);
            if (token == null)
            {
                return null;
            }
            // The time is split on ':' and '.', with ":00" appended so that seconds default to 0.
            // "10:30" gives 10, 30 and 00, and "10:30:15.20" gives 10, 30, 15, 20 and 00, of which
            // only the first three are used.
            string[] timeParts = (token + ":00").Split(new char[] { ':', '.' });
            if ((timeParts.Length < 3) || (timeParts.Length > 5))
            {
                return null;
            }
            int hour = ParseInt(timeParts[0]);
            int minute = ParseInt(timeParts[1]);
            int second = ParseInt(timeParts[2]);
            DateTime modified;
            try
            {
                modified = new DateTime(year, month, day, hour, minute, second);
            }
            catch
            {
                modified = DateTime.MinValue;
            }
            return CreateFileInfo(ftp, line, FtpFileOs.Vms, fileName, size, type, modified, null);
        }

        /// <summary>
        /// Parses z/OS dataset lines. It skips the "Volume Unit Referred" header and requires the
        /// third token to be ten characters long and to start with "19" or "20". The last token
        /// becomes the name, and the one before it must be PS, PO or PO-E. The entry is a file with
        /// size 0 and no time.
        /// </summary>
        private static FtpFileInfo ParseZos(Ftp ftp, string line)
        {
            int index = 0;
            string first = NextToken(line, ref index);
            if (first == null)
            {
                return null;
            }
            string second = NextToken(line, ref index);
            if (second == null)
            {
                return null;
            }
            string referred = NextToken(line, ref index);
            if (referred == null)
            {
                return null;
            }
            if (((first == "Volume") && (second == "Unit")) && (referred == "Referred"))
            {
                return null;
            }
            if (referred.Length != 10)
            {
                return null;
            }
            string fileName = null;
            string previous = null;
            while (true)
            {
                // Each token moves into fileName and the previous value of fileName into previous.
                // When the tokens run out, these two hold the last and second-to-last columns.
                string token = NextToken(line, ref index);
                if (token == null)
                {
                    string organization = previous;
                    if (((organization == null) || ((organization != "PS") && (organization != "PO"))) && (organization != "PO-E"))
                    {
                        return null;
                    }
                    if (!referred.StartsWith("20", StringComparison.Ordinal) && !referred.StartsWith("19", StringComparison.Ordinal))
                    {
                        return null;
                    }
                    return CreateFileInfo(ftp, line, FtpFileOs.Zos, fileName, 0L, FtpFileType.File, DateTime.MinValue, null);
                }
                previous = fileName;
                fileName = token;
            }
        }
    }
}
