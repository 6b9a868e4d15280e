/*
 * Describes, per type, which fields and properties go to and from JSON and under which keys.
 * GetSerializationInfo builds the member list once per type from JsonAttribute and
 * JsonExcludeAttribute and caches it; JsonWriter calls WriteJson to emit an object, and
 * ReadFromJson drives a dictionary read, matching each key to a member through TryGetMember.
 * Optional interfaces on the value can add output around its members, handle keys themselves, or
 * run code before and after reading.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;

namespace ComponentPro.Saml.Serialization
{
	/// <summary>
	/// One serialized member: its JSON key, flags from its attribute, and accessor delegates made
	/// when Member is set.
	/// </summary>
	internal class SerializationInfoMember
	{
		public string Key;
		/// <summary>
		/// When reading, a non-null current value is filled in place instead of being replaced;
		/// Build rejects this on value-type members.
		/// </summary>
		public bool KeepInstance;
		/// <summary>
		/// Skipped when writing, but still matched and set when reading.
		/// </summary>
		public bool Deprecated;


		#region Member

		MemberInfo m_Member;

		public MemberInfo Member {
			get { return m_Member; }
			// Setting Member is what creates GetValue and SetValue, so it must come before either
			// is used. Any MemberInfo that is not a PropertyInfo is cast to FieldInfo.
			set {
				this.m_Member = value;
				if (m_Member is PropertyInfo) {
					GetValue = member => {
						return ((PropertyInfo)m_Member).GetValue (member, null);
					};
					SetValue = (member, val) => {
						((PropertyInfo)m_Member).SetValue (member, val, null);
					};
				} else {
					GetValue = ((FieldInfo)m_Member).GetValue;
					SetValue = ((FieldInfo)m_Member).SetValue;
				}
			}
		}

		public Type MemberType {
			get {
				if (Member is PropertyInfo) {
					return ((PropertyInfo)Member).PropertyType;
				}
				return ((FieldInfo)Member).FieldType;
			}
		}
		#endregion

		#region Serialization methods

		public Action<object, object> SetValue;

		public Func<object, object> GetValue;

		#endregion
	}


	internal class SerializationInfo
	{
		/// <summary>
		/// Never empty in instances made by Build, which returns null instead.
		/// </summary>
		public List<SerializationInfoMember> Members;

		/// <summary>
		/// One entry per type shared by all callers; a null result is stored too, so such a type is
		/// not examined again.
		/// </summary>
		static TypeMetadata<Type, SerializationInfo> cache = new TypeMetadata<Type, SerializationInfo> ();

		/// <summary>
		/// Public and non-public instance methods both count; void FormatJson(IJsonWriter) is
		/// preferred over string FormatJson() when both exist.
		/// </summary>
		public static MethodInfo FindJsonWriter (Type b)
		{
			// Only value types are searched for a FormatJson method
			if (b.IsValueType) {

				// Look for a 'void FormatJson (IJsonWriter)' method
				var format = b.GetMethod ("FormatJson", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[] { typeof(IJsonWriter) }, null);
				if (format != null && format.ReturnType == typeof(void)) {
					return format;
				}

				// Look for a 'string FormatJson ()' method
				format = b.GetMethod ("FormatJson", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[] { }, null);
				if (format != null && format.ReturnType == typeof(string)) {
					return format;
				}
			}

			return null;
		}

		/// <summary>
		/// A ParseJson method must return exactly type b; one whose return type is only a base type
		/// is ignored.
		/// </summary>
		public static MethodInfo FindJsonReader (Type b)
		{
			// Look for a static ParseJson method
			// Search order determines the priority in the case of multiple overrides
			var parse = b.GetMethod ("ParseJson", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { typeof(IJsonReader) }, null);
			if (parse != null && parse.ReturnType == b) {
				return parse;
			}
			parse = b.GetMethod ("ParseJson", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { typeof(string) }, null);
			if (parse != null && parse.ReturnType == b) {
				return parse;
			}

			return null;
		}

		/// <summary>
		/// The hooks run inside the object, so what they write becomes part of it. Keys are written
		/// unescaped, in member-list order.
		/// </summary>
		public void WriteJson (IJsonWriter w, object value)
		{
			w.WriteObject (delegate {
				var before = value as IJsonBeforeWrite;
				if (before != null)
					before.JsonBeforeWrite (w);

				foreach (var member in Members.Where (m => !m.Deprecated)) {
					w.WriteRawDictionaryElement (member.Key);
					w.WriteValue (member.GetValue (value));
				}

				var after = value as IJsonAfterWrite;
				if (after != null)
					after.JsonAfterWrite (w);
			});
		}

		public void ReadFromJson (IJsonReader input, object result)
		{
			var before = result as IJsonBeforeRead;
			if (before != null)
				before.JsonBeforeRead (input);

			input.ReadDictionary (key => OnReadFromJson (input, result, key));

			var after = result as IJsonAfterRead;
			if (after != null)
				after.JsonAfterRead (input);
		}

		/// <summary>
		/// Index of the previous match, kept across lookups; it is only a starting point, so a
		/// stale value still gives correct results.
		/// </summary>
		int lastMember;
		/// <summary>
		/// Scans every member once, starting at lastMember and wrapping around. Keys that arrive in
		/// member order hit on the second probe: with members a, b, c and lastMember 1, searching c
		/// probes index 1 then 2.
		/// </summary>
		bool TryGetMember (string name, out SerializationInfoMember result)
		{
			for (int i = 0; i < Members.Count; i++) {
				// Start searching at the last match
				var currentIndex = ((i + lastMember) % Members.Count);
				var member = Members [currentIndex];
				if (member.Key == name) {
					lastMember = currentIndex;
					result = member;
					return true;
				}
			}

			result = null;
			return false;
		}

		/// <summary>
		/// An IJsonReadProperty value that returns true has handled the key itself. A key with no
		/// matching member is not acted on here.
		/// </summary>
		public void OnReadFromJson (IJsonReader input, object value, string key)
		{
			var wr = value as IJsonReadProperty;
			if (wr != null && wr.JsonOnReadProperty (input, key))
				return;

			SerializationInfoMember member;
			if (TryGetMember (key, out member)) {
				object val;
				// With KeepInstance and a non-null current value, the JSON is read into that
				// object and the member is not reassigned; a null value falls through to a normal
				// read.
				if (member.KeepInstance) {
					var original = member.GetValue (value);
					if (original != null) {
						// Keep the original instance rather than override it
						input.ReadInto (original);
						return;
					}
				}
				// ReadValue gets the declared member type, not the runtime type of the current
				// value.
				val = input.ReadValue (member.MemberType);
				member.SetValue (value, val);
			}
		}

		/// <summary>
		/// Members come from the whole inheritance chain. If the type or a base carries
		/// JsonAttribute, or no member does, every public field and every property with a public
		/// getter is taken; otherwise only marked members are. JsonExcludeAttribute always drops a
		/// member. Default keys lower-case the first letter: UserName gives userName.
		/// </summary>
		public static SerializationInfo GetSerializationInfo (Type b)
		{
			return cache.GetOrAdd (b, () => {
				var allMembers = JsonHelpers.ReflectionMembersOf (b);
				bool typeMarked = b.GetCustomAttributes (typeof(JsonAttribute), true).OfType<JsonAttribute> ().Any ();
				bool anyMemberMarked = allMembers.Any (m => m.GetCustomAttributes (typeof(JsonAttribute), false).OfType<JsonAttribute> ().Any ());
				bool includeAll = typeMarked || !anyMemberMarked;

				return Build (b, m => {
					if (m.GetCustomAttributes (typeof(JsonExcludeAttribute), false).Any ())
						return null;

					var attr = (JsonAttribute)m.GetCustomAttributes (typeof(JsonAttribute), false).FirstOrDefault ();
					if (attr != null) {
						return new SerializationInfoMember {
							Member = m,
							Key = attr.Key ?? m.Name.Substring (0, 1).ToLower () + m.Name.Substring (1),
							KeepInstance = attr.KeepInstance,
							Deprecated = attr.Deprecated,
						};
					}

					if (includeAll && JsonHelpers.IsPublicHasValueFieldOrProperty (m)) {
						return new SerializationInfoMember {
							Member = m,
							Key = m.Name.Substring (0, 1).ToLower () + m.Name.Substring (1),
						};
					}

					return null;
				});
			});
		}

		/// <summary>
		/// Returns null when memberBuilder accepts no member, which makes JsonWriter throw for that
		/// type.
		/// </summary>
		public static SerializationInfo Build (Type b, Func<MemberInfo, SerializationInfoMember> memberBuilder)
		{
			// Picks up all private, public, and inherited.
			var members = JsonHelpers.ReflectionMembersOf (b)
                .Select (m => memberBuilder (m))
				.Where (m => m != null)
				.ToList ();

			// A KeepInstance member of value type fails the whole build, so the error appears the
			// first time the type is serialized or read.
			var keepInstance = members.FirstOrDefault (m => m != null && m.KeepInstance && m.MemberType.IsValueType);
			if (keepInstance != null)
				throw new InvalidOperationException (
					string.Format ("KeepInstance=true can only be applied to reference types ({0}.{1})", b.FullName, keepInstance.Member));

			if (!members.Any ())
				return null;

			return new SerializationInfo { Members = members };
		}

	}
}
