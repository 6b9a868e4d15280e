using System;
using System.IO;
using System.Text;
using ComponentPro.IO;
using Xunit;

namespace ComponentPro.FileSystem.Tests
{
    /// <summary>
    /// The rules the jobs rest on: search conditions and wildcards, search lists, overwrite decisions, time comparison
    /// and one stream at a time per memory file.
    /// </summary>
    public class RulesTests
    {
        readonly MemoryFileSystem memory;

        public RulesTests()
        {
            ComponentPro.Tests.CommonLicence.Accept();
            memory = new MemoryFileSystem();
            memory.CreateDirectory("/d");
            Put("/d/report.TXT", "12345");
            Put("/d/a1.log", "1");
            Put("/d/a22.log", "22");
        }

        void Put(string path, string content)
        {
            memory.CopyFrom(new MemoryStream(Encoding.ASCII.GetBytes(content)), path);
        }

        string Read(ComponentPro.IO.FileSystem fs, string path)
        {
            using (Stream s = fs.GetItemInfo(path).OpenRead(FileShare.Read))
                return new StreamReader(s).ReadToEnd();
        }

        int Count(SearchCondition condition)
        {
            return memory.ListDirectory("/d", condition).Count;
        }

        [Fact]
        public void WildcardsMatchCaseInsensitivelyAndQuestionMarkIsOneCharacter()
        {
            Assert.Equal(1, Count(new NameSearchCondition("*.txt")));
            Assert.Equal(0, Count(new NameSearchCondition("*.txt", false)));
            Assert.Equal(1, Count(new NameSearchCondition("a?.log")));
            Assert.Equal(2, Count(new NameSearchCondition("a*.log")));
            Assert.Equal(3, Count(new NameSearchCondition("*.txt;*.log")));
        }

        [Fact]
        public void ConditionsCombineWithAndOrNot()
        {
            SearchCondition logs = new NameSearchCondition("*.log");
            SearchCondition small = new SizeSearchCondition(0, 1);
            Assert.Equal(1, Count(logs & small));
            Assert.Equal(2, Count(logs | small));
            Assert.Equal(1, Count(!logs));
        }

        [Fact]
        public void ExcludeMasksTwiceOnOneConditionGivesTwoSeparateExclusions()
        {
            SearchCondition all = new NameSearchCondition("*");
            SearchCondition noText = all.ExcludeMasks("*.txt");
            SearchCondition noLogs = all.ExcludeMasks("*.log");
            Assert.Equal(2, Count(noText));
            Assert.Equal(1, Count(noLogs));
        }

        [Fact]
        public void OverwriteModesDecideWhetherAnExistingFileIsReplaced()
        {
            MemoryFileSystem target = new MemoryFileSystem();
            target.CopyFrom(new MemoryStream(Encoding.ASCII.GetBytes("old")), "/a1.log");
            target.CopyFrom(new MemoryStream(Encoding.ASCII.GetBytes("xx")), "/a22.log");

            TransferOptions skip = new TransferOptions(new NameSearchCondition("a1.log"), FileOverwriteMode.Skip);
            ComponentPro.IO.FileSystem.TransferFiles(memory, "/d", target, "/", skip);
            Assert.Equal("old", Read(target, "/a1.log"));

            TransferOptions bySize = new TransferOptions(new NameSearchCondition("*.log"), FileOverwriteMode.OverwriteFilesWithDifferentSizes);
            ComponentPro.IO.FileSystem.TransferFiles(memory, "/d", target, "/", bySize);
            Assert.Equal("1", Read(target, "/a1.log"));
            Assert.Equal("xx", Read(target, "/a22.log"));
        }

        SearchFileList List()
        {
            SearchFileList list = new SearchFileList("/");
            list.FileSystem = memory;
            return list;
        }

        [Fact]
        public void SearchListFindsItemsByConditionAndByName()
        {
            Assert.Equal(0, List().Count);

            SearchFileList byCondition = List().Include(new NameSearchCondition("*.log"));
            Assert.Equal(2, byCondition.Count);
            Assert.True(byCondition.Contains("a1.log"));
        }

        [Fact]
        public void RegexConditionTakesWildcardsAndPrefixedPatterns()
        {
            Assert.Equal(2, memory.ListDirectory("/d", new NameRegexSearchCondition("*.log")).Count);
            Assert.Equal(1, memory.ListDirectory("/d", new NameRegexSearchCondition(@"regex:^a\d\.log$")).Count);
        }

        [Fact]
        public void ReusedTimeComparerKeepsRelaxingMillisecondsOffDisk()
        {
            DateTime t = new DateTime(2026, 1, 1);
            memory.SetLastWriteTime("/d/a1.log", t);
            memory.SetLastWriteTime("/d/a22.log", t.AddMilliseconds(500));
            FileLastWriteTimeComparer comparer = new FileLastWriteTimeComparer(TimeResolution.Milliseconds);
            FileInfoBase[] target = { memory.GetItemInfo("/d/a22.log") };
            Assert.Equal(FileComparisonResult.Equal, comparer.Compare(memory.GetItemInfo("/d/a1.log"), target)[0]);
            Assert.Equal(FileComparisonResult.Equal, comparer.Compare(memory.GetItemInfo("/d/a1.log"), target)[0]);
        }

        [Fact]
        public void SecondLookupCannotOverwriteAFileBeingRead()
        {
            using (Stream reading = memory.GetItemInfo("/d/report.TXT").OpenRead(FileShare.Read))
            {
                Assert.Throws<InvalidOperationException>(() => memory.GetItemInfo("/d/report.TXT").OpenWrite(true, FileShare.None));
                Assert.Equal("12345", new StreamReader(reading).ReadToEnd());
            }
        }
    }
}
