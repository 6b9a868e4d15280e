using System;


using System.Runtime.Serialization;

namespace ComponentPro.IO
{
	#region Public classes

	#region class  FileSystemNotSupportedException

	/// <summary>
	/// Thrown when there is an attempt to apply unsupported operation.
	/// </summary>
	[Serializable]
	public class FileSystemNotSupportedException : FileSystemException
	{
		#region Internal methods

		/// <summary>
		/// Internal constructors all use the NotSupported status and differ only in which context
		/// (details, progress item or file) is attached.
		/// </summary>
		internal FileSystemNotSupportedException(string operation)
			: base(
			string.Format("The '{0}' operation is not supported.", operation),
			FileSystemExceptionStatus.NotSupported
		) { }

		/// <summary>
		/// With a null operation only the details text is the message; otherwise the details follow
		/// the standard sentence after a space.
		/// </summary>
		internal FileSystemNotSupportedException(string operation, string details)
			: base(
			operation != null 
				? string.Format("The '{0}' operation is not supported.", operation) + " " + details
				: details,
			FileSystemExceptionStatus.NotSupported
		) { }

		internal FileSystemNotSupportedException(string operation, ProgressFileItem progressFileItem)
			: base(
			string.Format("The '{0}' operation is not supported.", operation),
			null,
			FileSystemExceptionStatus.NotSupported,
			false,
			progressFileItem
		) { }

		internal FileSystemNotSupportedException(string operation, FileInfoBase file)
			: base(
			string.Format("The '{0}' operation is not supported.", operation),
			null,
			FileSystemExceptionStatus.NotSupported,
			file,
			null
		) { }
		
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="FileSystemNotSupportedException"/> class with serialized data.
		/// </summary>
		protected FileSystemNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	#endregion

	#region class FileSystemOperationCanceledException

	/// <summary>
	/// Thrown when a file system operation has been canceled.
	/// </summary>
	[Serializable]
	public class FileSystemOperationCanceledException : FileSystemException
	{
		#region Internal methods
	
		/// <summary>
		/// The true flag marks this as cancellation; unlike the other constructors, the status is
		/// chosen by the caller here.
		/// </summary>
		internal FileSystemOperationCanceledException(string message, FileSystemExceptionStatus examinationStatus,
			FileInfoBase file) : base(message, null, examinationStatus, true, file, null) { }

		/// <summary>
		/// A null progress item is allowed; the source and destination files are then both null.
		/// </summary>
		internal FileSystemOperationCanceledException(string message, ProgressFileItem progressFileItem) 
			: base(
			message,
			null,
			FileSystemExceptionStatus.OperationCanceled,
			true,
			progressFileItem != null ? progressFileItem.SourceFileInfo : null,
			progressFileItem != null ? progressFileItem.DestinationFileInfo : null
		) { }
		
		#endregion


		/// <summary>
		/// Initializes a new instance of the <see cref="FileSystemOperationCanceledException"/> class with a specified error
		/// message.
		/// </summary>
		public FileSystemOperationCanceledException(string message, FileInfoBase file) : base(message, null,
			FileSystemExceptionStatus.OperationCanceled, true, file, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FileSystemOperationCanceledException"/> class with serialized data.
		/// </summary>
		protected FileSystemOperationCanceledException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	#endregion

	#endregion
}
