/*
 * Indexes the entries of an archive in two linked structures. One is a list of
 * CentralDirectoryItem in archive order. The other is a dictionary keyed by entry name without a
 * leading slash, with folder keys ending in '/', whose PathInfo holds the item's list slot, or -1
 * for a folder that exists only because of its descendants, plus a count of descendants. Add, the
 * indexer setter and the ItemNameChanged handler keep the dictionary in step with the list, and
 * UpdatePathInfos walks every ancestor of a path to create implied folder keys and adjust their
 * counts. Deletion has two phases. MarkAsDeleted flags items and lowers the counts, then
 * AcceptChanges or FindFirstDifference removes the flagged items and renumbers slots. Public
 * lookups that take "/name" strip the first character before using the key.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using ComponentPro.Compression;
using ComponentPro.IO;

// The collection that contains all the items in an archive and provides functionality
// for indexing, searching, storing and removing the items.
internal class ArchiveEntryCollection
{
    /// <summary>
    /// Set by MarkAsDeleted and cleared once marked items are removed, so AcceptChanges
    /// can return early.
    /// </summary>
    private bool m_hasDeletedItems;
    /// <summary>
    /// Positions in this list are the Index values stored in m_pathInfos. Any insertion or removal
    /// has to be followed by ReindexItems or a matching key update.
    /// </summary>
    private List<CentralDirectoryItem> m_items;

    // Key is item pathname without starting slash, but may appended suffix '/' that
    // indicating this pathname is a folder.
    private Dictionary<string, PathInfo> m_pathInfos;

    /// <summary>
    /// Takes the key exactly as stored, with no leading slash. A folder key that only stands for
    /// descendants has Index -1 and yields null, as does an unknown name.
    /// </summary>
    public CentralDirectoryItem GetItemInfoFromFileFullName(string fileName)
    {
        PathInfo info;
        if (m_pathInfos.TryGetValue(fileName, out info))
        {
            if (info.Index >= 0)
            {
                return m_items[info.Index];
            }
        }
        return null;
    }

    public int IndexOf(string fileName)
    {
        PathInfo info;
        if (m_pathInfos.TryGetValue(fileName, out info))
        {
            if (info.Index >= 0)
            {
                return info.Index;
            }
        }
        return -1;
    }

    /// <summary>
    /// The name must start with one character that is dropped, normally '/'. For "/docs" the file
    /// key "docs" is tried first, then the folder key "docs/". An implied folder with Index -1
    /// gives null.
    /// </summary>
    public CentralDirectoryItem Find(string fileName)
    {
        // Remove the starting slash.
        fileName = fileName.Substring(1);
        PathInfo info;
        if (m_pathInfos.TryGetValue(fileName, out info))
        {
            if (info.Index >= 0)
            {
                return m_items[info.Index];
            }
        }
        if (m_pathInfos.TryGetValue(fileName + '/', out info))
        {
            if (info.Index >= 0)
            {
                return m_items[info.Index];
            }
        }
        return null;
    }

    public ArchiveEntryCollection()
    {
        m_items = new List<CentralDirectoryItem>();
        m_pathInfos = new Dictionary<string, PathInfo>();
    }

    /// <summary>
    /// Each item is cloned, and the PathInfo of its own name is copied by value into a new object,
    /// so the two collections never share counters. Only keys of listed items are copied; implied
    /// folder keys with Index -1 are not carried over.
    /// </summary>
    public ArchiveEntryCollection(ArchiveEntryCollection source)
    {
        m_items = new List<CentralDirectoryItem>();
        m_pathInfos = new Dictionary<string, PathInfo>();
        for (int i = 0; i < source.m_items.Count; i++)
        {
            CentralDirectoryItem info = source.m_items[i].Clone();
            m_items.Add(info);
            PathInfo sourceInfo = source.m_pathInfos[info.Name];
            PathInfo val = new PathInfo();
            val.ChildCount = sourceInfo.ChildCount;
            val.Index = sourceInfo.Index;
            m_pathInfos[info.Name] = val;
        }
    }

    public ArchiveEntryCollection Clone()
    {
        return new ArchiveEntryCollection(this);
    }

    /// <summary>
    /// Renumbers every key that belongs to a listed item to its current position, keeping its
    /// ChildCount. Items whose name has no key are skipped, and implied folder keys are left as
    /// they are.
    /// </summary>
    private void ReindexItems()
    {
        for (int i = 0; i < m_items.Count; i++)
        {
            CentralDirectoryItem info = m_items[i];
            PathInfo oldInfo;
            if (m_pathInfos.TryGetValue(info.Name, out oldInfo))
            {
                PathInfo val = new PathInfo();
                val.ChildCount = oldInfo.ChildCount;
                val.Index = i;
                m_pathInfos[info.Name] = val;
            }
        }
    }

    #region COLLECTION'S PROPERTIES and METHODS
    public int Length
    {
        get
        {
            return m_items.Count;
        }
    }

    /// <summary>
    /// Runs when a listed item is renamed. Only an old name that still maps to a real item, with
    /// Index 0 or more, is acted on; other notifications are ignored.
    /// </summary>
    private void OnItemNameChanged(object info, EventArgs e)
    {
        CentralDirectoryItem value = (CentralDirectoryItem)info;
        if (GetItemInfoFromFileFullName(value.OldName) != null)
        {
            // The key is moved only after UpdatePathInfos runs, because that call needs the old
            // key present to undo the old path's folder counts. The same PathInfo moves to the new
            // key, so Index is kept; a folder key already there gives its ChildCount.
            PathInfo item = m_pathInfos[value.OldName];
            UpdatePathInfos(value.OldName, value.Name, value);
            m_pathInfos.Remove(value.OldName);
            PathInfo oldInfo;
            if (m_pathInfos.TryGetValue(value.Name, out oldInfo))
            {
                item.ChildCount = oldInfo.ChildCount;
            }
            m_pathInfos[value.Name] = item;
        }
    }

    public CentralDirectoryItem this[int elementIndex]
    {
        get
        {
            return m_items[elementIndex];
        }
        // The new name's key gets a fresh PathInfo, so its ChildCount starts at zero. No ancestor
        // counts are changed and the previous item's key stays in place.
        set
        {
            value.ItemNameChanged += new EventHandler(OnItemNameChanged);
            m_items[elementIndex] = value;
            PathInfo convert = new PathInfo();
            convert.Index = elementIndex;
            m_pathInfos[value.Name] = convert;
        }
    }


    /// <summary>
    /// The item's own key must exist with its slot before UpdatePathInfos runs, so that for a
    /// folder item the walk finds that key instead of creating an implied entry with Index -1.
    /// </summary>
    public void Add(CentralDirectoryItem value)
    {
        string fullName = value.Name;
        PathInfo info = new PathInfo();
        // The index is the slot the item is about to take. A name that is already present is
        // repointed to the new slot and keeps its ChildCount.
        info.Index = m_items.Count;
        PathInfo oldInfo;
        if (m_pathInfos.TryGetValue(fullName, out oldInfo))
        {
            info.ChildCount = oldInfo.ChildCount;
        }
        m_pathInfos[fullName] = info;
        m_items.Add(value);
        value.ItemNameChanged += new EventHandler(OnItemNameChanged);
        UpdatePathInfos(null, fullName, value);
    }

    /// <summary>
    /// Lowers the count of the single key returned for the item's parent directory, leaving any
    /// higher ancestors unchanged. Names of one character are skipped.
    /// </summary>
    private void DecrementParentChildCount(CentralDirectoryItem value)
    {
        if (value.Name.Length > 1)
        {
            string parentPathName = FileSystemPath.GetRemoteDirectoryName(value.Name);
            PathInfo parentInfo;
            if (m_pathInfos.TryGetValue(parentPathName, out parentInfo))
            {
                --parentInfo.ChildCount;
            }
        }
    }

    /// <summary>
    /// Walks the root and each ancestor of pathName, and the path itself when it is a folder. With
    /// '/' as separator, adding the file "a/b/c.txt" splits "/a/b/c.txt" into "", "a", "b",
    /// "c.txt". The keys "/", "a/" and "a/b/" are created with Index -1 if absent and each get +1.
    /// The file's own key is not touched when adding.
    /// </summary>
    private void UpdatePathInfos(string pathName, CentralDirectoryItem value, bool toAdd)
    {
        string[] spl;
        if (pathName[pathName.Length - 1] == '/')
        {
            spl = ("/" + pathName.Substring(0, pathName.Length - 1)).Split(FileSystemPath.DefaultDirectorySeparators);
        }
        else
        {
            spl = ("/" + pathName).Split(FileSystemPath.DefaultDirectorySeparators);
        }
        StringBuilder builder = new StringBuilder();
        // A null value counts as a folder, which is how an implied folder that has no item is
        // walked by MarkAsDeleted(string).
        bool isDirectory = (value == null || value.IsDirectory());
        for (int i = 0; i < spl.Length; ++i)
        {
            if (builder.Length > 0 && builder[builder.Length - 1] != '/')
            {
                builder.Append("/");
            }
            builder.Append(spl[i]);
            // The empty first segment produces the root key "/", so the root also counts every
            // descendant.
            string currentPathName = (builder.Length > 0 ? builder.ToString() : "/");
            if (currentPathName[currentPathName.Length - 1] != '/')
            {
                if (isDirectory || i < spl.Length - 1)
                {
                    currentPathName += "/";
                }
            }
            if (toAdd)
            {
                if (isDirectory || i < spl.Length - 1)
                {
                    PathInfo info;
                    if (!m_pathInfos.TryGetValue(currentPathName, out info))
                    {
                        info = new PathInfo();
                        info.Index = -1;
                        m_pathInfos[currentPathName] = info;
                    }
                    if (i < spl.Length - 1)
                    {
                        ++info.ChildCount;
                    }
                }
            }
            else
            {
                PathInfo info;
                if (m_pathInfos.TryGetValue(currentPathName, out info))
                {
                    --info.ChildCount;
                    // When removing, every key on the path is decremented, including the item's
                    // own key. A key is dropped only when it is implied (Index -1) and no
                    // descendants remain.
                    if (info.ChildCount <= 0 && info.Index == -1)
                    {
                        m_pathInfos.Remove(currentPathName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The removal walk runs only while the old key is still present, which is why callers update
    /// the dictionary only after this call.
    /// </summary>
    private void UpdatePathInfos(string fullNameToRemove, string fullNameToAdd, CentralDirectoryItem value)
    {
        PathInfo info;
        if (!string.IsNullOrEmpty(fullNameToRemove) && m_pathInfos.TryGetValue(fullNameToRemove, out info))
        {
            UpdatePathInfos(fullNameToRemove, value, false);
        }
        if (!string.IsNullOrEmpty(fullNameToAdd))
        {
            UpdatePathInfos(fullNameToAdd, value, true);
        }
    }

    /// <summary>
    /// Only the immediate parent's count is lowered here, unlike MarkAsDeleted, which walks every
    /// ancestor. ReindexItems then renumbers all later slots, which costs time in proportion to the
    /// list length.
    /// </summary>
    public virtual void RemoveAt(int item)
    {
        CentralDirectoryItem info = m_items[item];
        DecrementParentChildCount(info);
        m_pathInfos.Remove(info.Name);
        m_items.RemoveAt(item);
        ReindexItems();
    }

    public void Remove(CentralDirectoryItem value)
    {
        DecrementParentChildCount(value);
        m_pathInfos.Remove(value.Name);
        m_items.Remove(value);
        ReindexItems();
    }

    public int Count
    {
        get
        {
            return m_items.Count;
        }
    }
    #endregion

    #region COLLECTION'S PROPERTIES and METHODS (LOWLEVEL INTERFACE USE ONLY)
    /// <summary>
    /// The item stays in the list until AcceptChanges or FindFirstDifference runs. Only the
    /// folder counts change now, so lookups must check Operation.
    /// </summary>
    public void MarkAsDeleted(CentralDirectoryItem item)
    {
        item.Operation = ItemOperation.Delete;
        UpdatePathInfos(item.Name, item, false);
        m_hasDeletedItems = true;
    }

    /// <summary>
    /// Tries "name" first, then "name/". An item found either way is flagged. An implied folder
    /// instead has its key removed before the walk, so only its ancestors are decremented; its
    /// descendants are not flagged.
    /// </summary>
    public void MarkAsDeleted(string pathName)
    {
        pathName = pathName.Substring(1);
        if (!m_pathInfos.ContainsKey(pathName))
        {
            pathName += "/";
        }
        PathInfo info;
        if (!m_pathInfos.TryGetValue(pathName, out info))
        {
            return;
        }
        if (info.Index != -1)
        {
            CentralDirectoryItem curInfo = m_items[info.Index];
            MarkAsDeleted(curInfo);
        }
        else
        {
            m_pathInfos.Remove(pathName);
            UpdatePathInfos(pathName, null, false);
        }
    }

    public void AcceptChanges()
    {
        if (!m_hasDeletedItems)
        {
            return;
        }
        // Walking backwards keeps the indices not yet visited valid while RemoveAt shifts later
        // items down.
        for (int i = m_items.Count - 1; i >= 0; --i)
        {
            CentralDirectoryItem info = m_items[i];
            if (info.Operation == ItemOperation.Delete)
            {
                m_items.RemoveAt(i);
                PathInfo convertInfo;
                // The key is removed only if it still points at this slot, so a later item added
                // under the same name keeps its entry.
                if (m_pathInfos.TryGetValue(info.Name, out convertInfo) && convertInfo.Index == i)
                {
                    m_pathInfos.Remove(info.Name);
                }
            }
        }
        ReindexItems();
        m_hasDeletedItems = false;
    }

    /// <summary>
    /// Compares names in ordinal order over the shorter length and stops at the first mismatch,
    /// modified item or deleted item. For example, with this = [a, b, c] and other = [a, x], from
    /// is 1; with this = [a, b] and other = [a, b, c], both unchanged, from is 2.
    /// </summary>
    public void FindFirstDifference(ArchiveEntryCollection collection, out int from)
    {
        int minLength = collection.Count < this.Count ? collection.Count : this.Count;
        int firstDifferenceIndex = minLength;
        for (int i = 0; i < minLength; ++i)
        {
            if (!string.Equals(collection[i].Name, this[i].Name, StringComparison.Ordinal) || this[i].IsModified || this[i].Operation == ItemOperation.Delete)
            {
                firstDifferenceIndex = i;
                break;
            }
        }
        from = firstDifferenceIndex;
        // The flagged items are removed only after from has been computed, because their removal
        // shifts the positions the comparison used.
        for (int i = m_items.Count - 1; i >= 0; --i)
        {
            CentralDirectoryItem convertInfo = m_items[i];
            if (convertInfo.Operation == ItemOperation.Delete)
            {
                m_items.RemoveAt(i);
                DecrementParentChildCount(convertInfo);
                PathInfo info;
                if (m_pathInfos.TryGetValue(convertInfo.Name, out info) && info.Index == i)
                {
                    m_pathInfos.Remove(convertInfo.Name);
                }
            }
        }
        ReindexItems();
        m_hasDeletedItems = false;
    }


    public void Clear()
    {
        m_items.Clear();
        m_pathInfos.Clear();
    }

    /// <summary>
    /// Checks only the folder key, so "/docs" looks up "docs/". The result is true for an implied
    /// folder, or for a folder item that has not been flagged for deletion. A file path returns
    /// false.
    /// </summary>
    public bool Exists(string pathName)
    {
        pathName = pathName.Substring(1);
        PathInfo info;
        if (!m_pathInfos.TryGetValue(pathName + '/', out info))
        {
            return false;
        }
        return info.Index == -1 || m_items[info.Index].Operation != ItemOperation.Delete;
    }

    /// <summary>
    /// First rejects the folder cheaply, using its descendant count and deletion flag. Then it
    /// confirms by listing the direct children and skipping flagged items; the listing has no
    /// condition, so any direct child makes the result true.
    /// </summary>
    public bool IsDirectoryNotEmpty(string pathName)
    {
        pathName = pathName.Substring(1);
        PathInfo info;
        if (!m_pathInfos.TryGetValue(pathName + '/', out info))
        {
            return false;
        }
        if (info.ChildCount <= 0 || (info.Index != -1 && m_items[info.Index].Operation == ItemOperation.Delete))
        {
            return false;
        }
        // A fresh Zip acts only as the FileSystem for separators and item creation during the
        // listing.
        Zip tempZip = new Zip();
        bool isFolderExistResult, isDirectoryResult;
        ArchiveItemCollection searchResultInfo = ListDirectory(tempZip, "/" + pathName, pathName, null, null, 0, out isFolderExistResult, out isDirectoryResult);
        return searchResultInfo.Count > 0;
    }


    /// <summary>
    /// Lists the direct children of fullName by scanning every unflagged item. Deeper items produce
    /// one synthesized directory entry per first segment, and repeated segment names are
    /// suppressed. UnfilteredCount holds the number of distinct names before the condition is
    /// applied.
    /// </summary>
    public ArchiveItemCollection ListDirectory(FileSystem fileSystem, string fullName, string pathName, 
        string basePathName, SearchCondition condition, ListDirFlags flags, 
        out bool isFolderExistResult, out bool isDirectoryResult)
    {
        bool recursive = ((flags & ListDirFlags.Recursive) != 0);
        bool foldersFirst = false; // this file system's ListDirFlags has no folders-first flag
        int i = 0;
        ArchiveItemCollection value = new ArchiveItemCollection();
        Hashtable hash = new Hashtable();
        int unfilterdCount = 0;

        // For "/docs" the prefix is "/docs/". The root "/" is already a prefix as it is, so every
        // item falls under it.
        string lengthString = fullName.Length > 1 ? fullName + '/' : fullName;

        isFolderExistResult = false;
        isDirectoryResult = false;

        int foldersCount = 0;

        if (basePathName == null)
        {
            basePathName = fullName;
        }

        while (i < m_items.Count)
        {
            CentralDirectoryItem info = m_items[i];
            if (info.Operation != ItemOperation.Delete)
            {
                // Every name is given a leading '/' and made to end in a separator, so
                // "docs/a.txt" becomes "/docs/a.txt/". This makes the separator search below end
                // each segment the same way for files and folders.
                string infoFullName = info.Name.LastIndexOfAny(fileSystem.DirectorySeparators) == info.Name.Length - 1 ? "/" + info.Name : "/" + info.Name + "/";
                if (infoFullName.StartsWith(lengthString))
                {
                    if (infoFullName.Length > lengthString.Length)
                    { // This item directly or indirectly in fullName
                        int pos = infoFullName.IndexOfAny(fileSystem.DirectorySeparators, lengthString.Length);
                        // For "/docs/sub/x.txt/" under "/docs/", pos is 9 and curName is "sub".
                        // Because pos is not the last character, a directory for "/docs/sub/" is
                        // created instead of the item.
                        string curName = infoFullName.Substring(lengthString.Length, pos - lengthString.Length);
                        if (!hash.ContainsKey(curName) && curName.Length > 0)
                        { // Don't include duplicate items in a folder and
                            // don't add an item named with an empty string.
                            hash.Add(curName, 1);
                            // Add item if it passes attributes, filter...
                            ArchiveItem myInfo;
                            if (pos == infoFullName.Length - 1) {
                                // Regular file.
                                myInfo = info.AsArchiveItem(fileSystem, pathName);
                            }
                            else {
                                // Directory item.
                                myInfo = (ArchiveItem)fileSystem.CreateFileInfo(lengthString + curName, false);
                            }
                            // In recursive mode directories pass regardless of the condition, so
                            // callers can descend into folders whose own names do not match.
                            if ((recursive && myInfo.IsDirectory) ||
                                    ((condition == null) || (condition.Matches(myInfo, basePathName, MatchOptions.CheckFileType) == MatchResult.Yes)))
                            {
                                if(foldersFirst)
                                {
                                    if(myInfo.IsDirectory)
                                    {
                                        value.Insert(0, myInfo);
                                        ++foldersCount;
                                    }
                                    else
                                    {
                                        value.Insert(foldersCount, myInfo);
                                    }
                                }
                                else
                                {
                                    value.Add(myInfo);
                                }
                            }
                            ++unfilterdCount;
                        }
                    }
                    else if (infoFullName.Length == lengthString.Length)
                    {
                        // This branch is reached when the item is fullName itself;
                        // isDirectoryResult becomes true when that item is not a directory.
                        isDirectoryResult = !info.IsDirectory();
                    }
                    isFolderExistResult = true;
                }
            }
            ++i;
        }

        value.UnfilteredCount = unfilterdCount;

        return value;
    }
    #endregion

    /// <summary>
    /// Because this is a class, a PathInfo obtained through TryGetValue is the stored object. That
    /// is why ++ and -- on ChildCount take effect without writing the entry back.
    /// </summary>
    private sealed class PathInfo
    {
        public int ChildCount;
        public int Index;
    }
} // end of internal class ArchiveEntryCollection
