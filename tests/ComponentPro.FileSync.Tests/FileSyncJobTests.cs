using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.IO;
using ComponentPro.IO.Synchronization;
using Xunit;

namespace ComponentPro.FileSync.Tests
{
    public class FileSyncJobTests
    {
        // Times before and after the runs: a run without a master saves the current time.
        static readonly DateTime T0 = DateTime.Now.Date.AddDays(-1), Later = DateTime.Now.Date.AddDays(1);

        [Fact]
        public void SynchronizesFoldersAndSeesChangesOnBothSidesFromTheSavedMetadata()
        {
            using (Folders f = new Folders())
            {
                f.Write("a/x.txt", "x", T0);
                f.Write("a/sub/deep.txt", "deep", T0);
                f.Write("b/y.txt", "y", T0);
                FileInfoBase[] folders = { f.Folder("a"), f.Folder("b") };
                FileInfoBase meta = f.Folder("meta");
                Synchronizer synchronizer = new Synchronizer();

                SyncResult first = synchronizer.Synchronize(new SyncOptions(), -1, meta, folders, null, null, null);

                Assert.True((first & SyncResult.FolderSynchronization) != 0);
                Assert.Equal("x", f.Read("b/x.txt"));
                Assert.Equal("deep", f.Read("b/sub/deep.txt"));
                Assert.Equal("y", f.Read("a/y.txt"));
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(f.Root, "meta"), "_ComponentProSync_*.xml"));

                // Both copies of x.txt change after the last run; the newer one wins.
                f.Write("a/x.txt", "edited in a", Later);
                f.Write("b/x.txt", "edited in b", Later.AddHours(1));
                List<SyncConflictReason> seen = new List<SyncConflictReason>();
                bool firstSynchronization = true;
                synchronizer.Analysis += (sender, e) =>
                {
                    if (e.Files[0].Name != "x.txt")
                        return;
                    seen.AddRange(e.ConflictReasons);
                    firstSynchronization = e.IsFirstSynchronization;
                };

                SyncResult second = synchronizer.Synchronize(new SyncOptions(), -1, meta, folders, null, null, null);

                Assert.True((second & SyncResult.MetadataLoaded) != 0);
                Assert.True((second & SyncResult.ConflictsDetected) != 0);
                Assert.False(firstSynchronization);
                Assert.Equal(new[] { SyncConflictReason.ModifiedAfterLastSynchronization, SyncConflictReason.ModifiedAfterLastSynchronization }, seen.ToArray());
                Assert.Equal("edited in b", f.Read("a/x.txt"));
            }
        }

        [Fact]
        public void AnAbortFromTheFolderProgressionEventStopsTheRunAndIsReportedAsCanceled()
        {
            using (Folders f = new Folders())
            {
                f.Write("a/x.txt", "x", T0);
                f.Write("a/sub/deep.txt", "deep", T0);
                FileInfoBase[] folders = { f.Folder("a"), f.Folder("b") };
                Synchronizer synchronizer = new Synchronizer();
                synchronizer.FolderSynchronizationProgression += (sender, e) =>
                {
                    if (e.CurrentFile.Name == "x.txt")
                        e.Abort = true;
                };

                SyncResult result = synchronizer.Synchronize(new SyncOptions(), -1, f.Folder("meta"), folders, null, null, null);

                Assert.True((result & SyncResult.Canceled) != 0);
                Assert.False(File.Exists(Path.Combine(f.Root, "b", "x.txt")));
                Assert.False(File.Exists(Path.Combine(f.Root, "b", "sub", "deep.txt")));
            }
        }
    }
}
