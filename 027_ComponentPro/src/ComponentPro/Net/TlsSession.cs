/*
 * Keeps TLS session data in a process-wide Hashtable keyed by string so sessions can be reused.
 * Reserve puts in a placeholder whose Id is null, and Set later replaces it. Get returns an entry
 * and counts the use, and Cleanup drops old or idle entries. Contains, Set, Reserve and Cleanup
 * take the SyncRoot lock, while Get reads without it, and elapsed times come from
 * Environment.TickCount differences.
 */
using System;
using System.Collections;
using System.Threading;

namespace ComponentPro.Net
{
	internal class TlsSession
	{
		internal void Touch()
		{
			// The count is capped at int.MaxValue so repeated use cannot overflow into a negative
			// value.
			if (this._useCount < 2147483647)
			{
				this._useCount++;
			}
			this._lastAccess = Environment.TickCount;
		}

		internal static bool Contains(string key)
		{
			bool flag = false;
			bool result;
			try
			{
				Monitor.Enter(TlsSession.SyncRoot, ref flag);
				result = TlsSession.s_cache.ContainsKey(key);
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(TlsSession.SyncRoot);
				}
			}
			return result;
		}

		internal static void Set(string key, TlsSession session)
		{
			bool flag = false;
			try
			{
				Monitor.Enter(TlsSession.SyncRoot, ref flag);
				// The indexer yields null for a missing key, so a new key or a placeholder with a
				// null Id is replaced. Only an entry with a real Id blocks the write.
				TlsSession existing = TlsSession.s_cache[key] as TlsSession;
				if (existing != null && existing.Id != null)
				{
					throw new ArgumentException("This session was already added into session cache.");
				}
				TlsSession.s_cache[key] = session;
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(TlsSession.SyncRoot);
				}
			}
		}

		internal static void Reserve(string key)
		{
			bool flag = false;
			try
			{
				Monitor.Enter(TlsSession.SyncRoot, ref flag);
				// Hashtable.Add throws ArgumentException if the key is already present, whether it
				// was reserved or set.
				TlsSession.s_cache.Add(key, new TlsSession(null, null, null, null, null, 0));
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(TlsSession.SyncRoot);
				}
			}
		}

		internal static TlsSession Get(string key)
		{
			TlsSession session = TlsSession.s_cache[key] as TlsSession;
			if (session != null)
			{
				// A found session is touched, so its first Get moves UseCount from 0 to 1.
				session.Touch();
			}
			return session;
		}

		internal static string ToKey(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return null;
			}
			// Trailing padding is dropped: the bytes 01 02 03 04 encode as AQIDBA== and give the
			// key AQIDBA.
			return Convert.ToBase64String(data, 0, data.Length).TrimEnd(new char[]
			{
				'='
			});
		}

		internal static void Cleanup()
		{
			bool flag = false;
			try
			{
				Monitor.Enter(TlsSession.SyncRoot, ref flag);
				int tickCount = Environment.TickCount;
				// Int subtraction still gives the right elapsed time across a TickCount
				// wraparound, as long as the gap stays under about 24.8 days.
				int num = tickCount - TlsSession.s_lastCleanup;
				if (num >= 60000)
				{
					// The timer restarts even when fewer than 100 entries cause the sweep to be
					// skipped, so the next check is at least 60 seconds away.
					TlsSession.s_lastCleanup = tickCount;
					if (TlsSession.s_cache.Count >= 100)
					{
						ArrayList arrayList = new ArrayList();
						foreach (DictionaryEntry entry in TlsSession.s_cache)
						{
							TlsSession session = (TlsSession)entry.Value;
							int num2 = tickCount - session.LastAccess;
							// Never-used entries, which include reservations, are dropped after 5
							// minutes idle. Used entries are dropped after 30 minutes idle, or
							// once 24 hours have passed since creation.
							if (session.UseCount == 0)
							{
								if (num2 > 300000)
								{
									arrayList.Add(entry.Key);
								}
							}
							else if (num2 > 1800000)
							{
								arrayList.Add(entry.Key);
							}
							else
							{
								int num3 = tickCount - session.Created;
								if (num3 > 86400000)
								{
									arrayList.Add(entry.Key);
								}
							}
						}
						// Keys are removed only after the enumeration ends, because changing a
						// Hashtable while enumerating it throws.
						string[] array = (string[])arrayList.ToArray(typeof(string));
						for (int i = 0; i < array.Length; i++)
						{
							TlsSession.s_cache.Remove(array[i]);
						}
					}
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(TlsSession.SyncRoot);
				}
			}
		}

		internal string Id
		{
			get
			{
				return this._id;
			}
		}

		internal int LastAccess
		{
			get
			{
				return this._lastAccess;
			}
		}

		internal int Created
		{
			get
			{
				return this._created;
			}
		}

		internal static object SyncRoot
		{
			get
			{
				return TlsSession.s_cache.SyncRoot;
			}
		}

		internal byte[] SessionId
		{
			get
			{
				return this._sessionId;
			}
		}

		internal byte[] MasterSecret
		{
			get
			{
				return this._masterSecret;
			}
		}

		internal c_EC RemoteCertificate
		{
			get
			{
				return this._remoteCertificate;
			}
		}

		internal c_EC LocalCertificate
		{
			get
			{
				return this._localCertificate;
			}
		}

		internal int CipherSuite
		{
			get
			{
				return this._cipherSuite;
			}
		}

		internal int UseCount
		{
			get
			{
				return this._useCount;
			}
		}

		internal TlsSession(string id, byte[] sessionId, byte[] masterSecret, c_EC localCertificate, c_EC remoteCertificate, int cipherSuite)
		{
			this._id = id;
			this._lastAccess = (this._created = Environment.TickCount);
			this._sessionId = sessionId;
			this._masterSecret = masterSecret;
			this._localCertificate = localCertificate;
			this._remoteCertificate = remoteCertificate;
			this._cipherSuite = cipherSuite;
			this._useCount = 0;
		}

		private string _id;

		private int _lastAccess;

		private int _created;

		private byte[] _sessionId;

		private byte[] _masterSecret;

		private c_EC _remoteCertificate;

		private c_EC _localCertificate;

		private int _cipherSuite;

		private int _useCount;

		private static Hashtable s_cache = new Hashtable();

		private static int s_lastCleanup = Environment.TickCount;
	}
}
