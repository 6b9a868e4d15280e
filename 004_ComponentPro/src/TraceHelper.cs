/// <summary>
/// Sends trace output to its own list of System.Diagnostics listeners, following the Trace class
/// pattern with shared indent level, indent size, auto-flush and global-lock settings. Defaults are
/// applied lazily by EnsureInitialized, which most members call before touching state, and SyncRoot
/// guards the listener list and indent changes. Every Write and WriteLine variant loops over
/// Listeners, writing to each one and flushing it straight after when AutoFlush is on, and holds
/// SyncRoot for the whole loop only while UseGlobalLock is true.
/// </summary>
internal static class TraceHelper {
    /// <summary>
    /// Created on first read of EventCache and then shared by every caller.
    /// </summary>
    private static ComponentPro.Diagnostics.TraceEventCache eventCache;
    /// <summary>
    /// Kept between 0 and int.MaxValue by Indent, Unindent and the IndentLevel setter.
    /// </summary>
    private static int indentLevel;
    private static int indentSize;
    private static System.Collections.Generic.List<System.Diagnostics.TraceListener> listeners;
    /// <summary>
    /// Set once by EnsureInitialized; later calls then leave the settings alone.
    /// </summary>
    private static bool initialized;
    private static bool useGlobalLock;
    public static void Close() {
        // Tests the field, not the Listeners property, so closing never creates an empty list;
        // listeners are closed but stay in the list.
        if (listeners != null) {
            lock (SyncRoot) {
                for (int i = 0; i < listeners.Count; i++) {
                    // Close always runs under SyncRoot, whatever UseGlobalLock says.
                    listeners[i].Close();
                }
            }
        }
    }
    public static void Flush() {
        if (listeners != null) {
            // Same locking choice as the Write methods: one lock around the whole loop, or none.
            if (UseGlobalLock) {
                lock (SyncRoot) {
                    for (int i = 0; i < Listeners.Count; i++) {
                        Listeners[i].Flush();
                    }
                }
            } else {
                for (int i = 0; i < Listeners.Count; i++) {
                    System.Diagnostics.TraceListener listener = Listeners[i];
                    listener.Flush();
                }
            }
        }
    }
    public static void Indent() {
        lock (SyncRoot) {
            EnsureInitialized();
            // Capped so repeated calls cannot overflow; each listener then receives the shared
            // level, so all of them indent alike.
            if (indentLevel < int.MaxValue) {
                indentLevel++;
            }
            for (int i = 0; i < Listeners.Count; i++) {
                Listeners[i].IndentLevel = indentLevel;
            }
        }
    }
    private static void EnsureInitialized() {
        // Applies indent size 4, auto-flush on and global lock on once; setters call this before
        // assigning, so a value set before any other use is not later replaced by these defaults.
        if (!initialized) {
            SetIndentSize(4);
            autoFlush = true;
            useGlobalLock = true;
            initialized = true;
        }
    }
    private static void SetIndentSize(int value) {
        lock (SyncRoot) {
            // Negative sizes become 0; the new size is pushed to listeners only if the list
            // already exists.
            if (value < 0) {
                value = 0;
            }
            indentSize = value;
            if (listeners != null) {
                for (int i = 0; i < Listeners.Count; i++) {
                    Listeners[i].IndentSize = indentSize;
                }
            }
        }
    }
    public static void Unindent() {
        lock (SyncRoot) {
            EnsureInitialized();
            // Floors at 0, so extra Unindent calls past the first level have no effect.
            if (indentLevel > 0) {
                indentLevel--;
            }
            for (int i = 0; i < Listeners.Count; i++) {
                Listeners[i].IndentLevel = indentLevel;
            }
        }
    }
    public static void Write(object value) {
        // With the global lock, every listener's write and flush happen under SyncRoot; without it
        // the loop runs unlocked, and listeners are called in list order either way.
        if (UseGlobalLock) {
            lock (SyncRoot) {
                for (int i = 0; i < Listeners.Count; i++) {
                    System.Diagnostics.TraceListener listener = Listeners[i];
                    listener.Write(value);
                    // AutoFlush is read on each pass, which also runs EnsureInitialized.
                    if (AutoFlush) {
                        listener.Flush();
                    }
                }
            }
        } else {
            for (int i = 0; i < Listeners.Count; i++) {
                System.Diagnostics.TraceListener listener = Listeners[i];
                listener.Write(value);
                if (AutoFlush) {
                    listener.Flush();
                }
            }
        }
    }
    public static void Write(string message) {
        if (UseGlobalLock) {
            lock (SyncRoot) {
                for (int i = 0; i < Listeners.Count; i++) {
                    System.Diagnostics.TraceListener listener = Listeners[i];
                    listener.Write(message);
                    if (AutoFlush) {
                        listener.Flush();
                    }
                }
            }
        } else {
            for (int i = 0; i < Listeners.Count; i++) {
                System.Diagnostics.TraceListener listener = Listeners[i];
                listener.Write(message);
                if (AutoFlush) {
                    listener.Flush();
                }
            }
        }
    }
    public static void Write(object value, string category) {
        if (UseGlobalLock) {
            lock (SyncRoot) {
                for (int i = 0; i < Listeners.Count; i++) {
                    System.Diagnostics.TraceListener listener = Listeners[i];
                    listener.Write(value, category);
                    if (AutoFlush) {
                        listener.Flush();
                    }
                }
            }
        } else {
            for (int i = 0; i < Listeners.Count; i++) {
                System.Diagnostics.TraceListener listener = Listeners[i];
                listener.Write(value, category);
                if (AutoFlush) {
                    listener.Flush();
                }
            }
        }
    }
    public static void Write(string message, string category) {
        if (UseGlobalLock) {
            lock (SyncRoot) {
                for (int i = 0; i < Listeners.Count; i++) {
                    System.Diagnostics.TraceListener listener = Listeners[i];
                    listener.Write(message, category);
                    if (AutoFlush) {
                        listener.Flush();
                    }
                }
            }
        } else {
            for (int i = 0; i < Listeners.Count; i++) {
                System.Diagnostics.TraceListener listener = Listeners[i];
                listener.Write(message, category);
                if (AutoFlush) {
                    listener.Flush();
                }
            }
        }
    }
    public static void WriteIf(bool condition, object value) {
        // Only the write is skipped when condition is false; the arguments were already evaluated
        // by the caller.
        if (condition) {
            Write(value);
        }
    }
    public static void WriteIf(bool condition, string message) {
        if (condition) {
            Write(message);
        }
    }
    public static void WriteIf(bool condition, object value, string category) {
        if (condition) {
            Write(value, category);
        }
    }
    public static void WriteIf(bool condition, string message, string category) {
        if (condition) {
            Write(message, category);
        }
    }
    public static void WriteLine(object value) {
        if (UseGlobalLock) {
            lock (SyncRoot) {
                for (int i = 0; i < Listeners.Count; i++) {
                    System.Diagnostics.TraceListener listener = Listeners[i];
                    listener.WriteLine(value);
                    if (AutoFlush) {
                        listener.Flush();
                    }
                }
            }
        } else {
            for (int i = 0; i < Listeners.Count; i++) {
                System.Diagnostics.TraceListener listener = Listeners[i];
                listener.WriteLine(value);
                if (AutoFlush) {
                    listener.Flush();
                }
            }
        }
    }
    public static void WriteLine(string message) {
        if (UseGlobalLock) {
            lock (SyncRoot) {
                for (int i = 0; i < Listeners.Count; i++) {
                    System.Diagnostics.TraceListener listener = Listeners[i];
                    listener.WriteLine(message);
                    if (AutoFlush) {
                        listener.Flush();
                    }
                }
            }
        } else {
            for (int i = 0; i < Listeners.Count; i++) {
                System.Diagnostics.TraceListener listener = Listeners[i];
                listener.WriteLine(message);
                if (AutoFlush) {
                    listener.Flush();
                }
            }
        }
    }
    /// <summary>
    /// Every listener must also implement ITraceListener, since otherwise the cast throws
    /// InvalidCastException and listeners after it get nothing; source must be non-null because its
    /// ToString() becomes the source name.
    /// </summary>
    public static void WriteLine(ComponentPro.Diagnostics.TraceEventCache eventCache, object source, ComponentPro.Diagnostics.TraceEventType eventType, int id, string message, string category) {
        if (UseGlobalLock) {
            lock (SyncRoot) {
                // Each listener receives data as message, category and the source object itself,
                // in that order.
                for (int i = 0; i < Listeners.Count; i++) {
                    System.Diagnostics.TraceListener listener = Listeners[i];
                    ((ComponentPro.Diagnostics.ITraceListener)listener).TraceData(eventCache, source.ToString(), eventType, id, new object[]{message, category, source});
                    if (AutoFlush) {
                        listener.Flush();
                    }
                }
            }
        } else {
            for (int i = 0; i < Listeners.Count; i++) {
                System.Diagnostics.TraceListener listener = Listeners[i];
                ((ComponentPro.Diagnostics.ITraceListener)listener).TraceData(eventCache, source.ToString(), eventType, id, new object[]{message, category, source});
                if (AutoFlush) {
                    listener.Flush();
                }
            }
        }
    }
    internal static string AppName {
        get {
            return "App";
        }
    }
    public static bool AutoFlush {
        get {
            EnsureInitialized();
            return autoFlush;
        }
        set {
            EnsureInitialized();
            autoFlush = value;
        }
    }
    internal static ComponentPro.Diagnostics.TraceEventCache EventCache {
        get {
            // Lazy creation without a lock; two first readers could each build an instance, but
            // the type holds no state.
            if (eventCache == null) {
                eventCache = new ComponentPro.Diagnostics.TraceEventCache();
            }
            return eventCache;
        }
    }
    public static int IndentLevel {
        get {
            return indentLevel;
        }
        set {
            // Unlike the other setters this one does not call EnsureInitialized; negatives become
            // 0 and listeners are updated only if the list exists.
            lock (SyncRoot) {
                if (value < 0) {
                    value = 0;
                }
                indentLevel = value;
                if (listeners != null) {
                    for (int i = 0; i < Listeners.Count; i++) {
                        Listeners[i].IndentLevel = indentLevel;
                    }
                }
            }
        }
    }
    public static int IndentSize {
        get {
            EnsureInitialized();
            return indentSize;
        }
        set {
            EnsureInitialized();
            SetIndentSize(value);
        }
    }
    public static bool HasListeners() {
        // Reads the field directly so asking never creates the list or applies the defaults.
        return listeners != null && listeners.Count > 0;
    }
    public static System.Collections.Generic.List<System.Diagnostics.TraceListener> Listeners {
        get {
            EnsureInitialized();
            // Double-checked creation: the outer test skips the lock once the list exists, the
            // inner one stops two threads from each creating a list.
            if (listeners == null) {
                lock (SyncRoot) {
                    if (listeners == null) {
                        listeners = new System.Collections.Generic.List<System.Diagnostics.TraceListener>();
                    }
                }
            }
            return listeners;
        }
    }
    public static bool UseGlobalLock {
        get {
            EnsureInitialized();
            return useGlobalLock;
        }
        set {
            EnsureInitialized();
            useGlobalLock = value;
        }
    }
    /// <summary>
    /// Starts as true here, and EnsureInitialized sets it to true again on first use.
    /// </summary>
    private static bool autoFlush = true;
    /// <summary>
    /// Lock object shared by every locking member; being internal, code elsewhere in the assembly
    /// can hold the same lock.
    /// </summary>
    internal static readonly object SyncRoot = new object();
}
