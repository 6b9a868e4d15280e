/*
 * Represents one storage node of an OLE compound file, built around a directory entry. The private
 * constructor walks the entry's child tree and wraps each child as either a nested storage or a
 * stream. Each child goes into a sorted map keyed by name, and its name also goes into a storage
 * or stream name list. The create, open and delete methods keep the map and lists in step. Flush
 * rewrites the child links into a single chain in map order, and the copy methods rebuild another
 * storage's contents under this one.
 */
using ComponentPro.IO;
using ComponentPro.IO.Cfb;
using ComponentPro.Word;

internal class CompoundFileStorage : IPartStorage, System.IDisposable, c_FVA
{
  private OleCompoundFile parentFile;
  
  private DirectoryEntry entry;
  
  /// <summary>
  /// Holds every child storage and stream keyed by name, ordered by CompoundFileNameComparer. That
  /// order is the one Flush uses when it chains the children.
  /// </summary>
  private ComponentPro.CompoundFile.DocIO.Net.SortedList<string, c_FVA> items = new ComponentPro.CompoundFile.DocIO.Net.SortedList<string, c_FVA>((System.Collections.Generic.IComparer<string>) new CompoundFileNameComparer());
  
  private System.Collections.Generic.List<string> storageNames = new System.Collections.Generic.List<string>();
  
  private System.Collections.Generic.List<string> streamNames = new System.Collections.Generic.List<string>();
  
  public CompoundFileStorage(OleCompoundFile parent, string name, int index)
  {
    if (parent == null)
      throw new System.ArgumentNullException("parent");
    
    parentFile = parent;
    // A storage built this way loads no children, because no child entry is given.
    entry = new DirectoryEntry(name, DirectoryEntry.EntryType.B, index);
  }
  
  public CompoundFileStorage(OleCompoundFile parentFile, DirectoryEntry entry)
    : this(parentFile, entry, null)
  {
  }
  
  private CompoundFileStorage(OleCompoundFile parentFile, DirectoryEntry entry, bool[] visited)
  {
    if (parentFile == null)
      throw new System.ArgumentNullException("parentFile");
    
    if (entry == null)
      throw new System.ArgumentNullException("entry");
    
    // Only entries of type B or F are accepted as storages; other types throw.
    if (entry.c_RJA != DirectoryEntry.EntryType.B && entry.c_RJA != DirectoryEntry.EntryType.F)
      throw new System.ArgumentOutOfRangeException("entry");
    
    this.entry = entry;
    this.parentFile = parentFile;
    
    // The visited array is null for a top-level storage. Nested storages get their parent's array,
    // so the whole walk shares one set of marks.
    LoadChildren(entry.c_S7V, visited);
  }
  
  /// <summary>
  /// Walks the sibling tree in order without recursion, using pending as an explicit stack. It
  /// descends through c_Q7V, takes the top entry, then continues from that entry's c_R7V. For
  /// example, if child 3 has c_Q7V 1 and entry 1 has c_Q7V -1, then pending becomes [3,1], and 1 is
  /// handled before 3.
  /// </summary>
  private void LoadChildren(int index, bool[] visited)
  {
    if (index < 0)
      return;
    
    System.Collections.Generic.List<DirectoryEntry> entries = parentFile.CompoundFileDirectory.c_O7V;
    
    if (visited == null)
      visited = new bool[entries.Count];
    
    System.Collections.Generic.List<int> pending = new System.Collections.Generic.List<int>();
    int current = index;
    
    while (current >= 0 || pending.Count > 0)
    {
      while (current >= 0)
      {
        if (current >= entries.Count || current >= visited.Length)
          throw new System.ArgumentOutOfRangeException("index");
        
        // An entry already marked stops the descent, so a link cycle in the directory cannot loop
        // forever.
        if (visited[current])
          break;
        
        visited[current] = true;
        pending.Add(current);
        current = entries[current].c_Q7V;
      }
      
      if (pending.Count == 0)
        break;
      
      DirectoryEntry childEntry = entries[pending[pending.Count - 1]];
      pending.RemoveAt(pending.Count - 1);
      
      string childName = childEntry.c_OZ;
      
      c_KVA stream;
      switch (childEntry.c_RJA)
      {
        case DirectoryEntry.EntryType.B:
          
          // Nested storages load their own children right away, with the same visited array.
          items.Add(childName, (c_FVA) new CompoundFileStorage(parentFile, childEntry, visited));
          storageNames.Add(childName);
          break;
        
        case DirectoryEntry.EntryType.C:
          
          // A second stream with a name already seen is skipped instead of added.
          if (!streamNames.Contains(childName))
          {
            stream = new c_KVA(parentFile, childEntry);
            
            items.Add(childName, (c_FVA) stream);
            streamNames.Add(childName);
          }
          break;
        
        default:
          
          // Any child type other than B or C makes loading fail.
          throw new System.NotSupportedException();
      }
      
      current = childEntry.c_R7V;
    }
  }
  
  public CompoundFileStream c_NZQ(string streamName)
  {
    
    // c_BVV and c_GVV both check the same map, so any existing child name, stream or storage, is
    // rejected.
    if (c_BVV(streamName) || c_GVV(streamName))
      throw new System.ArgumentOutOfRangeException("streamName", "Object with such name already exists");
    
    
    DirectoryEntry newEntry = parentFile.AddEntry(streamName, DirectoryEntry.EntryType.C);
    // The directory's c_H7V flag decides whether the stream is built as c_JVA or as c_KVA.
    c_KVA stream = parentFile.c_H7V ? new c_JVA(parentFile, newEntry) : new c_KVA(parentFile, newEntry);
    streamNames.Add(streamName);
    items.Add(streamName, (c_FVA) stream);
    
    stream.c_FBG();
    
    return new c_MVA(stream);
  }
  
