using System;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using ComponentPro;
using FS = ComponentPro.IO;
namespace ComponentPro.Net
{
public partial class Ftp : FS.FileSystem, FS.IRemoteFileSystem
{
#region Methods
#region async methods

/// <summary>
/// Uploads a file from source stream to the server asynchronously.
/// </summary>
public Task<long> UploadFileAsync
	(Stream sourceStream, string remotePath, object userState)
{
	// Every overload without a callback routes completion through OnUploadFileCompleted. An
	// overload that takes an explicit callback uses that callback in its place, so the handler
	// below is not called for it.
	return UploadFileAsync(sourceStream, remotePath,
		new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), userState);
}
/// <summary>
/// Uploads a file from source stream to the server asynchronously.
/// </summary>
public Task<long> UploadFileAsync
	(Stream sourceStream, string remotePath)
{
	return UploadFileAsync(sourceStream, remotePath,
		new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), null);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
public Task<long> UploadFileAsync
	(string localPath, string remotePath,
	ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	// c_JDF takes its arguments in a different order from this method: remote path first, then
	// local path, then remote offset before local offset. Here both offsets are 0 and the length
	// is -1, which is the value every overload without a length argument passes.
	return c_JDF(remotePath, localPath,
		0, 0, -1, callback, userState);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
public Task<long> UploadFileAsync
	(string localPath, string remotePath, object userState)
{
	return UploadFileAsync(localPath, remotePath,
		new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), userState);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
public Task<long> UploadFileAsync
	(string localPath, string remotePath)
{
	return UploadFileAsync(localPath, remotePath,
		new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), null);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(Stream sourceStream, string remotePath,
	long remoteOffset, long length,
	ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	// The stream form of c_JDF has no local offset, only the remote offset and the length. Where
	// the data is read from in sourceStream is left to that call.
	return c_JDF(remotePath, sourceStream,
		remoteOffset, length, callback, userState);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(Stream sourceStream, string remotePath,
	long remoteOffset, long length, object userState)
{
	return UploadFileAsync(sourceStream, remotePath,
		remoteOffset, length,
		new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), userState);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(Stream sourceStream, string remotePath,
	long remoteOffset, long length)
{
	return UploadFileAsync(sourceStream, remotePath,
		remoteOffset, length,
		new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), null);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(Stream sourceStream, string remotePath,
	long remoteOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	// Without a length argument, -1 is passed, just as in the path-based overloads.
	return c_JDF(remotePath, sourceStream,
		remoteOffset, -1, callback, userState);

}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(Stream sourceStream, string remotePath, long remoteOffset, object userState)
{
	return UploadFileAsync(sourceStream, remotePath,
		remoteOffset, new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), userState);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(Stream sourceStream, string remotePath, long remoteOffset)
{
	return UploadFileAsync(sourceStream, remotePath,
		remoteOffset, new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), null);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(string localPath, string remotePath, long localOffset, long remoteOffset,
	long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	// The public parameters list localOffset before remoteOffset, but c_JDF takes remoteOffset
	// first. Keep this swap when editing, or a resumed upload starts at the wrong position on both
	// sides. For example, localOffset 100 and remoteOffset 0 must arrive at c_JDF as 0, 100.
	return c_JDF(remotePath, localPath,
		remoteOffset, localOffset, length, callback, userState);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(string localPath, string remotePath, long localOffset, long remoteOffset,
	long length, object userState)
{
	return UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, length,
		new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), userState);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(string localPath, string remotePath, long localOffset,
	long remoteOffset, long length)
{
	return UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, length,
		new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), null);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(string localPath, string remotePath, long localOffset,
	long remoteOffset, ExtendedAsyncCompletedEventHandler<long> callback,
	object userState)
{
	// The same reordering applies here: remoteOffset goes before localOffset, and length is -1.
	return c_JDF(remotePath, localPath,
		remoteOffset, localOffset, -1, callback, userState);

}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(string localPath, string remotePath, long localOffset,
	long remoteOffset, object userState)
{
	return UploadFileAsync(localPath, remotePath, localOffset,
		remoteOffset, new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), userState);
}
/// <summary>
/// Uploads a file to the server asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted upload.</remarks>
public Task<long> UploadFileAsync
	(string localPath, string remotePath, long localOffset, long remoteOffset)
{
	// This calls the seven-argument overload directly with length -1. That gives the same c_JDF
	// call as the five-argument overload that takes a callback.
	return UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, -1,
		new ExtendedAsyncCompletedEventHandler<long>(OnUploadFileCompleted), null);
}

