/// <summary>
/// Runs one file command (ls or dir, rm, mv, cp, mkdir, rmdir, passwd) inside the shell, resolving
/// each argument against the manager's current directory and calling the operation core. Run
/// dispatches on the command name. Handlers report failures by setting errorMessage and resultCode
/// rather than throwing, and Run then prints "name: message" and stores the exit code. Copy and
/// move share CopyOrMove, which checks the target and then calls CheckTarget for each source;
/// CheckTarget may delete an existing destination through the recursive Remove. SplitPattern splits
/// a wildcard in the last path segment off so it can be passed to directory listing.
/// </summary>
internal class FileCommandProcess : ShellProcess {
    private readonly string currentDirectory;
    private int resultCode;
    private readonly PathUtility paths;
    private string errorMessage;
    private readonly string commandName;
    private readonly CommandLine commandLine;
    private readonly IFileServer fileServer;
    private readonly IServerOperationCore operations;
    private readonly char[] separators;
    private readonly IShellManager manager;
    public FileCommandProcess(IShellManager manager, string commandName, CommandLine commandLine) : base(manager) {
        this.manager = manager;
        this.commandName = commandName;
        this.commandLine = commandLine;
        fileServer = manager.FileServer;
        currentDirectory = manager.CurrentDirectory;
        operations = manager.OperationCore;
        paths = operations.GetPathProvider();
        // When both separator characters are the same, the array holds one entry; otherwise it
        // holds both. SplitPattern uses the array to find where the last path segment starts.
        if (paths.DirectorySeparatorChar == paths.AltDirectorySeparatorChar) {
            separators = new char[] { paths.DirectorySeparatorChar };
            return;
        }
        separators = new char[] { paths.DirectorySeparatorChar, paths.AltDirectorySeparatorChar };
    }
    private void CopyOrMove(bool move) {
        // With --target-directory the target comes from that option, so one source is enough;
        // otherwise a source and a target are both needed. For example, "cp a" has Count 1 < 2 and
        // fails with "missing operand".
        if (commandLine.Arguments.Count < (commandLine.GetOption("target-directory") != null ? 1 : 2)) {
            errorMessage = "missing operand";
            resultCode = 1;
            return;
        }
        string operation = move ? "move" : "copy";
        string target = commandLine.GetOption("target-directory");
        // With -t, the first positional argument becomes the target and the option's own value is
        // not used. Giving -t together with --target-directory is rejected.
        if (commandLine.GetOption("t") != null) {
            if (target != null) {
                errorMessage = "duplicate target";
                resultCode = 1;
                return;
            }
            target = commandLine.Arguments[0];
            commandLine.Arguments.RemoveAt(0);
        }
        // Without either option the last argument is the target, so "mv a b dir" moves a and b
        // into dir.
        if (target == null) {
            int last = commandLine.Arguments.Count - 1;
            target = commandLine.Arguments[last];
            commandLine.Arguments.RemoveAt(last);
        }
        bool verbose = commandLine.GetOption("v") != null || commandLine.GetOption("verbose") != null;
        bool force = commandLine.GetOption("f") != null || commandLine.GetOption("force") != null;
        bool interactive = commandLine.GetOption("i") != null || commandLine.GetOption("interactive") != null;
        // targetArgument keeps the text as typed, for messages; target is rebuilt as a path
        // relative to the current directory.
        string targetArgument = target;
        target = paths.Combine(currentDirectory, target);
        FileItem targetItem = operations.GetItem(target);
        // Several sources can only go into a target that already exists as a directory.
        if (commandLine.Arguments.Count > 1) {
            if (targetItem == null || targetItem.ItemType != FileItemType.Directory) {
                errorMessage = string.Format("cannot {0}: Target `{1}' is not a directory", operation, target);
                resultCode = 1;
                return;
            }
        }
        // A target that exists but is neither a file nor a directory is refused, and its item type
        // name is lowercased into the message.
        if (targetItem != null && targetItem.ItemType != FileItemType.Directory && targetItem.ItemType != FileItemType.File) {
            errorMessage = string.Format("cannot {0}: Target `{1}' is {2}", operation, target, targetItem.ItemType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture));
            resultCode = 1;
            return;
        }
        // Sources are handled in order, and a failure stops the loop. Items already copied or
        // moved before the failure are left in place.
        foreach (string source in commandLine.Arguments) {
            string sourcePath = paths.Combine(currentDirectory, source);
            FileItem sourceItem = operations.GetItem(sourcePath);
            if (sourceItem == null) {
                errorMessage = string.Format("cannot {0} `{1}': No such file or directory", operation, sourcePath);
                resultCode = 1;
                break;
            }
            string destination = target;
            switch (sourceItem.ItemType) {
            case FileItemType.File:
                // A file copied into an existing directory keeps its name: "cp a.txt docs", with
                // docs a directory, gives docs/a.txt. Otherwise the target path is used as the new
                // file name.
                if (targetItem != null && targetItem.ItemType == FileItemType.Directory) {
                    destination = paths.Combine(target, sourceItem.Name);
                }
                // These early returns set only errorMessage and leave resultCode at 0, so Run
                // turns the result into 127.
                if (sourcePath == destination) {
                    errorMessage = string.Format("`{1}' and `{2}' are the same file", operation, source, targetArgument);
                    return;
                }
                break;
            case FileItemType.Directory:
                // A directory going into an existing directory is nested under its own name. If
                // the target does not exist, the target path itself becomes the new directory
                // name.
                if (targetItem != null) {
                    if (targetItem.ItemType != FileItemType.Directory) {
                        errorMessage = string.Format("cannot {0} `{1}': Target is a file", operation, sourcePath);
                        resultCode = 1;
                        return;
                    }
                    destination = paths.Combine(target, sourceItem.Name);
                }
                // Checking against target as well catches "mv d d". There d exists, so destination
                // becomes d/d, while sourcePath equals target.
                if (sourcePath == destination || sourcePath == target) {
                    errorMessage = string.Format("cannot {0} a directory `{1}' into itself `{2}'", operation, source, targetArgument);
                    return;
                }
                break;
            default:
                errorMessage = string.Format("cannot {0} `{1}': Is {2}", operation, sourcePath, sourceItem.ItemType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture));
                resultCode = 1;
                return;
            }
            // On failure CheckTarget leaves its message in errorMessage. resultCode stays 0 here,
            // so Run reports exit code 127.
            if (!CheckTarget(operation, sourcePath, destination, verbose, force, interactive)) {
                break;
            }
            if (move) {
                operations.Move(sourcePath, destination);
            } else {
                operations.Copy(sourcePath, destination);
            }
            if (verbose) {
                WriteLine(string.Format("`{1}' -> `{2}'", operation, sourcePath, destination));
            }
        }
    }
    private void Copy() {
        CopyOrMove(false);
    }
    private void List() {
        string client;
        // SSH_CLIENT may be missing, and then client stays null. The formatter gets a flag when
        // the value starts with the prefix checked here.
        manager.EnvironmentVariables.TryGetValue("SSH_CLIENT", out client);
        bool isWinScp = client != null && client.StartsWith("WinSCP");
        // Format 0 prints names only, 1 is the -l long form and 2 is --full-time. When both
        // options are given, --full-time wins.
        int format = 0;
        if (commandLine.GetOption("full-time") != null) {
            format = 2;
        } else if (commandLine.GetOption("l") != null) {
            format = 1;
        }
        System.Collections.Generic.IEnumerable<string> arguments;
        // With no arguments the current directory is listed.
        if (commandLine.Arguments.Count == 0) {
            arguments = new string[] { currentDirectory };
        } else {
            arguments = commandLine.Arguments;
        }
        // The time is read once, so every line is formatted against the same reference time.
        System.DateTime now = System.DateTime.Now;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        foreach (string argument in arguments) {
            string path = paths.Combine(currentDirectory, argument);
            string pattern;
            path = SplitPattern(path, out pattern);
            if (pattern == null) {
                FileItem item = operations.GetItem(path);
                // A path that does not exist is skipped without any error or exit code.
                if (item == null) {
                    continue;
                }
                // A single non-directory item is printed as one line. A directory falls through
                // and has all of its entries listed with pattern "*".
                if (item.ItemType != FileItemType.Directory) {
                    builder.Length = 0;
                    FileListingFormatter.AppendListingLine(builder, item, now, isWinScp, fileServer.User, format);
                    builder.Append('\n');
                    Write(builder.ToString());
                    continue;
                }
                pattern = "*";
            }
            IDirectoryListing items = operations.ListDirectory(path, pattern);
            try {
                FileItem child;
                while ((child = items.ReadNext()) != null) {
                    // Only the short format hides the "." and ".." entries; the long formats show
                    // them.
                    if (format == 0) {
                        string name = child.Name;
                        if (name == "." || name == "..") {
                            continue;
                        }
                    }
                    builder.Length = 0;
                    FileListingFormatter.AppendListingLine(builder, child, now, isWinScp, fileServer.User, format);
                    builder.Append('\n');
                    Write(builder.ToString());
                }
            } finally {
                // The listing is closed even if formatting or writing throws.
                items.Close(true);
            }
        }
    }
    private void Move() {
        CopyOrMove(true);
    }
    /// <summary>
    /// Each argument is created in order. An exception from the core stops the loop, leaves earlier
    /// directories created, and becomes exit code 127 in Run.
    /// </summary>
    private void MakeDirectories() {
        string path;
        foreach (string argument in commandLine.Arguments) {
            path = paths.Combine(currentDirectory, argument);
            operations.CreateDirectory(path);
        }
    }
    /// <summary>
    /// Same flow as MakeDirectories: the first failure throws, Run catches it, and directories
    /// removed before it stay removed.
    /// </summary>
    private void RemoveDirectories() {
        string path;
        foreach (string argument in commandLine.Arguments) {
            path = paths.Combine(currentDirectory, argument);
            operations.DeleteDirectory(path);
        }
    }
    private void ChangePassword() {
        // Only a message is set, so Run prints it and exits with 127.
        errorMessage = "Password changing not supported yet.";
    }
    /// <summary>
    /// Removes one path and returns false at the first failure, leaving the reason in errorMessage.
    /// A caller that already has the item passes it in to save a lookup; null means the item is
    /// looked up here.
    /// </summary>
    private bool Remove(string path, FileItem item, bool verbose, bool force, bool recursive) {
        string pattern;
        path = SplitPattern(path, out pattern);
        // For a wildcard, every match except "." and ".." is removed through a recursive call.
        // Without -r, matching directories are skipped, but the first one is remembered so that it
        // falls through to the checks below.
        if (pattern != null) {
            FileItem firstDirectory = null;
            IDirectoryListing items = operations.ListDirectory(path, pattern);
            try {
                FileItem child;
                while ((child = items.ReadNext()) != null) {
                    string name = child.Name;
                    if (name == "." || name == "..") {
                        continue;
                    }
                    if (!recursive && child.ItemType == FileItemType.Directory) {
                        if (firstDirectory == null) {
                            firstDirectory = child;
                        }
                    } else {
                        string childPath = paths.Combine(path, name);
                        if (!Remove(childPath, child, verbose, force, recursive)) {
                            return false;
                        }
                    }
                }
            } finally {
                items.Close(true);
            }
            // Without -r, the remembered directory reaches the directory case below and fails with
            // "Is a directory" after the matching files are already gone. In every other case the
            // wildcard counts as done, even when nothing matched.
            if (!recursive && firstDirectory != null) {
                path = paths.Combine(path, "../" + firstDirectory.Name);
                item = firstDirectory;
            } else {
                return true;
            }
        }
        if (item == null) {
            item = operations.GetItem(path);
        }
        // A missing item counts as success under -f, so "rm -f" on an absent file exits 0.
        if (item == null) {
            if (force) {
                return true;
            }
            errorMessage = "cannot remove `" + path + "': No such file or directory";
            return false;
        }
        // Reparse points and read-only items are refused even with -f, and the check happens
        // before the item type is looked at.
        if ((item.Attributes & FileItemAttributes.ReparsePoint) != 0) {
            errorMessage = "cannot remove `" + path + "': Is a reparse point";
            return false;
        }
        if ((item.Attributes & FileItemAttributes.ReadOnly) != 0) {
            errorMessage = "cannot remove `" + path + "': Is read-only";
            return false;
        }
        string contents;
        switch (item.ItemType) {
        case FileItemType.File:
            operations.DeleteFile(path);
            if (verbose) {
                WriteLine("removed `" + path + "'");
            }
            break;
        case FileItemType.Directory:
            if (!recursive) {
                errorMessage = "cannot remove `" + path + "': Is a directory";
                return false;
            }
            // Builds a path ending in the separator and "*". The recursive call then takes the
            // wildcard branch and removes every child, so the directory is empty when
            // DeleteDirectory runs.
            contents = paths.Combine(path, "");
            contents = string.Concat(contents, paths.DirectorySeparatorChar, "*");
            if (!Remove(contents, null, verbose, force, recursive)) {
                return false;
            }
            operations.DeleteDirectory(path);
            if (verbose) {
                WriteLine("removed `" + path + "'");
            }
            break;
        default:
            errorMessage = "cannot remove `" + path + "': Is " + item.ItemType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Splits the last path segment off as a pattern when it contains '*' or '?'. Wildcards in
    /// earlier segments are ignored, because the search starts after the last separator.
    /// </summary>
    private string SplitPattern(string path, out string pattern) {
        int separatorIndex = path.LastIndexOfAny(separators);
        int wildcardIndex = path.IndexOfAny(WildcardChars, separatorIndex + 1);
        // IndexOfAny returns -1 when there is no wildcard, and -1 is never greater than
        // separatorIndex (at least -1), so that case keeps the whole path. For example,
        // "/a/b*.txt" has its separator at 2 and wildcard at 4, giving path "/a" and pattern
        // "b*.txt".
        if (wildcardIndex <= separatorIndex) {
            pattern = null;
            return path;
        }
        pattern = path.Substring(separatorIndex + 1);
        path = path.Substring(0, separatorIndex);
        return path;
    }
    /// <summary>
    /// Returns true when nothing exists at the destination. With -f and no -i, an existing
    /// destination is removed recursively and by force first, so a whole existing directory is
    /// deleted. With -i, or without -f, the call fails with "already exists" and no prompt is
    /// shown.
    /// </summary>
    private bool CheckTarget(string operation, string source, string target, bool verbose, bool force, bool interactive) {
        FileItem existing = operations.GetItem(target);
        if (existing == null) {
            return true;
        }
        if (!interactive) {
            if (force) {
                return Remove(target, existing, verbose, true, true);
            }
        }
        errorMessage = string.Format("cannot {0} `{1}': Target `{2}' already exists", operation, source, target);
        return false;
    }
    private void RemoveFiles() {
        bool verbose = commandLine.GetOption("v") != null || commandLine.GetOption("verbose") != null;
        bool force = commandLine.GetOption("f") != null || commandLine.GetOption("force") != null;
        // Any of -r, -R or --recursive turns on recursion.
        bool recursive = commandLine.GetOption("r") != null || commandLine.GetOption("R") != null || commandLine.GetOption("recursive") != null;
        if (commandLine.Arguments.Count == 0) {
            errorMessage = "missing operand";
            resultCode = 1;
            return;
        }
        string path;
        foreach (string argument in commandLine.Arguments) {
            path = paths.Combine(currentDirectory, argument);
            // Stops at the first argument that fails. Arguments removed before it stay removed.
            if (!Remove(path, null, verbose, force, recursive)) {
                resultCode = 1;
                break;
            }
        }
    }
    /// <summary>
    /// A command name that matches no case does nothing and exits 0. An exception from any handler
    /// becomes "error in `name': message", with trailing spaces, newlines and periods trimmed, and
    /// exit code 127.
    /// </summary>
    protected override void Run() {
        try {
            switch (commandName) {
            case "ls":
            case "dir":
                List();
                break;
            case "rm":
                RemoveFiles();
                break;
            case "mv":
                Move();
                break;
            case "cp":
                Copy();
                break;
            case "mkdir":
                MakeDirectories();
                break;
            case "rmdir":
                RemoveDirectories();
                break;
            case "passwd":
                ChangePassword();
                break;
            }
        } catch (System.Exception exception) {
            errorMessage = "error in `" + commandName + "': " + exception.Message.TrimEnd(new char[]{' ', '\n', '.'});
            resultCode = 127;
        }
        // A message set without a result code, such as same-file, into-itself or passwd, is turned
        // into exit code 127.
        if (errorMessage != null) {
            WriteLine("{0}: {1}", commandName, errorMessage);
            if (resultCode == 0) {
                resultCode = 127;
            }
        }
        SetExitCode(resultCode);
    }
    /// <summary>
    /// Characters that mark a path segment as a pattern for SplitPattern.
    /// </summary>
    private static readonly char[] WildcardChars = new char[]{'*', '?'};
}
