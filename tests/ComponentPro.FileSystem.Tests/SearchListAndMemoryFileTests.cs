using System;
using System.IO;
using System.Text;
using ComponentPro.IO;
using Xunit;

namespace ComponentPro.FileSystem.Tests
{
    /// <summary>
    /// Search lists, regex name conditions, time comparers and memory file streams over a small
    /// memory tree.
    /// </summary>
    public class SearchListAndMemoryFileTests
    {
        readonly MemoryFileSystem memory;

        public SearchListAndMemoryFileTests()
        {
            ComponentPro.Tests.CommonLicence.Accept();
            memory = new MemoryFileSystem();
            memory.CreateDirectory("/d");
            Put("/d/report.txt", "12345");
            Put("/d/a1.log", "1");
            Put("/d/a22.log", "22");
        }

        void Put(string path, string content)
        {
            memory.CopyFrom(new MemoryStream(Encoding.ASCII.GetBytes(content)), path);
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
            using (Stream reading = memory.GetItemInfo("/d/report.txt").OpenRead(FileShare.Read))
            {
                Assert.Throws<InvalidOperationException>(() => memory.GetItemInfo("/d/report.txt").OpenWrite(true, FileShare.None));
                Assert.Equal("12345", new StreamReader(reading).ReadToEnd());
            }
        }
    }
}
