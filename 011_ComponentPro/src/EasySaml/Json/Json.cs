/*
 * Serializes object graphs to JSON text through JsonWriter, which picks a write delegate by
 * runtime type from a shared static table. If no delegate is found it falls back, in order, to
 * enums, dictionaries and enumerables, then to a factory whose result is cached in the table. The
 * block state (currentBlockType, needElementSeparator, indent, pendingIndent) lets Array and
 * Dictionary callbacks emit the opening bracket only when the first Element, WriteKey or Key call
 * arrives, so an empty block prints as "[]" or "{}". Callers must call Element before each array
 * value and WriteKey or Key before each dictionary value, or an InvalidOperationException is
 * thrown. Alongside sit a memoizing dictionary wrapper, XML Schema name constants, a session
 * manager backed by HttpContext.Session, a file watcher that raises a configuration-changed event,
 * and serializable SAML session state classes that render themselves as text for logging.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using ComponentPro.Saml.Diagnostics;

namespace EasySaml.Json
{
    /// <summary>
    /// Writes JSON to a TextWriter; a single instance is stateful and meant for one output sequence
    /// at a time.
    /// </summary>
    class JsonWriter : IJsonWriter
    {
        /// <summary>
        /// Builds a writer for types the table lacks; Write consults it only as its last branch and
        /// caches any non-null result in s_WriteFuncs.
        /// </summary>
        public static Func<Type, Action<IJsonWriter, object>> WriterFactory;
        /// <summary>
        /// Shared by all instances and keyed by exact runtime type; Write reads and extends it
        /// under a lock on the dictionary itself.
        /// </summary>
        public static Dictionary<Type, Action<IJsonWriter, object>> s_WriteFuncs;
        System.IO.TextWriter sw;
        /// <summary>
        /// Tab depth for readable output; WriteDelimiter raises it when a block gets its first
        /// element and WriteBlock lowers it before the closer.
        /// </summary>
        int indent = 0;
        /// <summary>
        /// True right after a newline was emitted and nothing since, so WriteNewLine can skip
        /// repeats; starting true suppresses a newline at the very start of output.
        /// </summary>
        bool pendingIndent = true;
        /// <summary>
        /// False until the first element or key of the innermost block has been written; WriteBlock
        /// saves and restores it across nesting.
        /// </summary>
        bool needElementSeparator;
        JsonOptions options;
        /// <summary>
        /// '[' or '{' for the innermost open block and '\0' outside any block, which makes Element,
        /// WriteKey and Key throw at top level.
        /// </summary>
        char currentBlockType;

        static JsonWriter()
        {
            s_WriteFuncs = new Dictionary<Type, Action<IJsonWriter, object>>();

            WriterFactory = WriterCreator;

            // Strings go through WriteString so they are quoted and escaped, and null becomes the
            // null literal.
            Action<IJsonWriter, object> tostring = (w, o) => w.WriteString((string)o);

            s_WriteFuncs.Add(typeof(string), tostring);

            
            s_WriteFuncs.Add(typeof(char), delegate(IJsonWriter w, object o)
                {
                    w.WriteString(((char)o).ToString());
                });
            

            s_WriteFuncs.Add(typeof(bool), delegate(IJsonWriter w, object o)
                {
                    w.WriteLiteral(((bool)o) ? "true" : "false");
                });


            // Converts with the invariant culture and writes the result unquoted, so decimal 1.5m
            // prints as 1.5 even when the thread culture uses a comma.
            Action<IJsonWriter, object> convertWriter = delegate(IJsonWriter w, object o)
            {
                w.WriteLiteral((string)System.Convert.ChangeType(o, typeof(string), System.Globalization.CultureInfo.InvariantCulture));
            };

            s_WriteFuncs.Add(typeof(int), convertWriter);

            // The remaining integral types and decimal reuse the same converting delegate.
            s_WriteFuncs.Add(typeof(uint), s_WriteFuncs[typeof(int)]);
            s_WriteFuncs.Add(typeof(long), s_WriteFuncs[typeof(int)]);
            s_WriteFuncs.Add(typeof(ulong), s_WriteFuncs[typeof(int)]);
            s_WriteFuncs.Add(typeof(short), s_WriteFuncs[typeof(int)]);
            s_WriteFuncs.Add(typeof(ushort), s_WriteFuncs[typeof(int)]);
            s_WriteFuncs.Add(typeof(decimal), s_WriteFuncs[typeof(int)]);
            s_WriteFuncs.Add(typeof(byte), s_WriteFuncs[typeof(int)]);
            s_WriteFuncs.Add(typeof(sbyte), s_WriteFuncs[typeof(int)]);

            // DateTime values are written as numbers, by passing the result of
            // JsonUtils.ToUnixTime to the converting delegate.
            s_WriteFuncs.Add(typeof(DateTime), delegate(IJsonWriter w, object o)
            {
                convertWriter(w, JsonUtils.ToUnixTime((DateTime)o));
            });

            // The "R" round-trip format keeps enough digits that parsing the text back yields the
            // same value.
            s_WriteFuncs.Add(typeof(float), delegate(IJsonWriter w, object o)
            {
                w.WriteLiteral(((float)o).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            });

            s_WriteFuncs.Add(typeof(double), delegate(IJsonWriter w, object o)
            {
                w.WriteLiteral(((double)o).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            });

            // Base64 output can contain '/', which WriteString would escape as "\/", so the quotes
            // and payload are written as raw literals instead.
            s_WriteFuncs.Add(typeof(byte[]), delegate(IJsonWriter w, object o) {
                w.WriteLiteral("\"");
                w.WriteLiteral(Convert.ToBase64String((byte[])o));
                w.WriteLiteral("\"");
            });

        }

        //This is the func we need to construct a writer for type 't'
        private static Action<IJsonWriter, object> WriterCreator(Type t)
        {
            // A type's own serializer method wins over treating it as a sequence; a method with
            // any return type other than void or string falls through to the IEnumerable lookup.
            var m = TypeHelper.GetSerializerMethod(t); //find the .ToJson method
            if (m != null)
            {
                if (m.ReturnType == typeof(void))
                {
                    // The object writes itself: the method is invoked on it with this writer as
                    // its only argument.
                    return (w, o) => m.Invoke(o, new object[] { w });
                }
                else if (m.ReturnType == typeof(string)) //return the result from ToJson
                {
                    // The returned text is quoted and escaped as a JSON string, and a null return
                    // prints null.
                    return (w, o) => w.WriteString((string)m.Invoke(o, null));
                }
            }
            // The helper's Write method becomes the cached delegate; a null result here makes
            // Write throw InvalidDataException for the type.
            var im = TypeHelper.FindIEnumerable(t);
            if (im != null)
            {
                return im.Write;
            }

            return null;
        }


        /// <summary>
        /// Only the Readable flag of options is consulted, to choose between indented and compact
        /// output.
        /// </summary>
        public JsonWriter(System.IO.TextWriter sw, JsonOptions options)
        {
            this.sw = sw;
            needElementSeparator = false;
            this.options = options;
        }

        /// <summary>
        /// The first call in a block emits the deferred opener: newline, indent up, opener,
        /// newline. Later calls emit "," and a newline. Readable [1,2] traces to "[", "\n\t1",
        /// ",\n\t2", "\n]"; compact mode produces "[1,2]".
        /// </summary>
        private void WriteDelimiter()
        {
            if (needElementSeparator)
            {
                WriteLiteral(",");
                WriteNewLine();
            }
            else
            {
                WriteNewLine();
                indent++;
                WriteLiteral(currentBlockType.ToString());
                WriteNewLine();
            }
            needElementSeparator = true;
        }

        /// <summary>
        /// Raw text with no escaping or quoting; clearing pendingIndent lets the next WriteNewLine
        /// take effect.
        /// </summary>
        public void WriteLiteral(string s)
        {
            pendingIndent = false;
            sw.Write(s);
        }

        /// <summary>
        /// Returns the index of the first character at or after start that must be escaped, or -1.
        /// That set is backslash, slash, quote, U+0000 to U+001F, U+007F to U+009F, and U+2028 and
        /// U+2029.
        /// </summary>
        private static int FirstCharacterNeedingEscape(string str, int start)
        {
            for (int i = str.Length; start < i; start++)
            {
                char cur = str[start];
                if(cur == '\\' ||
                    cur == '/' ||
                    cur == '"' ||
                    (cur >= 0 && cur <= 0x1F) ||
                    (cur >= 0x7F && cur <= 0x9F ) ||
                    cur == 0x2028 ||
                    cur == 0x2029
                    ) {
				    return start;
			    }
            }
            return -1;
        }

        public void WriteString(string str)
        {
            pendingIndent = false;
            if(str == null)
            {
                sw.Write("null");
                return;
            }

            sw.Write("\"");

            int start = 0;
            int index;

            while ((index = FirstCharacterNeedingEscape(str, start)) >= 0)
            {
                if (index > start)
                {
                    sw.Write(str.Substring(start, index - start));
                }
                switch (str[index])
                {
                    case '\"': sw.Write("\\\""); break;
                    case '\\': sw.Write("\\\\"); break;
                    case '/': sw.Write("\\/"); break;
                    case '\b': sw.Write("\\b"); break;
                    case '\f': sw.Write("\\f"); break;
                    case '\n': sw.Write("\\n"); break;
                    case '\r': sw.Write("\\r"); break;
                    case '\t': sw.Write("\\t"); break;
                    default:
                        int i = (int)str[index];
                        sw.Write(String.Format("\\u{0:x4}", i));

                        break;
                }
                start = index + 1;
            }

            if (str.Length > start)
            {
                sw.Write(str.Substring(start));
            }

            sw.Write("\"");
        }


        /// <summary>
        /// Saves the outer block type and separator flag, runs the callback, and restores them, so
        /// a nested block leaves the enclosing one exactly as it found it.
        /// </summary>
        void WriteBlock(string opener, string closer, Action a)
        {
            char oldBlockType = currentBlockType;
            currentBlockType = opener[0];

            var oldNeedElementSeparator = this.needElementSeparator;
            this.needElementSeparator = false;

            a();

            // If at least one element was written the opener is already out, so only indent and a
            // newline are needed; otherwise the opener is written here, directly before the
            // closer.
            if (this.needElementSeparator)
            {
                indent--;
                WriteNewLine();
            }
            else
            {
                WriteLiteral(opener);
            }

            WriteLiteral(closer);
            this.needElementSeparator = oldNeedElementSeparator;
            currentBlockType = oldBlockType;
        }

        /// <summary>
        /// The callback must call Element before each value it writes.
        /// </summary>
        public void Array(Action code)
        {
            WriteBlock("[", "]", code );
        }

        /// <summary>
        /// The callback must call WriteKey or Key before each value it writes.
        /// </summary>
        public void Dictionary(Action code)
        {
            WriteBlock("{", "}", code);
        }

        /// <summary>
        /// Dispatch order matters: the table first, then enums, then both dictionary kinds before
        /// the general IEnumerable check, since dictionaries are enumerable too.
        /// </summary>
        public void Write(object o)
        {
            pendingIndent = false;

            if(o == null)
            {
                sw.Write("null");
                return;
            }

            Type t = o.GetType();

            Type nullable = Nullable.GetUnderlyingType(t);
            if (nullable != null)
                t = nullable;

            Action<IJsonWriter, object> write;
            bool found;
            // The lock guards against the table growing concurrently when another writer caches a
            // factory result.
            lock (s_WriteFuncs) { found = s_WriteFuncs.TryGetValue(t, out write); }
            if(found) {
                write(this, o);
            }
            else if(t.IsEnum)
            {
                // Types marked with FlagsAttribute are written as unsigned 32-bit numbers, for
                // example 5; other enums are written as the member name in quotes, such as
                // "Redirect".
                if(t.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0)
                {
                    sw.Write(Convert.ToUInt32(o).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    WriteString(o.ToString());
                }
            }
            else if(o is System.Collections.IDictionary)
            {
                // Keys are written through ToString and escaped; values recurse through Write, so
                // nested containers become nested JSON.
                System.Collections.IDictionary d = (System.Collections.IDictionary)o;

                Dictionary(delegate()
                {
                    foreach (object k in d.Keys)
                    {
                        WriteKey(k.ToString());
                        Write(d[k]);
                    }
                });

            }
            else if (o is IDictionary<string,object>)
            {
                // Dictionary<string, object> already matches the non-generic IDictionary branch,
                // so this branch serves other implementations of the generic interface.
                IDictionary<string, object> d = (IDictionary<string, object>)o;

                Dictionary(delegate()
                {
                    foreach (string k in d.Keys)
                    {
                        WriteKey(k);
                        Write(d[k]);
                    }
                });

            }
            else if (o is System.Collections.IEnumerable)
            {
                // Reached only by sequences that are neither table types nor dictionaries; each
                // item becomes one array element written recursively.
                System.Collections.IEnumerable l = (System.Collections.IEnumerable) o;

                Array(delegate()
                {
                    foreach(object v in l)
                    {
                      Element();
                      Write(v);
                    }
                });
            }
            else
            {
                // After the first success for a type, later writes of that type hit the table
                // directly.
                Action<IJsonWriter, object> x = WriterFactory(t);
                if (x != null)
                {
                    lock (s_WriteFuncs) { s_WriteFuncs[t] = x; }
                    x(this, o);
                    return;
                }

                throw new System.IO.InvalidDataException(String.Format("Don't know how to write '{0}' to json", o.GetType()));
            }
        }


        /// <summary>
        /// Guards that the innermost block is an array before writing the separator.
        /// </summary>
        public void Element()
        {
            if(currentBlockType != '[')
            {
                throw new System.InvalidOperationException("Attempt to write array element when not in array block");
            }

            WriteDelimiter();
        }

        /// <summary>
        /// The name is escaped like any string, and Readable output adds a space after the colon.
        /// </summary>
        public void WriteKey(string name)
        {
            if (currentBlockType != '{')
            {
                throw new System.InvalidOperationException("Attempt to write dictionary element when not in dictionary block");
            }
            
            WriteDelimiter();
            WriteString(name);
            WriteLiteral((options & JsonOptions.Readable) != 0 ? ": " : ":");
        }

        /// <summary>
        /// Unlike WriteKey, the name goes between the quotes verbatim, so it must contain no
        /// character that needs escaping.
        /// </summary>
        public void Key(string name)
        {
            if (currentBlockType != '{')
            {
                throw new System.InvalidOperationException("Attempt to write dictionary element when not in dictionary block");
            }

            WriteDelimiter();
            WriteLiteral("\"");
            WriteLiteral(name);
            WriteLiteral("\"");
            WriteLiteral((options & JsonOptions.Readable) != 0 ? ": " : ":");
        }

        /// <summary>
        /// Repeated calls with nothing written in between produce one newline; in compact mode only
        /// the flag is set and nothing is written.
        /// </summary>
        public void WriteNewLine()
        {
            if (pendingIndent)
            {
                return;
            }

            if ((options & JsonOptions.Readable) != 0)
            {
                WriteLiteral("\n");
                // Indentation uses one tab per nesting level.
                WriteLiteral(new String('\t', indent));
            }
            pendingIndent = true;
        }
    }


}

namespace EasySaml.Json
{
    /// <summary>
    /// Dictionary wrapper that computes a value once per key and remembers it; it does no locking
    /// of its own.
    /// </summary>
    class HashUpdater<T0,T1>
    {
        Dictionary<T0,T1> lookup = new Dictionary<T0,T1>();

        /// <summary>
        /// Returns the cached value, or calls the factory and stores its result; if the factory
        /// throws, nothing is stored.
        /// </summary>
        public T1 GetOrUpdate(T0 type, Func<T1> key)
        {
            T1 m;
            if (lookup.TryGetValue(type, out m))
            {
                return m;
            }
            
            if (!lookup.TryGetValue(type, out m)) 
            {
                m = key();
                lookup[type] = m;
            }
             
            return m;
        }

        public bool TryGetValue(T0 type, out T1 read)
        {
            return lookup.TryGetValue(type, out read);
        }

        /// <summary>
        /// Overwrites any existing entry for the key.
        /// </summary>
        public void SetValue(T0 type, T1 read)
        {
            lookup[type] = read;
        }
    }

}


namespace EasySaml.Xml.XmlSchema
{
    /// <summary>
    /// Names and helpers for XML Schema built-in types and the schema and instance namespaces.
    /// </summary>
    static class DataType
    {
        public static class Namespaces
        {
            public const string Prefix = "xs";
            public const string InstancePrefix = "xsi";
        }

        public static class NamespaceUris
        {
            public const string Schema = "http://www.w3.org/2001/XMLSchema";
            public const string Instance = "http://www.w3.org/2001/XMLSchema-instance";
        }

        /// <summary>
        /// Prefixes a local type name with "xs:", so "int" becomes "xs:int"; the name is not
        /// checked against the Types list.
        /// </summary>
        public static string ClrTypeToXml(string typeName)
        {
            return string.Format("{0}:{1}", Namespaces.Prefix, typeName);
        }

        /// <summary>
        /// Strips a leading "xs:" compared ordinally; Substring(3) matches the length of that
        /// prefix. Names with any other prefix, such as "xsd:int", come back unchanged.
        /// </summary>
        public static string XmlTypeToClr(string type)
        {
            if (!type.StartsWith(Namespaces.Prefix + ":", StringComparison.Ordinal))
            {
                return type;
            }
            return type.Substring(3);
        }

        /// <summary>
        /// Local names of the XML Schema built-in types, intended to be combined with ClrTypeToXml.
        /// </summary>
        public static class Types
        {
            public const string String = "string";
            public const string NormalizedString = "normalizedString";
            public const string Token = "token";
            public const string Base64Binary = "base64Binary";
            public const string HexBinary = "hexBinary";
            public const string Integer = "integer";
            public const string PositiveInteger = "positiveInteger";
            public const string NegativeInteger = "negativeInteger";
            public const string NonNegativeInteger = "nonNegativeInteger";
            public const string NonPositiveInteger = "nonPositiveInteger";
            public const string Long = "long";
            public const string UnsignedLong = "unsignedLong";
            public const string Int = "int";
            public const string UnsignedInt = "unsignedInt";
            public const string Short = "short";
            public const string UnsignedShort = "unsignedShort";
            public const string Byte = "byte";
            public const string UnsignedByte = "unsignedByte";
            public const string Decimal = "decimal";
            public const string Float = "float";
            public const string Double = "double";
            public const string Boolean = "boolean";
            public const string Duration = "duration";
            public const string DateTime = "dateTime";
            public const string Date = "date";
            public const string Time = "time";
            public const string GYear = "gYear";
            public const string GYearMonth = "gYearMonth";
            public const string GMonth = "gMonth";
            public const string GMonthDay = "gMonthDay";
            public const string GDay = "gDay";
            public const string Name = "Name";
            public const string QName = "QName";
            public const string NCName = "NCName";
            public const string AnyUri = "anyURI";
            public const string Language = "language";
            public const string Id = "ID";
            public const string Idref = "IDREF";
            public const string Idrefs = "IDREFS";
            public const string Entity = "ENTITY";
            public const string Entities = "ENTITIES";
            public const string Notation = "NOTATION";
            public const string Nmtoken = "NMTOKEN";
            public const string Nmtokens = "NMTOKENS";
        }
    }
}

namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// Keeps session objects in HttpContext.Session under a key built from the request's id and a
    /// type.
    /// </summary>
    class FileSessionManager : SessionManagerBase
    {
        /// <summary>
        /// Load derives the key from T, while Save derives it from the saved object's runtime type.
        /// </summary>
        public override T Load<T>(HttpContext context)
        {
            string name = this.CreateSessionId(this.GetId(context), typeof(T));
            return (T)context.Session[name];
        }

        public override void Save<T>(HttpContext context, T session)
        {
            var sessionId = this.CreateSessionId(this.GetId(context), session.GetType());
            context.Session[sessionId] = session;


        }
    }
}

namespace ComponentPro.Saml.Diagnostics
{
    /// <summary>
    /// FileSystemWatcher wrapper.
    /// </summary>
    class SamlConfigurationWatcher : IDisposable
    {
        /// <summary>
        /// Set to null by Dispose, so Start and Stop must not be called after disposal.
        /// </summary>
        private FileSystemWatcher watcher;

        /// <summary>
        /// Occurs when configuration file changes.
        /// </summary>
        public event EventHandler<SamlConfigurationEventArgs> ConfigurationChanged;

        /// <summary>
        /// Handles both Changed and Created, passing the affected file's full path to subscribers.
        /// </summary>
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            if (this.ConfigurationChanged != null)
            {
                this.ConfigurationChanged(this, new SamlConfigurationEventArgs(e.FullPath));
            }
        }

        /// <summary>
        /// For a rename, FullPath is the file's new path.
        /// </summary>
        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            if (this.ConfigurationChanged != null)
            {
                this.ConfigurationChanged(this, new SamlConfigurationEventArgs(e.FullPath));
            }
        }

        /// <summary>
        /// Creates a configuration watcher for the given file.
        /// </summary>
        /// <param name="configFile">Configuration file.</param>
        /// <returns>Configuration watcher.</returns>
        public static SamlConfigurationWatcher Create(string configFile)
        {
            SamlConfigurationWatcher watcher = null;
            watcher = new SamlConfigurationWatcher(configFile);
            return watcher;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="SamlConfigurationWatcher" /> class.
        /// </summary>
        /// <param name="configFile">Configuration file.</param>
        public SamlConfigurationWatcher(string configFile)
        {
            // The filter is the bare file name in the file's directory, so only that file is
            // watched; a relative path resolves against the current directory.
            this.watcher = new FileSystemWatcher(Path.GetDirectoryName(Path.GetFullPath(configFile)), Path.GetFileName(configFile));

            // Add event handlers.
            watcher.Changed += new FileSystemEventHandler(OnChanged);
            watcher.Created += new FileSystemEventHandler(OnChanged);
            watcher.Renamed += new RenamedEventHandler(OnRenamed);
        }

        /// <summary>
        /// Begins the monitoring.
        /// </summary>
        public void Start()
        {
            // No events are raised until this is called.
            this.watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Stops the monitoring.
        /// </summary>
        public void Stop()
        {
            this.watcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// Releases the resources used by <see cref="SamlConfigurationWatcher" /> class.
        /// </summary>
        public void Dispose()
        {
            this.watcher.Dispose();
            this.watcher = null;
        }

        private static class ConfigurationKeys
        {
            public const string RestartOnConfigurationChange = "restartOnConfigurationChange";
        }
    }
}

namespace ComponentPro.Saml.Session
{
    /// <summary>
    /// Serializable base for identity and service provider session state: one pending response plus
    /// SSO sessions keyed by string.
    /// </summary>
    [Serializable]
    abstract class SamlSessionState
    {
        public PendingResponseState PendingResponseState
        {
            get;
            set;
        }

        public IDictionary<string, SsoSessionState> SSOSessions
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // Each section is added only when it has content, so a state with nothing pending and
            // no SSO sessions renders as an empty string.
            StringBuilder sb = new StringBuilder();

            if (this.PendingResponseState != null)
            {
                sb.AppendLine("Pending response state:");
                sb.Append(this.PendingResponseState.ToString());
            }

            if (SSOSessions.Count > 0)
            {
                sb.AppendLine("SSO session state:");
                foreach (var ssoSession in SSOSessions.Values)
                {
                    sb.Append(ssoSession.ToString());
                }
            }
            return sb.ToString();
        }

        protected SamlSessionState()
        {
            // Ensures SSOSessions starts as an empty dictionary rather than null.
            this.SSOSessions = new Dictionary<string, SsoSessionState>();
        }
    }

    [Serializable]
    class IdPSessionState : SamlSessionState
    {
        public string AssertionConsumerServiceURL
        {
            get;
            set;
        }

        public string LogoutReason
        {
            get;
            set;
        }

        public PendingResponseState SLOPendingResponseState
        {
            get;
            set;
        }

        /// <summary>
        /// Dumps the session to log.
        /// </summary>
        public void Dump(string caption)
        {
            // Skips building the text when the trace level is below Info.
            if (SamlTrace.LogLevel < LogLevel.Info)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Identity provider session ({0}) state:", caption);

            // An empty state logs only the caption line.
            if (!string.IsNullOrEmpty(this.ToString()))
            {
                sb.AppendLine();
                sb.Append(ToString());
            }

            SamlTrace.Log(LogLevel.Info, sb.ToString());
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // Base text first, then the provider-specific lines, each skipped when empty or null.
            StringBuilder sb = new StringBuilder();

            sb.Append(base.ToString());

            if (!string.IsNullOrEmpty(this.AssertionConsumerServiceURL))
            {
                sb.AppendLine(string.Format("Assertion consumer service URL: {0}", this.AssertionConsumerServiceURL));
            }

            if (!string.IsNullOrEmpty(this.LogoutReason))
            {
                sb.AppendLine(string.Format("Logout reason: {0}", this.LogoutReason));
            }

            if (this.SLOPendingResponseState != null)
            {
                sb.AppendLine("SLO pending response state:");
                sb.Append(this.SLOPendingResponseState.ToString());
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// None is the default value, so a PendingResponseState created with no arguments reports None.
    /// </summary>
    enum RequestAction
    {
        None,
        Execute,
        Redirect,
        ExecuteAuto
    }

    [Serializable]
    class PendingResponseState
    {
        public RequestAction Action
        {
            get;
            set;
        }

        public string PartnerName
        {
            get;
            set;
        }

        public string RelayState
        {
            get;
            set;
        }

        public string InResponseTo
        {
            get;
            set;
        }

        public string Binding
        {
            get;
            set;
        }

        public PendingResponseState()
        {
        }

        public PendingResponseState(RequestAction action, string partnerName, string relayState, string inResponseTo, string binding)
        {
            this.Action = action;
            this.PartnerName = partnerName;
            this.RelayState = relayState;
            this.InResponseTo = inResponseTo;
            this.Binding = binding;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // The first four lines are always written, with a null value printing as nothing after
            // the colon; Binding appears only when it is non-empty.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("Action: {0}", this.Action));
            sb.AppendLine(string.Format("Partner name: {0}", this.PartnerName));
            sb.AppendLine(string.Format("Relay state: {0}", this.RelayState));
            sb.AppendLine(string.Format("In response to: {0}", this.InResponseTo));

            if (!string.IsNullOrEmpty(this.Binding))
            {
                sb.AppendLine(string.Format("Binding: {0}", this.Binding));
            }

            return sb.ToString();
        }
    }

    [Serializable]
    class SPSessionState : SamlSessionState
    {
        /// <summary>
        /// Dumps the session to log.
        /// </summary>
        public void Dump(string caption)
        {
            if (SamlTrace.LogLevel < LogLevel.Info)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Service provider session ({0}) state:", caption);

            if (!string.IsNullOrEmpty(this.ToString()))
            {
                sb.AppendLine();
                sb.Append(ToString());
            }

            SamlTrace.Log(LogLevel.Info, sb.ToString());
        }
    }
}

/// <summary>
/// Generic delegate types declared in the global namespace, with the same shapes as Action and
/// Func.
/// </summary>
delegate void Action<T1, T2>(T1 arg1, T2 arg2);

delegate TResult Func<TResult>();

delegate TResult Func<T, TResult>(T arg);

delegate TResult Func<T1, T2, TResult>(T1 arg1, T2 arg2);

delegate TResult Func<T1, T2, T3, TResult>(T1 arg1, T2 arg2, T3 arg3);
