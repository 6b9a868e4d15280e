using System;
using System.IO;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.IO.Synchronization;
using ComponentPro.Licensing.Common;

namespace FileSyncExample
{
    /// <summary>
    /// Synchronizes two or more folders on the local disk:
    ///   FileSyncExample [-m metaDataDir] folder1 folder2 [folder3 ...]
    /// The newest copy of each file wins; its conflicts and skipped actions are printed. The
    /// synchronization metadata (the date of the last run) is kept in metaDataDir (by default
    /// FileSyncExample in the temporary folder), so a later run sees files changed on several sides.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            int first = 0;
            string metaDataDir = Path.Combine(Path.GetTempPath(), "FileSyncExample");
            if (args.Length > 1 && args[0] == "-m")
            {
                metaDataDir = args[1];
                first = 2;
            }
            if (args.Length - first < 2)
            {
                Console.WriteLine("usage: FileSyncExample [-m metaDataDir] folder1 folder2 [folder3 ...]");
                return 1;
            }

            DiskFileSystem disk = new DiskFileSystem();
            // Copies keep the times of their master, so an unchanged copy is not taken for a change later.
            disk.RestoreFileProperties = true;
            Directory.CreateDirectory(metaDataDir);
            FileInfoBase metaDataFolder = disk.GetItemInfo(Path.GetFullPath(metaDataDir));
            FileInfoBase[] folders = new FileInfoBase[args.Length - first];
            for (int i = 0; i < folders.Length; i++)
            {
                string path = Path.GetFullPath(args[first + i]);
                Directory.CreateDirectory(path);
                folders[i] = disk.GetItemInfo(path);
            }

            Synchronizer synchronizer = new Synchronizer();
            synchronizer.Conflict += (sender, e) =>
            {
                // The newest copy, which the synchronizer suggested, is kept as the master.
                e.ChosenMasterFileIndex = e.OriginalMasterFileIndex;
                Console.WriteLine("conflict event: kept {0}", e.OriginalMasterFile != null ? e.OriginalMasterFile.FullName : "none");
            };
            synchronizer.Analysis += (sender, e) =>
            {
                for (int i = 0; i < e.Actions.Length; i++)
                {
                    if (e.Actions[i] < SyncAction.None)
                        Console.WriteLine("skip: {0} ({1})", e.Files[i].FullName, e.Actions[i]);
                    else if (e.Actions[i] > SyncAction.None && e.MasterFile != null)
                        Console.WriteLine("{0}: {1} from {2}", e.Actions[i], e.Files[i].FullName, e.MasterFile.FullName);
                }
                for (int i = 0; i < e.Files.Length; i++)
                    if (e.ConflictReasons[i] != SyncConflictReason.NoConflict)
                        Console.WriteLine("conflict: {0} ({1}; last run {2})", e.Files[i].FullName, e.ConflictReasons[i],
                            e.IsFirstSynchronization ? "none" : e.LastSynchronizationDate.ToString());
            };

            SyncOptions options = new SyncOptions();
            SyncResult result = synchronizer.Synchronize(options, -1, metaDataFolder, folders, null, null, null);
            Console.WriteLine("result: {0}", result);
            return 0;
        }
    }
}
