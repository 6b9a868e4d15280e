/*
 * Keeps the archive's entry list together with a name index that also tracks directories known
 * only as prefixes of other entry names. Adds and renames go through UpdateDirectories, which
 * walks every ancestor of a path and creates or counts its directory key. Deletes are staged by
 * MarkDeleted and leave the list only in PurgeDeleted or CommitChanges, after which ReindexEntries
 * rewrites every stored position. Path lookups drop the first character of an absolute path and
 * try the name with and without a trailing '/'. Both collections are shared state, so after any
 * removal the map's positions must be resynced with the list.
 */
using System;
using System.Collections.Generic;
using ComponentPro.Compression;
using ComponentPro.IO;
using System.IO;
using System.Text; // for StringBuilder

// Central directory table structure:
//     [file header 1]
//     .
//     .
//     .
//     [file header n]
//     [digital signature] 
//
//  File header:
//      central file header signature   4 bytes  (0x02014b50)
//      version made by                 2 bytes
//      version needed to extract       2 bytes
//      general purpose bit flag        2 bytes
//      compression method              2 bytes
//      last mod file time              2 bytes
//      last mod file date              2 bytes
//      crc-32                          4 bytes
//      compressed size                 4 bytes
//      uncompressed size               4 bytes
//      file name length                2 bytes
//      extra field length              2 bytes
//      file comment length             2 bytes
//      disk number start               2 bytes
//      internal file attributes        2 bytes
//      external file attributes        4 bytes
//      relative offset of local header 4 bytes
//
//      file name (variable size)
//      extra field (variable size)
//      file comment (variable size)

// Central directory of zip archive, which stores archive item metadata
internal class CentralDirectory : ICentralDirectory
{
    /// <summary>
    /// Set by MarkDeleted so PurgeDeleted can skip its scan when nothing was staged; cleared once
    /// deleted entries leave the list.
    /// </summary>
    private bool hasDeletedItems;
    /// <summary>
    /// Entries marked deleted stay here, keeping positions stable, until PurgeDeleted or
    /// CommitChanges removes them.
    /// </summary>
    private List<ArchiveEntry> items; // Archived items
    /// <summary>
    /// Keys have no leading '/', directory keys end with '/', and the root key is "/"; each value
    /// holds a list position, or -1 for a directory that has no entry of its own.
    /// </summary>
    private Dictionary<string, NameEntry> nameMap; // Name search

    /// <summary>
    /// Returns null both for unknown names and for directory-only records (index -1).
    /// </summary>
    public ArchiveEntry FindItem(string name)
    {
        NameEntry entry;
        if (nameMap.TryGetValue(name, out entry) && entry.Index >= 0)
        {
            return items[entry.Index];
        }
        return null;
    }

    public int IndexOf(string name)
    {
        NameEntry entry;
        if (nameMap.TryGetValue(name, out entry) && entry.Index >= 0)
        {
            return entry.Index;
        }
        return -1;
    }

    /// <summary>
    /// Expects an absolute path: the first character is dropped unchecked, so an empty string
    /// throws. "/a/b" finds a file "a/b" first and otherwise a directory entry "a/b/".
    /// </summary>
    public ArchiveEntry FindItemByPath(string name)
    {
        // Always search absolute path
        name = name.Substring(1); // Remove leading '/'.
        NameEntry entry;
        if (nameMap.TryGetValue(name, out entry) && entry.Index >= 0)
        {
            return items[entry.Index];
        }
        if (nameMap.TryGetValue(name + "/", out entry) && entry.Index >= 0)
        {
            return items[entry.Index];
        }
        return null;
    }

    public CentralDirectory()
    {
        items = new List<ArchiveEntry>();
        nameMap = new Dictionary<string, NameEntry>();
    }

