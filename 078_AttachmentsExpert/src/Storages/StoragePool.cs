/*
 * Pools IStorage objects. GetObject reuses the first slot marked free, or creates a new one
 * through the factory, then records that slot's index in ConIndex; FreeCon marks the slot free
 * again, and Disconnect closes and forgets every object. The two lists run in parallel, index for
 * index, under one lock on connections.
 */
using System;
using System.Collections.Generic;

namespace Attachments.Expert.Storages
{
	/// <summary>
	/// The connections of one organization and profile; a connection is handed out by GetObject and back by FreeCon
	/// </summary>
	public class StoragePool
	{
		readonly Func<IStorage> factory;
		readonly List<IStorage> connections = new List<IStorage>();
		readonly List<bool> inUse = new List<bool>();

		public StoragePool(Func<IStorage> factory)
		{
			this.factory = factory;
		}

		public IStorage GetObject()
		{
			lock (connections)
			{
				int index = inUse.IndexOf(false);
				if (index < 0)
				{
					connections.Add(factory());
					inUse.Add(false);
					index = connections.Count - 1;
				}
				inUse[index] = true;
				connections[index].ConIndex = index;
				return connections[index];
			}
		}

		public void FreeCon(int conIndex)
		{
			lock (connections)
			{
				// Indexes outside the lists are ignored, so a free never throws.
				if (conIndex >= 0 && conIndex < inUse.Count)
					inUse[conIndex] = false;
			}
		}

		public void Disconnect()
		{
			lock (connections)
			{
				foreach (IStorage storage in connections)
					storage.Disconnect();
				connections.Clear();
				inUse.Clear();
			}
		}
	}
}
