/*
 * Wraps a non-generic IEnumerator so it can be used as IEnumerator<T>. Every call is forwarded,
 * and each element is cast when it is read.
 */
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro
{
	internal static class IEnumerableAdapter
	{
		public static IEnumerator<T> AsGeneric<T>(IEnumerator enumerator)
		{
			return new Helper<T>(enumerator);
		}

		private class Helper<T> : IEnumerator<T>
		{
			private readonly IEnumerator enumerator;

			public Helper(IEnumerator enumerator)
			{
				this.enumerator = enumerator;
			}

			public void Dispose()
			{
				// Do nothing.
			}

			public bool MoveNext()
			{
				return enumerator.MoveNext();
			}

			public void Reset()
			{
				enumerator.Reset();
			}

			public T Current
			{
				get
				{
					// The cast happens on each read, so an element of the wrong type throws
					// InvalidCastException here, not during MoveNext.
					return (T)enumerator.Current;
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return enumerator.Current;
				}
			}
		}
	}
}