  public CompoundFileStream c_ZUV(string streamName)
  {
    // If the name belongs to a storage, the cast gives null, and the returned wrapper holds null.
    c_KVA stream = items[streamName] as c_KVA;
    if (stream != null)
      stream.c_FBG();
    
    return new c_MVA(stream);
  }
  
  public void c_AVV(string streamName)
  {
    c_KVA stream = items[streamName] as c_KVA;
    if (stream != null)
    {
      // Removes the entry from the parent file's directory before the stream is disposed and
      // dropped from both collections. A name that is not a stream does nothing.
      parentFile.RemoveStreamEntry(stream.c_ZX);
      
      stream.Dispose();
      
      items.Remove(streamName);
      streamNames.Remove(streamName);
    }
  }
  
  public bool c_BVV(string streamName)
  {
    return items.ContainsKey(streamName);
  }
  
  public IPartStorage c_CVV(string storageName)
  {
    if (c_BVV(storageName) || c_GVV(storageName))
      throw new System.ArgumentOutOfRangeException("streamName", "Object with such name already exists");
    
    DirectoryEntry newEntry = parentFile.AddEntry(storageName, DirectoryEntry.EntryType.B);
    // Gives the new storage's c_U7V and c_V7V the same current local time.
    newEntry.c_U7V = newEntry.c_V7V = System.DateTime.Now;
    CompoundFileStorage storage = new CompoundFileStorage(parentFile, newEntry);
    
    storageNames.Add(storageName);
    items.Add(storageName, (c_FVA) storage);
    
    storage.Open();
    
    return new c_HVA(storage);
  }
  
  public IPartStorage c_EVV(string storageName)
  {
    CompoundFileStorage storage = items[storageName] as CompoundFileStorage;
    if (storage != null)
      storage.Open();
    
    return new c_HVA(storage);
  }
  
  private void Open()
  {
  }
  
  public void c_FVV(string storageName)
  {
    // Unlike stream deletion, this only disposes the child and drops it here; it makes no call on
    // the parent file.
    CompoundFileStorage storage = items[storageName] as CompoundFileStorage;
    if (storage != null)
    {
      storage.Dispose();
      
      items.Remove(storageName);
      storageNames.Remove(storageName);
    }
  }
  
  public void Dispose()
  {
    // The null check makes a second Dispose do nothing. After Dispose, items is null, so methods
    // that use the map will throw.
    if (parentFile != null)
    {
      parentFile = null;
      items = null;
      
      entry = null;
      
      System.GC.SuppressFinalize(this);
    }
  }
  
  public bool c_GVV(string storageName)
  {
    return items.ContainsKey(storageName);
  }
  
  /// <summary>
  /// Children are flushed first, which recurses into nested storages. Then they are linked through
  /// c_R7V in map order, with every c_Q7V cleared. For example, children with indices 5, 2 and 7 in
  /// name order give entry.c_S7V=5, 5→2, 2→7 and 7→-1.
  /// </summary>
  public void Flush()
  {
    entry.c_Q7V = -1;
    entry.c_S7V = -1;
    
    foreach (c_FVA item in items.Values)
      item.Flush();
    
    {
      c_FVA previous = null;
      
      foreach (c_FVA current in items.Values)
      {
        if (previous != null)
        {
          previous.c_ZX.c_R7V = current.c_ZX.c_P7V;
          
          previous.c_ZX.c_Q7V = -1;
        }
        else
          entry.c_S7V = current.c_ZX.c_P7V;
        
        previous = current;
      }
      
      if (previous != null)
      {
        previous.c_ZX.c_R7V = -1;
        previous.c_ZX.c_Q7V = -1;
      }
    }
  }
  
  public string[] c_MVV
  {
    get
    {
      return streamNames.ToArray();
    }
  }
  
  public string[] c_LVV
  {
    get
    {
      return storageNames.ToArray();
    }
  }
  
  public string c_OZ
  {
    get
    {
      return entry.c_OZ;
    }
  }
  
  public DirectoryEntry c_ZX
  {
    get
    {
      return entry;
    }
  }
  
  public void c_HVV(IPartStorage storageToCopy)
  {
    // Creating the target storage throws if a child of this name already exists. Streams are
    // copied first, then nested storages, each by a recursive call on the target.
    IPartStorage target = c_CVV(storageToCopy.c_OZ);
    
    string[] streams = storageToCopy.c_MVV;
    for (int i = 0, count = streams.Length; i < count; i++)
    {
      using (CompoundFileStream stream = storageToCopy.c_ZUV(streams[i]))
        target.c_HVV(stream);
    }
    
    {
      string[] storages = storageToCopy.c_LVV;
      for (int i = 0, count = storages.Length; i < count; i++)
      {
        using (IPartStorage storage = storageToCopy.c_EVV(storages[i]))
          target.c_HVV(storage);
      }
    }
  }
  
  public void c_HVV(CompoundFileStream streamToCopy)
  {
    if (streamToCopy == null)
      throw new System.ArgumentNullException("streamToCopy");
    
    CompoundFileStream target = c_NZQ(streamToCopy.c_OZ);
    
    // Copies from the start of the source in 32768-byte chunks, then puts the source position back
    // where it was.
    byte[] buffer = new byte[32768];
    long position = streamToCopy.Position;
    streamToCopy.Position = 0L;
    
    int read;
    while ((read = streamToCopy.Read(buffer, 0, 32768)) > 0)
      target.Write(buffer, 0, read);
    
    streamToCopy.Position = position;
  }
}
