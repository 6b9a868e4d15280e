using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

using ComponentPro.IO;
using ComponentPro.Compression;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net;

/// <summary>
/// Exposes methods for transferring files and folders to/from a remote FTP server and performing
/// FTP operations.
/// </summary>
public partial class Ftp : FileSystem, ITraceSource, IRemoteFileSystem
{
    #region SetFilePermissions methods

    /// <summary>
    /// Sets the permissions of the specified remote file.    
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote file.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public void SetFilePermissions(string remotePath, string permissions)
    {
        this.ValidatePath(remotePath, "remotePath");
        Util.ValidateNotEmpty(permissions, "permissions");

        // A null async operation marks this as the blocking form.
        this.SetFilePermissionsCore(remotePath, permissions, null);
    }

    private void SendChmodCommand(string path, string permissions, AsyncOperation asyncOp)
    {
        // Both values are joined into one command line, so a CR or LF inside either would end that
        // command early and make the server read the rest as a second command.
        EnsureNoLineBreaks(path, "remotePath");
        EnsureNoLineBreaks(permissions, "permissions");

        RecursionCheckEnter();
        try
        {
            EnsureConnected();

            SendCommand("SITE CHMOD " + permissions + " " + path, asyncOp);

            // Only a 2xx reply counts as success. Any other group is reported as the operation
            // being unsupported, whatever the server's own text says.
            if (ReadResponse(0, asyncOp).Group != 2)
                throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed);
        }
        catch (Exception ex)
        {
            // ProcessException runs before the rethrow, so the session can react to the failure.
            // The caller still gets the original exception.
            ProcessException(ex);
            throw;
        }
        finally { RecursionCheckLeave(); }
    }

    private static void EnsureNoLineBreaks(string value, string paramName)
    {
        if (value != null && value.IndexOfAny(new[] { '\r', '\n' }) >= 0)
            throw new ArgumentException("The value must not contain line breaks.", paramName);
    }

    #endregion

    #region SetMultipleFilesPermissions methods

    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <returns>A <see cref="FileSystemTransferStatistics"/> object which specifies the statistics about
    /// the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, FtpFilePermissions permissions,
            bool recursive, SearchCondition searchCondition)
    {
        //validation is done in the original method
        int permissionsInt = (int) permissions;
        // The enum is converted to its integer value. The int overload then turns it into an octal
        // string.
        return this.SetMultipleFilesPermissions(remotePath, permissionsInt, recursive, searchCondition);
    }
   
    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <returns>A <see cref="FileSystemTransferStatistics"/> object which specifies the statistics about
    /// the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, string permissions,
            bool recursive, SearchCondition searchCondition)
    {
        // buildTree is false here, so files in subdirectories are handled in separate calls.
        return this.SetMultipleFilesPermissions(remotePath, permissions, false, recursive, searchCondition);
    }

    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <returns>A <see cref="FileSystemTransferStatistics"/> object which specifies the statistics about
    /// the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, int permissions,
            bool recursive, SearchCondition searchCondition)
    {
        // Permissions are sent in octal form. For example, 493 becomes "755", and 420 becomes
        // "644".
        return this.SetMultipleFilesPermissions(remotePath, Convert.ToString(permissions, 8),
            false, recursive, searchCondition);
    }

    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="buildTree">Specifies whether to set the permissions of the files in the subdirectories of
    /// the specified directory in one call or in separate calls.&#160;<b>Note:</b>&#160;The TLS/SSL parameters
    /// for each FTP operation are redone when setting the permissions of each file or subdirectory
    /// separately.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <returns>A <see cref="FileSystemTransferStatistics"/> object which specifies the statistics about
    /// the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, string permissions,
            bool buildTree, bool recursive, SearchCondition searchCondition)
    {
        return this.SetMultipleFilesPermissions(remotePath, null, permissions, buildTree,
            recursive, searchCondition);
    }

    private void ValidateSetPermissionsArguments(string remotePath, IEnumerable filesToSet, string permissions)
    {
        // A null remotePath is allowed only if a file list is given. An empty remotePath passes to
        // the path validator, which accepts it.
        if (remotePath != null)
            FileSystemPath.ValidateRemotePathCanBeEmpty(remotePath, "remotePath");
        else if (filesToSet == null)
            throw new System.ArgumentException("No directory path or files specified to set permissions.");

        Util.ValidateNotEmpty(permissions, "permissions");
    }

    /// <summary>
    /// Sets the permissions of the specified files.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory relative to which
    /// the specified files are considered.</param>
    /// <param name="filesToSet">An <see cref="IEnumerable"/> which specifies the remote files.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="buildTree">Specifies whether to set the permissions of the files in the subdirectories of
    /// the specified directory in one call or in separate calls.&#160;<b>Note:</b>&#160;The TLS/SSL parameters
    /// for each FTP operation are redone when setting the permissions of each file or subdirectory
    /// separately.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <returns>A <see cref="FileSystemTransferStatistics"/> object which specifies the statistics about
    /// the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, IEnumerable filesToSet,
            string permissions, bool buildTree, bool recursive, SearchCondition searchCondition)
    {
        this.ValidateSetPermissionsArguments(remotePath, filesToSet, permissions);

        // Every symlink is included, and the remaining core arguments are fixed values for a
        // blocking call (null operation).
        return this.SetMultipleFilesPermissionsCore(remotePath, filesToSet, permissions, buildTree, recursive, searchCondition,
            SymlinksResolveAction.SetAll, 0, false, null);
    }

    #endregion

    #region SetFilePermissionsAsync methods

    /// <summary>
    /// Occurs when an asynchronous set file permissions operation completes.
    /// </summary>
    public event AsyncCompletedEventHandler? SetFilePermissionsCompleted
    {
        // This event stores its handlers in field j. OnSetFilePermissionsCompleted reads the same
        // field.
        add { j += value; }
        remove { j -= value; }
    }

    /// <summary>
    /// Raises the <see cref="SetFilePermissionsCompleted"/> event
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="AsyncCompletedEventArgs"/> that contains the event data.</param>
    protected virtual void OnSetFilePermissionsCompleted(object? sender, AsyncCompletedEventArgs e)
    {
        // The handler is copied to a local first, so a handler removed by another thread between
        // the check and the call cannot cause a null call.
        AsyncCompletedEventHandler? handler = j;
        if (handler != null)
            handler(sender, e);
    }

    /// <summary>
    /// Sets the permissions of the specified remote file.    
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote file.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="callback">An <see cref="AsyncCompletedEventHandler"/> delegate that references the optional
    /// method to be invoked when the operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task"/> which represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentException"><i>remotePath</i> is <b>null</b> or empty.</exception>
    /// <exception cref="System.InvalidOperationException">The client is not connected to the server.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task SetFilePermissionsAsync(string remotePath, FtpFilePermissions permissions,
            AsyncCompletedEventHandler? callback, object? userState = null)
    {
        // The enum's integer value is sent in octal, the same as the int overloads.
        return this.SetFilePermissionsAsync(remotePath, Convert.ToString((int) permissions, 8),
            callback, userState);
    }

    /// <summary>
    /// Sets the permissions of the specified remote file.    
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote file.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task"/> which represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentException"><i>remotePath</i> is <b>null</b> or empty.</exception>
    /// <exception cref="System.InvalidOperationException">The client is not connected to the server.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task SetFilePermissionsAsync(string remotePath, FtpFilePermissions permissions,
            object? userState = null)
    {
        return this.SetFilePermissionsAsync(remotePath, permissions, OnSetFilePermissionsCompleted, userState);
    }
    
    /// <summary>
    /// Sets the permissions of the specified remote file.    
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote file.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="callback">An <see cref="AsyncCompletedEventHandler"/> delegate that references the optional
    /// method to be invoked when the operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task"/> which represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentException"><i>remotePath</i> is <b>null</b> or empty.</exception>
    /// <exception cref="System.InvalidOperationException">The client is not connected to the server.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task SetFilePermissionsAsync(string remotePath, int permissions, AsyncCompletedEventHandler? callback,
            object? userState = null)
    {
        return this.SetFilePermissionsAsync(remotePath, Convert.ToString(permissions, 8),
            callback, userState);
    }

    /// <summary>
    /// Sets the permissions of the specified remote file.    
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote file.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task"/> which represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentException"><i>remotePath</i> is <b>null</b> or empty.</exception>
    /// <exception cref="System.InvalidOperationException">The client is not connected to the server.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task SetFilePermissionsAsync(string remotePath, int permissions, object? userState = null)
    {
        return this.SetFilePermissionsAsync(remotePath, permissions, OnSetFilePermissionsCompleted, userState);
    }

    /// <summary>
    /// Sets the permissions of the specified remote file.    
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote file.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task"/> which represents the asynchronous operation.</returns>
    /// <exception cref="ArgumentException"><i>remotePath</i> is <b>null</b> or empty.</exception>
    /// <exception cref="System.InvalidOperationException">The client is not connected to the server.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    /// <remarks>
    /// <para>The operation is completed when the <see cref="SetFilePermissionsCompleted"/> event is raised or
    /// when the returned task completes.</para>
    /// <para>You can cancel the operation by using the <see cref="Abort"/> method.</para>
    /// </remarks>
    public Task SetFilePermissionsAsync(string remotePath, string permissions, object? userState = null)
    {
        return this.SetFilePermissionsAsync(remotePath, permissions, OnSetFilePermissionsCompleted, userState);
    }

    #endregion
    
    #region SetMultipleFilesPermissionsAsync methods

    /// <summary>
    /// Occurs when an asynchronous set multiple files permissions operation completes.
    /// </summary>
    public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>? SetMultipleFilesPermissionsCompleted
    {
        // This event stores its handlers in field dg. OnSetMultipleFilesPermissionsCompleted reads
        // the same field.
        add { dg += value; }
        remove { dg -= value; }
    }

    /// <summary>
    /// Raises the <see cref="SetMultipleFilesPermissionsCompleted"/> event
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> that contains the event data.</param>
    protected virtual void OnSetMultipleFilesPermissionsCompleted(object? sender,
            ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
    {
        // The handler is copied to a local first, so a handler removed by another thread between
        // the check and the call cannot cause a null call.
        ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>? handler = dg;
        if (handler != null)
            handler(sender, e);
    }
    
    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <param name="callback">An <see cref="ExtendedAsyncCompletedEventHandler&lt;TResult&gt;"/> delegate that
    /// references the method to be invoked when the operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task{TResult}"/> which represents the asynchronous operation and yields the
    /// statistics about the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, FtpFilePermissions permissions, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>? callback, object? userState = null)
    {
        //validation is done in the original method
        return this.SetMultipleFilesPermissionsAsync(remotePath, null, Convert.ToString((int)permissions, 8), false, recursive, searchCondition, callback, userState);
    }

    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task{TResult}"/> which represents the asynchronous operation and yields the
    /// statistics about the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath,
            FtpFilePermissions permissions, bool recursive, SearchCondition searchCondition,
            object? userState = null)
    {
        return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition,
            OnSetMultipleFilesPermissionsCompleted, userState);
    }
    
    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <param name="callback">An <see cref="ExtendedAsyncCompletedEventHandler&lt;TResult&gt;"/> delegate that
    /// references the method to be invoked when the operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task{TResult}"/> which represents the asynchronous operation and yields the
    /// statistics about the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, int permissions,
           bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>? callback,
           object? userState = null)
    {
        //validation is done in the original method
        return this.SetMultipleFilesPermissionsAsync(remotePath, null, Convert.ToString(permissions, 8), false, recursive, searchCondition, callback, userState);
    }

    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task{TResult}"/> which represents the asynchronous operation and yields the
    /// statistics about the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath,
            int permissions, bool recursive, SearchCondition searchCondition, object? userState = null)
    {
        return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition,
            OnSetMultipleFilesPermissionsCompleted, userState);
    }

    /// <summary>
    /// Sets the permissions of the specified files.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory relative to which
    /// the specified files are considered.</param>
    /// <param name="filesToSet">An <see cref="IEnumerable"/> which specifies the remote files.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="buildTree">Specifies whether to set the permissions of the files in the subdirectories of
    /// the specified directory in one call or in separate calls.&#160;<b>Note:</b>&#160;The TLS/SSL parameters
    /// for each FTP operation are redone when setting the permissions of each file or subdirectory
    /// separately.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task"/> which represents the asynchronous operation.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task SetMultipleFilesPermissionsAsync(string remotePath, IEnumerable filesToSet,
            string permissions, bool buildTree, bool recursive, SearchCondition searchCondition,
            object? userState = null)
    {
        return this.SetMultipleFilesPermissionsAsync(remotePath, filesToSet, permissions, buildTree,
            recursive, searchCondition, OnSetMultipleFilesPermissionsCompleted, userState);
    }

    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <param name="callback">An <see cref="ExtendedAsyncCompletedEventHandler&lt;TResult&gt;"/> delegate that
    /// references the method to be invoked when the operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task{TResult}"/> which represents the asynchronous operation and yields the
    /// statistics about the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, string permissions, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>? callback, object? userState = null)
    {
        return this.SetMultipleFilesPermissionsAsync(remotePath, null, permissions, false, recursive,
            searchCondition, callback, userState);
    }

    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task{TResult}"/> which represents the asynchronous operation and yields the
    /// statistics about the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, string permissions,
            bool recursive, SearchCondition searchCondition, object? userState = null)
    {
        return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition,
            OnSetMultipleFilesPermissionsCompleted, userState);
    }

    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="buildTree">Specifies whether to set the permissions of the files in the subdirectories of
    /// the specified directory in one call or in separate calls.&#160;<b>Note:</b>&#160;The TLS/SSL parameters
    /// for each FTP operation are redone when setting the permissions of each file or subdirectory
    /// separately.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <param name="callback">An <see cref="ExtendedAsyncCompletedEventHandler&lt;TResult&gt;"/> delegate that
    /// references the method to be invoked when the operation completes.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task{TResult}"/> which represents the asynchronous operation and yields the
    /// statistics about the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, string permissions,
            bool buildTree, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>? callback,
            object? userState = null)
    {
        return this.SetMultipleFilesPermissionsAsync(remotePath, null, permissions, buildTree, recursive,
            searchCondition, callback, userState);
    }
    
    /// <summary>
    /// Sets the permissions of the files matching the specified file type in the specified directory
    /// and optionally its subdirectories.
    /// </summary>
    /// <param name="remotePath">A <see cref="String"/> which specifies the remote directory.</param>
    /// <param name="permissions">The UNIX style permissions to set.&#160;For more information see <see
    /// cref="WriteFilePermissions"/>.</param>
    /// <param name="buildTree">Specifies whether to set the permissions of the files in the subdirectories of
    /// the specified directory in one call or in separate calls.&#160;<b>Note:</b>&#160;The TLS/SSL parameters
    /// for each FTP operation are redone when setting the permissions of each file or subdirectory
    /// separately.</param>
    /// <param name="recursive">Specifies whether the operation must be performed on the subdirectories of the
    /// current directory.</param>
    /// <param name="searchCondition">One of the enumeration values that specifies which types of files to set
    /// the permissions of.</param>
    /// <param name="userState">A user-defined object that is passed to the method invoked when the
    /// asynchronous operation completes.</param>
    /// <returns>A <see cref="Task{TResult}"/> which represents the asynchronous operation and yields the
    /// statistics about the transfer.</returns>
    /// <exception cref="System.ComponentModel.Win32Exception">A socket error occurred.</exception>
    /// <exception cref="IOException">An I/O error occurred.</exception>
    /// <exception cref="FtpException">The specified path is invalid or file does not exist.&#160;-or-&#160;The
    /// server does not support the SITE CHMOD command.&#160;-or-&#160;Another error occurred.</exception>
    public Task<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath,
            string permissions, bool buildTree, bool recursive, SearchCondition searchCondition,
            object? userState = null)
    {
        return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, buildTree, recursive,
            searchCondition, OnSetMultipleFilesPermissionsCompleted, userState);
    }

    #endregion

    #region Transfer helpers

    private static string CreateUniqueIdSuffix()
    {
        // The suffix is " uid" followed by the first 8 characters of a new GUID string, for
        // example " uid1a2b3c4d". Eight characters makes a repeat unlikely, though not impossible.
        return " uid" + Guid.NewGuid().ToString().Substring(0, 8);
    }

    internal long DownloadToStream(string remotePath, bool listing, bool toStream, ProgressFileItem item,
            Stream output, AsyncOperation asyncOp)
    {
        long offset = item.SourceOffset;
        long length = item.TransferLength;
        RecursionCheckEnter();
        try
        {
            // The previous data stream is passed to the new one. In Block mode, that field is kept
            // between transfers, as the finally block below shows.
            ea = new FtpDataStream(true, this, ea, remotePath, offset, length, asyncOp);
            ed = new ThrottledStream(ea);
            // Read and write caps come from the client's current settings and are copied for each
            // transfer. Changing the settings during a download does not affect the stream that is
            // already built.
            ed.MaximumReadKilobytesPerSecond = l;
            ed.MaximumWriteKilobytesPerSecond = m;
            StartDownload(remotePath, listing, ea, offset,
                toStream ? TransferState.DownloadingStream : TransferState.StartingDownload, asyncOp);
        }
        catch (Exception ex)
        {
            // The recursion check is left only on this setup failure path. The read loop's finally
            // below never leaves it, so a successful setup keeps it held after this method
            // returns.
            RecursionCheckLeave();
            ProcessException(ex);
            throw;
        }

        long transferred = 0;
        int lastTick = Environment.TickCount;
        long sinceLastReport = 0;
        try
        {
            Stream input = ed;
            // Zlib mode decompresses on top of the throttled stream. Throttling therefore limits
            // compressed bytes on the wire, not the decompressed output.
            if (dm == FtpTransferMode.Zlib)
                input = new ZlibStream(input);

            TransferState progressState = toStream ? TransferState.DownloadingStream : TransferState.Downloading;
            long lastReported = 0;
            int now = 0;
            // Before any data arrives, a file download reports 0 of 0 so the listener sees the
            // start. Listings get no start event.
            if (!listing)
                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, progressState, 0, 0, item));

            while (true)
            {
                int count = df;
                // A negative length means "read until the server closes". Otherwise each read is
                // capped at what remains. For example, with length 1000, 900 already read and a
                // 4096-byte buffer, the cap is 100.
                if (length >= 0)
                    count = (int)Math.Min(length - transferred, count);
                // Once the requested length is reached, count is already 0, so no read is made.
                // That case is treated exactly like end of stream.
                if (count != 0)
                    count = input.Read(dq, 0, count);

                if (count == 0)
                {
                    // A final event is raised only if bytes arrived since the last report. This
                    // avoids a duplicate event when the last block was already reported.
                    if (transferred > lastReported)
                    {
                        if (!listing)
                            FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, progressState,
                                transferred, sinceLastReport, item));
                        else
                            OnListProgress(new RemoteFileSystemListProgressEventArgs(asyncOp, transferred, sinceLastReport, -1));
                    }
                    break;
                }

                output.Write(dq, 0, count);
                transferred += count;
                // Abort and status are checked after every written block, so an abort takes effect
                // between blocks, not in the middle of one.
                HandleAbort();
                UpdateTransferStatus();

                // An interval of 0 reports after every block. The TickCount difference is taken in
                // int arithmetic, so it stays correct when TickCount wraps.
                if (ProgressInterval == 0 || (now = Environment.TickCount) - lastTick >= ProgressInterval)
                {
                    if (!listing)
                        FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, progressState,
                            transferred, sinceLastReport + count, item));
                    else
                        OnListProgress(new RemoteFileSystemListProgressEventArgs(asyncOp, transferred, sinceLastReport, -1));

                    lastTick = now;
                    sinceLastReport = 0;
                    // lastReported makes the end-of-stream branch skip its event when nothing
                    // arrived since this report.
                    lastReported = transferred;
                }
                else
                {
                    // Unreported bytes build up here until the next timed report.
                    sinceLastReport += count;
                }

                // Cancellation is checked only after a full block is written and reported. The
                // bytes counted so far are still returned.
                if (item.CheckForCancellation())
                {
                    item.State = TransferState.Canceled;
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            ProcessException(ex);
            throw;
        }
        finally
        {
            // The data stream field is kept only in Block mode and cleared in every other mode.
            // The throttled wrapper is released in every case.
            if (dm != FtpTransferMode.Block)
                ea = null;
            if (ed != null)
                ed.Release();
        }

        // This is the number of bytes written to output, not the size the server reported. For a
        // Zlib transfer, these are decompressed bytes.
        return transferred;
    }

    /// <summary>
    /// Aborts the operation in progress.
    /// </summary>
    public void Abort()
    {
        // The same lock guards CheckTimeout, so an abort cannot race a timeout check that reads
        // the abort state.
        lock (fb)
        {
            // Calling Abort while no operation is running has no effect and only writes a trace.
            if (!en)
            {
                WriteTrace(TraceEventType.Information, LogCategory.General, "Not aborting operation, nothing to abort.", new object[0]);
                return;
            }

            if (base.IsAborting(default(AsyncOperation)))
            {
                WriteTrace(TraceEventType.Information, LogCategory.General, "Already aborting operation.", new object[0]);
                return;
            }

            WriteTrace(TraceEventType.Information, LogCategory.General, "Aborting operation.", new object[0]);
            HandleAbort();
        }
    }

    private bool ShouldSendAbortCommand()
    {
        // In Auto mode, ABOR is not sent to the listed server types; every other type gets it. An
        // explicit Yes or No setting overrides this list.
        if (ey.SendAbortCommand == OptionValue.Auto)
        {
            switch (ev)
            {
                case FtpServerType.WsFtp:
                case FtpServerType.Gene6:
                case FtpServerType.MsFtp7:
                case FtpServerType.MsFtp5:
                case FtpServerType.VsFtpd:
                case FtpServerType.VShell:
                case FtpServerType.Raiden:
                case FtpServerType.ProFtpd:
                case FtpServerType.As400:
                case FtpServerType.Cerberus:
                case FtpServerType.CoreFtp:
                    return false;
                default:
                    return true;
            }
        }

        // Any explicit value other than Yes turns ABOR off.
        return ey.SendAbortCommand == OptionValue.Yes;
    }

    internal void CancelDownload(FtpDataStream dataStream, long resumePosition, bool immediate, AsyncOperation asyncOp)
    {
        // A disconnected session has no control channel to send ABOR or read replies on, so it
        // returns at once.
        if (ad == RemoteFileSystemState.Disconnected)
            return;

        WriteTrace(TraceEventType.Information, LogCategory.General, "Cancelling download.", new object[0]);
        try
        {
            FtpResponse? response = null;
            FtpException? error = null;
            bool timedOut = false;
            bool aborted = false;

            if (ShouldSendAbortCommand())
            {
                SendAbortRequest(asyncOp);
                try
                {
                    r = Environment.TickCount;
                    response = ReadResponse(0, asyncOp);
                    // A 4xx reply, or a 550 from MsFtp7, means the transfer was not yet stopped.
                    // The code then waits for a second reply instead of treating the download as
                    // aborted.
                    if (response.Group != 4 && !(response.Code == 550 && ev == FtpServerType.MsFtp7))
                    {
                        aborted = true;
                        SetState(RemoteFileSystemState.Reading, asyncOp);
                    }
                }
                catch (FtpException ex)
                {
                    response = null;
                    error = ex;
                }

                if (error != null)
                {
                    // A timeout or abort while waiting for the ABOR reply is tolerated and handled
                    // by closing the data channel. Any other failure is rethrown with
                    // resumePosition, so the caller knows where to resume.
                    if (error.Status != FtpExceptionStatus.Timeout && error.Status != FtpExceptionStatus.OperationAborted)
                        throw new FtpException(error.Message, error, error.Status, resumePosition);
                    timedOut = true;
                }
            }
            else
            {
                // Without ABOR, closing the data channel is the only way to stop the transfer, so
                // it is treated as aborted.
                aborted = true;
            }

            if (timedOut || aborted)
            {
                // The data channel is closed before the next reply is read, because servers
                // usually send the transfer-end reply only once the data connection is gone.
                dataStream.Close(DataCloseReason.Abort);
                try
                {
                    r = Environment.TickCount;
                    response = ReadResponse(0, asyncOp);
                }
                catch (FtpException ex)
                {
                    if (ex.Status != FtpExceptionStatus.Timeout && ex.Status != FtpExceptionStatus.OperationAborted)
                        throw new FtpException(ex.Message, ex, ex.Status, resumePosition);
                    response = null;
                }

                // After a successful abort, the second reply has been read, so no further replies
                // are expected.
                if (aborted)
                    return;
            }

            // Titan sends 426 and then another reply. One more reply is read, and only a code
            // other than 426 is treated as an error.
            if (ev == FtpServerType.Titan && response!.Code == 426)
            {
                response = dy.ReadResponse(asyncOp);
                if (response != null && response.Code != 426)
                    throw new FtpException(response);
            }
            else
            {
                error = null;
                // Without ABOR, or after a timeout, the session waits for a normal 2xx
                // transfer-completion reply.
                SetState(RemoteFileSystemState.Reading, asyncOp);
                try
                {
                    r = Environment.TickCount;
                    ReadResponse(2, asyncOp);
                }
                catch (FtpException ex)
                {
                    error = ex;
                }

                if (error != null)
                {
                    if (error.Status == FtpExceptionStatus.ProtocolError)
                    {
                        int code = error.Response.Code;
                        // These protocol errors are accepted as normal ends of a cancelled
                        // download: a 500 mentioning BOR, a 426 after an earlier 2xx, and a 550
                        // saying the network name is gone.
                        if (code == 500 && error.Response.Description.IndexOf("BOR", StringComparison.Ordinal) >= 0)
                            return;
                        if (code == 426 && response != null && response.Group == 2)
                            return;
                        if (code == 550 && error.Response.Description.IndexOf("network name is no longer available", StringComparison.Ordinal) >= 0)
                            return;
                        throw new FtpException(error.Message, error, error.Status, resumePosition);
                    }

                    if (error.Status != FtpExceptionStatus.Timeout && error.Status != FtpExceptionStatus.OperationAborted)
                        throw new FtpException(error.Message, error, error.Status, resumePosition);

                    if (dy == null)
                        throw new FtpException(error.Message, error, error.Status, resumePosition);

                    // After a timeout, one pending reply is tried. Group 0 (nothing read) or a 2xx
                    // reply lets the session discard leftovers and go back to Ready. Anything else
                    // is rethrown.
                    response = dy.TryReadResponse();
                    if (response.Group != 0 && response.Group != 2)
                        throw new FtpException(error.Message, error, error.Status, resumePosition);

                    dy.DiscardPending();
                    SetState(RemoteFileSystemState.Ready, asyncOp);
                }
            }
        }
        finally
        {
            try
            {
                // The data stream fields are reset here on every path, including errors and early
                // returns. The recursion check is always left, even if resetting the state throws.
                if (dm != FtpTransferMode.Block)
                    ea = null;
                ed = null;
                SetTransferState(TransferState.None);
            }
            finally
            {
                RecursionCheckLeave();
            }
        }
    }

    #endregion

    #region Session helpers

    private string FixAs400Issue(AsyncOperation asyncOp)
    {
        WriteTrace(TraceEventType.Verbose, LogCategory.General, "Fixing AS/400 issue.", new object[0]);
        // The server type is forced to As400 before the commands, so later code applies AS/400
        // handling. The directory returned comes from the PWD reply after changing to "/".
        ev = FtpServerType.As400;
        SendCommand("SITE NAMEFMT 1", asyncOp);
        ReadResponse(0, asyncOp);
        SendCommand("CWD /", asyncOp);
        ReadResponse(0, asyncOp);
        SendCommand("PWD", asyncOp);
        FtpResponse response = ReadResponse(0, asyncOp);
        if (response.Group != 2)
            throw new FtpException(response);

        // A PWD reply with no quoted path is treated as an invalid response, not as an empty
        // directory.
        string? directory = ResponseParser.ExtractQuotedPath(response.RawResponse);
        if (directory == null)
            throw new FtpException(string.Format("Unable to parse server response to {0} command.", "PWD"),
                FtpExceptionStatus.InvalidResponse);

        return directory;
    }

    private bool CanRunOnCurrentThread()
    {
        if (dr != null)
        {
            // The thread that owns the running asynchronous operation may always call in. That
            // allows re-entrant calls from its own callbacks.
            if (dr.AsyncThreadId == ComponentPro.Thread.CurrentThread.ManagedThreadId)
                return true;

            // Calls from other threads are rejected when multiple blocking calls are disabled.
            // Otherwise false is returned, and this thread does not run the operation directly.
            if (!ey.EnableMultipleBlockingCalls)
            {
                WriteTrace(TraceEventType.Error, LogCategory.General, "Cannot execute the operation because the Ftp object is locked by another operation which is still in progress.", new object[0]);
                throw new FtpException("Cannot execute the operation because the Ftp object is locked by another operation which is still in progress.", FtpExceptionStatus.Pending);
            }
            return false;
        }

        // With no asynchronous operation and nothing in progress, the call runs on the current
        // thread.
        if (!en)
            return true;

        if (!ey.EnableMultipleBlockingCalls)
        {
            WriteTrace(TraceEventType.Error, LogCategory.General, "Cannot execute the operation because the Ftp object is locked by another operation which is still in progress.", new object[0]);
            throw new FtpException("Cannot execute the operation because the Ftp object is locked by another operation which is still in progress.", FtpExceptionStatus.Pending);
        }
        return false;
    }

    internal void ChangeDirectoryCached(string path, AsyncOperation asyncOp)
    {
        // The last directory is cached, so repeated changes to the same path send no command. The
        // comparison is ordinal and case-sensitive.
        if (string.CompareOrdinal(path, dj) == 0)
            return;

        if (path.Length == 0)
        {
            // An empty path sends a bare CWD; the new directory is not known, so the cache is cleared.
            ExecuteCommand("CWD", asyncOp);
            dj = null;
            return;
        }

        // "." never reaches the server.
        if (path == ".")
            return;

        if (path == "..")
        {
            ExecuteCommand("CDUP", asyncOp);
            // After CDUP, the new directory is not known, so the cache is cleared. The next change
            // always sends a command.
            dj = null;
            return;
        }

        EnsureNoLineBreaks(path, "path");
        ExecuteCommand("CWD " + path, asyncOp);
        // The cache stores the server's reported directory where possible. If the query returns
        // null, the requested path is stored instead.
        dj = QueryCurrentDirectory(asyncOp, false) ?? path;
    }

    private void EnsureConnected()
    {
        if (!dx)
            throw new InvalidOperationException("Not connected to the server.");
    }

    internal void CheckTimeout()
    {
        lock (fb)
        {
            // An int difference of TickCount values stays correct across a wrap. Any q of 0 or
            // less turns off the normal timeout.
            int elapsed = Environment.TickCount - r;
            if (q > 0 && elapsed > q)
            {
                WriteTrace(TraceEventType.Information, LogCategory.General, "Timing out.", new object[0]);
                throw new FtpException("Timeout exceeded.", FtpExceptionStatus.Timeout);
            }

            // The abort timeout applies only while an abort is in progress and dk is positive. It
            // raises a cancellation, not a timeout error.
            if (base.IsAborting(default(AsyncOperation)) && dk > 0 && elapsed > dk)
            {
                WriteTrace(TraceEventType.Information, LogCategory.General, "Timing out because of an abort method.", new object[0]);
                throw new FileSystemOperationCanceledException("Abort timeout exceeded.", default(FileInfoBase));
            }
        }
    }

    private void ClearCommandChannelCore(AsyncOperation asyncOp)
    {
        SecureSocket? secureSocket = null;
        SecureSocketOptions previousOptions = default;
        RecursionCheckEnter();
        try
        {
            EnsureConnected();
            secureSocket = dy.SecureSocket;
            if (secureSocket == null)
                throw new InvalidOperationException("TLS/SSL is not currently in use.");

            // The socket options are saved so they can be put back if CCC fails before the secure
            // layer is removed.
            previousOptions = secureSocket.Parameters.Options;
            // Data channel protection is set before CCC, while the control channel can still
            // negotiate over TLS.
            SetDataChannelProtection(false, asyncOp);
            ApplyDataEncryption(eu, asyncOp);
            // KeepSocketOpen keeps the TCP connection alive when TLS is removed. The same socket
            // then carries plain-text commands.
            secureSocket.Parameters.Options |= SecureSocketOptions.KeepSocketOpen;
            // Unless active clearing is set, the close-notify from the server is not awaited.
            if (!ey.ActiveClearCommandChannel)
                secureSocket.Parameters.Options |= SecureSocketOptions.NoCloseNotifyWait;

            SendCommand("CCC", asyncOp);
            ReadResponse(2, asyncOp);
            dy.RemoveSecureLayer();
            // Nulling the socket marks success, so the finally block does not restore the old
            // options after the layer is gone.
            secureSocket = null;
            es = false;
        }
        catch (Exception ex)
        {
            ProcessException(ex);
            throw;
        }
        finally
        {
            if (secureSocket != null)
                secureSocket.Parameters.Options = previousOptions;
            RecursionCheckLeave();
        }
    }

    private void CompleteLogin(string userName, bool initialize, AsyncOperation asyncOp)
    {
        // The detection steps run in order because later steps can depend on the features and
        // system type found earlier.
        if (initialize)
        {
            DetectFeatures(asyncOp);
            DetectSystemType(asyncOp);
            ApplyTransferOptions(asyncOp);
            InitializeSession(asyncOp);
        }

        // Both fields are reset to empty strings on every login, whether or not the session was
        // initialized.
        dp = "";
        dn = "";
        ds = true;
        b = userName;
    }

    internal void ValidateServerAddress(ref string serverName, ref int serverPort, SslSecurityMode securityMode)
    {
        if (serverName == null)
            throw new ArgumentNullException("serverName", "Hostname cannot be null.");

        // Surrounding spaces are trimmed before the empty check, so a name of only spaces is
        // rejected.
        serverName = serverName.Trim();
        if (serverName.Length == 0)
            throw new ArgumentException("Hostname cannot be empty.", "serverName");

        // Port 0 means "use the default": the implicit SSL port for Implicit mode, and the
        // standard port otherwise.
        if (serverPort == 0)
        {
            if (securityMode != SslSecurityMode.Implicit)
                serverPort = DefaultPort;
            else
                serverPort = DefaultImplicitSslPort;
        }

        if (serverName.StartsWith("ftp://", StringComparison.Ordinal))
        {
            Uri? uri;
            try
            {
                uri = new Uri(serverName);
            }
            catch
            {
                uri = null;
            }

            if (uri != null)
            {
                if (uri.Port != DefaultPort && uri.Port != serverPort)
                {
                    if (serverPort != DefaultPort)
                        throw new InvalidOperationException("Two different server ports specified.");
                    serverPort = uri.Port;
                }
                serverName = uri.Host;
            }
        }

        if (!HostNameValidator.IsValid(serverName))
            throw new ArgumentException("Hostname is invalid.", "serverName");

        // Only ports from 1 to 65535 are accepted. Negative ports, or ports above 65535, throw
        // here, after the host has been checked.
        if (serverPort >= 1 && serverPort <= 65535)
            return;

        throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
    }

    #endregion
}
