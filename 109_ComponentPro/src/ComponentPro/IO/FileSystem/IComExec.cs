/*
 * Runs one shell-style file command (ls/dir, rm, mv, cp, mkdir, rmdir, passwd) against the
 * session's server operation layer, resolving operands against the session's working directory.
 * Run picks a handler by command name. Each handler reads options and operands from the shared
 * argument extractor and reports ordinary failures by setting m_error and m_exitCode rather than
 * throwing. Removal and overwrite both go through RemoveItem, which recurses through wildcard
 * listings. SplitMask splits a path into a directory and a last-segment wildcard mask for both
 * listing and removal. When the handler returns, Run prints any error and exits with the recorded
 * code.
 */
namespace ComponentPro.IO.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// The working directory, file server and path helper are read from the session once, in the
    /// constructor, so reassigning the session's working directory later does not affect a command
    /// already built.
    /// </summary>
    internal class IComExec : IComCore
    {
        /// <summary>
        /// These are the only characters SplitMask treats as starting a mask.
        /// </summary>
        private static readonly char[] wildcard_symbols = { '*', '?' };

        private readonly string m_workingDirectory;
        /// <summary>
        /// Stays 0 unless a handler or Run's exception handler sets it.
        /// </summary>
        private int m_exitCode;
        private readonly IPathHelper m_pathHelper;
        /// <summary>
        /// A non-null value marks the command as failed; Run prints it as "command: message" and
        /// forces a nonzero exit code.
        /// </summary>
        private string m_error;
        private readonly string m_command;
        private readonly EnumerableArgumentExtractor m_commandContext;
        private readonly IFileServer m_fileServer;
        private readonly IServerOperation m_serverOperation;
        /// <summary>
        /// SplitMask splits on these. The array holds one entry when the path helper's primary and
        /// alternate separators are equal and two otherwise, so a path written with either
        /// separator splits correctly.
        /// </summary>
        private readonly char[] dir_separator;
        private readonly ShellSession m_session;

        public IComExec(ShellSession session, string command, EnumerableArgumentExtractor commandContext)
            : base(session)
        {
            m_session = session;
            m_command = command;
            m_commandContext = commandContext;
            m_fileServer = session.FileServer;
            m_workingDirectory = session.WorkingDirectory;
            m_serverOperation = session.ServerOperation;
            m_pathHelper = m_serverOperation.GetPathHelper();
            if (m_pathHelper.DirectorySeparatorChar == m_pathHelper.AltDirectorySeparatorChar)
            {
                dir_separator = [m_pathHelper.DirectorySeparatorChar];
            }
            else
            {
                dir_separator =
                [
                    m_pathHelper.DirectorySeparatorChar,

                    m_pathHelper.AltDirectorySeparatorChar,
                ];
            }
        }

        /// <summary>
        /// Shared body of cp and mv. The target is taken, in this order, from --target-directory,
        /// from the first operand when -t is set, or else from the last operand. The target is
        /// checked, then sources are handled in order. Processing stops at the first failing
        /// source, and any earlier sources have already been copied or moved.
        /// </summary>
        private void CopyOrMove(bool move)
        {
            // At least one source and one target are required; --target-directory gives the target.
            if (m_commandContext.ArgumentsList.Count < (m_commandContext.GetOption("target-directory") is not null ? 1 : 2))
            {
                m_error = "missing operand";
                m_exitCode = 1;
                return;
            }

            var verb = move ? "move" : "copy";

            var targetDirRaw = m_commandContext.GetOption("target-directory");
            // Here -t is a flag, and the first remaining operand becomes the target; giving both
            // -t and --target-directory is an error.
            if (m_commandContext.GetOption("t") is not null)
            {
                if (targetDirRaw is not null)
                {
                    m_error = "duplicate target";
                    m_exitCode = 1;
                    return;
                }

                targetDirRaw = m_commandContext.ArgumentsList[0];
                m_commandContext.ArgumentsList.RemoveAt(0);
            }

            // Example: for `cp a b dir`, the target is "dir" and the sources are a and b.
            if (targetDirRaw is null)
            {
                var lastIndex = m_commandContext.ArgumentsList.Count - 1;
                targetDirRaw = m_commandContext.ArgumentsList[lastIndex];
                m_commandContext.ArgumentsList.RemoveAt(lastIndex);
            }

            var verbose = m_commandContext.GetOption("v") is not null || m_commandContext.GetOption("verbose") is not null;
            var force = m_commandContext.GetOption("f") is not null || m_commandContext.GetOption("force") is not null;
            var interactive = m_commandContext.GetOption("i") is not null || m_commandContext.GetOption("interactive") is not null;

            var targetDisplay = targetDirRaw;
            var targetPath = m_pathHelper.GetAbsolutePath(m_workingDirectory, targetDirRaw);
            var target = m_serverOperation.ResolveItem(targetPath);

            // With two or more sources, the target must already exist as a directory. For `mv a b
            // c` with c missing, the command fails before anything is moved.
            if (m_commandContext.ArgumentsList.Count > 1)
            {
                if (target is null || target.ItemType is not NodeType.Dir)
                {
                    m_error = string.Format("cannot {0}: Target `{1}' is not a directory", verb, targetPath);
                    m_exitCode = 1;

                    return;
                }
            }

            // With a single source, the target may be missing (a new name), a file or a directory.
            // Any other node type is rejected, and its lowercased type name goes into the message.
            if (target is not null && target.ItemType is not NodeType.Dir
                && target.ItemType is not NodeType.File)
            {
                m_error = string.Format(
                    "cannot {0}: Target `{1}' is {2}",
                    verb,
                    targetPath,
                    target.ItemType.ToString().ToLower(CultureInfo.InvariantCulture));
                m_exitCode = 1;
                return;
            }

            foreach (var sourceRaw in m_commandContext.ArgumentsList)
            {
                var sourcePath = m_pathHelper.GetAbsolutePath(m_workingDirectory, sourceRaw);
                var source = m_serverOperation.ResolveItem(sourcePath);

                if (source is null)
                {
                    m_error = string.Format("cannot {0} `{1}': No such file or directory", verb, sourcePath);
                    m_exitCode = 1;
                    return;
                }

                // By default the destination is the target path itself, meaning a rename or
                // overwrite; it changes only when the target is an existing directory.
                var destinationPath = targetPath;
                switch (source.ItemType)
                {
                    case NodeType.File:
                    {
                        if (target is not null && target.ItemType is NodeType.Dir)
                        {
                            destinationPath = m_pathHelper.GetAbsolutePath(targetPath, source.Name);
                        }

                        // Only the message is set here, so Run supplies exit code 127.
                        if (sourcePath == destinationPath)
                        {
                            m_error = string.Format("`{1}' and `{2}' are the same file", verb, sourceRaw, targetDisplay);
                            return;
                        }

                        break;
                    }

                    case NodeType.Dir:
                    {
                        // An existing target must be a directory, and the source directory goes
                        // inside it under its own name. A missing target is taken as the new path
                        // for the directory.
                        if (target is not null)
                        {
                            if (target.ItemType is not NodeType.Dir)
                            {
                                m_error = string.Format("cannot {0} `{1}': Target is a file", verb, sourcePath);
                                m_exitCode = 1;
                                return;
                            }

                            destinationPath = m_pathHelper.GetAbsolutePath(targetPath, source.Name);
                        }

                        // Rejects a destination equal to the source, and a target equal to the
                        // source path, since either would put the directory onto itself.
                        if (sourcePath == destinationPath || sourcePath == targetPath)
                        {
                            m_error = string.Format("cannot {0} a directory `{1}' into itself `{2}'", verb, sourceRaw, targetDisplay);
                            return;
                        }

                        break;
                    }

                    default:
                    {
                        m_error = string.Format(
                            "cannot {0} `{1}': Is {2}",
                            verb,
                            sourcePath,
                            source.ItemType.ToString().ToLower(CultureInfo.InvariantCulture));
                        m_exitCode = 1;
                        return;
                    }
                }

                // Runs before the copy or move. An existing destination is either removed (force)
                // or stops the command with an "already exists" error.
                if (!CheckTarget(verb, sourcePath, destinationPath, verbose, force, interactive))
                {
                    return;
                }

                if (move)
                {
                    m_serverOperation.MoveItem(sourcePath, destinationPath);
                }
                else
                {
                    m_serverOperation.CopyItem(sourcePath, destinationPath);
                }

                if (verbose)
                {
                    // Prints the source and destination paths; the verb argument is not used by
                    // the format.
                    WriteLine(string.Format("`{1}' -> `{2}'", verb, sourcePath, destinationPath), new object[0]);
                }
            }
        }

        private void Copy()
        {
            CopyOrMove(false);
        }

        private void ListDirectory()
        {
            // If SSH_CLIENT is absent, sshClient stays null and isWinScp is false; only a value
            // starting with "WinSCP" sets the formatter flag.
            _ = m_session.EnvironmentVariables.TryGetValue("SSH_CLIENT", out var sshClient);

            var isWinScp = sshClient is not null && sshClient.StartsWith("WinSCP");

            // Format code: 0 is short, 1 is -l, 2 is --full-time. --full-time is checked first, so
            // it wins when both are given.
            var representation = 0;

            if (m_commandContext.GetOption("full-time") is not null)
            {
                representation = 2;
            }
            else if (m_commandContext.GetOption("l") is not null)
            {
                representation = 1;
            }

            IEnumerable<string> list;
            // With no operands, the working directory is listed.
            if (m_commandContext.ArgumentsList.Count == 0)
            {
                list = new[]
                {
                    m_workingDirectory,
                };
            }
            else
            {
                list = m_commandContext.ArgumentsList;
            }

            var now = DateTime.Now;
            var sb = new StringBuilder();

            foreach (var v in list)
            {
                var path = m_pathHelper.GetAbsolutePath(m_workingDirectory, v);
                path = SplitMask(path, out var mask);

                if (mask is null)
                {
                    var item = m_serverOperation.ResolveItem(path);
                    // Operands that do not resolve are skipped silently, with no error and no exit
                    // code.
                    if (item == null)
                    {
                        continue;
                    }

                    // A non-directory is printed as a single entry, and the loop moves to the next
                    // operand.
                    if (item.ItemType is not NodeType.Dir)
                    {
                        // The builder is reused, so its length is reset so that each write carries
                        // only one entry.
                        sb.Length = 0;
                        ListingFormatter.AppendEntry(
                            sb,
                            item,
                            now,
                            isWinScp,
                            m_fileServer.User,
                            representation);
                        sb.Append('\n');

                        Write(sb.ToString(), new object[0]);
                        continue;
                    }

                    // A directory named without a mask lists all of its entries.
                    mask = "*";
                }

                var items = m_serverOperation.ListItems(path, mask);
                try
                {
                    for (; ;)
                    {
                        // ReadNext returns null when the listing is exhausted.
                        var item = items.ReadNext();

                        if (item == null)
                        {
                            break;
                        }

                        // Only the short format hides "." and ".."; the long formats print them.
                        // The continue here continues the enclosing for loop.
                        switch (representation)
                        {
                            case 0 when item.Name is ".":
                            case 0 when item.Name is "..":
                            {
                                continue;
                            }
                        }

                        sb.Length = 0;
                        ListingFormatter.AppendEntry(
                            sb,
                            item,
                            now,
                            isWinScp,
                            m_fileServer.User,
                            representation);
                        sb.Append('\n');

                        Write(sb.ToString(), new object[0]);
                    }
                }
                finally
                {
                    // Close runs in finally, so the listing is closed even if formatting or
                    // writing throws.
                    items.Close(true);
                }
            }
        }

        private void Move()
        {
            CopyOrMove(true);
        }

        private void MakeDirectories()
        {
            // Each operand is created in order. An exception from CreateDirectory reaches Run's
            // handler, so the remaining operands are skipped and the exit code is 127.
            foreach (var argument in m_commandContext.ArgumentsList)
            {
                var path = m_pathHelper.GetAbsolutePath(m_workingDirectory, argument);
                m_serverOperation.CreateDirectory(path);
            }
        }

        private void RemoveDirectories()
        {
            // Same pattern as mkdir: no recursion and no wildcard handling, and the first
            // exception ends the command with 127.
            foreach (var argument in m_commandContext.ArgumentsList)
            {
                var path = m_pathHelper.GetAbsolutePath(m_workingDirectory, argument);
                m_serverOperation.RemoveDirectory(path);
            }
        }

        private void ChangePassword()
        {
            // Only sets a message, which Run prints before exiting with 127.
            m_error = "Password changing not supported yet.";
        }

        /// <summary>
        /// Removes one path, which may end in a wildcard mask. Callers may pass an already resolved
        /// node in item to avoid a second lookup; null means resolve here. Returns false after
        /// setting m_error, and every caller stops on false.
        /// </summary>
        private bool RemoveItem(string path, FileSystemItem item, bool verbose, bool force, bool recursive)
        {
            var itemPath = SplitMask(path, out var mask);
            if (mask is not null)
            {
                FileSystemItem firstDirectory = null;
                var items = m_serverOperation.ListItems(itemPath, mask);
                try
                {
                    for (; ;)
                    {
                        var entry = items.ReadNext();
                        if (entry is null)
                        {
                            break;
                        }

                        var name = entry.Name;
                        switch (name)
                        {
                            case ".":
                            case "..":
                            {
                                continue;
                            }
                        }

                        // Without recursion, matching directories are not removed; the first one
                        // is remembered so that an error can be reported after the files are
                        // handled.
                        if (!recursive && entry.ItemType is NodeType.Dir)
                        {
                            firstDirectory ??= entry;

                            continue;
                        }

                        var entryPath = m_pathHelper.GetAbsolutePath(itemPath, name);
                        // The first failure aborts the whole listing; the finally block still
                        // closes it.
                        if (!RemoveItem(entryPath, entry, verbose, force, recursive))
                        {
                            return false;
                        }
                    }
                }
                finally
                {
                    items.Close(true);
                }

                // Success when recursing, or when no directory was skipped. Otherwise the first
                // skipped directory falls through to the checks below, and because recursive is
                // false it ends in a reparse-point, read-only or "Is a directory" error.
                if (recursive || firstDirectory is null)
                {
                    return true;
                }

                itemPath = m_pathHelper.GetAbsolutePath(itemPath, "../" + firstDirectory.Name);
                item = firstDirectory;
            }

            item ??= m_serverOperation.ResolveItem(itemPath);
            if (item is null)
            {
                // With force, a missing path counts as removed, which is how rm -f ignores missing
                // operands.
                if (force)
                {
                    return true;
                }

                m_error = "cannot remove `" + itemPath + "': No such file or directory";
                return false;
            }

            // Reparse points and read-only items are refused even with force.
            if ((item.Attributes & FileAttributes.ReparsePoint) != 0)
            {
                m_error = "cannot remove `" + itemPath + "': Is a reparse point";
                return false;
            }

            if ((item.Attributes & FileAttributes.ReadOnly) != 0)
            {
                m_error = "cannot remove `" + itemPath + "': Is read-only";
                return false;
            }

            switch (item.ItemType)
            {
                case NodeType.File:
                {
                    m_serverOperation.RemoveFile(itemPath);
                    if (verbose)
                    {
                        WriteLine("removed `" + itemPath + "'", new object[0]);
                    }

                    break;
                }

                case NodeType.Dir:
                {
                    if (!recursive)
                    {
                        m_error = "cannot remove `" + itemPath + "': Is a directory";
                        return false;
                    }

                    // Builds a "*" pattern inside the directory, so the recursive call takes the
                    // mask branch and removes every entry before the directory itself.
                    var pattern = m_pathHelper.GetAbsolutePath(itemPath, string.Empty);
                    pattern += m_pathHelper.DirectorySeparatorChar.ToString() + '*';

                    if (!RemoveItem(pattern, null, verbose, force, recursive))
                    {
                        return false;
                    }

                    // The directory is removed only after its contents are gone, giving a
                    // depth-first deletion.
                    m_serverOperation.RemoveDirectory(itemPath);
                    if (verbose)
                    {
                        WriteLine("removed `" + itemPath + "'", new object[0]);
                    }

                    break;
                }

                default:
                {
                    m_error = "cannot remove `" + itemPath + "': Is " + item.ItemType.ToString()
                        .ToLower(CultureInfo.InvariantCulture);
                    return false;
                }
            }

            return true;
        }

        private string SplitMask(string path, out string mask)
        {
            var separatorIndex = path.LastIndexOfAny(dir_separator);
            var wildcardIndex = path.IndexOfAny(wildcard_symbols, separatorIndex + 1);
            if (wildcardIndex <= separatorIndex)
            {
                mask = null;
                return path;
            }

            mask = path.Substring(separatorIndex + 1);

            path = path.Substring(0, separatorIndex);

            return path;
        }

        /// <summary>
        /// A missing destination lets the copy or move proceed. An existing one with -f and without
        /// -i is removed first, with force and recursion on, so a whole existing directory tree is
        /// deleted. Any other case sets "already exists" and returns false; -i overrides -f.
        /// </summary>
        private bool CheckTarget(string verb, string path, string target, bool verbose, bool force, bool interactive)
        {
            var existing = m_serverOperation.ResolveItem(target);
            if (existing is null)
            {
                return true;
            }

            if (!interactive & force)
            {
                return RemoveItem(target, existing, verbose, true, true);
            }

            m_error = string.Format("cannot {0} `{1}': Target `{2}' already exists", verb, path, target);

            return false;
        }

        private void Remove()
        {
            // -r, -R and --recursive are equivalent.
            var verbose = m_commandContext.GetOption("v") is not null || m_commandContext.GetOption("verbose") is not null;
            var force = m_commandContext.GetOption("f") is not null || m_commandContext.GetOption("force") is not null;
            var recursive = m_commandContext.GetOption("r") is not null || m_commandContext.GetOption("R") is not null ||
                            m_commandContext.GetOption("recursive") is not null;

            if (m_commandContext.ArgumentsList.Count == 0)
            {
                m_error = "missing operand";
                m_exitCode = 1;
                return;
            }

            // Stops at the first failing operand with exit code 1; removals done for earlier
            // operands stay done.
            foreach (var f in m_commandContext.ArgumentsList)
            {
                var path = m_pathHelper.GetAbsolutePath(m_workingDirectory, f);

                if (!RemoveItem(path, null, verbose, force, recursive))
                {
                    m_exitCode = 1;
                    break;
                }
            }
        }

        /// <summary>
        /// A command name that matches no case does nothing and exits with 0.
        /// </summary>
        protected override void Run()
        {
            try
            {
                var r = m_command;

                switch (r)
                {
                    case "ls":
                    case "dir":
                    {
                        ListDirectory();

                        break;
                    }

                    case "rm":
                    {
                        Remove();

                        break;
                    }

                    case "mv":
                    {
                        Move();

                        break;
                    }

                    case "cp":
                    {
                        Copy();

                        break;
                    }

                    case "mkdir":
                    {
                        MakeDirectories();

                        break;
                    }

                    case "rmdir":
                    {
                        RemoveDirectories();

                        break;
                    }

                    case "passwd":
                    {
                        ChangePassword();

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from a handler becomes the error. Trailing spaces, newlines and
                // periods are trimmed from its message, and the exit code is set to 127, replacing
                // any code set before the throw.
                m_error = "error in `" + m_command + "': " + ex.Message.TrimEnd(' ', '\n', '.');
                m_exitCode = 127;
            }

            if (m_error != null)
            {
                WriteLine("{0}: {1}", new object[] { m_command, m_error });
                // Handlers that set only a message still end with a nonzero code, 127.
                if (m_exitCode == 0)
                {
                    m_exitCode = 127;
                }
            }

            // Exit is reached on every path, including success.
            Exit(m_exitCode);
        }
    }
}
