/*
 * Builds one line of a Unix-style directory listing. A detailLevel of 0 gives only the name. A
 * level of 1 adds a fixed permission string, link count, owner, the group "users", a right-aligned
 * size and a short date. A level of 2 or more replaces the short date with a full timestamp and a
 * UTC offset. Control characters in the name are replaced so the output stays on one line.
 */
using System;

using System.Globalization;

using System.Text;

internal static class FileListingFormatter
{
	public static string FormatListingLine(ListingEntry item, DateTime now, bool adjustDaylightSaving, string owner, int detailLevel)
	{
		StringBuilder builder = new StringBuilder();
		AppendListingLine(builder, item, now, adjustDaylightSaving, owner, detailLevel);
		return builder.ToString();
	}

	public static void AppendListingLine(StringBuilder builder, ListingEntry item, DateTime now, bool adjustDaylightSaving, string owner, int detailLevel)
	{
		if(detailLevel > 0)
		{
			// Directories report 2 links and everything else 1, and the permission text depends
			// only on the entry type.
			int linkCount = 1;
			switch(item.get_ItemType())
			{
				case ListingEntryType.File:
					builder.Append("-rw------- ");
					break;
				case ListingEntryType.Directory:
					builder.Append("drwx------ ");
					linkCount = 2;
					break;
				case ListingEntryType.Link:
					builder.Append("b--------- ");
					break;
				default:
					builder.Append("---------- ");
					break;
			}
			builder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} ", linkCount, owner, "users");
			builder.Append(item.GetLength().ToString().PadLeft(10));
			builder.Append(" ");
			DateTime modified = item.GetLastWriteTime();
			DateTime localModified = modified.ToLocalTime();
			// When adjustDaylightSaving is set and the local time falls in daylight saving, one
			// hour is subtracted.
			if(adjustDaylightSaving && localModified.IsDaylightSavingTime())
				localModified = localModified.AddHours(-1d);
			// Without full detail, dates in the current year within 180 days of now show the time
			// of day, and others show the year.
			if(detailLevel > 1)
			{
				// Ticks are divided by 600,000,000 (ticks per minute) to get minutes. For example,
				// a local time 90 minutes ahead gives 90, which is written as +0130.
				long offsetMinutes = (localModified.Ticks - modified.Ticks) / 600000000L;
				bool positive = offsetMinutes >= 0L;
				offsetMinutes = System.Math.Abs(offsetMinutes);
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fffffff00} ", localModified);
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1:D2}{2:D2} ", positive?'+':'-', offsetMinutes / 60L, offsetMinutes % 60L);
			}
			else if(now.Year == localModified.Year && (now - localModified).Duration().TotalDays < 180d)
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd HH:mm} ", localModified);
			else 
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd  yyyy} ", localModified);
		}
		// Characters below space or from 127 to 159 become '?', code 160 becomes a plain space,
		// and code 173 is dropped.
		for(int index = 0;index < item.GetName().Length;index++)
		{
			char ch = item.GetName()[index];
			if(ch < ' ' || ch >= 127 && ch < 160)
				ch = '?';
			else if(ch == 160)
				ch = ' ';
			else if(ch == 173)
				continue;
			builder.Append(ch);
		}
	}
}
