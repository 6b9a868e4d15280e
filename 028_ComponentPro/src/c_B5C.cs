/// <summary>
/// Holds one cached session record (key, session id, secret, two c_DJM certificate sets, a cipher
/// value, use count and tick timestamps) and keeps a single process-wide Hashtable of such records
/// keyed by string. Adding, reserving and existence checks lock the table's SyncRoot. Lookup
/// through c_SEA counts a use on a hit. c_VSM prunes entries by idle time and age, but only after
/// the cache has existed for a minute and holds at least 100 entries. All times are
/// Environment.TickCount milliseconds, so ages are computed by subtraction.
/// </summary>
internal class c_B5C {
    /// <summary>
    /// One table for every instance; values are c_B5C records, including null-key placeholders
    /// added by c_ATM.
    /// </summary>
    private static System.Collections.Hashtable sessions = new System.Collections.Hashtable();

    /// <summary>
    /// Captured when the type initializes; c_VSM measures the cache's age from this tick.
    /// </summary>
    private static int cacheStartTime = System.Environment.TickCount;

    /// <summary>
    /// Becomes true once the cache is a minute old or the tick counter has wrapped, and is never
    /// reset, so pruning stays enabled from then on.
    /// </summary>
    private static bool cacheWarm;

    private string key;

    private int lastAccessTime;

    private int creationTime;

    private byte[] sessionId;

    private byte[] secret;

    private c_DJM localCertificates;

    private c_DJM remoteCertificates;

    private int cipher;

    /// <summary>
    /// Zero means the record was never used after creation, which gives it the shorter five-minute
    /// idle expiry in c_VSM.
    /// </summary>
    private int useCount;

    internal string c_PXG => key;

    internal int c_UVM => lastAccessTime;

    internal int c_WVM => creationTime;

    /// <summary>
    /// Records a use: the counter stops at int.MaxValue instead of overflowing, and the last-access
    /// tick is refreshed on every call.
    /// </summary>
    internal void c_KVM()
    {
        if (useCount < int.MaxValue)
        {
            useCount++;
        }
        lastAccessTime = System.Environment.TickCount;
    }

    /// <summary>
    /// Internal, so other code can lock the same object around several cache calls.
    /// </summary>
    internal static object c_W4E => sessions.SyncRoot;

    internal static bool c_Q9H(string key)
    {
        lock (c_W4E)
        {
            return sessions.ContainsKey(key);
        }
    }

    /// <summary>
    /// An existing entry with a non-null key causes an ArgumentException, while a null-key
    /// placeholder from c_ATM is overwritten, so a reserved key can be filled exactly once.
    /// </summary>
    internal static void c_XV(string key, c_B5C session)
    {
        lock (c_W4E)
        {
            c_B5C existing = sessions[key] as c_B5C;
            if (existing != null && existing.c_PXG != null)
            {
                throw new System.ArgumentException("This session was already added into session cache.");
            }

            sessions[key] = session;
        }
    }

    /// <summary>
    /// Reserves the key with an empty placeholder whose key and data are null; Hashtable.Add throws
    /// if the key is already present.
    /// </summary>
    internal static void c_ATM(string key)
    {
        lock (c_W4E)
        {
            sessions.Add(key, new c_B5C(null, null, null, null, null, 0));
        }
    }

    /// <summary>
    /// Reads without taking the SyncRoot lock; a missing key gives null, and a hit counts as a use
    /// and refreshes the access time.
    /// </summary>
    internal static c_B5C c_SEA(string key)
    {
        c_B5C session = sessions[key] as c_B5C;
        if (session != null)
        {
            session.c_KVM();
        }

        return session;
    }

    /// <summary>
    /// Turns bytes into a key string: Base64 with trailing '=' padding stripped, e.g. {1,2,3,4}
    /// encodes as "AQIDBA==" and becomes "AQIDBA"; null or empty input gives null.
    /// </summary>
    internal static string c_WSM(byte[] data)
    {
        if (data == null || data.Length == 0)
        {
            return null;
        }

        return System.Convert.ToBase64String(data, 0, data.Length).TrimEnd('=');
    }

    internal static void c_VSM()
    {
        lock (c_W4E)
        {
            int tickCount = System.Environment.TickCount;
            // A negative difference means TickCount wrapped around, which also counts as warm.
            int num = tickCount - cacheStartTime;
            if (num >= 60000 || num < 0)
            {
                cacheWarm = true;
            }
            if (cacheWarm && sessions.Count >= 100)
            {
                // Keys are collected first and removed after enumeration, because removing entries
                // from a Hashtable while enumerating it invalidates the enumerator.
                System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                System.Collections.IEnumerator enumerator = sessions.Values.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    c_B5C session = (c_B5C)enumerator.Current;
                    int num2 = tickCount - session.c_UVM;
                    // Never-used records expire after 5 minutes idle; used ones expire after 30
                    // minutes idle or 24 hours since creation. For example, a used record idle for
                    // 10 minutes but created 25 hours ago is removed.
                    if (session.c_VVM == 0)
                    {
                        if (num2 > 300000)
                        {
                            arrayList.Add(session.c_PXG);
                        }
                    }
                    else if (num2 > 1800000)
                    {
                        arrayList.Add(session.c_PXG);
                    }
                    else
                    {
                        int num3 = tickCount - session.c_WVM;
                        if (num3 > 86400000)
                        {
                            arrayList.Add(session.c_PXG);
                        }
                    }
                }

                string[] array = (string[])arrayList.ToArray(typeof(string));
                for (int i = 0; i < array.Length; i++)
                {
                    // Placeholders have a null key, so they are skipped here and never pruned by
                    // this method.
                    if (array[i] != null)
                    {
                        sessions.Remove(array[i]);
                    }
                }
            }
        }
    }

    internal byte[] c_HUM => sessionId;

    internal byte[] c_CPM => secret;

    internal c_DJM c_MUC => localCertificates;

    internal c_DJM c_KUM => remoteCertificates;

    internal int c_JUM => cipher;

    internal int c_VVM => useCount;

    /// <summary>
    /// Creation and last access start at the same tick, so a new record counts as idle from the
    /// moment it is constructed.
    /// </summary>
    internal c_B5C(string key, byte[] sessionId, byte[] secret, c_DJM remoteCertificates, c_DJM localCertificates, int cipher)
    {
        this.key = key;
        lastAccessTime = (creationTime = System.Environment.TickCount);
        this.sessionId = sessionId;
        this.secret = secret;
        this.remoteCertificates = remoteCertificates;
        this.localCertificates = localCertificates;
        this.cipher = cipher;
        useCount = 0;
    }
}
