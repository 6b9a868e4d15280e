using System;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.Ftp.Tests
{
    // The listing lines the Ftp client parses (090's FtpListingParser behind 094's FtpFileInfo.Parse).
    public class ListingParserTests
    {
        static readonly Net.Ftp Client = new Net.Ftp();

        [Fact]
        public void UnixLinesGiveTypeSizeDatePermissionsAndLinkTarget()
        {
            FtpFileInfo file = FtpFileInfo.Parse(Client, "-rw-r--r--   1 ftptest  ftptest      1234 Mar 03  2021 notes.txt");
            Assert.Equal("notes.txt", file.Name);
            Assert.False(file.IsDirectory);
            Assert.Equal(1234, file.Length);
            Assert.Equal(new DateTime(2021, 3, 3), file.LastWriteTime.Date);
            Assert.Equal("rw-r--r--", file.PermissionsString);

            FtpFileInfo dir = FtpFileInfo.Parse(Client, "drwxr-xr-x   2 ftptest  ftptest      4096 Jan 10 12:30 my dir");
            Assert.True(dir.IsDirectory);
            Assert.Equal("my dir", dir.Name);

            FtpFileInfo link = FtpFileInfo.Parse(Client, "lrwxrwxrwx   1 root root 7 Jan 10  2020 bin -> usr/bin");
            Assert.Equal("bin", link.Name);
            Assert.Equal("usr/bin", link.SymlinkPath);
        }

        [Fact]
        public void DosLinesGiveDirectoriesAndSizes()
        {
            FtpFileInfo dir = FtpFileInfo.Parse(Client, "03-04-21  10:15AM       <DIR>          Folder One");
            Assert.True(dir.IsDirectory);
            Assert.Equal("Folder One", dir.Name);

            FtpFileInfo file = FtpFileInfo.Parse(Client, "12-31-20  11:59PM                 2048 report.doc");
            Assert.False(file.IsDirectory);
            Assert.Equal(2048, file.Length);
            Assert.Equal(new DateTime(2020, 12, 31, 23, 59, 0), file.LastWriteTime);
        }

        [Fact]
        public void As400LinesKeepSizesPastTwoGigabytes()
        {
            FtpFileInfo file = FtpFileInfo.Parse(Client, "QSYS        3221225472 07/23/21 10:15:00 *STMF      big.iso");
            Assert.Equal("big.iso", file.Name);
            Assert.Equal(3221225472L, file.Length);
        }

        [Fact]
        public void VmsLinesWithUsedAndAllocatedBlocksCountBlocksOf512Bytes()
        {
            FtpFileInfo file = FtpFileInfo.Parse(Client, "REPORT.TXT;1          5/8       23-JUL-2021 10:15:00  [USER]  (RWED,RWED,RE,)");
            Assert.Equal("REPORT.TXT", file.Name);
            Assert.Equal(8 * 512L, file.Length);
        }

        [Fact]
        public void EplfLinesKeepSizesPastTwoGigabytes()
        {
            FtpFileInfo file = FtpFileInfo.Parse(Client, "+i8388621.29609,m824255902,r,s3221225472,\tbig.iso");
            Assert.Equal("big.iso", file.Name);
            Assert.Equal(3221225472L, file.Length);
        }

        [Fact]
        public void MlsdLinesAreReadByTheirFactsAndKeepLeadingBlanksOfNames()
        {
            FtpFileInfo file = FtpFileInfo.Parse(Client, "modify=20210305101112;perm=adfrw;size=77;type=file;UNIX.mode=0644;  two spaces.txt", FtpListingType.MachineProcessingList);
            Assert.Equal(" two spaces.txt", file.Name);
            Assert.Equal(77, file.Length);
            Assert.Equal(new DateTime(2021, 3, 5, 10, 11, 12), file.LastWriteTime);

            FtpFileInfo dir = FtpFileInfo.Parse(Client, "modify=20210305101112;type=dir; sub", FtpListingType.MachineProcessingList);
            Assert.True(dir.IsDirectory);
            Assert.Null(FtpFileInfo.Parse(Client, "type=cdir; /home", FtpListingType.MachineProcessingList, false));
        }

        [Fact]
        public void ARawListBecomesACollectionOfItsEntryLines()
        {
            FtpFileInfoCollection list = new FtpFileInfoCollection(new[]
            {
                "total 8",
                "-rw-r--r--   1 u g  10 Mar 03  2021 a.txt",
                "03-04-21  10:15AM       <DIR>          b",
            });
            Assert.Equal(new[] { "a.txt", "b" }, new[] { list[0].Name, list[1].Name });
            Assert.Equal(2, list.Count);
        }

        [Fact]
        public void AnEntryWithAnEmptyFullNameHasAnEmptyName()
        {
            FtpFileInfo entry = new FtpFileInfo(Client, "", null, 0, FtpFileType.File, DateTime.MinValue, DateTime.MinValue);
            Assert.Equal("", entry.Name);
        }
    }
}
