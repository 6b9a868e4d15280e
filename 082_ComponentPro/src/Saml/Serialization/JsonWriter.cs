/*
 * Serializes .NET values as JSON text on a TextWriter. WriteValue picks a writer by runtime type:
 * first a shared table for strings, primitives, DateTime and byte arrays, then enums, dictionaries
 * and other enumerables, and last a per-type writer built from a value type's FormatJson method or
 * from SerializationInfo, which is then stored in the same table. Lists and objects go through
 * WriteContainer, which tracks the innermost bracket kind and whether an element has been written,
 * so inside WriteList or WriteObject each value must be preceded by WriteArrayElement or
 * WriteDictionaryElement. Line breaks and tabs appear only with the Verbose option.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Globalization;

namespace ComponentPro.Saml.Serialization
{
	// Lightweight Json writer
	internal class JsonWriter : IJsonWriter
	{
		TextWriter writer;

		/// <summary>
		/// Nesting depth for Verbose output; it is raised when a container's first element opens it
		/// and lowered when that container closes.
		/// </summary>
		int indent;
		/// <summary>
		/// True when nothing has been written since the last NewLine, so repeated NewLine calls
		/// give a single break; Write, WriteString and WriteValue clear it.
		/// </summary>
		bool atStartOfLine;

		JsonWriterOptions options;

		/// <summary>
		/// '[' or '{' for the innermost open container, checked by the element methods;
		/// WriteContainer saves and restores it so containers can nest.
		/// </summary>
		char container;
		/// <summary>
		/// Whether the current container already holds an element: the first element writes the
		/// opening bracket, later ones a comma.
		/// </summary>
		bool positionInArray;

		/// <summary>
		/// Shared by all instances and extended by WriteValue at run time, so every access locks
		/// this dictionary.
		/// </summary>
		static Dictionary<Type, Action<IJsonWriter, object>> typewriters = BuildTypeWriters ();

		public JsonWriter (TextWriter writer, JsonWriterOptions options)
		{
			this.writer = writer;
			this.atStartOfLine = true;
			this.positionInArray = false;

			this.options = options;
		}


		/** Start a new line (if not already at the start of one) */
		public void NewLine ()
		{
			if (atStartOfLine)
				return;

			// In compact mode no break is written but the flag is still set, so the separator
			// logic is the same in both modes.
			if ((options & JsonWriterOptions.Verbose) != 0) {
				Write ("\n");
				Write (new string ('\t', indent));
			}

			atStartOfLine = true;
		}


		/// <summary>
		/// Called before each element. The opening bracket is written lazily on the first element,
		/// which lets WriteContainer write an empty container as [] or {}. Verbose example for
		/// [1,2]: the first element gives a break if needed, [, and a break one tab deeper; the
		/// second gives a comma and a break.
		/// </summary>
		void WriteListElementSeparator ()
		{
			if (positionInArray) {
				Write (",");
				NewLine ();
			} else {
				NewLine ();
				indent++;
				Write (container.ToString ());
				NewLine ();
			}

			positionInArray = true;
		}

		public void WriteArrayElement ()
		{
			if (container != '[')
				throw new InvalidOperationException ("Attempt to write array element when not in array block");

			WriteListElementSeparator ();
		}


		/// <summary>
		/// Writes the separator, the key as an escaped JSON string, and the colon; the caller
		/// writes the value next.
		/// </summary>
		public void WriteDictionaryElement (string key)
		{
			if (container != '{')
				throw new InvalidOperationException ("Attempt to write dictionary element when not in dictionary block");

			WriteListElementSeparator ();
			WriteString (key);
			Write ((options & JsonWriterOptions.Verbose) != 0 ? ": " : ":");
		}


		/// <summary>
		/// Like WriteDictionaryElement, but the key is only wrapped in quotes, not escaped, so it
		/// must already be valid JSON string content.
		/// </summary>
		public void WriteRawDictionaryElement (string key)
		{
			if (container != '{')
				throw new InvalidOperationException ("Attempt to write dictionary element when not in dictionary block");

			WriteListElementSeparator ();
			Write ("\"");
			Write (key);
			Write ("\"");
			Write ((options & JsonWriterOptions.Verbose) != 0 ? ": " : ":");
		}

		public void Write (string text)
		{
			atStartOfLine = false;
			writer.Write (text);
		}

		/// <summary>
		/// Returns the index, at or after index, of the next char that needs escaping, or -1 when
		/// none is left.
		/// </summary>
		static int IndexOfAny (string str, int index)
		{
			for (int n = str.Length; index < n; index++) {
				var c = str [index];
				// && binds tighter than ||, so 127 to 159 is tested as one range, beside control
				// chars below space and U+2028 and U+2029.
				if (c == '\\' || c == '/' || c == '"' || c < ' ' || c >= 127 && c <= 159 || c == 0x2028 || c == 0x2029) {
					return index;
				}
			}

			return -1;
		}

		public void WriteString (string text)
		{
			atStartOfLine = false;

			// A null string is written as the bare literal null, not as an empty string.
			if (null == text) {
				writer.Write ("null");
				return;
			}

			writer.Write ("\"");
			int start = 0;

			int found;
			// Copies runs of plain text in one call and escapes each flagged char: for text a"b
			// the loop writes a then backslash-quote, and b is written after the loop.
			while (-1 != (found = IndexOfAny (text, start))) {
				// write in-between section
				if (found > start)
					writer.Write (text.Substring (start, found - start));
				switch (text [found]) {
				case '"':
					writer.Write ("\\\"");
					break;
				case '\\':
					writer.Write ("\\\\");
					break;
				case '/':
					writer.Write ("\\/");
					break;
				case '\b':
					writer.Write ("\\b");
					break;
				case '\f':
					writer.Write ("\\f");
					break;
				case '\n':
					writer.Write ("\\n");
					break;
				case '\r':
					writer.Write ("\\r");
					break;
				case '\t':
					writer.Write ("\\t");
					break;
				default:
					writer.Write (string.Format ("\\u{0:x4}", (int)text [found]));
					break;
				}
				start = found + 1;
			}

			// write the rest
			if (text.Length > start)
				writer.Write (text.Substring (start));

			writer.Write ("\"");
		}

		/// <summary>
		/// Runs action with this container current, then closes it. If no element was written, the
		/// opening bracket is still pending and is written here, giving [] or {}; otherwise indent
		/// is lowered and, in Verbose mode, the closing bracket goes on its own line.
		/// </summary>
		void WriteContainer (string prefix, string postfix, Action action)
		{
			char oldContainer = container;
			container = prefix [0];
			bool oldPositionInArray = positionInArray;
			positionInArray = false;

			action ();

			if (positionInArray) {
				indent--;
				NewLine ();
			} else {
				this.Write (prefix);
			}

			Write (postfix);

			positionInArray = oldPositionInArray;
			container = oldContainer;
		}

		public void WriteList (Action action)
		{
			WriteContainer ("[", "]", action);
		}

		public void WriteObject (Action action)
		{
			WriteContainer ("{", "}", action);
		}


		public void WriteValue (object o)
		{
			atStartOfLine = false;

			if (null == o) {
				writer.Write ("null");
				return;
			}

			var t = o.GetType ();

			// null-able wrapper type - automatically convert to the underlying type
			var underlying = Nullable.GetUnderlyingType (t);
			if (underlying != null) {
				t = underlying;
			}

			Action<IJsonWriter, object> typeWriter;
			bool cached;
			// Lookup and insert are locked separately and the writer is built outside the lock, so
			// two threads may build one for the same type and the later store wins.
			lock (typewriters)
				cached = typewriters.TryGetValue (t, out typeWriter);
			// Table entries take precedence over the checks below, so strings and byte arrays are
			// never written as lists; byte arrays become base64 strings.
			if (cached) {
				typeWriter (this, o);
				return;
			}

			if (t.IsEnum) {
				// it's an enum - is it a flag?
				if (t.GetCustomAttributes (typeof(FlagsAttribute), false).Any ()) {
					// it's a flag - serialize as a number so that flags can distinguish between combinations
					Write (Convert.ToUInt32 (o).ToString (CultureInfo.InvariantCulture));
				} else {
					// just serialize as a string
					WriteString (o.ToString ());
				}
				return;
			}

			// IDictionary must be checked before IEnumerable
			if (o is IDictionary) {
				// Keys of a non-generic dictionary are turned into text with ToString and then
				// escaped.
				var a = (IDictionary)o;
				WriteObject (delegate {
					foreach (var key in a.Keys) {
						WriteDictionaryElement (key.ToString ());
						WriteValue (a [key]);
					}
				});
				return;
			}

			// IDictionary<string, object> must be checked before IEnumerable
			if (o is IDictionary<string, object>) {
				var a = (IDictionary<string, object>)o;
				WriteObject (delegate {
					foreach (var key in a.Keys) {
						WriteDictionaryElement (key);
						WriteValue (a [key]);
					}
				});
				return;
			}

			// Arrays other than byte[] and other non-dictionary enumerables become JSON lists,
			// each element written recursively.
			if (o is IEnumerable) {
				WriteList (delegate {
					foreach (var element in (IEnumerable)o) {
						WriteArrayElement ();
						WriteValue (element);
					}
				});
				return;
			}

			// Cache the typewriter for next time
			var tw = BuildTypeWriter (t);
			if (tw != null) {
				lock (typewriters)
					typewriters [t] = tw;
				tw (this, o);
				return;
			}

			// Reached by types with neither a FormatJson method nor any serializable member.
			throw new InvalidDataException (string.Format ("Don't know how to write '{0}' to json", o.GetType ()));
		}

		#region Type writers

		// The lookup table is built once at startup
		static Dictionary<Type, Action<IJsonWriter, object>> BuildTypeWriters ()
		{
			// Entries match only the exact runtime type, so types derived from these are not
			// covered here.
			var typeWriters = new Dictionary<Type, Action<IJsonWriter, object>> ();

			typeWriters.Add (typeof(string), delegate (IJsonWriter w, object o) {
				w.WriteString ((string)o);
			});
			typeWriters.Add (typeof(char), delegate (IJsonWriter w, object o) {
				w.WriteString (((char)o).ToString ());
			});
			typeWriters.Add (typeof(bool), delegate (IJsonWriter w, object o) {
				w.Write ((bool)o ? "true" : "false");
			});

			// Integer types and decimal go through ChangeType with the invariant culture, so 1.5m
			// is written as 1.5 whatever the current culture.
			Action<IJsonWriter, object> intWriter = delegate (IJsonWriter w, object o) {
				w.Write ((string)Convert.ChangeType (o, typeof(string), CultureInfo.InvariantCulture));
			};
			typeWriters.Add (typeof(int), intWriter);
			typeWriters.Add (typeof(uint), intWriter);
			typeWriters.Add (typeof(long), intWriter);
			typeWriters.Add (typeof(ulong), intWriter);
			typeWriters.Add (typeof(short), intWriter);
			typeWriters.Add (typeof(ushort), intWriter);
			typeWriters.Add (typeof(decimal), intWriter);
			typeWriters.Add (typeof(byte), intWriter);
			typeWriters.Add (typeof(sbyte), intWriter);

			// DateTime becomes the long from MsFromDateTime, milliseconds from its epoch (one day
			// later gives 86400000), then uses intWriter.
			typeWriters.Add (typeof(DateTime), delegate (IJsonWriter w, object o) {
				intWriter (w, JsonHelpers.MsFromDateTime ((DateTime)o));
			});

			// R is the round-trip format, so parsing the text gives back the same float or double.
			typeWriters.Add (typeof(float), delegate (IJsonWriter w, object o) {
				w.Write (((float)o).ToString ("R", CultureInfo.InvariantCulture));
			});
			typeWriters.Add (typeof(double), delegate (IJsonWriter w, object o) {
				w.Write (((double)o).ToString ("R", CultureInfo.InvariantCulture));
			});

			typeWriters.Add (typeof(byte[]), delegate (IJsonWriter w, object o) {
				w.Write ("\"");
				w.Write (Convert.ToBase64String ((byte[])o));
				w.Write ("\"");
			});

			return typeWriters;
		}

		/// <summary>
		/// Returns null when neither a FormatJson method nor serialization info exists, which makes
		/// WriteValue throw. FindJsonWriter returns a method only for value types, so classes
		/// always use member serialization.
		/// </summary>
		static Action<IJsonWriter, object> BuildTypeWriter (Type b)
		{
			// Look for a FormatJson method
			var format = SerializationInfo.FindJsonWriter (b);
			if (format != null) {
				if (format.ReturnType == typeof(void)) {
					return delegate (IJsonWriter w, object o) {
						// void FormatJson(IJsonWriter) writes its own JSON through the writer.
						format.Invoke (o, new object[] { w });
					};
				}
				if (format.ReturnType == typeof(string)) {
					return delegate (IJsonWriter w, object o) {
						// The text returned by string FormatJson() is written as an escaped JSON
						// string.
						w.WriteString ((string)format.Invoke (o, new object[] { }));
					};
				}
			}

			// Otherwise serialize the type's members
			var si = SerializationInfo.GetSerializationInfo (b);
			if (si != null) {
				return si.WriteJson;
			}

			return null;
		}

		#endregion
	}
}