/// <summary>
/// Occurs when an asynchronous DownloadFileAsync operation completes.
/// </summary>
[Description("Occurs when an asynchronous DownloadFileAsync operation completes.")]
public event ExtendedAsyncCompletedEventHandler<long> DownloadFileCompleted;

/// <summary>
/// Raises the ComponentPro.Net.Ftp.DownloadFileCompleted event.
/// </summary>
/// <param name="sender">Event sender.</param>
/// <param name="e">Event arguments.</param>
protected virtual void OnDownloadFileCompleted(object sender,
	ExtendedAsyncCompletedEventArgs<long> e)
{
	// The delegate is copied to a local before the null test. If another thread removes the last
	// subscriber between the test and the call, the copy is still invoked and no
	// NullReferenceException occurs.
	ExtendedAsyncCompletedEventHandler<long> h = DownloadFileCompleted;
	if (h != null) h(sender, e);
}
Task<long> DownloadFileAsyncCore
	(string remotePath, string localPath, long remoteOffset, long localOffset, long length,
	ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	// c_GDF runs on the caller's thread before the operation is handed to c_RU.c_WHA. Any
	// exception it throws reaches the caller directly rather than through the returned task.
	c_GDF(remotePath, localPath, remoteOffset, localOffset, length);
	// The number and the object array are passed on together, and the array lists the arguments in
	// parameter order. Any reordering here has to be matched wherever the array for this operation
	// is unpacked.
	return c_RU.c_WHA<long>(this, callback, userState, c_LHA, 22,
		new object[] { remotePath, localPath, remoteOffset, localOffset, length });
}
Task<long> DownloadFileAsyncCore
	(string remotePath, Stream outputStream, long remoteOffset, long length,
	ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	c_GDF(remotePath, outputStream, remoteOffset, length);
	// The stream form has its own number and a shorter array: there is no local offset, so length
	// follows remoteOffset directly.
	return c_RU.c_WHA<long>(this, callback, userState, c_LHA, 23,
		new object[] { remotePath, outputStream, remoteOffset, length });
}
/// <summary>
/// Downloads a file to the output stream asynchronously.
/// </summary>
public Task<long> DownloadFileAsync
	(string remotePath, Stream outputStream,
	ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	// Without an offset, the stream download starts at remote position 0, and -1 is the length
	// used when none is given.
	return DownloadFileAsyncCore(remotePath, outputStream,
		0, -1, callback, userState);
}
/// <summary>
/// Downloads a file to the output stream asynchronously.
/// </summary>
public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, object userState)
{
	// DownloadFileCompleted is raised only through OnDownloadFileCompleted. When a caller supplies
	// its own callback, the event fires only if that callback raises it.
	return DownloadFileAsync
		(remotePath, outputStream, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), userState);
}
/// <summary>
/// Downloads a file to the output stream asynchronously.
/// </summary>
public Task<long> DownloadFileAsync(string remotePath, Stream outputStream)
{
	return DownloadFileAsync
		(remotePath, outputStream, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), null);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