    /// <summary>
    /// Clones every entry, including those marked deleted, but copies a name record only when the
    /// source map still holds that name, so deleted names and directory-only records are not
    /// carried over. Each record is a new object, so later count changes in one directory do not
    /// reach the other.
    /// </summary>
    public CentralDirectory(CentralDirectory source)
        : this()
    {
        ArchiveEntry[] sourceItems = source.items.ToArray();
        for (int i = 0; i < sourceItems.Length; ++i)
        {
            ArchiveEntry newItem = sourceItems[i].Clone();
            items.Add(newItem);
            NameEntry oldEntry;
            if (!source.nameMap.TryGetValue(newItem.Name, out oldEntry))
            {
                continue;
            }
            NameEntry newEntry = new NameEntry();
            newEntry.ChildCount = oldEntry.ChildCount;
            newEntry.Index = oldEntry.Index;
            nameMap[newItem.Name] = newEntry;
        }
    }

    public CentralDirectory Clone()
    {
        CentralDirectory clone = new CentralDirectory(this);
        return clone;
    }

    public int ItemCount
    {
        get { return items.Count; }
    }

    /// <summary>
    /// Re-keys a renamed entry: the record keeps its list position, ancestor counts move from the
    /// old path to the new one, and if the new name already had a record, such as a directory
    /// implied by other entries, that child count is kept. The directory walk runs while the old
    /// key is still present, because the old path is walked only when that key is found.
    /// </summary>
    private void OnItemNameChanged(object sender, System.EventArgs e)
    {
        ArchiveEntry renamedItem = (ArchiveEntry)sender;
        ArchiveEntry existingItem = FindItem(renamedItem.OldName);
        if (existingItem != null)
        {
            NameEntry existingEntry = nameMap[renamedItem.OldName];
            UpdateDirectories(renamedItem.OldName, renamedItem.Name, renamedItem);
            nameMap.Remove(renamedItem.OldName);
            NameEntry targetEntry;
            if (nameMap.TryGetValue(renamedItem.Name, out targetEntry))
            {
                existingEntry.ChildCount = targetEntry.ChildCount;
            }
            nameMap[renamedItem.Name] = existingEntry;
            
        }
    }
    public ArchiveEntry this[int index]
    {
        get
        {
            return items[index];
        }
        set
        {
            // Maps the new name to a fresh record with a zero child count, replacing any record
            // under that name; directory counts are left unchanged here.
            value.ItemNameChanged += new EventHandler(OnItemNameChanged);
            items[index] = value;
            NameEntry entry = new NameEntry();
            entry.Index = index;
            nameMap[value.Name] = entry;
        }
    }

    public void Add(ArchiveEntry item)
    {
        string fileName = item.Name;
        NameEntry entry = new NameEntry();
        // The position the append below will give the entry.
        entry.Index = items.Count;
        NameEntry existingEntry;
        // Keeps an existing count: adding "a/" after "a/x.txt" finds the directory-only "a/"
        // record and keeps its count of 1.
        if (nameMap.TryGetValue(fileName, out existingEntry))
        {
            entry.ChildCount = existingEntry.ChildCount;
        }
        nameMap[fileName] = entry;
        items.Add(item);
        item.ItemNameChanged += new EventHandler(OnItemNameChanged);
        UpdateDirectories(null, fileName, item);
    }

    /// <summary>
    /// Lowers only the record named by GetRemoteDirectoryName for the item, leaving other ancestors
    /// untouched and removing no directory-only record; one-character names are skipped.
    /// </summary>
    private void DecrementParentCount(ArchiveEntry item)
    {
        if (item.Name.Length > 1)
        {
            string parentDirectoryPath = FileSystemPath.GetRemoteDirectoryName(item.Name);
            NameEntry parentDirectoryItem;
            if (nameMap.TryGetValue(parentDirectoryPath, out parentDirectoryItem))
            {
                --parentDirectoryItem.ChildCount;
            }
        }
    }

