using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.IO;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

static class Util
{
	/// <summary>
	/// Platform probes are fixed for this build; callers branching on them take the Windows path
	/// with IsWin32NT false.
	/// </summary>
	public static bool IsLinux
	{
		get { return false; }
	}

	public static string NewLine
	{
		get { return "\r\n"; }
	}

	public static void DebugFail()
	{
	}

	public static bool IsMono
	{
		get { return false; }
	}

	public static bool IsWin32NT
	{
		get { return false; }
	}

	public static void Close(this Stream c)
	{
		c.Dispose();
	}

	public static void Close(this TextWriter c)
	{
		c.Dispose();
	}

	public static void Close(this TextReader c)
	{
		c.Dispose();
	}

	public static void Close(this BinaryWriter c)
	{
		c.Dispose();
	}

	public static void Close(this BinaryReader c)
	{
		c.Dispose();
	}

	public static void Close(this WaitHandle c)
	{
		c.Dispose();
	}

	public static T GetResultSync<T>(this Task<T> task)
	{
		task.WaitSync();
		return task.Result;
	}

	public static void WaitSync(this Task task)
	{
		task.Wait();

		task.EnsureRanToCompletion();
	}

	/// <summary>
	/// Same contract as CheckStatus: cancellation surfaces as InvalidOperationException.
	/// </summary>
	public static void EnsureRanToCompletion(this Task task)
	{
		switch (task.Status)
		{
			case TaskStatus.RanToCompletion:
				break;

			case TaskStatus.Faulted:
				throw task.Exception.GetBaseException();

			default:
				throw new InvalidOperationException("Unexpected task state.");
		}
	}

	/// <summary>
	/// Requires at least one value; an empty array throws IndexOutOfRangeException. Example: Min(5,
	/// 2, 9) returns 2.
	/// </summary>
	public static T Min<T>(params T[] values)
		where T : IComparable
	{
		T c = values[0];

		for (int i = 1; i < values.Length; i++)
		{
			if (c.CompareTo(values[i]) > 0)
			{
				c = values[i];
			}
		}

		return c;
	}

	/// <summary>
	/// Executes a method after a timeout.
	/// </summary>
	/// <param name="action">Method to execute.</param>
	/// <param name="onError">Method called with the exception thrown while waiting or executing.</param>
	/// <param name="timeout">Timeout in milliseconds.</param>
	public static void ExecuteAfter(Action action, Action<Exception> onError, int timeout)
	{
		System.Threading.Thread thread = new System.Threading.Thread(delegate()
		{
			try
			{
				// Delays by blocking a long-running task for timeout milliseconds; exceptions from
				// the action reach onError, not the caller.
				new ManualResetEvent(false).WaitOne(timeout);
				action();
			}
			catch (Exception ex)
			{
				onError(ex);
			}
		});

		// The WinRT shim ran the thread as a background task; the desktop thread does the same.
		thread.IsBackground = true;
		thread.Start();
	}

	/// <summary>
	/// Unspecified values are treated as already UTC, keeping their ticks unchanged rather than
	/// converting from local time.
	/// </summary>
	public static DateTime ToUtc(DateTime value)
	{
		if (value.Kind == DateTimeKind.Utc)
			return value;

		if (value.Kind == DateTimeKind.Unspecified)
			return new DateTime(value.Ticks, DateTimeKind.Utc);

		return value.ToUniversalTime();
	}

