/*
 * Provides unmanaged buffers and reflection-based asynchronous calls. NativeBuffer allocates an
 * HGlobal block, copies byte arrays or UTF-16 strings into it, reads and writes primitives at byte
 * offsets, and frees the block on Dispose or finalization. AsyncMethodResult holds a delegate or
 * MethodInfo with its arguments. Start queues the call on the thread pool, and Execute stores the
 * result or the exception, then signals a ManualResetEvent. End waits on that event once and
 * returns the outcome, so Start must come first or End blocks forever.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using ComponentPro;

namespace ComponentPro.Net.BribeNex.iOS
{
	// Recreates existing marshalling functionality to support iOS

	internal class NativeBuffer : IDisposable
	{
		bool ownsMemory;

		int length;

		/// <summary>
		/// Start of the unmanaged block; reset to IntPtr.Zero on disposal, which makes repeated
		/// Dispose calls do nothing.
		/// </summary>
		IntPtr handle;

		public NativeBuffer(int size)
		{
			ownsMemory = true;
			length = size;
			// AllocHGlobal does not clear memory, so bytes never written hold leftover contents.
			handle = Marshal.AllocHGlobal(size);
		}

		internal void Write(byte[] source, int sourceIndex, int count, int offset)
		{
			// Offsets count bytes from the block start; callers must keep offset + count within
			// Length, since nothing here checks it.
			IntPtr dest = new IntPtr(handle.ToInt64() + offset);
			Marshal.Copy(source, sourceIndex, dest, count);
		}

		internal void Read(int offset, int count, byte[] destination, int destinationIndex)
		{
			IntPtr source = new IntPtr(handle.ToInt64() + offset);
			Marshal.Copy(source, destination, destinationIndex, count);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (handle != IntPtr.Zero)
			{
				if (ownsMemory)
				{
					Marshal.FreeHGlobal(handle);
				}
				handle = IntPtr.Zero;
			}
		}

		~NativeBuffer()
		{
			// Still frees the native block, because Dispose(bool) does not branch on disposing.
			Dispose(false);
		}

		// ================================================================
		// Marshal overloads 
		// ================================================================
		public static NativeBuffer FromBytes(byte[] data)
		{
			NativeBuffer e = new NativeBuffer(data.Length);
			e.Write(data, 0, data.Length, 0);
			return e;
		}

		public static NativeBuffer FromString(String value)
		{
			byte[] bytes = Encoding.Unicode.GetBytes(value);
			// The two extra bytes hold a UTF-16 terminator. For "ab" the four encoded bytes fill
			// offsets 0-3, and WriteInt16(4, 0) zeroes offsets 4-5, giving a 6-byte buffer.
			NativeBuffer e = new NativeBuffer(bytes.Length + 2);
			e.Write(bytes, 0, bytes.Length, 0);
			e.WriteInt16(bytes.Length, 0);
			return e;
		}

		public static String PtrToString(IntPtr ptr)
		{
			// Reads ANSI bytes up to the first null, whereas FromString writes UTF-16.
			return Marshal.PtrToStringAnsi(ptr);
		}

		public static String PtrToString(IntPtr ptr, int size)
		{
			return Marshal.PtrToStringAnsi(ptr, size);
		}

		internal byte[] ReadByteArray(int offset) {
			// Expects a 32-bit length at offset, followed at offset + IntPtr.Size by a pointer to
			// that many bytes. A length of zero yields an empty array without reading the pointer.
			int size = Marshal.ReadInt32(handle, offset);
			byte[] destination = new byte[size];

			if (size > 0)
				Marshal.Copy(ReadIntPtr(offset + IntPtr.Size), destination, 0, size);

			return destination;
		}

		public byte ReadByte(int offset) {
			return Marshal.ReadByte(handle, offset);
		}

		public short ReadInt16(int offset) {
			return Marshal.ReadInt16(handle, offset);
		}

		public int ReadInt32(int offset) {
			return Marshal.ReadInt32(handle, offset);
		}

		public long ReadInt64(int offset) {
			return Marshal.ReadInt64(handle, offset);
		}

		internal static long ReadInt64(IntPtr ptr, int offset) {
			return Marshal.ReadInt64(ptr, offset);
		}

		public IntPtr ReadIntPtr(int offset) {
			return Marshal.ReadIntPtr(handle, offset);
		}

		internal static IntPtr ReadIntPtr(IntPtr ptr, int offset) {
			return Marshal.ReadIntPtr(ptr, offset);
		}

		public byte[] ToArray()
		{
			// Copies all Length bytes, including any never written.
			byte[] bRet = new byte[length];
			Marshal.Copy(handle, bRet, 0, length);
			return bRet;
		}

		public IntPtr GetHandle()
		{
			return handle;
		}

		public void WriteByte(int offset, byte value)
		{
			Marshal.WriteByte(handle, offset, value);
		}

		public void WriteInt16(int offset, short value)
		{
			Marshal.WriteInt16(handle, offset, value);
		}

		public void WriteInt32(int offset, int value)
		{
			Marshal.WriteInt32(handle, offset, value);
		}

		public void WriteInt64(int offset, long value)
		{
			Marshal.WriteInt64(handle, offset, value);
		}

		internal static void WriteInt64(IntPtr ptr, int offset, long value)
		{
			Marshal.WriteInt64(ptr, offset, value);
		}

		public void WriteIntPtr(int offset, IntPtr value)
		{
			Marshal.WriteIntPtr(handle, offset, value);
		}

		internal static void WriteIntPtr(IntPtr ptr, int offset, IntPtr value)
		{
			Marshal.WriteIntPtr(ptr, offset, value);
		}

		public int Length
		{
			get
			{
				return length;
			}

		}
	}
}

namespace ComponentPro.Net.BribeNex.iOS
{
	internal class AsyncMethodResult : IAsyncResult, IDisposable
	{
		int completed;

		int endCalled;

		readonly AsyncCallback callback;

		Exception exception;

		readonly MethodInfo method;

		readonly string methodName;

		readonly object[] arguments;

		object result;

		readonly object asyncState;

		readonly object target;

		ManualResetEvent waitHandle = new ManualResetEvent(false);

		// From a delegate
		public AsyncMethodResult(string name, Delegate del, AsyncCallback asyncCallback, object state, params object[] args)
		{
			methodName = name;
			// Uses the delegate type's Invoke method so Execute can call it by reflection, with
			// the delegate itself as target.
			method = del.GetType().GetMethod("Invoke");
			target = del;
			callback = asyncCallback;
			asyncState = state;
			arguments = args;
		}

		// From a method
		public AsyncMethodResult(object instance, MethodInfo methodInfo, AsyncCallback asyncCallback, object state, params object[] args)
		{
			methodName = methodInfo.Name;
			method = methodInfo;
			target = instance;
			callback = asyncCallback;
			asyncState = state;
			arguments = args;

			// Only the argument count is checked here; argument types are checked when Invoke runs
			// in Execute.
			if (method.GetParameters().Length != arguments.Length)
				throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Unable to asynchronously call non-existent method {0}.", methodName));
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && !IsDisposed)
			{
				waitHandle.Close();
				waitHandle = null;
			}
		}

		public object End()
		{
			// Ensure that End can be called only once
			if (Interlocked.Exchange(ref endCalled, 1) != 0)
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "End{0} can only be called once for each asynchronous operation.", methodName));

			// Wait for the WaitHandle to become signaled.
			if (waitHandle != null)
			{
				waitHandle.WaitOne();
				
				// Close the wait handle.
				waitHandle.Close();
			}

			// A failure is returned rather than thrown, so callers must test whether the result is
			// an Exception.
			return exception ?? result;
		}

		public object End(object instance)
		{
			return End();
		}

		public object End(object instance, MethodInfo methodInfo)
		{
			// target != instance compares references, so the caller must pass the very object
			// given to the constructor.
			if (method.Name != methodInfo.Name || method.ReturnType != methodInfo.ReturnType || target != instance)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodInfo.Name));

			return End();
		}

		void Execute(object state)
		{
			try
			{
				result = method.Invoke(target, arguments);
			}
			catch (Exception e)
			{
				// Reflection wraps the called method's exception in TargetInvocationException;
				// unwrapping keeps the method's own exception.
				if (e is TargetInvocationException && e.InnerException != null)
					exception = e.InnerException;
				else
					exception = e;
			}
			finally
			{
				// Set in finally so waiters are released whether the call succeeded or threw. The
				// callback runs last on the pool thread.
				Interlocked.Exchange(ref completed, 1);
				waitHandle.Set();

				if (callback != null)
					callback(this);
			}
		}

		public void Start()
		{
			if (!ThreadPool.QueueUserWorkItem(Execute))
				throw new NotSupportedException("Unable to start asynchronous operation.");
		}

		// ================================================================
		// Properties 
		// ================================================================

		public object AsyncState
		{
			get
			{
				return asyncState;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return waitHandle;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		public bool IsCompleted
		{
			get
			{
				// CompareExchange with equal values acts as an atomic read of the flag set in
				// Execute.
				return Interlocked.CompareExchange(ref completed, 0, 0) != 0;
			}
		}

		public bool IsDisposed
		{
			get
			{
				// Only Dispose(true) nulls the handle; End closes it without nulling it.
				return waitHandle == null;
			}

		}

		internal string MethodName
		{
			get
			{
				return methodName;
			}
	
		}


	}
}