    /// <summary>
    /// Walks each ancestor from the root down, then the path itself. For the file "a/b/c.txt",
    /// splitting "/a/b/c.txt" gives "", "a", "b", "c.txt", so the keys visited are "/", "a/",
    /// "a/b/" and "a/b/c.txt"; when adding, the first three are created with index -1 if missing
    /// and each gains one, so a count covers descendants at every depth. When removing, each key
    /// found is lowered and dropped once it reaches zero with no entry of its own.
    /// </summary>
    private void UpdateDirectories(string path, ArchiveEntry item, bool add)
    {
        String[] directories;
        // Trimming the trailing '/' keeps a directory path from yielding an empty last segment.
        if (path[path.Length - 1] == '/')
        {
            directories = ("/" + path.Substring(0, path.Length - 1)).Split(FileSystemPath.DefaultDirectorySeparators);
        }
        else
        {
            directories = ("/" + path).Split(FileSystemPath.DefaultDirectorySeparators);
        }
        StringBuilder prefix = new StringBuilder();
        // A null item stands for a directory-only record, as passed by MarkDeleted(string).
        bool isDirectory = item == null || item.IsDirectory();
        for (int i = 0; i < directories.Length; ++i)
        {
            if (prefix.Length > 0 && prefix[prefix.Length - 1] != '/')
            {
                prefix.Append("/");
            }
            prefix.Append(directories[i]);
            // The empty first segment becomes the root key "/".
            string directory = prefix.Length > 0 ? prefix.ToString() : "/";
            if (directory[directory.Length - 1] != '/')
            {
                // Directory keys carry a trailing '/'; only a file's own final segment stays
                // without one.
                if (isDirectory || i < directories.Length - 1)
                {
                    directory += "/";
                }
            }
            if (add)
            {
                if (isDirectory || i < directories.Length - 1)
                {
                    NameEntry entry;
                    if (!nameMap.TryGetValue(directory, out entry))
                    {
                        entry = new NameEntry();
                        entry.Index = -1;
                        nameMap[directory] = entry;
                    }
                    // Count only items in parent directories.
                    if (i < directories.Length - 1)
                    {
                        ++entry.ChildCount;
                    }
                }
            }
            else
            {
                NameEntry entry;
                if (nameMap.TryGetValue(directory, out entry))
                {
                    // The final segment is the item's own key; MarkDeleted removes that key
                    // beforehand, so on delete only ancestors are lowered.
                    --entry.ChildCount;
                    // Remove unnecessary directories.
                    if (entry.ChildCount <= 0 && entry.Index == -1)
                    {
                        nameMap.Remove(directory);
                    }
                }
            }
        }
    }

    // Must be called before adding and removing items.
    private void UpdateDirectories(string oldName, string name, ArchiveEntry item)
    {
        NameEntry entry;
        // Either name may be null or empty to skip that half; the old half runs only while its key
        // is still mapped.
        if (!string.IsNullOrEmpty(oldName))
        {
            if (nameMap.TryGetValue(oldName, out entry))
            {
                UpdateDirectories(oldName, item, false);
            }
        }
        if (!string.IsNullOrEmpty(name))
        {
            UpdateDirectories(name, item, true);
        }
    }

    // Must be called after adding and removing items.
    public virtual void RemoveAt(int index)
    {
        ArchiveEntry item = items[index];
        DecrementParentCount(item);
        nameMap.Remove(item.Name);
        items.RemoveAt(index);
        // Every position after the removed one is now one lower, so all records are rewritten.
        ReindexEntries();
    }

    // Must be called after adding and removing items.
    public void Remove(ArchiveEntry item)
    {
        DecrementParentCount(item);
        nameMap.Remove(item.Name);
        items.Remove(item);
        ReindexEntries();
    }

    public int Count
    {
        get { return items.Count; }
    }
    
    public void MarkDeleted(ArchiveEntry item)
    {
        // The entry stays in the list so positions remain valid; its name is removed before the
        // walk so only ancestor counts drop.
        item.State = EntryState.Deleted;
        nameMap.Remove(item.Name);
        UpdateDirectories(item.Name, item, false);
        hasDeletedItems = true;
    }

