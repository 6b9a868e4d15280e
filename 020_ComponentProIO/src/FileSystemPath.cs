using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO; // for Path

namespace ComponentPro.IO {
	/// <summary>
	/// Provides methods for manipulating file system paths. By default, operations use DOS and Unix style directory separators (\-and /-character).
	/// </summary>
	public static class FileSystemPath {
		/// <summary>
		/// The default directory separator characters (/-character and \-character).
		/// </summary>
        public static readonly char[] DefaultDirectorySeparators = new char[] { '/', '\\' };

        /// <summary>
        /// Listed backslash first so that methods taking separators[0] as the main separator join
        /// with '\' when given this array.
        /// </summary>
        public static readonly char[] WindowsDirectorySeparators = new char[] { '\\', '/' };

        /// <summary>
        /// Only '/' is a separator here, so a backslash stays part of a name.
        /// </summary>
        internal static readonly char[] UnixDirectorySeparators = new char[] { '/' };

        internal static readonly char[] WildcardCharacters = new char[] { '*', '?' };

		internal static char[] invalidPathChars = Path.GetInvalidPathChars();

		/// <summary>
		/// Checked by the remote path validators instead of the local invalid path characters.
		/// </summary>
		internal static readonly char[] ftpInvalidPathChars = new char[] { '\0', (char)8, (char)16, (char)17, (char)18, (char)20, (char)21, (char)22, (char)23, (char)24, (char)25 };


        internal static bool IsDirectorySeparator(char ch, char[] separators) {
            for (int i = 0; i < separators.Length; i++) {
                if (separators[i] == ch) return true;
            }
            return false;
        }

        /// <summary>
        /// Null and empty paths are never rooted.
        /// </summary>
        internal static bool StartsWithSeparator(string path, char[] separators) {
			if (String.IsNullOrEmpty(path)) {
				return false;
			}
            char ch = path[0];
            return IsDirectorySeparator(ch, separators);
		}

        /// <summary>
        /// Joins two segments. An empty side returns the other unchanged, and a path2 that starts
        /// with a separator wins outright and discards path1. Example with '/' first: "a" + "b"
        /// gives "a/b", "a/." + "b" gives "a/b", and "." + "b" gives "b".
        /// </summary>
        internal static string CombineImpl(string path1, string path2, char[] separators) {
			if (String.IsNullOrEmpty(path1)) {
				return path2;
			}
			if (String.IsNullOrEmpty(path2)) {
				return path1;
			}

			// The first separator in the array is used whenever one has to be inserted.
			char mainSeparator = separators[0];

			char segment2FirstCh = path2[0];
            if (IsDirectorySeparator(segment2FirstCh, separators)) return path2;

			int path1Length = path1.Length;
			char path1LastCh = path1[path1Length - 1];
			if (IsDirectorySeparator(path1LastCh, separators)) {
				return path1 + path2;
			}
			else if (path1LastCh == '.') {
				if (path1Length > 1) {
					char penultCh = path1[path1Length - 2];
					if (IsDirectorySeparator(penultCh, separators)) {
						return path1.Substring(0, path1Length - 1) + path2;
					}
					else {
						return path1 + mainSeparator.ToString() + path2;
					}
				}
				else {
					return path2;
				}
			}
			else {
				return path1 + mainSeparator.ToString() + path2;
			}
		}

		/// <summary>
		/// Walks back from the first wildcard to the separator before it. The text after that
		/// separator becomes a name mask, and path is cut to the folder part. Example:
		/// "c:\dir\*.txt" gives path "c:\dir" and mask "*.txt". "*" and "*.*" add no condition
		/// because they match everything.
		/// </summary>
		internal static void ExctractMask(ref string path, char[] separators, ref SearchCondition searchCondition, bool combine) {
			int wildcardLoc = path.IndexOfAny(WildcardCharacters);
			if (wildcardLoc != -1) {
				bool hasDivLoc = false;
				// The loop stops on a separator or at index 0, and hasDivLoc records which stop
				// ended it.
				while (!(hasDivLoc = IsDirectorySeparator(path[wildcardLoc], separators)) && wildcardLoc > 0) {
					wildcardLoc--;
				}
				string leftpath;
				if (wildcardLoc > 0) {
					// Keeps the separator after a drive letter so that "c:\*.txt" yields "c:\"
					// rather than the drive-relative "c:".
					leftpath = path.Substring(0, wildcardLoc == 2 && path[1] == ':' ? wildcardLoc + 1 : wildcardLoc);
				}
				else {
					// A wildcard in the first segment of a rooted path leaves only the root
					// separator. With no separator at all, the whole path is the mask and the
					// folder is empty.
					leftpath = hasDivLoc ? path[0].ToString() : String.Empty;
				}
				string mask = hasDivLoc ? path.Substring(wildcardLoc + 1) : path;
				path = leftpath;

				if (mask != "*" && mask != "*.*") {
					if (searchCondition == null) {
						searchCondition = new ComponentPro.IO.NameSearchCondition(mask);
					}
					else {
						if (combine) {
							searchCondition = new ComponentPro.IO.AndSearchCondition(searchCondition, new ComponentPro.IO.NameSearchCondition(mask));
						}
						else {
							searchCondition = new ComponentPro.IO.OrSearchCondition(searchCondition, new ComponentPro.IO.NameSearchCondition(mask));
						}
					}
				}
			}
		}