public Task<long> DownloadFileAsync
	(string remotePath, string localPath,
	ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	// Both offsets are 0 and the length is -1, the same defaults the upload overloads use.
	return DownloadFileAsyncCore(remotePath, localPath, 0, 0, -1, callback, userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
public Task<long> DownloadFileAsync(string remotePath, string localPath, object userState)
{
	return DownloadFileAsync(remotePath, localPath,
		new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
public Task<long> DownloadFileAsync(string remotePath, string localPath)
{
	return DownloadFileAsync(remotePath, localPath,
		new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), null);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, Stream outputStream, long remoteOffset,
	ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	return DownloadFileAsyncCore(remotePath, outputStream,
		remoteOffset, -1, callback, userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, Stream outputStream, long remoteOffset, object userState)
{
	return DownloadFileAsync(remotePath, outputStream, remoteOffset,
		new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset)
{
	return DownloadFileAsync(remotePath, outputStream, remoteOffset,
		new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), null);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, string localPath, long remoteOffset, long localOffset,
	ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	// Unlike the upload path, the download core takes remoteOffset before localOffset in its
	// public order too, so no swap happens here.
	return DownloadFileAsyncCore(remotePath, localPath, remoteOffset, localOffset, -1,
		callback, userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, string localPath, long remoteOffset, long localOffset,
	object userState)
{
	return DownloadFileAsync(remotePath, localPath,
		remoteOffset, localOffset,
		new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, string localPath, long remoteOffset, long localOffset)
{
	return DownloadFileAsync(remotePath, localPath,
		remoteOffset, localOffset,
		new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), null);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, string localPath, long remoteOffset, long localOffset,
	long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	return DownloadFileAsyncCore(remotePath, localPath, remoteOffset, localOffset, length,
		callback, userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, string localPath, long remoteOffset, long localOffset,
	long length, object userState)
{
	return DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset,
		length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, string localPath, long remoteOffset, long localOffset,
	long length)
{
	return DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset,
		length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), null);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, Stream outputStream, long remoteOffset, long length,
	ExtendedAsyncCompletedEventHandler<long> callback, object userState)
{
	return DownloadFileAsyncCore(remotePath, outputStream,
		remoteOffset, length, callback, userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, Stream outputStream,
	long remoteOffset, long length, object userState)
{
	return DownloadFileAsync(remotePath, outputStream,
		remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), userState);
}
/// <summary>
/// Downloads a file asynchronously.
/// </summary>
/// <remarks>This function restarts an interrupted download.</remarks>
public Task<long> DownloadFileAsync
	(string remotePath, Stream outputStream,
	long remoteOffset, long length)
{
	return DownloadFileAsync(remotePath, outputStream,
		remoteOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnDownloadFileCompleted), null);
}

/// <summary>
/// Occurs when an asynchronous KeepAliveAsync operation completes.
/// </summary>
[Description("Occurs when an asynchronous KeepAliveAsync operation completes.")]
public event AsyncCompletedEventHandler KeepAliveCompleted;

/// <summary>
/// Raises the ComponentPro.Net.Ftp.KeepAliveCompleted event.
/// </summary>
/// <param name="sender">Event sender.</param>
/// <param name="e">Event arguments.</param>
protected virtual void OnKeepAliveCompleted(object sender, AsyncCompletedEventArgs e)
{
	// This is the same copy-then-test pattern used in OnDownloadFileCompleted, for the same
	// reason.
	AsyncCompletedEventHandler h = KeepAliveCompleted;
	if (h != null) h(sender, e);
}
/// <summary>
/// Sends a No-Operation command to keep the control connection alive.
/// </summary>
public Task KeepAliveAsync(AsyncCompletedEventHandler callback, object userState)
{
	// Keep-alive has no arguments and no result. It returns a plain Task, and its event carries
	// AsyncCompletedEventArgs without a value.
	return c_RU.c_WHA(this, callback, userState, c_LHA, 19, new object[0]);
}
/// <summary>
/// Sends a No-Operation command to keep the control connection alive.
/// </summary>
public Task KeepAliveAsync(object userState)
{
	// The overloads without a callback make KeepAliveCompleted fire. A custom callback replaces
	// OnKeepAliveCompleted.
	return KeepAliveAsync(new AsyncCompletedEventHandler(OnKeepAliveCompleted), userState);
}
/// <summary>
/// Sends a No-Operation command to keep the control connection alive.
/// </summary>
public Task KeepAliveAsync()
{
	return KeepAliveAsync(new AsyncCompletedEventHandler(OnKeepAliveCompleted), null);
}

/// <summary>
/// Occurs when an asynchronous GetServerTimeDifference operation completes.
/// </summary>
[Description("Occurs when an asynchronous GetServerTimeDifference operation completes.")]
public event ExtendedAsyncCompletedEventHandler<TimeSpan> GetServerTimeDifferenceCompleted;

/// <summary>
/// Raises the ComponentPro.Net.Ftp.GetServerTimeDifferenceCompleted event.
/// </summary>
/// <param name="sender">Event sender.</param>
/// <param name="e">Event arguments.</param>
protected virtual void OnGetServerTimeDifferenceCompleted(object sender,
	ExtendedAsyncCompletedEventArgs<TimeSpan> e)
{
	ExtendedAsyncCompletedEventHandler<TimeSpan> h = GetServerTimeDifferenceCompleted;
	if (h != null) h(sender, e);
}
/// <summary>
/// Gets the difference between the server time and the client time.
/// </summary>
public Task<TimeSpan> GetServerTimeDifferenceAsync
	(ExtendedAsyncCompletedEventHandler<TimeSpan> callback, object userToken)
{
	// userToken plays the same role as userState in the other methods; it is handed through to
	// c_RU.c_WHA unchanged.
	return c_RU.c_WHA<TimeSpan>(this, callback, userToken, c_LHA, 6, new object[0]);
}
/// <summary>
/// Gets the difference between the server time and the client time.
/// </summary>
public Task<TimeSpan> GetServerTimeDifferenceAsync(object userToken)
{
	return GetServerTimeDifferenceAsync
		(new ExtendedAsyncCompletedEventHandler<TimeSpan>(OnGetServerTimeDifferenceCompleted), userToken);
}
/// <summary>
/// Gets the difference between the server time and the client time.
/// </summary>
public Task<TimeSpan> GetServerTimeDifferenceAsync()
{
	return GetServerTimeDifferenceAsync(new ExtendedAsyncCompletedEventHandler<TimeSpan>(OnGetServerTimeDifferenceCompleted), null);
}

/// <summary>
/// Occurs when an asynchronous GetDownloadStreamAsync operation completes.
/// </summary>
[Description("Occurs when an asynchronous GetDownloadStreamAsync operation completes.")]
public event ExtendedAsyncCompletedEventHandler<Stream> GetDownloadStreamCompleted;

/// <summary>
/// Raises the ComponentPro.Net.Ftp.GetDownloadStreamCompleted event.
/// </summary>
/// <param name="sender">Event sender.</param>
/// <param name="e">Event arguments.</param>
protected virtual void OnGetDownloadStreamCompleted(object sender,
	ExtendedAsyncCompletedEventArgs<Stream> e)
{
	ExtendedAsyncCompletedEventHandler<Stream> h = GetDownloadStreamCompleted;
	if (h != null) h(sender, e);
}
/// <summary>
/// Gets a download stream.
/// </summary>
public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin,
	long offset, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState)
{
	// The path is checked before anything is queued, so a bad path throws from this call and no
	// task is started.
	FS.FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
	// origin and offset are checked together on the caller's thread, ahead of queuing.
	c_EJ.c_SFD(origin, offset);
	return c_RU.c_WHA<Stream>(this, callback, userState, c_LHA, 18,
		new object[] { remotePath, origin, offset });
}
/// <summary>
/// Gets a download stream.
/// </summary>
public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin,
	long offset, object userState)
{
	return GetDownloadStreamAsync(remotePath, origin, offset,
		new ExtendedAsyncCompletedEventHandler<Stream>(OnGetDownloadStreamCompleted), userState);
}
/// <summary>
/// Gets a download stream.
/// </summary>
public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin,
	long offset)
{
	return GetDownloadStreamAsync(remotePath, origin, offset,
		new ExtendedAsyncCompletedEventHandler<Stream>(OnGetDownloadStreamCompleted), null);
}
/// <summary>
/// Gets a download stream.
/// </summary>
public Task<Stream> GetDownloadStreamAsync(string remotePath,
	ExtendedAsyncCompletedEventHandler<Stream> callback, object userState)
{
	// SeekOrigin.Begin with offset 0 means the stream starts at the first byte of the remote file.
	return GetDownloadStreamAsync(remotePath, SeekOrigin.Begin, 0,
		callback, userState);
}
/// <summary>
/// Gets a download stream.
/// </summary>
public Task<Stream> GetDownloadStreamAsync(string remotePath, object userState)
{
	return GetDownloadStreamAsync(remotePath, new ExtendedAsyncCompletedEventHandler<Stream>(OnGetDownloadStreamCompleted), userState);
}
/// <summary>
/// Gets a download stream.
/// </summary>
public Task<Stream> GetDownloadStreamAsync(string remotePath)
{
	return GetDownloadStreamAsync(remotePath, new ExtendedAsyncCompletedEventHandler<Stream>(OnGetDownloadStreamCompleted), null);
}

