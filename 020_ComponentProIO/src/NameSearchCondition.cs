using System;
using System.Text;
using System.Collections.Generic;

namespace ComponentPro.IO {
	/// <summary>
	/// Matches a file or directory with the specified name or masks.
	/// </summary>
	public partial class NameSearchCondition : SearchCondition {
		/// <summary>
		/// When fileMasks is null, every name matches. When directoryPathMasks is null, any folder
		/// matches.
		/// </summary>
		bool ignoreCase;
		List<string> fileMasks;
		List<string> directoryPathMasks;

		/// <summary>
		/// Initializes a new instance of the <see cref="NameSearchCondition"/> class.
		/// </summary>
		/// <param name="pattern">Name or mask for the file system items.</param>
		public NameSearchCondition(string pattern) : this(pattern, true) { }

		/// <summary>
		/// Returns a string representation of the current object.
		/// </summary>
		public override string ToString() {
			StringBuilder sb;
			if (fileMasks == null) {
				sb = new StringBuilder("*.*");
			}
			else {
				sb = new StringBuilder();
				for (int i=0; i<fileMasks.Count;i++) {
					sb.Append(fileMasks[i] + "|");
				}
				if (sb.Length > 0) {
					sb.Length -= 1;
				}
			}
			string maskPart = String.Format("FileMasks: {0}, FileType: {1}", sb, FileTypes);
			if (directoryPathMasks != null) {
				return maskPart + ", PathMasks: " + String.Join(", ", directoryPathMasks.ToArray()) ;
			}
			else {
				return maskPart;
			}
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="NameSearchCondition"/> class.
        /// </summary>
        /// <param name="pattern">Name or mask for the file system items.</param>
        /// <param name="ignoreCase">Specifies whether the comparison is not case sensitive.</param>
        public NameSearchCondition(string pattern, bool ignoreCase) : this(pattern, ignoreCase, SearchConditionFileTypes.FileOrSymlink) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NameSearchCondition"/> class.
		/// </summary>
		/// <param name="pattern">Name or mask for the file system items.</param>
		public NameSearchCondition(string pattern, SearchConditionFileTypes fileTypes) : this(pattern, true, fileTypes) { }

		/// <summary>
		/// The pattern may hold a folder path followed by masks separated by ';', '|' or ','. A
		/// leading ':' forces case-sensitive matching. A trailing '\' or '/' makes the whole
		/// pattern a folder mask. A final segment of "**" stands for any subfolder, so it keeps the
		/// full pattern as a path mask and clears the name masks.
		/// </summary>
		internal NameSearchCondition(string pattern, bool ignoreCase, SearchConditionFileTypes fileTypes) : base(fileTypes) {
			if (pattern == null || pattern.Length == 0) {
				this.ignoreCase = ignoreCase;
				ValidateFileCheckingForResults(pattern);
				// will return everything if FileTypes includes a file type since fileMasks and directoryPathMasks will be null
				return;
			}

			pattern = pattern.TrimEnd();
			if (pattern.Length == 0) {
				throw new ArgumentException("The fileMasks is an empty string, or contains only whitespace.", "pattern");
			}
			if (pattern.StartsWith(":")) { // switch to case-sensitive matching
				this.ignoreCase = false;
				pattern = pattern.Remove(0, 1);
			}
			else {
				this.ignoreCase = ignoreCase;
			}

			string path;
			char[] separators = new char[] { ';', '|', ',' };

			if (FileSystemPath.IsDirectorySeparator(pattern[pattern.Length - 1], FileSystemPath.WindowsDirectorySeparators)) {
				path = pattern.Substring(0, pattern.Length - 1);
			}
			else {
				string fileMasks;
				FileSystemPath.SplitPath(pattern, FileSystemPath.WindowsDirectorySeparators, out path, out fileMasks);
				int subdirCheckIndex = fileMasks.IndexOf("**", StringComparison.Ordinal);
				if (subdirCheckIndex != -1 && fileMasks.Length == 2) {
					this.fileMasks = null;
					path = pattern;
					_flags |= SearchConditionFlags.DontBreakOnMatchFailure;
				}
				else {
					if (subdirCheckIndex != -1) {
						int pos = pattern.LastIndexOfAny(FileSystemPath.WindowsDirectorySeparators);
						// Keeps the path through "**" as the path mask and takes the mask as the
						// text from the second '*' onward. Example: "dir\**.txt" gives path
						// "dir\**" and mask "*.txt".
						path = pattern.Substring(0, pos + 1 + subdirCheckIndex + 2);
						fileMasks = pattern.Substring(pos + 1 + subdirCheckIndex + 1);
					}
					this.fileMasks = new List<string>(fileMasks.Split(separators));
					// Only a single mask can mark MatchesEverythingIfFile. A list is never treated
					// as matching all.
					if (this.fileMasks.Count == 1) {
						ValidateFileCheckingForResults(fileMasks);
					}
				}
			}
			if (path.Length > 0) {
				directoryPathMasks = new List<string>(new string[] { path });
				_flags |= SearchConditionFlags.Directory;
			}
			else {
				directoryPathMasks = null;
			}
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="NameSearchCondition"/> class.
        /// </summary>
        /// <param name="fileMask">File name or name mask.</param>
        /// <param name="directoryPathMask">Directory path or path mask. Pass null to match names in any path.</param>
        /// <param name="ignoreCase">Specifies whether names are compared in not case sensitive way.</param>
        /// <param name="fileTypes">The types of items to match.</param>
        public NameSearchCondition(string fileMask, string directoryPathMask, bool ignoreCase, SearchConditionFileTypes fileTypes) : this(fileMask != null ? new string[] { fileMask } : null, directoryPathMask != null ? new string[] { directoryPathMask } : null, ignoreCase, fileTypes) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NameSearchCondition"/> class.
        /// </summary>
        /// <param name="fileMasks">File name or name masks.</param>
        /// <param name="directoryPathMasks">Directory paths or path masks. Pass null to match names in any paths.</param>
        /// <param name="ignoreCase">Specifies whether names are compared in not case sensitive way.</param>
        /// <param name="fileTypes">The types of items to match.</param>
        public NameSearchCondition(string[] fileMasks, string[] directoryPathMasks, bool ignoreCase, SearchConditionFileTypes fileTypes) : base(fileTypes) {
			this.fileMasks = fileMasks != null ? new List<string>(fileMasks) : null;
			if (directoryPathMasks != null && directoryPathMasks.Length != 0) {
				this.directoryPathMasks = new List<string>(directoryPathMasks);
				_flags |= SearchConditionFlags.Directory;
			}
			else {
				this.directoryPathMasks = null;
			}
			this.ignoreCase = ignoreCase;

			if (this.fileMasks != null && this.fileMasks.Count == 1) {
				ValidateFileCheckingForResults(fileMasks[0]);
			}
		}

        /// <summary>
        /// Gets the specified file mask string as a collection of separated masks.
        /// </summary>
        /// <param name="masks">Semicolon separated masks.</param>
        /// <returns>Separated masks.</returns>
        internal static string[] GetMasks(string masks) {
            if (masks == null) {
                return new string[0];
            }
            masks = masks.TrimEnd();
            if (masks.Length == 0) {
                throw new ArgumentException("The fileMasks is an empty string, or contains only whitespace.", "masks");
            }
            if (masks.IndexOf(System.IO.Path.DirectorySeparatorChar) != -1) {
                throw new ArgumentException("The fileMasks contains a path.", "masks");
            }
            return masks.Split(new char[] { ';', '|', ',' });
        }

		/// <summary>
		/// Marks the condition as matching every file when it targets files and the mask is empty,
		/// "*" or "*.*".
		/// </summary>
		void ValidateFileCheckingForResults(string fileMask) {
			if ((FileTypes & SearchConditionFileTypes.File) == 0) {
				// no file type specified
				return;
			}

			// we validate only for usual *. cases
			if (String.IsNullOrEmpty(fileMask) || (fileMask.Length == 1 && fileMask[0] == '*') || (fileMask.Length == 3 && fileMask[0] == '*' && fileMask[1] == '.' && fileMask[2] == '*')) {
				_flags |= SearchConditionFlags.DontBreakOnMatchFailure;
			}
		}

        /// <summary>
        /// Determines whether the specified item matches this condition.
        /// </summary>
        /// <param name="file">The file system item.</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="options">The options used for matching.</param>
        /// <returns>Result of match.</returns>
        public override MatchResult Matches(FileInfoBase file, string basePath, MatchOptions options) {
            if (file == null) {
                throw new ArgumentNullException("file");
            }

            MatchResult result = MatchResult.No;
            if (!MatchesFileType(file)) {
                // With CheckFileType, a wrong type fails at once. Otherwise the type mismatch is
                // only flagged as Irrelerant and the name checks continue.
                if ((options & MatchOptions.CheckFileType) != 0) {
                    return MatchResult.No;
                }
                else {
                    result |= MatchResult.Irrelerant;
                }
            }

            bool matchBasePath = (options & MatchOptions.MatchBasePath) != 0;
            if (file.IsDirectory) {
                // special case for directories
				if ((FileTypes & SearchConditionFileTypes.Directory) != 0) {
                    // Directories match by name alone when no path masks are set.
                    if (directoryPathMasks == null) {
						if (MatchName(file.Name)) {
							return MatchResult.Yes;
						}
						else {
							return MatchResult.No;
						}
                    }
					result = MatchResult.No;
					string origPath = file.OriginalPath;

					foreach (string pathMask in directoryPathMasks) {
						if (fileMasks == null) {
							MatchResult subResult = Matches(origPath, file.FileSystem, pathMask, basePath, matchBasePath);
							if (subResult == MatchResult.Yes) {
								return MatchResult.Yes;
							}
							else if (subResult == MatchResult.BasePathMatch) {
								result = MatchResult.BasePathMatch;
							}
						}
						else {
							foreach (string fileMask in fileMasks) {
								string extendedPath = file.FileSystem.CombinePath(pathMask, fileMask);
								MatchResult subResult = Matches(origPath, file.FileSystem, extendedPath, basePath, matchBasePath);
								if (subResult == MatchResult.Yes) {
									return MatchResult.Yes;
								}
								else if (subResult == MatchResult.BasePathMatch) {
									result = MatchResult.BasePathMatch;
								}
							}
						}
					}
				}
				else {
					string origPath = file.OriginalPath;
					if (directoryPathMasks == null) {
						if (MatchName(file.Name)) {
							return MatchResult.Yes;
						}
					}
					else {
						result = MatchResult.No;
						foreach (string pathMask in directoryPathMasks) {
							if (fileMasks == null) {
								MatchResult subResult = Matches(origPath, file.FileSystem, pathMask, basePath, matchBasePath);
								if (subResult == MatchResult.Yes) {
									return MatchResult.Yes;
								}
								else if (subResult == MatchResult.BasePathMatch) {
									result = MatchResult.BasePathMatch;
								}
							}
							else {
								// A directory not targeted by this condition can only be an
								// ancestor of matching files, so a path match reports
								// BasePathMatch, never Yes.
								MatchResult subResult = Matches(origPath, file.FileSystem, pathMask, basePath, matchBasePath);
								if (subResult == MatchResult.Yes || subResult == MatchResult.BasePathMatch) {
									result = MatchResult.BasePathMatch;
								}
							}
						}
					}
				}
			}
			else if (FileTypes == SearchConditionFileTypes.Directory) {
				// another special case for directories
				string parentPath = file.FileSystem.GetDirectoryName(file.OriginalPath);
				bool pathMatched = true;
				if (directoryPathMasks != null) {
					result = MatchResult.No;
					pathMatched = false;
					foreach (string pathMask in directoryPathMasks) {
						if (fileMasks == null) {
							MatchResult subResult = Matches(parentPath, file.FileSystem, pathMask, basePath, matchBasePath);
							if (subResult == MatchResult.Yes) {
								pathMatched = true;
							}
							else if (subResult == MatchResult.BasePathMatch) {
								result = MatchResult.BasePathMatch;
							}
						}
						else {
							foreach (string fileMask in fileMasks) {
								string extendedPath2 = file.FileSystem.CombinePath(pathMask, fileMask);
								MatchResult subResult = Matches(parentPath, file.FileSystem, extendedPath2, basePath, matchBasePath);
								if (subResult == MatchResult.Yes) {
									pathMatched = true;
									break;
								}
								else if (subResult == MatchResult.BasePathMatch) {
									result = MatchResult.BasePathMatch;
								}
							}
						}
						if (pathMatched) {
							break;
						}
					}
				}

				if (pathMatched && MatchName(file.FileSystem.GetFileName(parentPath))) {
					return MatchResult.Yes;
				}
			}
			else {
				string parentPath = file.FileSystem.GetDirectoryName(file.OriginalPath);
				bool pathMatched = true;
				if (directoryPathMasks != null) {
					result = MatchResult.No;
					pathMatched = false;
					// Normal case
					// Check if the directory of the file matches this condition
					foreach (string pathMask in directoryPathMasks) {
						MatchResult subResult = Matches(parentPath, file.FileSystem, pathMask, basePath, matchBasePath);
						if (subResult == MatchResult.Yes) {
							pathMatched = true;
							break;
						}
						else if (subResult == MatchResult.BasePathMatch) {
							result = MatchResult.BasePathMatch;
						}
					}
				}

				if (pathMatched && MatchName(file.Name)) {
					return MatchResult.Yes;
				}
			}

			// result may contain Irrelerant flag
			return result;
		}

		private bool MatchName(string name) {
			if (fileMasks == null) {
				return true;
			}
			for (int i = 0; i < fileMasks.Count; i++) {
				string fileMask = fileMasks[i];
				if (WildcardMatcher.IsMatch(fileMask, name, ignoreCase)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Matches origPath against pathMask. With matchBasePath, it retries with the mask's parent
		/// each time, so an ancestor of a possible match reports BasePathMatch rather than Yes. The
		/// loop ends when GetDirectoryName no longer shortens the mask.
		/// </summary>
		internal MatchResult Matches(string origPath, FileSystem fileSystem, string pathMask, string basePath, bool matchBasePath) {
			bool isBasePathMatch = false;
			string toMatch;
			if (basePath == null) {
				while (true) {
					if (WildcardMatcher.IsPathMatch(pathMask, origPath, fileSystem.DirectorySeparators, ignoreCase)) {
						if (!isBasePathMatch) {
							return MatchResult.Yes;
						}
						else {
							return MatchResult.BasePathMatch;
						}
					}
					else if (matchBasePath) {
						string p = fileSystem.GetDirectoryName(pathMask);
						if (p.Length > 0 && pathMask.Length != p.Length) {
							pathMask = p;
							isBasePathMatch = true;
							continue;
						}
					}
					break;
				}
				return MatchResult.No;
			}
			else {
				while (true) {
					// Rooted masks, or items outside basePath, compare against the full path.
					// Otherwise the path relative to basePath is used.
					if (fileSystem.IsPathRooted(pathMask) || !fileSystem.IsSubPathOf(origPath, basePath)) {
						if (String.Compare(origPath, basePath, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0) {
							// The base folder itself matches only a mask made of a lone separator.
							// Any other mask compares against an empty string.
							if (pathMask.Length == 1 && FileSystemPath.IsDirectorySeparator(pathMask[0], fileSystem.DirectorySeparators)) {
								if (!isBasePathMatch) {
									return MatchResult.Yes;
								}
								else {
									return MatchResult.BasePathMatch;
								}
							} 
							else
								toMatch = String.Empty;
						}
						else
							toMatch = origPath;
					}
					else {
						toMatch = fileSystem.SubPathFromParent(origPath, basePath);
					}
					if (WildcardMatcher.IsPathMatch(pathMask, toMatch, fileSystem.DirectorySeparators, ignoreCase)) {
						if (!isBasePathMatch) {
							return MatchResult.Yes;
						}
						else {
							return MatchResult.BasePathMatch;
						}
					}
					else if (matchBasePath) {
						string p = fileSystem.GetDirectoryName(pathMask);
						if (p.Length > 0 && pathMask.Length != p.Length) {
							pathMask = p;
							isBasePathMatch = true;
							continue;
						}
					}
					break;
				}
				return MatchResult.No;
			}
		}


		/// <summary>
		/// Determines whether the specified file name matches this condition.
        /// </summary>
		public bool Matches(string fileName) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			if (fileMasks == null) {
				return true;
			}
			// check if the file matches any of the file masks
			for (int i = 0; i < fileMasks.Count; i++) {
				if (WildcardMatcher.IsMatch(fileMasks[i], fileName, ignoreCase)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets/sets whether the comparison is not case sensitive.
		/// </summary>
		public bool IgnoreCase { get { return ignoreCase; } set { ignoreCase = value; } }

		/// <summary>
		/// Gets/sets the file name masks used to restrict search. The file name portion of the full path is matched against these masks.
		/// </summary>
		public List<string> FileMasks {
			get { return fileMasks; }
			set {
				fileMasks = value;
				if (fileMasks != null && fileMasks.Count == 1) {
					ValidateFileCheckingForResults(fileMasks[0]);
				}
			}
		}

		/// <summary>
		/// Gets/sets the directory names or paths used to restrict search. The directory path portion of the full path is matched against these paths.
		/// </summary>
		public List<string> DirectoryPathMasks { get { return directoryPathMasks; } set { directoryPathMasks = value; } }
	}
}
