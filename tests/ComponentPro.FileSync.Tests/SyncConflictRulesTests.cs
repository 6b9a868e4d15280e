using System;
using System.IO;
using ComponentPro.IO;
using ComponentPro.IO.Synchronization;
using Xunit;

namespace ComponentPro.FileSync.Tests
{
    /// <summary>The conflict, master and skip rules the folder job rests on, on two copies of one file.</summary>
    public class SyncConflictRulesTests
    {
        // Times before and after the runs: a run without a master saves the current time.
        static readonly DateTime T0 = DateTime.Now.Date.AddDays(-1), Later = DateTime.Now.Date.AddDays(1);

        /// <summary>Makes a.txt and b.txt equal and saves the metadata of a first run.</summary>
        static FileInfoBase[] Synchronized(Folders f, Synchronizer synchronizer, FileInfoBase meta)
        {
            f.Write("a.txt", "same", T0);
            f.Write("b.txt", "same", T0);
            FileInfoBase[] files = { f.File_("a.txt"), f.File_("b.txt") };
            synchronizer.Synchronize(new SyncOptions(), -1, meta, files, null, null, null);
            return files;
        }

        [Fact]
        public void AChangeOnOneSideOnlySpreadsWithoutConflict()
        {
            using (Folders f = new Folders())
            {
                Synchronizer synchronizer = new Synchronizer();
                FileInfoBase meta = f.Folder("meta");
                FileInfoBase[] files = Synchronized(f, synchronizer, meta);
                bool conflictRaised = false;
                synchronizer.Conflict += (sender, e) => conflictRaised = true;
                f.Write("b.txt", "changed", Later);

                SyncResult result = synchronizer.Synchronize(new SyncOptions(), -1, meta, files, null, null, null);

                Assert.True((result & SyncResult.MetadataLoaded) != 0);
                Assert.Equal(SyncResult.None, result & SyncResult.ConflictsDetected);
                Assert.False(conflictRaised);
                Assert.Equal("changed", f.Read("a.txt"));
            }
        }

        [Fact]
        public void AChosenMasterOlderThanAChangedCopyIsAConflictThatTheHandlerOrAutoResolutionSettles()
        {
            using (Folders f = new Folders())
            {
                Synchronizer synchronizer = new Synchronizer();
                FileInfoBase meta = f.Folder("meta");
                FileInfoBase[] files = Synchronized(f, synchronizer, meta);
                f.Write("b.txt", "changed", Later);
                SyncConflictReason[] reasons = null;
                int originalMaster = -2;
                synchronizer.Conflict += (sender, e) =>
                {
                    reasons = (SyncConflictReason[])e.ConflictReasons.Clone();
                    originalMaster = e.OriginalMasterFileIndex;
                };

                // No choice made in the handler and no automatic resolution: nothing is copied.
                SyncResult result = synchronizer.Synchronize(new SyncOptions(), 0, meta, files, null, null, null);

                Assert.Equal(0, originalMaster);
                Assert.Equal(SyncConflictReason.NoConflict, reasons[0]);
                Assert.Equal(SyncConflictReason.ModifiedAfterLastSynchronization | SyncConflictReason.MoreRecentThanMaster, reasons[1]);
                Assert.True((result & SyncResult.NoMasterItemChosen) != 0);
                Assert.True((result & SyncResult.ConflictsDetected) != 0);
                Assert.Equal("changed", f.Read("b.txt"));

                // With automatic resolution the chosen master stays and overwrites the newer copy.
                SyncOptions options = new SyncOptions();
                options.AutoConflictResolution = true;
                result = synchronizer.Synchronize(options, 0, meta, files, null, null, null);

                Assert.Equal(SyncResult.None, result & SyncResult.NoMasterItemChosen);
                Assert.Equal("same", f.Read("b.txt"));
            }
        }

