using System;

namespace ComponentPro.Encryption
{
	/// <summary>
	/// Result of an asynchronous call, bound to the object and the method that began it.
	/// </summary>
	internal class AsyncResult : ExtendedAsyncResult<object>
	{
		private readonly object owner;
		private readonly string methodName;

		internal AsyncResult(object owner, string methodName, object asyncState)
			: base(asyncState)
		{
			this.owner = owner;
			this.methodName = methodName;
		}

		/// <summary>
		/// Gets the exception the operation ended with, or null.
		/// </summary>
		public Exception Error
		{
			get { return Exception; }
		}

		/// <summary>
		/// Checks that <paramref name="ar"/> was begun by <paramref name="methodName"/> on
		/// <paramref name="owner"/> and waits until it has finished.
		/// </summary>
		internal static AsyncResult ReadEnd(IAsyncResult ar, object owner, string methodName, params Enum[] methods)
		{
			if (ar == null)
				throw new ArgumentNullException("asyncResult");

			AsyncResult result = ar as AsyncResult;
			if (result == null || result.owner != owner || result.methodName != methodName)
				throw new ArgumentException("The IAsyncResult object was not returned from the corresponding asynchronous method on this class.", "asyncResult");

			result.Wait();
			return result;
		}
	}
}