/// <summary>
/// Occurs when an asynchronous GetUploadStreamAsync operation completes.
/// </summary>
[Description("Occurs when an asynchronous GetUploadStreamAsync operation completes.")]
public event ExtendedAsyncCompletedEventHandler<Stream> GetUploadStreamCompleted;

/// <summary>
/// Raises the ComponentPro.Net.Ftp.GetUploadStreamCompleted event.
/// </summary>
/// <param name="sender">Event sender.</param>
/// <param name="e">Event arguments.</param>
protected virtual void OnGetUploadStreamCompleted(object sender,
	ExtendedAsyncCompletedEventArgs<Stream> e)
{
	ExtendedAsyncCompletedEventHandler<Stream> h = GetUploadStreamCompleted;
	if (h != null) h(sender, e);
}
/// <summary>
/// Gets an upload stream.
/// </summary>
public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin,
	long offset, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState)
{
	// The path is checked before queuing, so an invalid path throws here rather than through the
	// task.
	FS.FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
	return c_RU.c_WHA<Stream>(this, callback, userState, c_LHA, 17,
		new object[] { remotePath, origin, offset });
}
/// <summary>
/// Gets an upload stream.
/// </summary>
public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin,
	long offset, object userState)
{
	return GetUploadStreamAsync(remotePath, origin, offset, new ExtendedAsyncCompletedEventHandler<Stream>(OnGetUploadStreamCompleted), userState);
}
/// <summary>
/// Gets an upload stream.
/// </summary>
public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin,
	long offset)
{
	return GetUploadStreamAsync(remotePath, origin, offset, new ExtendedAsyncCompletedEventHandler<Stream>(OnGetUploadStreamCompleted), null);
}
/// <summary>
/// Gets an upload stream.
/// </summary>
public Task<Stream> GetUploadStreamAsync(string remotePath,
	ExtendedAsyncCompletedEventHandler<Stream> callback, object userState)
{
	// As with the download stream, SeekOrigin.Begin with offset 0 is the default position.
	return GetUploadStreamAsync(remotePath, SeekOrigin.Begin, 0, callback, userState);
}
/// <summary>
/// Gets an upload stream.
/// </summary>
public Task<Stream> GetUploadStreamAsync(string remotePath, object userState)
{
	return GetUploadStreamAsync(remotePath, new ExtendedAsyncCompletedEventHandler<Stream>(OnGetUploadStreamCompleted), userState);
}
/// <summary>
/// Gets an upload stream.
/// </summary>
public Task<Stream> GetUploadStreamAsync(string remotePath)
{
	return GetUploadStreamAsync(remotePath, new ExtendedAsyncCompletedEventHandler<Stream>(OnGetUploadStreamCompleted), null);
}

