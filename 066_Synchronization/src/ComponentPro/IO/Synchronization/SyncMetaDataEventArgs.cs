/*
 * Metadata event data used for both loading and saving. Each property reads and writes the
 * session, so values a handler sets (metadata file or item, XML reader or writer, last sync date,
 * session name) are what later reads of the session return.
 */
using System;
using System.Xml;
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
	public class SyncMetaDataEventArgs : SyncEventArgs
	{
		internal SyncMetaDataEventArgs(SyncEventsSession session)
			: base(session)
		{
		}


		public bool AllowMetaDataFileDataAccess {
			get { return Session.ComponentAccessesMetaDataFileData; }
			set { Session.ComponentAccessesMetaDataFileData = value; }
		}

		public DateTime LastSynchronizationDate {
			get { return Session.LastSynchronizationDate; }
			set { Session.LastSynchronizationDate = value; }
		}

		public FileInfoBase MetaDataFile {
			get { return Session.MetaDataFile; }
			set { Session.MetaDataFile = value; }
		}

		public FileInfoBase MetaDataItem {
			get { return Session.MetaDataItem; }
			set { Session.MetaDataItem = value; }
		}

		public XmlReader MetaDataXmlReader {
			get { return Session.MetaDataReader; }
			set { Session.MetaDataReader = value; }
		}

		public XmlWriter MetaDataXmlWriter {
			get { return Session.MetaDataWriter; }
			set { Session.MetaDataWriter = value; }
		}

		public string SynchronizationSessionName {
			get { return Session.Name; }
			set { Session.Name = value; }
		}

		/// <summary>
		/// Private, so reachable only inside this class; it passes the session's checksum object
		/// through untyped.
		/// </summary>
		private object LastSynchronizationChecksums {
			get { return Session.LastSynchronizationChecksums; }
			set { Session.LastSynchronizationChecksums = value; }
		}
	}
}