        /// <summary>
        /// Splits off the last segment, ignoring trailing separators. Returns false, with an empty
        /// directory, when there is no folder part. An all-separator path comes back whole as the
        /// directory with an empty name. Example: "a//b/" gives "a" and "b".
        /// </summary>
        internal static bool SplitPathImpl(string path, char[] separators, out string directory, out string fileName) {
            int lastCharIndex = path.Length - 1;
            while (lastCharIndex >= 0) {
                char ch = path[lastCharIndex];
                bool isSeparator = false;
                for (int i = 0; i < separators.Length; i++) {
                    if (ch == separators[i]) {
                        isSeparator = true;
                        break;
                    }
                }
                if (!isSeparator) break;
                lastCharIndex--;
            }
            if (lastCharIndex < 0) {
                directory = path;
                fileName = "";
                return false;
            }
            int divStartIndex = lastCharIndex;
            while (divStartIndex >= 0 && !IsDirectorySeparator(path[divStartIndex], separators)) {
                divStartIndex--;
            }
            // The only separator is at index 0, so the directory is the root separator itself.
            if (divStartIndex == 0) {
                directory = path.Substring(0, 1);
                fileName = path.Substring(divStartIndex + 1, lastCharIndex - divStartIndex);
                return true;
            }
            else if (divStartIndex > 0) {
                // Skips runs of repeated separators so that "a//b" gives directory "a".
                int endOfNameIndex = divStartIndex;
                while (endOfNameIndex >= 0) {
                    char ch = path[endOfNameIndex];
                    bool isSeparator = false;
                    for (int i = 0; i < separators.Length; i++) {
                        if (ch == separators[i]) {
                            isSeparator = true;
                            break;
                        }
                    }
                    if (!isSeparator) break;
                    endOfNameIndex--;
                }
                if (endOfNameIndex < 0) {
                    directory = path[0].ToString();
                }
                else {
                    directory = path.Substring(0, endOfNameIndex + 1);
                }
                // A drive letter keeps its separator: "c:\x" gives "c:\", not "c:".
                if (directory.Length == 2 && directory[1] == ':') {
                    directory += path[divStartIndex].ToString();
                }
                fileName = path.Substring(divStartIndex + 1, lastCharIndex - divStartIndex);
                return true;
            }
            else {
                directory = "";
                if (lastCharIndex >= 0) {
                    fileName = path.Substring(0, lastCharIndex + 1);
                }
                else {
                    fileName = path;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true when any separator-delimited segment is exactly "." or "..". Names such as
        /// ".git" or "a.." do not count.
        /// </summary>
        internal static bool HasSpecialDirsImpl(string path, char[] separators) {
            if (path.Length == 0) {
                return false;
            }
            if (path.Length == 1 && path[0] == '.') {
                return true;
            }
            if (path.Length == 2 && path[0] == '.' && path[1] == '.') {
                return true;
            }
            int lastSeparatorIndex = -1;
            for (int i = 0; i < path.Length; i++) {
                char ch = path[i];
                if (Array.IndexOf<char>(separators, ch) != -1) {
                    lastSeparatorIndex = i;
                }
                else if (ch == '.') {
                    if (i == path.Length - 1 || Array.IndexOf<char>(separators, path[i + 1]) != -1) {
                        int segmentLength = i - lastSeparatorIndex;
                        // The segment length is measured from the last separator, so 1 means "."
                        // and 2 with a preceding dot means "..".
                        if (segmentLength == 1 || (segmentLength == 2 && path[i - 1] == '.')) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collapses repeated separators and rewrites them with separators[0]. With
        /// normalizeSpecialDirs, it drops "." and resolves "..". Example: "/a/./b/../c/" gives
        /// "/a/c/" when the end separator is discovered. A path made only of separators returns a
        /// single main separator.
        /// </summary>
        internal static string NormalizePathImpl(string path, char[] separators, bool normalizeSpecialDirs, OptionValue persistLeadingSeparator, OptionValue persistEndSeparator) {
            if (path.Length == 0) {
                return path;
            }
            string mainSeparator = separators[0].ToString();
            // Discover keeps a leading separator only if the input had one. This is read before
            // trimming, which could remove it.
            bool leadingSeparator = persistLeadingSeparator == OptionValue.Yes || (persistLeadingSeparator == OptionValue.Auto && Array.IndexOf<char>(separators, path[0]) >= 0);
            int originalLength = path.Length;
            path = path.TrimEnd(separators);
            if (path.Length == 0) {
                return mainSeparator;
            }
            // The end separator is discovered by comparing lengths before and after TrimEnd.
            bool endSeparator = persistEndSeparator == OptionValue.Yes || (persistEndSeparator == OptionValue.Auto && path.Length < originalLength);

            int unresolvedParents = 0;
            List<string> segments = new List<string>();
            string[] parts = path.Split(separators);
            for (int i = 0; i < parts.Length; i++) {
                string part = parts[i];
                if (part.Length == 0) {
                    continue;
                }
                if (part == ".") {
                    if (!normalizeSpecialDirs) {
                        segments.Add(part);
                    }
                }
                else if (part == "..") {
                    if (!normalizeSpecialDirs) {
                        segments.Add(part);
                    }
                    else if (segments.Count > 0) {
                        segments.RemoveAt(segments.Count - 1);
                    }
                    else {
                        // A ".." with nothing left to pop is counted. Relative paths keep it,
                        // while rooted paths drop it because they cannot climb above the root.
                        unresolvedParents++;
                    }
                }
                else {
                    segments.Add(part);
                }
            }

            if (!leadingSeparator) {
                for (int i = 0; i < unresolvedParents; i++) {
                    segments.Insert(i, "..");
                }
            }

            if (segments.Count == 0) {
                if (leadingSeparator) {
                    return mainSeparator;
                }
                // A relative path that resolves to nothing becomes "." rather than an empty
                // string.
                path = ".";
            }
            else if (segments.Count == 1) {
                path = segments[0];
            }
            else {
                path = String.Join(mainSeparator, segments.ToArray());
            }

            if (leadingSeparator) {
                path = mainSeparator + path;
            }
            if (endSeparator) {
                return path + mainSeparator;
            }
            return path;
        }

		/// <summary>
		/// True when masterPath is strictly longer and starts with pathToCheck followed by a
		/// separator, so "/ab" is not under "/a". The loop body does not use sep, so every pass
		/// repeats the same test.
		/// </summary>
		public static bool IsSubPath(string masterPath, string pathToCheck, char[] directorySeparators, bool ignoreCase) {
			if (String.IsNullOrEmpty(pathToCheck) || masterPath == null || masterPath.Length <= pathToCheck.Length) {
                return false;
            }
			foreach (char sep in directorySeparators) {
                int ind = masterPath.IndexOf(CombineSeparator(pathToCheck, directorySeparators), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
                if (ind == 0) {
					return true;
				}
			}
			return false;
		}

		static void ValidateSeparators(char[] separators) {
			if (separators == null) {
				throw new ArgumentNullException("separators");
			}
			if (separators.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "separators");
			}
		}

        /// <summary>
        /// Validates the provided path and throws exceptions if the path is not valid.
        /// </summary>
        /// <param name="path">The path to validate.</param>
        /// <param name="paramName">The name of the parameter that is validated.</param>
        /// <param name="invalidLocalPathChars">The invalid characters for local drive paths,</param>
        public static void ValidatePath(string path, string paramName, char[] invalidLocalPathChars) {
            // Check order matters: null, then illegal characters, then whitespace only.
            if (path == null) {
                throw new ArgumentNullException(paramName);
            }
            if (path.IndexOfAny(invalidLocalPathChars) >= 0) {
                throw new ArgumentException("Illegal characters in path.", paramName);
            }
            if (path.Trim().Length == 0) {
                throw new ArgumentException("Argument cannot be empty.", paramName);
            }
        }

        /// <summary>
        /// Validates the provided path and throws exceptions if the path is not valid, but allows empty string.
        /// </summary>
        /// <param name="path">The path to validate.</param>
        /// <param name="paramName">The name of the parameter that is validated.</param>
        /// <param name="invalidLocalPathChars">The invalid characters for local drive paths,</param>
        public static void ValidatePathCanBeEmpty(string path, string paramName, char[] invalidLocalPathChars) {
            if (path == null) {
                throw new ArgumentNullException(paramName);
            }
            if (path.IndexOfAny(invalidLocalPathChars) >= 0) {
                throw new ArgumentException("Illegal characters in path.", paramName);
            }
        }

        /// <summary>
        /// Validates the provided local path and throws exceptions if the path is not valid.
        /// </summary>
        /// <param name="path">The path to validate.</param>
        /// <param name="paramName">The name of the parameter that is validated.</param>
        public static void ValidateLocalPath(string path, string paramName) {
            ValidatePath(path, paramName, invalidPathChars);
        }

        /// <summary>
        /// Validates the provided local path and throws exceptions if the path is not valid, but allows empty string.
        /// </summary>
        /// <param name="path">The path to validate.</param>
        /// <param name="paramName">The name of the parameter that is validated.</param>
        public static void ValidateLocalPathCanBeEmpty(string path, string paramName) {
            ValidatePathCanBeEmpty(path, paramName, invalidPathChars);
        }

        /// <summary>
        /// Validates the provided remote path and throws exceptions if the path is not valid.
        /// </summary>
        /// <param name="path">The path to validate.</param>
        /// <param name="paramName">The name of the parameter that is validated.</param>
        public static void ValidateRemotePath(string path, string paramName) {
            ValidatePath(path, paramName, ftpInvalidPathChars);
        }

        /// <summary>
        /// Validates the provided remote path and throws exceptions if the path is not valid, but allows empty string.
        /// </summary>
        /// <param name="path">The path to validate.</param>
        /// <param name="paramName">The name of the parameter that is validated.</param>
        public static void ValidateRemotePathCanBeEmpty(string path, string paramName) {
            ValidatePathCanBeEmpty(path, paramName, ftpInvalidPathChars);
        }

        /// <summary>
        /// Converts a DOS and Unix style file mask (*, ?, not regular expression) to a regular expression.
        /// </summary>
        /// <param name="pattern">A DOS and Unix style file mask.</param>
        /// <param name="caseSensitive">Specifies whether the comparison is case sensitive.</param>
        /// <returns>A regular expression that can be used to match with a file name.</returns>
        public static Regex MaskToRegex(string pattern, bool caseSensitive) {
			RegexOptions regexOptions = caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase;

			// "*.*" is treated as "*" so that names without a dot also match.
			if (pattern.Length == 3 && pattern[0] == '*' && pattern[1] == '.' && pattern[2] == '*')
				pattern = "*";

			// Escapes everything first, then turns the escaped "*" and "?" back into ".*" and ".".
			// Other regex characters in the mask stay literal.
			pattern = Regex.Escape(pattern);
			pattern = pattern.Replace("\\*", ".*").Replace("\\?", ".");

			// Anchored at both ends, so the whole name must match.
			return new Regex("^" + pattern + "$", regexOptions);
		}

        /// <summary>
        /// Determines whether the provided path is absolute.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="separators">The directory separator characters.</param>
        /// <returns>true if <b>path</b> is absolute; otherwise, false.</returns>
        public static bool IsPathRooted(string path, char[] separators) {
            ValidateSeparators(separators);
            return StartsWithSeparator(path, separators);
        }

        /// <summary>
        /// Removes the trailing directory separator character(s) of the provided path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="separators">The directory separator characters.</param>
        /// <returns>The path without trailing directory separator(s).</returns>
        public static string RemoveTrailingSlash(string path, char[] separators) {
            if (path == null) {
                return null;
            }
            ValidateSeparators(separators);
            path = path.TrimEnd(separators);
            // A path made only of separators becomes one separator, never an empty string.
            if (path.Length == 0) {
                path = separators[0].ToString();
            }
            return path;
        }

		public static string RemoveTrailingSlashLocalPath(string path) {
			return RemoveTrailingSlash(path, DiskFileSystem.Default.DirectorySeparators);
		}

        /// <summary>
        /// Normalizes a file name or path string using dot and double-dot operators.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="separators">The directory separator characters.</param>
        /// <returns>The normalized path.</returns>
        public static string NormalizePath(string path, char[] separators) {
            return NormalizePath(path, separators, false, OptionValue.Auto, OptionValue.Auto);
        }

        /// <summary>
        /// Normalizes a file name or path string using dot and double-dot operators.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="separators">The directory separator characters.</param>
        /// <param name="normalizeSpecialDirs">Determines whether normalization is performed on special dirs '.' or '..'.</param>
        /// <param name="persistLeadingSeparator">Indicates how leading directory separator should be treated.</param>
        /// <param name="persistEndSeparator">Indicates how ending directory separator should be treated.</param>
        /// <returns>The normalized path.</returns>
        public static string NormalizePath(string path, char[] separators, bool normalizeSpecialDirs, OptionValue persistLeadingSeparator, OptionValue persistEndSeparator) {
            if (path == null) throw new ArgumentNullException("path");

            ValidateSeparators(separators);

            return NormalizePathImpl(path, separators, normalizeSpecialDirs, persistLeadingSeparator, persistEndSeparator);
        }

        /// <summary>
        /// Determines whether the specified path has dir specifiers (. and ..) in it.
        /// </summary>
        public static bool HasSpecialDirs(string path, char[] separators) {
            if (path == null) throw new ArgumentNullException("path");

            return HasSpecialDirsImpl(path, separators);
        }

        /// <summary>
        /// Converts a relative path to an absolute path.
        /// </summary>
        public static string GetAbsolutePath(string path, string currentPath, char[] separators) {
            return GetAbsolutePath(path, currentPath, separators, false, false);
        }

        /// <summary>
        /// Converts a relative path to an absolute path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="currentPath">The current base path.</param>
        /// <param name="separators">The directory separator characters.</param>
        /// <param name="normalizeSpecialDirs">Determines whether normalization is performed on special dirs '.' or '..'.</param>
        /// <param name="persistEndSeparator">Indicates whether ending directory separator should be persisted.</param>
        /// <returns>The normalized path.</returns>
        public static string GetAbsolutePath(string path, string currentPath, char[] separators, bool normalizeSpecialDirs, bool persistEndSeparator) {
            if (path == null) throw new ArgumentNullException("path");
            if (currentPath == null) throw new ArgumentNullException("currentPath");
            if (currentPath.Length == 0) {
                throw new ArgumentException("Argument cannot be empty.", "currentPath");
            }

            ValidateSeparators(separators);

            if (path.Length == 0) {
                return currentPath;
            }

            // A path that starts with a separator is absolute and ignores currentPath. Otherwise
            // it is appended to currentPath and the result is normalized.
            if (Array.IndexOf<char>(separators, path[0]) >= 0) {
                return NormalizePathImpl(path, separators, normalizeSpecialDirs, OptionValue.Auto, persistEndSeparator ? OptionValue.Auto : OptionValue.No);
            }
            else {
                return NormalizePathImpl(currentPath + separators[0].ToString() + path, separators, normalizeSpecialDirs, OptionValue.Auto, persistEndSeparator ? OptionValue.Auto : OptionValue.No);
            }
        }

        /// <summary>
        /// Combines the specified paths using the default directory separators (/-character and \-character).
        /// </summary>
        public static string Combine(string path1, string path2) {
            return Combine(path1, path2, DefaultDirectorySeparators);
        }

        /// <summary>
        /// Combines the specified paths using the provided directory separators.
        /// </summary>
        public static string Combine(string path1, string path2, char[] separators) {
            ValidateSeparators(separators);
            return CombineImpl(path1, path2, separators);
        }

        /// <summary>
        /// Appends the first of the provided directory separators to the end of a path if it does not already end with one.
        /// </summary>
        public static string CombineSeparator(string path, char[] separators) {
            if (path == null || path.Length == 0) {
                return path;
            }
            char lastCh = path[path.Length - 1];
            if (IsDirectorySeparator(lastCh, separators)) {
                return path;
            }
            return path + separators[0].ToString();
        }

        /// <summary>
        /// Encloses the path within double quotes if it is not already enclosed in quotes and it contains at least one space character.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Potentially quoted path.</returns>
        public static string EncloseWithQuotes(string path) {
            if (path == null) {
                throw new ArgumentNullException("path");
            }
            if (path.Length == 0) {
                throw new ArgumentException("Argument cannot be empty.", "path");
            }
            // A path that already starts with a quote is left untouched even if it has spaces.
            if (path.IndexOf(' ') != -1 && path[0] != '"') {
                return "\"" + path + "\"";
            }
            return path;
        }

        /// <summary>
        /// Returns the extension of the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The extension of the specified path.</returns>
        public static string GetExtension(string path) {
            if (path == null) {
                throw new ArgumentNullException("path");
            }
            // Only a dot in the last segment counts, so "a.b/c" has no extension. The
            // returned extension includes the dot.
            int lastDotInd = path.LastIndexOf('.');
            if (lastDotInd == -1 || lastDotInd < path.LastIndexOfAny(DefaultDirectorySeparators)) {
                return "";
            }
            return path.Substring(lastDotInd);
        }

        /// <summary>
        /// Returns the directory information for the specified path.
        /// </summary>
        /// <param name="path">The path for which to obtain directory information.</param>
        /// <param name="separators">The directory separator chars.</param>
        /// <returns>Directory information for the specified path.</returns>
        public static string GetDirectoryName(string path, char[] separators) {
            // Uses the remote character set even for local-style separators.
            ValidateRemotePathCanBeEmpty(path, "path");
            ValidateSeparators(separators);

            int lastSlashIndex = path.LastIndexOfAny(separators);
            // For a rooted single segment, "/x" gives "/".
            if (lastSlashIndex == 0) {
                return path.Substring(0, 1);
            }
            if (lastSlashIndex == -1) {
                return String.Empty;
            }
            return path.Substring(0, lastSlashIndex);
        }

        /// <summary>
        /// Returns the directory information for a remote path using the default directory separators (/-character and \-character).
        /// </summary>
        /// <param name="path">The path for which to obtain directory information.</param>
        /// <returns>Directory information for the specified remote path.</returns>
        public static string GetRemoteDirectoryName(string path) {
            return GetDirectoryName(path, DefaultDirectorySeparators);
        }

        /// <summary>
        /// Returns the file name of the specified string.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="separators">The directory separator chars.</param>
        /// <returns>The last segment of the given path.</returns>
        public static string GetFileName(string path, char[] separators) {
            ValidateRemotePathCanBeEmpty(path, "path");
            ValidateSeparators(separators);

            // A trailing separator yields an empty name.
            int lastSlashIndex = path.LastIndexOfAny(separators);
            if (lastSlashIndex == -1) {
                return path;
            }
            return path.Substring(lastSlashIndex + 1);
        }

        /// <summary>
        /// Returns the file name part of the provided remote path using the default directory separators (/-character and \-character).
        /// </summary>
        /// <param name="path">The file name.</param>
        /// <returns>The last segment of the given remote path.</returns>
        public static string GetRemoteFileName(string path) {
            return GetFileName(path, DefaultDirectorySeparators);
        }

        /// <summary>
        /// Splits the path to directory name part and file name.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="directoryName">Directory name if return value is true, otherwise empty string.</param>
        /// <param name="fileName">File name if return value is true, otherwise the provided path.</param>
        /// <param name="separators">The directory separator chars.</param>
        /// <returns>True if the specified string contains any folder name;otherwise, false.</returns>
        public static bool SplitPath(string path, char[] separators, out string directoryName, out string fileName) {
            ValidateRemotePathCanBeEmpty(path, "path");
            ValidateSeparators(separators);

            return SplitPathImpl(path, separators, out directoryName, out fileName);
        }

        /// <summary>
        /// Extracts masks from the path and fixes the path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="separators">The directory separator chars.</param>
        /// <param name="searchCondition">The existing search condition if it should be applied to the returned files.</param>
        /// <param name="combine">True to combine the mask with the existing search condition via And opeerator; false to combine via Or operator.</param>
        public static void ExtractMasks(ref string path, char[] separators, ref SearchCondition searchCondition, bool combine) {
            if (path == null) {
                throw new ArgumentNullException("path");
            }
            ValidateSeparators(separators);

            ExctractMask(ref path, separators, ref searchCondition, combine);
        }
    }
}