    public void MarkDeleted(string path)
    {
        // Always search absolute path
        path = path.Substring(1); // Remove leading '/'.
        // A path not found as given is retried as a directory key, so "/a" reaches "a/".
        if (!nameMap.ContainsKey(path))
        {
            path += "/";
        }
        NameEntry entry;
        if (!nameMap.TryGetValue(path, out entry))
        {
            return;
        }

        // A real entry is staged like any other delete; a directory-only record is removed at once
        // and its ancestors lowered, with null marking it as a directory.
        if (entry.Index != -1)
        {
            ArchiveEntry oldItem = items[entry.Index];
            this.MarkDeleted(oldItem);
        }
        else
        {
            nameMap.Remove(path);
            UpdateDirectories(path, null, false);
        }
    }

    public void PurgeDeleted()
    {
        if (hasDeletedItems)
        {
            // Remove deleted items
            for (int i = items.Count - 1; i >= 0; --i)
            {
                ArchiveEntry entry = items[i];
                if (entry.State == EntryState.Deleted)
                {
                    items.RemoveAt(i);                        
                }
            }
            ReindexEntries();
            hasDeletedItems = false;
        }
    }

    /// <summary>
    /// Items marked deleted are skipped, since MarkDeleted removed their names from nameMap. A new
    /// entry is made for each other item, so the old object is left unchanged.
    /// </summary>
    private void ReindexEntries()
    {
        for (int i = 0; i < items.Count; ++i)
        {
            ArchiveEntry item = items[i];
            if (item.State == EntryState.Deleted)
            {
                continue;
            }
            // Throws KeyNotFoundException if a live entry's name is missing, so names must stay in
            // step with the list.
            NameEntry oldEntry = nameMap[item.Name];
            NameEntry newEntry = new NameEntry();
            newEntry.ChildCount = oldEntry.ChildCount;
            newEntry.Index = i;
            nameMap[item.Name] = newEntry;
        }
    }

    /// <summary>
    /// Reports in firstChangedIndex the first position where records differ from original, then
    /// drops deleted entries. Only the shorter length is scanned: with 5 original and 7 current
    /// entries whose first 5 match, the result is 5, so the two appended entries fall after it.
    /// </summary>
    public void CommitChanges(ICentralDirectory original, out int firstChangedIndex)
    {
        bool commentIndexFound = false;
        firstChangedIndex = items.Count;
        int count = original.Count < Count ? original.Count : Count;
        int index = count;
        for (int i = 0; i < count; ++i)
        {
            if (original[i].Name != this[i].Name || this[i].IsModified || this[i].State == EntryState.Deleted)
            {
                index = i;
                break;
            }
        }
        firstChangedIndex = index;
        commentIndexFound = true; // Need to write all records below the index.

        // Remove deleted items
        for (int i = items.Count - 1; i >= 0; --i)
        {
            ArchiveEntry entry = items[i];
            if (entry.IsModified && !commentIndexFound)
            {
                commentIndexFound = true; // Need to write all records below the index.
                firstChangedIndex = i;
            }
            if (entry.State == EntryState.Deleted)
            {
                if (!commentIndexFound)
                {
                    commentIndexFound = true;
                    firstChangedIndex = i;
                }
                // The name may already be gone after MarkDeleted; Dictionary.Remove then just
                // returns false.
                items.RemoveAt(i);
                DecrementParentCount(entry);
                nameMap.Remove(entry.Name);
            }
        }
        ReindexEntries();
        hasDeletedItems = false;
    }

    public void Clear()
    {
        items.Clear();
        nameMap.Clear();
    }

    /// <summary>
    /// Checks only a directory key: "/a" is looked up as "a/" and "/" as the root key "/".
    /// Directory-only records exist; a real entry exists unless marked deleted.
    /// </summary>
    public bool DirectoryExists(string path)
    {
        // Always search absolute path
        path = path.Substring(1); // Remove leading '/'.
        NameEntry entry;
        if (!nameMap.TryGetValue(path + "/", out entry))
        {
            return false;
        }
        if (entry.Index == -1)
        {
            return true;
        }
        return !(items[entry.Index].State == EntryState.Deleted);
    }