#endregion
#endregion
#region Properties
/// <summary>
/// Indicates whether to restore file properties including LastWriteTime,
/// LastAccessTime, and CreationTime after downloading or uploading if possible.
/// </summary>
[Description("Indicates whether to restore file properties including " +
	"LastWriteTime, LastAccessTime, and CreationTime after " +
		"downloading or uploading if possible.")]
[DefaultValue(false)]
[Category("Behavior")]
public bool RestoreFileProperties
{
	get
	{
		// Only the RestoreFileProperties flag is tested. GetFileProperties can be set on its own
		// while this still returns false.
		return (c_Z1E & FS.FileSystemFeatures.RestoreFileProperties)
			== FS.FileSystemFeatures.RestoreFileProperties;
	}
	set
	{
		// Turning restoring on also turns on GetFileProperties, while turning it off clears both
		// flags. So after true and then false, neither flag remains, even if GetFileProperties had
		// been set separately before.
		if (value)
		{
			c_Z1E |= FS.FileSystemFeatures.GetFileProperties;
			c_Z1E |= FS.FileSystemFeatures.RestoreFileProperties;
		}
		else
			c_Z1E &= ~(FS.FileSystemFeatures.GetFileProperties | FS.FileSystemFeatures.RestoreFileProperties);
	}
}
#endregion
#region Interface methods
/// <summary>
/// Gets a value indicating whether the file system is processing an operation.
/// </summary>
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public bool IsBusy
{
	get
	{
		// Any state other than Connected, Disconnected and Disposed counts as busy. A state value
		// added to the enum is treated as busy unless it is listed here. c_PSE makes the object
		// busy regardless of state.
		return c_PSE ||
			(c_KWA != FS.RemoteFileSystemState.Connected &&
			c_KWA != FS.RemoteFileSystemState.Disconnected &&
			c_KWA != FS.RemoteFileSystemState.Disposed);
	}
}
/// <summary>
/// Gets a value indicating whether the control connection is established.
/// </summary>
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public bool IsConnected
{
	get
	{
		// Once the state is Disposed, reading this property throws instead of returning c_ATE.
		if (c_KWA == FS.RemoteFileSystemState.Disposed)
			throw new ObjectDisposedException(c_MS);
		return c_ATE;
	}
}
/// <summary>
/// Gets a value indicating whether the user is authenticated.
/// </summary>
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public bool IsAuthenticated
{
	get { return c_S9B; }
}
/// <summary>
/// Gets the FTP server port.
/// </summary>
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
public int ServerPort
{
	get { return c_J9B; }
}
/// <summary>
/// Gets the logging in user name.
/// </summary>
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
public string UserName
{
	get { return c_J6B; }
}
/// <summary>
/// Gets the FTP server name.
/// </summary>
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
public string ServerName
{
	get { return c_H9B; }
}
#endregion
}
}
