// Written from their callers (the DOCX reader DocxDocumentReader, the DOCX writers DocxPackageWriter/DocxDocumentWriter, WordDocument): the zip archive of a DOCX file and the package tree it is read into.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

/// <summary>
/// A zip archive held in memory: its entries by name in order, read from a file or stream and written to
/// a stream (deflated at the level set).
/// </summary>
internal class MemoryZipArchive
{
    internal class Entry
    {
        internal string Name;
        internal byte[] Data;
        internal FileAttributes Attributes;
    }

    private readonly List<Entry> entries = new List<Entry>();

    internal DeflateLevel c_YSB = DeflateLevel.D;

    internal List<Entry> Entries { get { return entries; } }

    /// <summary>Reads the archive in the file.</summary>
    internal void c_FBG(string path)
    {
        using (FileStream stream = File.OpenRead(path)) c_FBG(stream, false);
    }

    /// <summary>Reads the archive in the stream; the stream is closed afterwards when closeStream is set.</summary>
    internal void c_FBG(Stream stream, bool closeStream)
    {
        entries.Clear();
        using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
        {
            foreach (ZipArchiveEntry source in archive.Entries)
            {
                MemoryStream data = new MemoryStream();
                using (Stream input = source.Open()) input.CopyTo(data);
                entries.Add(new Entry { Name = source.FullName, Data = data.ToArray(), Attributes = FileAttributes.Archive });
            }
        }
        if (closeStream) stream.Dispose();
    }

    /// <summary>The index of the entry with the name (backslashes read as slashes), or -1.</summary>
    internal int c_UUD(string name)
    {
        string key = name.Replace('\\', '/');
        for (int i = 0; i < entries.Count; i++)
            if (string.Equals(entries[i].Name, key, StringComparison.OrdinalIgnoreCase)) return i;
        return -1;
    }

    /// <summary>Adds an entry with the stream's data from its start.</summary>
    internal void AddEntry(string name, Stream data, bool closeStream, FileAttributes attributes)
    {
        MemoryStream copy = new MemoryStream();
        if (data != null)
        {
            if (data.CanSeek) data.Position = 0;
            data.CopyTo(copy);
            if (closeStream) data.Dispose();
        }
        entries.Add(new Entry { Name = name.Replace('\\', '/'), Data = copy.ToArray(), Attributes = attributes });
    }

    /// <summary>Writes the archive to the stream.</summary>
    internal void c_CBC(Stream stream, bool closeStream)
    {
        CompressionLevel level = c_YSB == DeflateLevel.A ? CompressionLevel.NoCompression : c_YSB < DeflateLevel.D ? CompressionLevel.Fastest : CompressionLevel.Optimal;
        using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (Entry entry in entries)
            {
                ZipArchiveEntry target = archive.CreateEntry(entry.Name, level);
                using (Stream output = target.Open()) output.Write(entry.Data, 0, entry.Data.Length);
            }
        }
        if (closeStream) stream.Dispose();
    }

    /// <summary>Drops the entries.</summary>
    internal void c_ZNB()
    {
        entries.Clear();
    }
}

/// <summary>A file of a package: its name in its folder and its data.</summary>
internal class PackageFile
{
    internal string c_OZ;
    internal Stream c_ZCG;

    internal PackageFile(string name, byte[] data)
    {
        c_OZ = name;
        c_ZCG = new MemoryStream(data);
    }
}

/// <summary>A relationship part of a package (a file of a _rels folder): its full name and its data.</summary>
internal class RelationshipPart
{
    internal string c_OZ;
    internal Stream c_ZCG;

    internal RelationshipPart(string fullName, byte[] data)
    {
        c_OZ = fullName;
        c_ZCG = new MemoryStream(data);
    }
}

/// <summary>
/// A folder of a package: its name (ending with a slash), its files by name, the relationship parts of
/// its _rels folder by full name, and its subfolders by name.
/// </summary>
internal class PackageFolder
{
    internal string c_OZ;
    internal readonly Dictionary<string, PackageFile> Files = new Dictionary<string, PackageFile>();
    internal readonly Dictionary<string, RelationshipPart> c_WYA = new Dictionary<string, RelationshipPart>();
    internal readonly Dictionary<string, PackageFolder> Folders = new Dictionary<string, PackageFolder>();

    internal PackageFolder(string name)
    {
        c_OZ = name;
    }

    /// <summary>The subfolder with the name, added when missing.</summary>
    internal PackageFolder GetFolder(string name)
    {
        PackageFolder folder;
        if (!Folders.TryGetValue(name, out folder))
        {
            folder = new PackageFolder(name);
            Folders.Add(name, folder);
        }
        return folder;
    }
}

/// <summary>The package of a DOCX file: its folders and files as the archive holds them.</summary>
internal class DocxPackage : PackageFolder
{
    internal DocxPackage() : base(string.Empty)
    {
    }

    /// <summary>Reads the archive's entries into the tree; a file of a _rels folder becomes a relationship part of the folder above it.</summary>
    internal void Load(MemoryZipArchive archive)
    {
        foreach (MemoryZipArchive.Entry entry in archive.Entries) Add(entry.Name, entry.Data);
    }

    private void Add(string fullName, byte[] data)
    {
        string[] parts = fullName.Split('/');
        if (parts.Length == 0 || parts[parts.Length - 1].Length == 0) return;
        PackageFolder folder = this;
        int last = parts.Length - 1;
        bool relationship = last > 0 && parts[last - 1] == "_rels";
        int folderCount = relationship ? last - 1 : last;
        for (int i = 0; i < folderCount; i++) folder = folder.GetFolder(parts[i] + "/");
        if (relationship) folder.c_WYA[fullName] = new RelationshipPart(fullName, data);
        else folder.Files[parts[last]] = new PackageFile(parts[last], data);
    }

    /// <summary>The folder at the path ("word/theme/"); an empty folder when the package has none there.</summary>
    internal PackageFolder FindFolder(string path)
    {
        PackageFolder folder = this;
        foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
        {
            PackageFolder next;
            if (!folder.Folders.TryGetValue(part + "/", out next)) return new PackageFolder(part + "/");
            folder = next;
        }
        return folder;
    }

    /// <summary>The file at the path ("word/media/image1.png"), or null.</summary>
    internal PackageFile c_ZUX(string path)
    {
        int slash = path.LastIndexOf('/');
        PackageFolder folder = slash < 0 ? this : FindFolder(path.Substring(0, slash + 1));
        PackageFile file;
        return folder.Files.TryGetValue(path.Substring(slash + 1), out file) ? file : null;
    }

    /// <summary>A copy of the package, its data copied.</summary>
    internal DocxPackage c_HBC()
    {
        DocxPackage copy = new DocxPackage();
        CopyInto(this, string.Empty, copy);
        return copy;
    }

    private static void CopyInto(PackageFolder folder, string prefix, DocxPackage target)
    {
        prefix += folder.c_OZ;
        foreach (PackageFile file in folder.Files.Values) target.Add(prefix + file.c_OZ, ReadAll(file.c_ZCG));
        foreach (RelationshipPart part in folder.c_WYA.Values) target.Add(part.c_OZ, ReadAll(part.c_ZCG));
        foreach (PackageFolder sub in folder.Folders.Values) CopyInto(sub, prefix, target);
    }

    private static byte[] ReadAll(Stream stream)
    {
        if (stream == null) return new byte[0];
        MemoryStream copy = new MemoryStream();
        long position = stream.Position;
        stream.Position = 0;
        stream.CopyTo(copy);
        stream.Position = position;
        return copy.ToArray();
    }
}