    /// <summary>
    /// Same lookup as DirectoryExists, but also needs a positive count, which UpdateDirectories
    /// raises for descendants at any depth.
    /// </summary>
    public bool DirectoryHasItems(string path)
    {
        // Always search absolute path
        path = path.Substring(1); // Remove leading '/'.
        NameEntry entry;
        if (!nameMap.TryGetValue(path + "/", out entry))
        {
            return false;
        }
        if (entry.ChildCount <= 0)
        {
            return false;
        }
        if (entry.Index == -1)
        {
            return true;
        }
        return !(items[entry.Index].State == EntryState.Deleted);
    }

    /// <summary>
    /// Returns the distinct immediate children of path, either real entries or directories implied
    /// by deeper names; directories are kept whenever recursive is set, even if they fail
    /// condition. TotalCount is the count before filtering, and found is set when any live entry
    /// lies at or under path.
    /// </summary>
    public ArchiveItemInfoCollection ListItems(FileSystem fileSystem, string path, SearchCondition condition, bool recursive, out bool found)
    {
        int i = 0;
        ArchiveItemInfoCollection infos = new ArchiveItemInfoCollection();
        HashSet<object> hash = new HashSet<object>();
        int count = 0;
        // "/a" becomes "/a/" while the root "/" stays as is, so the prefix always ends with a
        // separator.
        string prefix = path.Length > 1 ? path + "/" : path;
        found = false;
        for (; i < items.Count; ++i)
        {
            ArchiveEntry item = items[i];
            if (item.State == EntryState.Deleted) continue;
            int directorySeparatorLastIndex = item.Name.LastIndexOfAny(fileSystem.DirectorySeparators);
            // Each path gets a trailing separator, so the segment search below always finds an
            // end.
            string itemRelativePath = directorySeparatorLastIndex == item.Name.Length - 1 ? "/" + item.Name : "/" + item.Name + "/";
            // Absolute path comparison
            if (itemRelativePath.StartsWith(prefix))
            {
                if (itemRelativePath.Length > prefix.Length)
                {
                    // For prefix "/a/" and entry "a/b/c.txt", the path "/a/b/c.txt/" gives segment
                    // "b" ending at 4, not the last position, so a directory "/a/b" is made up;
                    // for "a/d.txt" the segment ends at the last position and the entry's own info
                    // is used.
                    int nameLastIndexOf = itemRelativePath.IndexOfAny(fileSystem.DirectorySeparators, prefix.Length);
                    string name = itemRelativePath.Substring(prefix.Length, nameLastIndexOf - prefix.Length);
                    // Each name is listed once; the first entry in list order that yields it
                    // decides its info.
                    if (!hash.Contains(name) && name.Length > 0)
                    {
                        hash.Add(name);
                        ArchiveItemInfo info = new ArchiveItemInfo(fileSystem);
                        if (nameLastIndexOf == itemRelativePath.Length - 1)
                        {
                            info = item.ToItemInfo(fileSystem);
                        }
                        else
                        {
                            info = (ArchiveItemInfo)fileSystem.CreateFileInfo(
                                prefix + name,
                                FileAttributes.Directory | FileAttributes.Normal,
                                0, DateTime.MinValue);
                        }
                        if (info.Matches(condition) || recursive && info.IsDirectory)
                        {
                            infos.Add(info);
                        }
                        // Counted whether or not the filter kept it.
                        ++count;
                    }
                }
                found = true;
            }
        }
        infos.TotalCount = count;
        return infos;
    }

    /// <summary>
    /// A reference type, so counts changed through a record from TryGetValue update the map in
    /// place.
    /// </summary>
    private sealed class NameEntry
    {
        public int ChildCount;
        public int Index; // n-th entry
    }
}
