/*
 * Keeps an ordered list of Folder objects together with a Hashtable keyed by folder name, which
 * rejects or skips duplicate names. Folders with a null name go into the list only. Add and
 * RemoveAt lock the list object, which is also exposed as SyncRoot, and they update both
 * containers together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace ComponentPro.Net.Mail
{
	public sealed class FolderCollection : IEnumerable<Folder>, IEnumerable
	{
		private readonly Hashtable folderMap;
		private readonly ArrayList folders;
		public FolderCollection() : this(new ArrayList(), new Hashtable())
		{
		}
		private FolderCollection(ArrayList folders, Hashtable folderMap)
		{
			this.folderMap = folderMap;
			this.folders = folders;
		}
		public FolderCollection Clone()
		{
			// Both containers are copied with their built-in shallow Clone, so the copy shares the
			// same Folder objects.
			return new FolderCollection((ArrayList)this.folders.Clone(), (Hashtable)this.folderMap.Clone());
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			// The ArrayList enumerator throws if the list changes while it is being enumerated.
			return this.folders.GetEnumerator();
		}
		public IEnumerator<Folder> GetEnumerator()
		{
			return global::c_VU.c_RBA<Folder>(((IEnumerable)this).GetEnumerator());
		}
		public object SyncRoot
		{
			get
			{
				return this.folders;
			}
		}
		/// <summary>
		/// Throws on null or on a name already present, before anything changes. The Hashtable's
		/// default comparer is case-sensitive, so "Inbox" and "INBOX" can both be added.
		/// </summary>
		public void Add(Folder item)
		{
			bool flag = false;
			ArrayList obj = null;
			try
			{
				Monitor.Enter(obj = this.folders, ref flag);
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}
				if (item.Name != null)
				{
					if (this.folderMap.Contains(item.Name))
					{
						throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "FolderCollection already contains folder '{0}'.", new object[]
						{
							item.Name
						}), "item");
					}
					this.folderMap.Add(item.Name, item);
				}
				this.folders.Add(item);
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}
		/// <summary>
		/// Unlike Add, this takes no lock, throws nothing on a duplicate name and returns without
		/// adding the folder.
		/// </summary>
		internal void AddIfAbsent(Folder folder)
		{
			if (folder.Name != null)
			{
				if (this.folderMap.Contains(folder.Name))
				{
					return;
				}
				this.folderMap.Add(folder.Name, folder);
			}
			this.folders.Add(folder);
		}
		public void RemoveAt(int index)
		{
			bool flag = false;
			ArrayList obj = null;
			try
			{
				Monitor.Enter(obj = this.folders, ref flag);
				// Checks the index before removal; the exception comes from c_W1.c_ELG.
				if (index < 0 || index >= this.folders.Count)
				{
					throw global::c_W1.c_ELG("index", index, "Index is out of the bounds of an array.");
				}
				Folder folder = (Folder)this.folders[index];
				this.folders.RemoveAt(index);
				if (folder.Name != null)
				{
					this.folderMap.Remove(folder.Name);
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(obj);
				}
			}
		}
		public int Count
		{
			get
			{
				return this.folders.Count;
			}
		}
		public Folder this[int index]
		{
			get
			{
				// An index out of range causes ArrayList to throw ArgumentOutOfRangeException.
				return (Folder)this.folders[index];
			}
		}
	}
}