	public static void QueueWorkItem(Action action)
	{
		if (action == null)
			throw new ArgumentNullException("action");

		System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state)
		{
			action();
		});
	}

	public static char DirectorySeparatorChar
	{
		get { return '\\'; }
	}

	public static char AltDirectorySeparatorChar
	{
		get { return '/'; }
	}

	/// <summary>
	/// Collapses repeated separators and optionally resolves "." and "..". Example with reduceDots:
	/// "a//b/./../c/" becomes "a\c" using separators[0] as the joiner.
	/// </summary>
	public static String NormalizePath(String path, Char[] separators, Boolean reduceDots, Boolean keepEndingSeparator)
	{
		if (path == null)
		{
			throw new ArgumentNullException("path");
		}

		if (path.Length == 0)
		{
			throw new ArgumentException("Path cannot be empty.", "path");
		}

		if (separators == null)
		{
			throw new ArgumentNullException("separators");
		}
		
		if (separators.Length == 0)
		{
			throw new ArgumentException("Array cannot be empty.", "separators");
		}

		String separator = separators[0].ToString();

		// Checked before trimming, so a rooted path keeps its leading separator in the result.
		Boolean startsWithSeparator = Array.IndexOf(separators, path[0]) >= 0;

		Int32 length = path.Length;

		path = path.TrimEnd(separators);

		// After trimming all not important separators from the end, we do not have
		// anything left from usage perspective. Therefore just set result to first separator in arrary. Preferably "/".
		if (path.Length == 0)
		{
			return separator;
		}

		// If 'path' has ended with separator, we should add only one separator to the end.
		Boolean addEndingSeparator = keepEndingSeparator && path.Length < length;

		Int32 countOfParentDirectories = 0;

		var list = new List<String>();

		// Splits to directories between separators, not including empty or contain only dots
		// - exclude empty
		// - replace current / . directory
		// - restack relative parent references
		// - exclude restacked root

		String[] subs = path.Split(separators);

		for (var i = 0; i < subs.Length; i++)
		{
			var segment = subs[i];

			if (segment != null && segment.Length == 0)
			{
				continue;
			}

			if (segment == ".")
			{
				if (reduceDots)
				{
					continue;
				}

				list.Add(subs[i]);

				continue;
			}

			if (segment == "..")
			{
				if (reduceDots)
				{
					if (list.Count > 0)
					{
						list.RemoveAt(list.Count - 1);
					}
					else
					{
						// A ".." with nothing left to pop is counted, and for rooted paths
						// silently dropped above the root.
						countOfParentDirectories++;
					}
				}
				else
				{
					list.Add(subs[i]);
				}

				continue;
			}

			list.Add(subs[i]);
		}

		// Restack parent directory relative references in from of root.

		if (!startsWithSeparator)
		{
			for (int i = 0; i < countOfParentDirectories; i++)
			{
				// Example: "../../a" gives count 2 and list [a], producing "..\..\a".
				list.Insert(i, "..");
			}
		}

		// Join them back.
		//
		// If 'path' has started with separator restore stripped separator anyway.
		// It should be sigificant.

		if (list.Count == 0)
		{
			if (startsWithSeparator)
			{
				return separator;
			}

			// A relative path that reduces to nothing becomes ".".
			path = ".";
		}
		else if (list.Count == 1)
		{
			path = list[0];
		}
		else
		{
			path = String.Join(separator, list.ToArray());
		}

		if (startsWithSeparator)
		{
			path = separator + path;
		}

		if (addEndingSeparator)
		{
			return path + separator;
		}

		return path;
	}

	public static String TrimEndSeparators(String path)
	{
		path = path.TrimEnd(DirectorySeparators);

		if (path.Length == 0)
		{
			path = Util.DirectorySeparatorChar.ToString();
		}

		return path;
	}

	public static char VolumeSeparatorChar
	{
		get { return Path.VolumeSeparatorChar; }
	}

	public static Version GetVersion()
	{
		return GetVersion(typeof(Util));
	}

	public static Version GetVersion(Assembly assembly)
	{
		if (assembly == null)
		{
			throw new ArgumentNullException("assembly");
		}

		return assembly.GetName().Version;
	}

	public static Version GetVersion(Type type)
	{
		if (type == null)
		{
			throw new ArgumentNullException("type");
		}

		String qualifiedName = type.AssemblyQualifiedName;

		// Searches for "ersion=" to match the Version= field of the qualified name without caring
		// about case of the first letter.
		Int32 start = qualifiedName.IndexOf("ersion=", StringComparison.Ordinal);

		if (start < 0)
		{
			return new Version(0, 0);
		}

		start += "ersion=".Length;

		Int32 end = qualifiedName.IndexOf(',', start);

		// This tests start again, so a missing comma after the version makes end -1 and Substring
		// throws.
		if (start < 0)
		{
			return new Version(0, 0);
		}

		return new Version(qualifiedName.Substring(start, end - start).Trim());
	}

	/// <summary>
	/// Null or empty counts as valid; otherwise no NUL and at most one slash of each kind.
	/// </summary>
	public static Boolean IsValidName(String path)
	{
		return String.IsNullOrEmpty(path) ||
			(path.IndexOf('\0') < 0 &&
			path.Split('/').Length <= 2 &&
			path.Split('\\').Length <= 2);
	}

	public static Boolean TryParseInt(String value, out Int32 result)
	{
		return Int32.TryParse(value, out result);
	}

	public static Int32 CurrentThreadId
	{
		get { return System.Threading.Thread.CurrentThread.ManagedThreadId; }
	}

	public static readonly char[] DirectorySeparators = new char[] { DirectorySeparatorChar, AltDirectorySeparatorChar };

	public static readonly char[] PathSeparators = new char[] { DirectorySeparatorChar, AltDirectorySeparatorChar, VolumeSeparatorChar };
}
