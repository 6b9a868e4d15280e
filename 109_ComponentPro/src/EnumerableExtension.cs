/*
 * Extension helpers over sequences. ForEach runs an action on each item right away. The two
 * AppendLast overloads return lazy iterators: one yields the given value first and then the source
 * items, and the other calls the action on each item just before yielding it. Each public method
 * checks its arguments and then hands off to a private iterator. Without that split, a null
 * argument would only throw once the caller starts enumerating.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace System.Buffers\u0031
{
	internal static class EnumerableExtension
	{
		/// <param name="pSource"></param>
		/// <param name="pAction"></param>
		public static void ForEach<T0>(this IEnumerable<T0> pSource, Action<T0> pAction)
		{
			
			if (pSource is null) throw new ArgumentNullException("source");
			if (pAction is null) throw new ArgumentNullException("action");
			// The null checks above have already passed, so the loop runs with valid inputs and
			// walks the whole source at once.
			ForEachExecute<T0>(pSource, pAction);
		}

		
		private static void ForEachExecute<T0>(IEnumerable<T0> source, Action<T0> action)
		{
			foreach (T0 item in source)
			{
				action(item);
			}
		}
		

		
		public static IEnumerable<T0> AppendLast<T0>(
			this IEnumerable<T0> pEnumerables, 
			T0 pVal
		)
		{
			if (pEnumerables is null) throw new ArgumentNullException("values");
			
			return AppendLastExecute<T0>(pEnumerables, pVal);
		}

		private static IEnumerable<T0> AppendLastExecute<T0>(
			IEnumerable<T0> pEnumerables,
			T0 pVal
		)
		{
			// The value comes out ahead of every source item. For example, source [b, c] with
			// value a yields a, b, c.
			yield return pVal;
			foreach (T0 enumerable in pEnumerables)
			{
				yield return enumerable;
			}
		}

		public static IEnumerable<T0> AppendLast<T0>(
			this IEnumerable<T0> pEnumerables, 
			Action<T0> pAction
		)
		{
			if (pEnumerables is null) throw new ArgumentNullException("source");
			if (pAction is null) throw new ArgumentNullException("action");
			
			return AppendLastExecute<T0>(pEnumerables, pAction);
		}
		
		private static IEnumerable<T0> AppendLastExecute<T0>(
			IEnumerable<T0> pEnumerables,
			Action<T0> pAction
		)
		{
			foreach (T0 enumerable in pEnumerables)
			{
				// The action runs only as the consumer pulls each item. If the result is never
				// enumerated, the action never runs.
				pAction(enumerable);
				yield return enumerable;
			}
		}
	}
}
