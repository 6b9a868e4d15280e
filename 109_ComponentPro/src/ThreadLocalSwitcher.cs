/*
 * Sets a thread-local value for the lifetime of a using block and resets it to default when
 * disposed.
 */
using System.Threading;

namespace System.Buffers\u0031
{
	internal struct ThreadLocalSwitcher<T0> : IDisposable
	{
		private readonly ThreadLocal<T0> _threadLocal;
		
		public ThreadLocalSwitcher(T0 pValue, ThreadLocal<T0> pLocal)
		{
			_threadLocal = pLocal;
			pLocal.Value = pValue;
		}

		void IDisposable.Dispose()
		{
			_threadLocal.Value = default!;
		}
	}
}
