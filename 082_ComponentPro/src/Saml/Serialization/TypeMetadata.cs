using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ComponentPro.Saml.Serialization
{
	/// <summary>
	/// Caching helper for past reflection operations
	/// </summary>
	internal class TypeMetadata<T0, T1>
	{
		Dictionary<T0, T1> cache = new Dictionary<T0, T1>();

		/// <summary>
		/// Not thread-safe: concurrent callers can run the factory more than once, and an
		/// unsynchronised Dictionary can be corrupted by parallel writes.
		/// </summary>
		public T1 GetOrAdd(T0 key, Func<T1> valueFactory)
		{
			T1 result;
			if (cache.TryGetValue(key, out result))
				return result;

			// Repeats the check above; it only matters if access were synchronised by callers.
			if (!cache.TryGetValue(key, out result))
			{
				result = valueFactory();
				cache[key] = result;
			}

			return result;
		}

		public bool TryGetValue(T0 key, out T1 value)
		{
			return cache.TryGetValue(key, out value);
		}

		public void Add(T0 key, T1 value)
		{
			cache[key] = value;
		}
	}

	/// <summary>
	/// Helper methods for Json serialization
	/// </summary>
	internal static class JsonHelpers
	{
		public static IEnumerable<MemberInfo> ReflectionMembersOf(Type a)
		{
			if (a == null)
				return new FieldInfo[] { };

			// DeclaredOnly plus recursion into BaseType picks up private members of base classes,
			// which a flat GetMembers call omits.
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			return a.GetMembers(flags).Where(m => m is FieldInfo || m is PropertyInfo )
                .Concat(ReflectionMembersOf(a.BaseType));

		}

		/// <summary>
		/// Returns the implemented interface built from the given generic definition, or null.
		/// JsonHelpers.GetGenericInterface(typeof(Dictionary&lt;int, string&gt;), typeof(IDictionary&lt;,&gt;)) == typeof(IDictionary&lt;int, string&gt;)
		/// </summary>
		public static Type GetGenericInterface(Type type, Type baseType)
		{
			foreach (Type t in type.GetInterfaces())
				if (t.IsGenericType && t.GetGenericTypeDefinition() == baseType)
					return t;

			return null;
		}

		public static bool IsPublicHasValueFieldOrProperty(MemberInfo member)
		{
			var field = member as FieldInfo;
			if (field != null)
				return field.IsPublic;

			var prop = member as PropertyInfo;
			if (prop != null)
			{
				var getter = prop.GetGetMethod(true);
				return getter != null && getter.IsPublic;
			}
			return false;
		}

		/// <summary>
		/// Translates IList&lt;&gt; into List&lt;&gt; and IDictionary&lt;string, *&gt; into Dictionary&lt;string, *&gt;, everything else is left unchanged.
		/// </summary>
		public static Type ConvertAbstractInterfacesToRealTypes(Type raw)
		{
			// IList<type> -> List<type>
			// IDictionary<string, type> -> Dictionary<string, type>
			// IEnumerable -> List<object>
			// IDictionary -> Dictionary<string, object>
			if (raw.IsGenericType)
			{
				var tDef = raw.GetGenericTypeDefinition();
				if (tDef == typeof(IList<>))
					return typeof(List<>).MakeGenericType(raw.GetGenericArguments());
				if (tDef == typeof(IDictionary<,>) && raw.GetGenericArguments()[0] == typeof(string))
					return typeof(Dictionary<,>).MakeGenericType(raw.GetGenericArguments());
			}

			if (raw == typeof(System.Collections.IEnumerable))
				return typeof(List<object>);

			if (raw == typeof(System.Collections.IDictionary))
				return typeof(Dictionary<string, object>);

			return raw;
		}

		/// <summary>
		/// Converts from javascript milliseconds to c# DateTime
		/// </summary>
		public static DateTime DateTimeFromMs(long ms)
		{
			// The result has Kind Unspecified; the epoch is not marked as UTC.
			return new DateTime(1970, 1, 1).AddMilliseconds(ms);
		}

		/// <summary>
		/// Converts from c# DateTime to javascript milliseconds
		/// </summary>
		public static long MsFromDateTime(DateTime dt)
		{
			// Fractional milliseconds are truncated toward zero, e.g. 1.9 ms gives 1.
			return (long)dt.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
		}
	}
}
