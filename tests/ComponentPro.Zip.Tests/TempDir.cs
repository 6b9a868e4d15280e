/*
 * Gives each test its own uniquely named folder under the system temp path, and the indexer maps
 * relative names such as "x/b.bin" into that folder. Dispose deletes the folder and everything in
 * it, ignoring IOException. MakeSource writes the fixed source tree that the tests compare
 * against.
 */
using System;
using System.IO;

namespace ComponentPro.Zip.Tests
{
    /// <summary>A scratch folder with a few files and a sub-folder, removed on dispose.</summary>
    sealed class TempDir : IDisposable
    {
        public readonly string Path;

        public TempDir()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zip-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string this[string relative]
        {
            get { return System.IO.Path.Combine(Path, relative); }
        }

        /// <summary>Makes src/a.txt, src/b.bin (64 KB, compressible) and src/sub/c.txt.</summary>
        public string MakeSource()
        {
            string src = this["src"];
            Directory.CreateDirectory(System.IO.Path.Combine(src, "sub"));
            File.WriteAllText(System.IO.Path.Combine(src, "a.txt"), "alpha text");
            var data = new byte[65536 + 123];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i % 7 + (i / 1000));
            File.WriteAllBytes(System.IO.Path.Combine(src, "b.bin"), data);
            File.WriteAllText(System.IO.Path.Combine(src, "sub", "c.txt"), "gamma in a sub folder");
            return src;
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so any other exception from the delete still ends the
            // test with an error.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
