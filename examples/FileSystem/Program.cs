/*
 * Runs file system jobs on the local disk through DiskFileSystem, dispatching on the job name in
 * args[0]. Path arguments are first made absolute. The copy job moves a folder into a
 * MemoryFileSystem and back to disk, and shares the OnProgress and OnTransferConfirm handlers with
 * the sync job. Listings go through Print and transfer results through Report. An unknown job or
 * too few arguments gives exit code 1, and any other finished job gives 0.
 */
using System;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Licensing.Common;

namespace FileSystemExample
{
    /// <summary>
    /// Runs the file system jobs named on the command line, on the local disk:
    ///   FileSystemExample list dir [mask]            list a folder (mask such as "*.txt;*.log")
    ///   FileSystemExample search dir mask [min max]  search recursively by name and size
    ///   FileSystemExample mkdir|delete|exists|size path
    ///   FileSystemExample rename path newPath
    ///   FileSystemExample move dir destDir           move a folder's contents
    ///   FileSystemExample checksum file [Crc|MD5|SHA1|SHA256]
    ///   FileSystemExample copy dir destDir           copy a folder into memory and back to destDir,
    ///                                                with progress, asking before overwriting (resume)
    ///   FileSystemExample sync dir destDir           quick-synchronize destDir with dir
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            // Every job needs at least its name and one path.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: FileSystemExample list|search|mkdir|delete|exists|size|rename|move|checksum|copy|sync path [...]");
                return 1;
            }
            DiskFileSystem disk = new DiskFileSystem();
            // Only args[1] and args[2] are considered. For list, search and checksum only args[1]
            // is a path, because args[2] is a mask or a checksum type; e.g. "search . *.txt"
            // expands "." and keeps "*.txt".
            for (int i = 1; i < args.Length && i < 3; i++)
                if (args[0] != "list" && args[0] != "search" && args[0] != "checksum" || i == 1)
                    args[i] = System.IO.Path.GetFullPath(args[i]);
            switch (args[0])
            {
                case "list":
                    // Without a mask, a null condition is passed.
                    Print(disk.ListDirectory(args[1], args.Length > 2 ? new NameSearchCondition(args[2]) : null));
                    break;
                case "search":
                    SearchCondition condition = new NameSearchCondition(args[2]);
                    // A size range is applied only when both min and max are given. The & combines
                    // it with the name condition.
                    if (args.Length > 4)
                        condition = condition & new SizeSearchCondition(long.Parse(args[3]), long.Parse(args[4]));
                    Print(disk.Search(args[1], true, SearchConditionFileTypes.File, condition));
                    break;
                case "mkdir":
                    disk.CreateDirectory(args[1]);
                    break;
                case "delete":
                    // A directory is deleted recursively; any other path is deleted as a file.
                    if (disk.DirectoryExists(args[1]))
                        disk.DeleteDirectory(args[1], true);
                    else
                        disk.DeleteFile(args[1]);
                    break;
                case "exists":
                    Console.WriteLine(disk.FileExists(args[1]) ? "file" : disk.DirectoryExists(args[1]) ? "directory" : "none");
                    break;
                case "size":
                    Console.WriteLine(disk.GetDirectorySize(args[1], true));
                    break;
                case "rename":
                    disk.Rename(args[1], args[2]);
                    break;
                case "move":
                    // The destination folder is created before the move.
                    disk.EnsuresDirectoryCreated(args[2]);
                    Report(disk.Move(args[1], args[2]));
                    break;
                case "checksum":
                    // Without a type argument, the checksum is Crc.
                    FileChecksumType type = args.Length > 2 ? (FileChecksumType)Enum.Parse(typeof(FileChecksumType), args[2], true) : FileChecksumType.Crc;
                    Console.WriteLine(disk.GetFileChecksum(type, args[1]));
                    break;
                case "copy":
                    // The folder is copied from disk into the root of the memory file system,
                    // listed, and then copied back to destDir. The progress handler is attached to
                    // both file systems.
                    MemoryFileSystem memory = new MemoryFileSystem();
                    memory.Progress += OnProgress;
                    disk.Progress += OnProgress;
                    // The confirm handler is attached to disk because disk is the destination of
                    // the second transfer, whose Confirm overwrite mode asks about files that
                    // already exist.
                    disk.TransferConfirm += OnTransferConfirm;
                    Report(ComponentPro.IO.FileSystem.TransferFiles(disk, args[1], memory, "/", new TransferOptions()));
                    Print(memory.Search("/", true, SearchConditionFileTypes.File));
                    TransferOptions back = new TransferOptions();
                    back.FileOverwriteMode = FileOverwriteMode.Confirm;
                    Report(ComponentPro.IO.FileSystem.TransferFiles(memory, "/", disk, args[2], back));
                    break;
                case "sync":
                    QuickSyncOptions options = new QuickSyncOptions();
                    options.Recursive = true;
                    options.AllowDeletion = true;
                    disk.Progress += OnProgress;
                    // The same DiskFileSystem instance serves as both source and destination.
                    disk.QuickSynchronize(disk, args[1], args[2], true, options);
                    break;
                default:
                    Console.WriteLine("unknown job: " + args[0]);
                    return 1;
            }
            return 0;
        }

        static void Print(FileInfoCollection items)
        {
            foreach (FileInfoBase item in items)
                Console.WriteLine("{0}\t{1}\t{2}", item.IsDirectory ? "<dir>" : item.Length.ToString(), item.LastWriteTime, item.FullName);
        }

        static void Report(FileSystemTransferStatistics statistics)
        {
            // Null statistics print nothing.
            if (statistics != null)
                Console.WriteLine("{0} file(s), {1} byte(s) transferred, {2} skipped", statistics.FilesProcessed, statistics.TotalBytesTransferred, statistics.FilesSkipped);
        }

        static void OnProgress(object sender, FileSystemProgressEventArgs e)
        {
            // Only completed-file states are printed. The total percentage is truncated to an
            // integer.
            if (e.State == TransferState.FileCopied || e.State == TransferState.FileUploaded || e.State == TransferState.FileDownloaded)
                Console.WriteLine("{0} -> {1} ({2}%)", e.SourcePath, e.DestinationPath, (int)e.TotalPercentage);
        }

        /// <summary>Asks on the console what to do with a file that exists already.</summary>
        static void OnTransferConfirm(object sender, TransferConfirmEventArgs e)
        {
            // Any other confirm reason returns without changing NextAction.
            if (e.ConfirmReason != TransferConfirmReason.FileAlreadyExists)
                return;
            Console.Write("{0} exists ({1} of {2} bytes). [o]verwrite, [r]esume, [s]kip? ", e.DestinationFileInfo.FullName, e.DestinationFileInfo.Length, e.SourceFileInfo.Length);
            string answer = Console.ReadLine();
            // Any answer other than "o" or "r", an empty line included, means Skip.
            TransferConfirmNextActions action = answer == "o" ? TransferConfirmNextActions.Overwrite : answer == "r" ? TransferConfirmNextActions.ResumeFileTransfer : TransferConfirmNextActions.Skip;
            // An action that CanPerform rejects, such as a resume that is not possible, falls back
            // to Skip.
            e.NextAction = e.CanPerform(action) ? action : TransferConfirmNextActions.Skip;
        }
    }
}