        [Fact]
        public void SameDateWithDifferentDataIsAConflictEvenOnAFirstRun()
        {
            using (Folders f = new Folders())
            {
                f.Write("a.txt", "first", T0);
                f.Write("b.txt", "other", T0);
                FileInfoBase[] files = { f.File_("a.txt"), f.File_("b.txt") };
                Synchronizer synchronizer = new Synchronizer();
                SyncConflictEventArgs seen = null;
                SyncConflictReason[] reasons = null;
                synchronizer.Conflict += (sender, e) =>
                {
                    seen = e;
                    reasons = (SyncConflictReason[])e.ConflictReasons.Clone();
                    e.ChosenMasterFileIndex = e.OriginalMasterFileIndex;
                };

                SyncResult result = synchronizer.Synchronize(new SyncOptions(), 0, f.Folder("meta"), files, null, null, null);

                Assert.NotNull(seen);
                Assert.True(seen.IsFirstSynchronization);
                Assert.Equal(SyncConflictReason.SameDateAsMasterDifferentData, reasons[1]);
                Assert.True((result & SyncResult.ConflictsDetected) != 0);
                Assert.Equal("first", f.Read("b.txt"));
            }
        }

        [Fact]
        public void DatesAreComparedInTheChosenTimeResolution()
        {
            using (Folders f = new Folders())
            {
                f.Write("a.txt", "first", T0);
                f.Write("b.txt", "other", T0.AddSeconds(30));
                FileInfoBase[] files = { f.File_("a.txt"), f.File_("b.txt") };
                Synchronizer synchronizer = new Synchronizer();
                SyncConflictReason[] reasons = null;
                synchronizer.Conflict += (sender, e) => reasons = (SyncConflictReason[])e.ConflictReasons.Clone();
                SyncOptions options = new SyncOptions();
                options.TimeResolution = TimeResolution.Minutes;

                synchronizer.Synchronize(options, 0, f.Folder("meta"), files, null, null, null);

                Assert.Equal(SyncConflictReason.SameDateAsMasterDifferentData, reasons[1]);
            }
        }

        /// <summary>Runs a file sync whose Analysis handler always picks b.txt; cancels after three raises.</summary>
        static SyncResult SyncWithBAsMaster(Folders f, out int raised)
        {
            FileInfoBase[] files = { f.File_("a.txt"), f.File_("b.txt") };
            Synchronizer synchronizer = new Synchronizer();
            int count = 0;
            synchronizer.Analysis += (sender, e) =>
            {
                e.Cancel = ++count > 3;
                e.MasterFileIndex = 1;
            };
            SyncResult result = synchronizer.Synchronize(new SyncOptions(), 0, f.Folder("meta"), files, null, null, null);
            raised = count;
            return result;
        }

        [Fact]
        public void AMasterChosenInTheAnalysisHandlerIsUsed()
        {
            using (Folders f = new Folders())
            {
                f.Write("a.txt", "old", T0);
                f.Write("b.txt", "new", T0.AddHours(1));
                int raised;

                SyncResult result = SyncWithBAsMaster(f, out raised);

                Assert.Equal(2, raised);
                Assert.Equal(SyncResult.None, result & SyncResult.Canceled);
                Assert.Equal("new", f.Read("a.txt"));

                // Equal files need no master, so the handler's choice is run once and then stands aside.
                f.Write("a.txt", "same", T0);
                f.Write("b.txt", "same", T0);
                result = SyncWithBAsMaster(f, out raised);

                Assert.Equal(2, raised);
                Assert.True((result & SyncResult.AllFilesEqual) != 0);
                Assert.Equal(SyncResult.None, result & SyncResult.Canceled);
            }
        }

        [Fact]
        public void AMissingMasterDeletesTheCopiesOnlyWhenDeletionsAreAllowedAndOtherwiseSkips()
        {
            using (Folders f = new Folders())
            {
                f.Write("b.txt", "left over", T0);
                FileInfoBase[] files = { f.File_("a.txt"), f.File_("b.txt") };
                Synchronizer synchronizer = new Synchronizer();
                SyncAction skipped = SyncAction.None;
                synchronizer.Analysis += (sender, e) => skipped = e.Actions[1];

                SyncResult result = synchronizer.Synchronize(new SyncOptions(), 0, f.Folder("meta"), files, null, null, null);

                Assert.Equal(SyncAction.SuspendedDelete, skipped);
                Assert.True((result & SyncResult.SomeActionsSuspended) != 0);
                Assert.True(File.Exists(Path.Combine(f.Root, "b.txt")));

                SyncOptions options = new SyncOptions();
                options.AllowDeletions = true;
                result = synchronizer.Synchronize(options, 0, f.Folder("meta"), files, null, null, null);

                Assert.True((result & SyncResult.SomeItemsDeleted) != 0);
                Assert.False(File.Exists(Path.Combine(f.Root, "b.txt")));
            }
        }
    }
}
