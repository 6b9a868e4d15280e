/*
 * An immutable path value built on the string _mPath. Every operation that changes the path
 * returns a new instance through FromPath rather than editing this one. StringEnum calls
 * enumProvider again on each access, so the segment count, the indexer and Prefix each walk the
 * segments afresh. When useThis is set, most members return an empty string, this instance or
 * RootLike instead of reading _mPath. Equality and hashing both compare _mPath ordinally and
 * ignore case, so the two stay consistent for dictionary and set use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using ComponentPro.IO.FileSystem;

// ReSharper disable HeuristicUnreachableCode
// ReSharper disable RedundantIfElseBlock

#pragma warning disable 472

namespace System.Buffers\u0031
{
	internal sealed partial class MountPath : IEnumerable<string>, IEquatable<MountPath>
	{
		public const char Sc = '/';

		public const char VolumeSeparator = ':';

		public const char Dot = '.';
		private const int PathInstanceMemberCount = 1;
		private const int PathStaticMemberCount = 1;

		public static readonly char[] PathVolumeAndSeparator = PathInternal.DrivePathAndSeparator;
		private static readonly IEqualityComparer<MountPath> mountPathComparerInstance = new EqualityComparerInstance();
		private const string RootCanNotHaveExtension = "Could not add extension to the root path.";
		private bool useThis;
		private readonly bool withRoot;
		private readonly NodePath relatedNodePath;

		/// <summary>
		/// A single shared instance made from an empty string. RootWithColon and RootEx return it
		/// for their empty and root cases.
		/// </summary>
		public static MountPath RootLike = new MountPath(string.Empty);
		private readonly Func<IEnumerable<string>> enumProvider;
		private string _mPath;
		public const string LexicalError = "Invalid Path - ";
		private readonly string beginAbsPath;
		private readonly string rootExtension;

		public IEnumerator<string> GetEnumerator()
		{
			return StringEnum.GetEnumerator();
		}

		
		private IEnumerable<string> TraverseEnumEnumProvider ()
		{
			// When useThis is set, the sequence is empty, which makes PartialCount return 0.
			if (useThis)
			{
				yield break;
			}
			var paths = PathInternal.GetEnclosures (_mPath).ToArray ();
			// With no enclosing parts, the whole path is the only segment. Otherwise the
			// enclosures come first and the file name is added as the last segment.
			if (paths.Length == 0)
			{
				yield return _mPath;
				yield break;
			}
			var en = paths
				.Concat (
					new[]
					{
						PathInternal.GetFileName (_mPath)
					}
				);
			foreach (var e in en)
			{
				yield return e;
			}
		}
		

		public int PartialCount ()
		{
			return useThis ? 0 : StringEnum.Count();
		}

		/// <param name="pAtIndex"></param>
		/// <exception cref="System.ArgumentOutOfRangeException"></exception>
		public MountPath Prefix(int pAtIndex)
		{
			// When useThis is set, PartialCount is 0 and count becomes -1. Index 0 is handled
			// here, and any other index fails the range check below.
			if (useThis && pAtIndex == 0) return this;
			var count = PartialCount() - 1;
			
			if (pAtIndex < 0 || pAtIndex > count)
			{
				// ReSharper disable once NotResolvedInText
				throw new ArgumentOutOfRangeException("subPathIndex");
			}

			// The last index covers every segment, so the current instance is returned as it is.
			// For example, with segments a, b, c, Prefix(1) takes two segments and joins a and b,
			// while Prefix(2) returns this.
			if (pAtIndex == count) return this;

			var i = pAtIndex + 1;
			var collected = StringEnum.Take (i).ToArray ();
			var path = PathInternal.CollectedJoin (collected);
			return FromPath (path);
		}

		public NodePath GetNodePath ()
		{
			return relatedNodePath;
		}

		public string GetRootedExt ()
		{
			if (useThis) return string.Empty;
			// Any leading separators are stripped from rootExtension before the single "/" is
			// added, so a value that already starts with a separator does not end up with two.
			return "/" + PathInternal.TrimLeadingSeparators (rootExtension);
		}

		public static MountPath FromPath (string pPath, params string[] pPaths)
		{
			// AppendLast puts pPath ahead of pPaths, so FromPath("a", "b", "c") joins the segments
			// in the order a, b, c.
			var combined = EnumerableExtension.AppendLast (pPaths, pPath).ToArray ();
			return FromPath (PathInternal.JoinSegments (combined));
		}

		/// <exception cref="System.ArgumentException"></exception>
		public MountPath Combine (string pPathPart)
		{
			// An empty path absorbs any combine and comes back unchanged. A null or empty part is
			// rejected only for non-empty paths.
			if (useThis) return this;
			if (string.IsNullOrEmpty (pPathPart)) throw new ArgumentException ("pathPart");
			
			return FromPath (PathInternal.CollectedJoin (new[] {_mPath, pPathPart}));
		}

		public MountPath ChangeExtension (string pExtension)
		{
			// ExpandBranch removes any existing extension first, so "dir/a.txt" with "log" becomes
			// "dir/a" and then "dir/a.log".
			return ExpandBranch ().AddExtension (pExtension);
		}

		/// <exception cref="NodePathException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public MountPath AddExtension (string pExtension)
		{
			if (useThis) return this;
			if (withRoot) throw new NodePathException (RootCanNotHaveExtension);
			if (string.IsNullOrEmpty (pExtension)) throw new ArgumentException ("extension");

			var extension = pExtension;
			// A missing leading dot is added, so "txt" and ".txt" give the same result.
			if (extension[0] != Dot)
			{
				extension = Dot + extension;
			}

			var path = PathInternal.TrimTrailingSeparators (_mPath);
			// One trailing dot is dropped so it is not doubled. For example, "file." plus ".txt"
			// gives "file.txt", not "file..txt".
			if (path[path.Length - 1] == Dot)
			{
				path = path.Substring (0, path.Length - 1);
			}
			return FromPath (path + extension);
		}

		public static MountPath FromParts (params string[] pParts)
		{
			return FromPath (PathInternal.CollectedJoin (pParts));
		}

		/// <param name="pOtherPath"></param>
		/// <exception cref="System.ArgumentNullException"></exception>
		
		public bool StartsWith(MountPath pOtherPath)
		{
			if (pOtherPath == null) throw new ArgumentNullException("otherPath");
			
			if (pOtherPath.useThis)
			{
				return useThis;
			}
			// This is a plain, case-insensitive string prefix test, so "/abc" counts as starting
			// with "/ab". An empty other path matches only another empty path.
			return !useThis && _mPath.StartsWith (pOtherPath._mPath, StringComparison.OrdinalIgnoreCase);
		}
		
		public static bool RootIsEqualTo(MountPath pOtherPath)
		{
			// The two-argument call is true only when pOtherPath is null, and the || stops
			// evaluation before useThis would be read on a null.
			return RootIsEqualTo(pOtherPath, null) || pOtherPath.useThis;
		}

		

		public MountPath ExpandBranch ()
		{
			// Paths with no extension, and root paths, are returned as they are. Otherwise the
			// directory, a separator and the file name without its extension are joined again.
			if (!_hasExtension || PathInternal.IsRootPath (_mPath))
			{
				return this;
			}

			var pPath = PathInternal.EnsureTrailingSeparator (PathInternal.GetDirectoryName (_mPath))
			            + PathInternal.GetFileNameWithoutExtension (_mPath);
			return FromPath (PathInternal.CollectedJoin (new[] {pPath}));
		}

		public static MountPath Join(MountPath pOtherPath, params string[] pPaths)
		{
			// The other path's RootExt goes first, followed by pPaths in order.
			var combined = EnumerableExtension.AppendLast (pPaths, pOtherPath.RootExt).ToArray();
			var result = PathInternal.CollectedJoin (combined);
			return FromPath (result);
		}
		
		public static bool RootIsEqualTo (MountPath pSubject, MountPath pOtherPath)
		{
			return Equals(pSubject, pOtherPath);
		}

		public static bool RootIsNotEqualTo (MountPath pSubject, MountPath pOtherPath)
		{
			return !Equals(pSubject, pOtherPath);
		}

		/// <summary>
		///     Determines whether the specified path is equal to the current path.
		/// </summary>
		/// <param name="pOtherPath"></param>
		public bool Equals(MountPath pOtherPath)
		{
			// RootIsNotEqualTo against null is just a null guard, and it keeps the field access
			// that follows from dereferencing null.
			return RootIsNotEqualTo(pOtherPath, null) && pOtherPath._mPath.Equals(_mPath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		///     Determines whether the specified System.Object is equal to the current System.Object.
		/// </summary>
		/// <param name="pOtherPath"></param>
		public override bool Equals(object pOtherPath)
		{
			// The exact runtime type must match before the typed Equals runs, so instances of
			// different types never compare equal.
			return pOtherPath != null && (ReferenceEquals (this, pOtherPath) || pOtherPath.GetType () == GetType () && Equals ((MountPath) pOtherPath));
		}

		/// <summary>
		///     Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current System.Object.</returns>
		public override int GetHashCode()
		{
			// This uses the same ordinal, case-insensitive rule as Equals, so "/A" and "/a" hash
			// alike.
			return StringComparer.OrdinalIgnoreCase.GetHashCode (_mPath);
		}

		public static string GetRootKey(MountPath pOtherPath)
		{
			return pOtherPath.RootExt;
		}

		public static MountPath FromPath (string pMPath)
		{
			return new MountPath (pMPath);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator ();
		}

		public override string ToString ()
		{
			return RootExt;
		}


		private sealed class EqualityComparerInstance : IEqualityComparer<MountPath>
		{
			public bool Equals(MountPath x, MountPath y)
			{
				if (ReferenceEquals (x, y)) return true;
				if (ReferenceEquals (x, null)) return false;
				if (ReferenceEquals (y, null)) return false;
				// This comparer also requires the exact same type and compares _mPath without
				// regard to case. It is exposed through SeldaniaIEqualityComparerG1.
				if (x.GetType () != y.GetType ()) return false;
				return string.Equals(x._mPath, y._mPath, StringComparison.OrdinalIgnoreCase);
			}

			public int GetHashCode(MountPath obj)
			{
				// A null _mPath hashes to 0 instead of throwing.
				if (obj._mPath == null) return 0;
				return StringComparer.OrdinalIgnoreCase.GetHashCode (obj._mPath);
			}
		}

		public bool _hasExtension => !string.IsNullOrEmpty (WithDotSlash);

		public bool UseThis
		{
			get => useThis;
			private set => useThis = value;
		}

		public bool WithRoot => withRoot;
		
		public static IEqualityComparer<MountPath> SeldaniaIEqualityComparerG1 => mountPathComparerInstance;

		public string EofSig
		{
			get
			{
				if (useThis) return string.Empty;
				if (withRoot) return "/";
				var fileName = PathInternal.GetFileName (_mPath);
				// When the file name is the literal marker "*______EOF______*", an empty string is
				// returned in place of that name. Root paths give "/" and empty paths give "".
				return fileName.Equals ("*______EOF______*", StringComparison.OrdinalIgnoreCase) ? 
					string.Empty : 
					fileName;
			}
		}

		public string BeginPath => beginAbsPath;

		public string RootExt => rootExtension;

		public string WithDotSlash => !useThis ? PathInternal.GetExtension (_mPath) : string.Empty;

		public string EofText
		{
			get
			{
				if (useThis) return string.Empty;
				if (withRoot) return "/";
				var fileName = PathInternal.GetFileNameWithoutExtension (_mPath);
				// This follows the same rules as EofSig but uses the file name without its
				// extension.
				return fileName.Equals ("*______EOF______*", StringComparison.OrdinalIgnoreCase) ? 
					string.Empty : 
					fileName;
			}
		}

		public MountPath RootWithColon
		{
			get
			{
				if (useThis) return RootLike;
				// The volume name gets ":" and a trailing separator appended before a new path is
				// built from it.
				return FromPath (PathInternal.EnsureTrailingSeparator (FileAbsoluteEofRef + ":"));
			}
		}

		public MountPath RootEx
		{
			get
			{
				// Returns the parent directory. Empty and root paths both return RootLike.
				if (!useThis && !PathInternal.IsRootPath (_mPath))
				{
					return FromPath (PathInternal.GetDirectoryName (_mPath));
				}
				return RootLike;
			}
		}

		public string FileAbsoluteEofRef => !useThis ? PathInternal.GetVolumeName (_mPath) : string.Empty;

		/// <param name="pIndex"></param>
		/// <exception cref="System.ArgumentOutOfRangeException"></exception>
		public string this[int pIndex] => StringEnum.ElementAt(pIndex);

		private string PathWithEndingSlash
		{
			get => _mPath;
			set => _mPath = value;
		}

		public IEnumerable<string> StringEnum => enumProvider();
	}
}
