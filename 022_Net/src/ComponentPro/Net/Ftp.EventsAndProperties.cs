using System;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Compression;
using ComponentPro.Net;
using ComponentPro.Security;

namespace ComponentPro.Net
{
  /// <summary>
  /// Represents the ComponentPro Ftp component.
  /// </summary>
  public partial class Ftp : FileSystem, IRemoteFileSystem
  {
    /// <summary>
    /// Raises the StateChanged event.
    /// </summary>
    /// <param name="e">A RemoteFileSystemStateChangedEventArgs that contains the event data.</param>
    protected virtual void OnStateChanged(RemoteFileSystemStateChangedEventArgs e)
    {
      RemoteFileSystemStateChangedEventHandler eh = StateChanged;
      if (eh == null)
        return;

      if (e.AsyncOp == null)
        eh(this, e);
      else
        e.AsyncOp.SynchronizationContext.Send(delegate(object param)
        { eh(this, e); }, null);
    }

    /// <summary>
    /// Occurs when an item is received.
    /// </summary>
    /// <example>
    /// The following program shows how to attach and process the ListItemReceived.
    /// <code><![CDATA[
    /// using System;
    /// using System.Collections.Generic;
    /// using ComponentPro.Net;
    /// using ComponentPro.IO;
    /// using ComponentPro.Compression;
    ///
    /// class DemoFtp
    /// {
    ///   const string Server = "your_ftp_server";
    ///   const string User = "your_user";
    ///   const string Password = "your_password";
    ///   const string RemoteDirectory = "your_remote_Directory";
    ///
    ///   public static void Main()
    ///   {
    ///     // Create a Ftp instance.
    ///     Ftp ftp = new Ftp();
    ///
    ///     // Attach the ListItemReceived event.
    ///     ftp.ListItemReceived += new FtpListItemReceivedEventHandler(OnListItemReceived);
    ///
    ///     try
    ///     {
    ///       // Connect to the FTP server.
    ///       ftp.Connect(Server);
    ///
    ///       // Login with the user/password combination.
    ///       ftp.Login(User, Password);
    ///
    ///       // Get the file list of the remote directory,
    ///       // the OnListItemReceived method will be called several times.
    ///       ftp.GetFiles(RemoteDirectory);
    ///     }
    ///     catch (Exception ex)
    ///     {
    ///       Console.WriteLine("Error: " + ex.Message);
    ///     }
    ///     finally
    ///     {
    ///       // Close connection to the FTP server.
    ///       ftp.Disconnect();
    ///     }
    ///   }
    ///
    ///   // This method is called as received files.
    ///   static void OnListItemReceived(object sender, FtpListItemReceivedEventArgs e)
    ///   {
    ///     Console.WriteLine("Received fileinfo: " + e.ItemInfo.FullName);
    ///   }
    /// }
    /// ]]></code>
    /// Imports System
    /// Imports System.Collections.Generic
    /// Imports ComponentPro.Net
    /// Imports ComponentPro.IO
    /// Imports ComponentPro.Compression
    /// 
    /// Class DemoFtp
    ///   Const Server As String = "your_ftp_server"
    ///   Const User As String = "your_user"
    ///   Const Password As String = "your_password"
    ///   Const RemoteDirectory As String = "your_remote_Directory"
    ///
    ///   Public Shared Sub Main()
    ///     Dim ftp As New Ftp()
    ///
    ///     Try
    ///       ' Connect to the FTP server.
    ///       ftp.Connect(Server)
    ///
    ///       ' Login with the user/password combination.
    ///       ftp.Login(User, Password)
    ///
    ///       ' Get the file list of the remote directory,
    ///       ' the OnListItemReceived method will be called several times.
    ///       ftp.GetFiles(RemoteDirectory);
    ///     Catch ex As Exception
    ///       Console.WriteLine("Error: " + ex.Message)
    ///     Finally
    ///       ' Close connection to the FTP server.
    ///       ftp.Disconnect()
    ///     End Try
    ///   End Sub
    ///
    ///   ' This method is called as files are received.
    ///   Shared Sub OnListItemReceived(ByVal sender As Object, ByVal e As FtpListItemReceivedEventArgs)
    ///     Console.WriteLine("Received fileinfo: " + e.ItemInfo.FullName)
    ///   End Sub
    /// End Class
    /// </example>
    public event FtpListItemReceivedEventHandler ListItemReceived
    {
      add { c_ZKM += value; }
      remove { c_ZKM -= value; }
    }

    /// <summary>
    /// Occurs when an FTP server's certificate was received and verified.
    /// </summary>
    [Description("Occurs when an FTP server's certificate was received and verified.")]
    public event CertificateReceivedEventHandler CertificateReceived;

    /// <summary>
    /// Raises the CertificateReceived event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A CertificateReceivedEventArgs that contains the event data.</param>
    protected virtual void OnCertificateReceived(object sender, CertificateReceivedEventArgs e)
    {
      CertificateReceivedEventHandler eh = CertificateReceived;
      if (eh != null)
      {
        if (e.AsyncOp == null)
          eh(sender, e);
        else
          e.AsyncOp.SynchronizationContext.Send(delegate(object param)
          { eh(sender, e); }, null);
      }
      else
        e.Accept = e.Status == 0;
    }

    /// <summary>
    /// Occurs when a client certificate is required by the FTP server, or
    /// the one provided was not accepted.
    /// </summary>
    [Description("Occurs when a client certificate is required by the FTP server, or the one provided was not accepted.")]
    public event CertificateRequiredEventHandler CertificateRequired;

    /// <summary>
    /// Raises the CertificateRequired event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A CertificateRequiredEventArgs that contains the event data.</param>
    protected virtual void OnCertificateRequired(object sender, CertificateRequiredEventArgs e)
    {
      CertificateRequiredEventHandler eh = CertificateRequired;
      if (eh == null)
        return;

      if (e.AsyncOp == null)
        eh(sender, e);
      else
        e.AsyncOp.SynchronizationContext.Send(delegate(object param)
        { eh(sender, e); }, null);
    }

    #region IConnectionParameters Members

    object[] IRemoteFileSystem.GetConnectionParameters()
    {
      return c_X9K;
    }

    #endregion

    #region IAuthenticationParameters Members

    object[] IRemoteFileSystem.GetAuthenticationParameters()
    {
      return c_AMM;
    }

    #endregion

    internal override bool c_SMK
    {
      get { return (c_P6K != c_NJ._unknown && c_P6K != c_NJ.VxWorks) && !c_J2K; }
    }

    /// <summary>
    /// Gets the directory separator characters supported by the FtpFileSystem,
    /// '/' and '\'.
    /// </summary>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override char[] DirectorySeparators
    {
      get { return FileSystemPath.DefaultDirectorySeparators; }
    }

    /// <summary>
    /// Gets the invalid path characters supported by the FtpFileSystem,
    /// PathDelimiters.
    /// </summary>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override char[] InvalidPathChars
    {
      get { return FileSystemPath.c_TDK; }
    }

#pragma warning disable 1591
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal override c_W1 c_JGK
    {
      get { return c_W1.Winows; }
    }

    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal override c_W1 c_KGK
    {
      get { return c_W1.Winows; }
    }

#pragma warning restore 1591

    /// <summary>
    /// Creates a new instance of the FtpFileInfo class.
    /// </summary>
    /// <param name="path">The information related to a file or directory.</param>
    /// <param name="attrs">A FileAttributes.</param>
    /// <param name="size">The length of a file.</param>
    /// <param name="lastWriteTime">The time when the file or directory was last written to.</param>
    /// <returns>A class that inherits from AbstractFileInfo that represents the file or directory.</returns>
    public override AbstractFileInfo CreateFileInfo(string path, FileAttributes attrs, long size, DateTime lastWriteTime)
    {
      path = NormalizePath(path);

      if (!IsPathRooted(path))
      {
        try
        {
          path = CombinePath(c_SFK(c_BMB), path);
        }
        catch
        {
        }
      }

      FtpFileInfo fileinfo = new FtpFileInfo(this, path, size, ((attrs & FileAttributes.Directory) == FileAttributes.Directory) ? FtpFileType.Directory : FtpFileType.File, lastWriteTime, DateTime.MinValue);
      return fileinfo;
    }

    internal override AbstractFileInfo c_LGK(string path, AsyncOperation asyncOp)
    {
      FtpFileInfo u = (FtpFileInfo)c_PEK(path, asyncOp);
      if (u == null)
      {
        path = NormalizePath(path);
        if (!IsPathRooted(path))
        {
          path = CombinePath(c_SFK(c_BMB), path);
        }
        u = new FtpFileInfo(this, path, -1, FtpFileType.File, DateTime.MinValue, DateTime.MinValue);
      }
      return u;
    }

    internal override FileInfoCollection c_NGK()
    {
      return new FileInfoCollection<FtpFileInfo>();
    }

    // Returns true if path starts with directory.
    private bool c_DMM(string path, string directory)
    {
      char[] separators = DirectorySeparators;
      int index;
      for (int i = 0; i < separators.Length; i++)
      {
        index = path.IndexOf(FileSystemPath.CombineSeparator(directory, separators));
        if (index == 0)
        {
          return true;
        }
      }
      return false;
    }

    // This method reduces the length of file name when ChangeDirectoryBeforeFileOperation is true.
    private string c_DBM(string path)
    {
      if (!(c_OHM || c_HGK))
      {
        return path;
      }

      if (!string.IsNullOrEmpty(c_X2K) && c_DMM(path, c_X2K))
      {
        char separator = c_X2K[c_X2K.Length - 1];
        return path.Substring(FileSystemPath.c_AGK(separator, DirectorySeparators) ? c_X2K.Length : c_X2K.Length + 1);
      }
      return path;
    }

    string c_TBM(string path)
    {
      if (!c_OHM || string.IsNullOrEmpty(c_X2K))
      {
        return "CWD " + path;
      }

      if (c_DMM(path, c_X2K))
      {
        char separator = c_X2K[c_X2K.Length - 1];
        path = path.Substring(separator == '/' || separator == '\\' ? c_X2K.Length : c_X2K.Length + 1);
        return "CWD " + path;
      }

      if (!c_DMM(c_X2K, path))
      {
        return "CWD " + path;
      }

      char separator1 = path[path.Length - 1];
      string p = c_X2K.Substring(separator1 == '/' || separator1 == '\\' ? path.Length : path.Length + 1);
      if (p.IndexOfAny(FileSystemPath.DefaultDirectorySeparators) == -1)
      {
        return "CDUP";
      }

      return "CWD " + path;
    }

    internal long c_Q3K(ProgressFileItem item, Stream source, AsyncOperation asyncOp)
    {
      string remotePath = item.DestinationFileInfo.FullName, command = c_OKM ?? c_PCM;
      long offset = item.DestinationOffset;
      long inputLength = item.c_EGK;
      FileTransferType previousTransferType = (FileTransferType)(-1);

      if (c_G2K != null && SearchCondition.MatchesOneCondition(item.DestinationFileInfo, c_G2K))
      {
        previousTransferType = c_B9K;
        c_B9K = FileTransferType.Ascii;
      }

      remotePath = c_DBM(remotePath);

      if (command != "STOU")
      {
        command += " " + remotePath;
      }
      else
      {
        command += c_S2K.c_GMM();
      }

      FileSystemProgressEventArgs e;

      c_CNF();
      try
      {
        c_QNF();

        c_T6C = new c_O3(true, this, c_T6C, command, offset, inputLength, remotePath, asyncOp);

        c_V8K = new c_Y2(c_T6C);

        c_V8K.c_G5K = c_RCM;
        c_V8K.c_J5K = c_SCM;
        c_W8K(asyncOp, false, command, c_T6C, offset, TransferState.Storing);
      }
      catch (Exception ex)
      {
        c_OKM = null;
        if (previousTransferType != (FileTransferType)(-1))
        {
          c_B9K = previousTransferType;
        }
        c_FNF();
        c_XVE(ex);
        throw;
      }

      long transferredBytes = 0L, tempTransferredLength = 0L;
      int currentTime = Environment.TickCount, lastTime, length;
      long lastTransferred = 0;
      try
      {
        e = new FileSystemProgressEventArgs(asyncOp, TransferState.Uploading, 0, 0L, item);
        FileSystemProgressEventArgs.c_XCK(e);

        // Transfer file.
        if (c_F6K == FtpTransferMode.ZlibCompressed)
        {
          c_Q compressor = new c_Q();
          byte[] output = new byte[49152];
          int outpos = 0; long nextTransferred = 0;
          while (!item.c_XOK())
          {
            switch (compressor.c_PB)
            {
              case c_YJ.NeedsInput:
                if (transferredBytes != nextTransferred)
                {
                  lastTime = Environment.TickCount;
                  if (ProgressInterval == 0 || lastTime - currentTime >= ProgressInterval)
                  {
                    e = new FileSystemProgressEventArgs(asyncOp, TransferState.Uploading, transferredBytes, tempTransferredLength + transferredBytes - nextTransferred, item);
                    FileSystemProgressEventArgs.c_XCK(e);
                    currentTime = lastTime;
                    tempTransferredLength = 0;
                    lastTransferred = transferredBytes;
                  }
                  else
                    tempTransferredLength += (transferredBytes - nextTransferred);

                  nextTransferred = transferredBytes;
                }

                // Read input.
                length = output.Length;
                if (item.c_EGK >= 0L)
                  length = unchecked((int)Math.Min((inputLength - transferredBytes), length));
                if (length != 0)
                  length = source.Read(output, 0, length);
                transferredBytes += length;

                // Set input.
                if (length != 0)
                  compressor.c_RSB(output, 0, length, c_XJ._none);
                else
                  compressor.c_RSB(output, 0, 0, c_XJ.Finish);
                continue;

              case c_YJ.HasOutput:
                // Get output.
                outpos += compressor.c_TSB(c_Y7H, outpos, c_LAM - outpos);
                if (outpos < c_LAM)
                  continue;
                break;

              case c_YJ.Finished:
                break;
            }

            if (outpos > 0)
            {
              ((Stream)c_V8K).Write(c_Y7H, 0, outpos);
              outpos = 0;

              c_NVE();
              c_N2K();
            }
            else
            {
              if (transferredBytes > lastTransferred)
              {
                e = new FileSystemProgressEventArgs(asyncOp, TransferState.Uploading, transferredBytes, tempTransferredLength, item);
                FileSystemProgressEventArgs.c_XCK(e);
              }
              // All input has been processed.
              break;
            }
          }
        }
        else
        {
          // Only one file. Output file directly.
          while (!item.c_XOK())
          {
            length = c_LAM;
            if (inputLength >= 0L)
              length = unchecked((int)Math.Min((inputLength - transferredBytes), length));

            if (length != 0)
              length = source.Read(c_Y7H, 0, length);

            if (length == 0)
            {
              if (transferredBytes > lastTransferred)
              {
                e = new FileSystemProgressEventArgs(asyncOp, TransferState.Uploading, transferredBytes, tempTransferredLength, item);
                FileSystemProgressEventArgs.c_XCK(e);
              }
              break;
            }

            ((Stream)c_V8K).Write(c_Y7H, 0, length);
            transferredBytes += length;

            c_NVE();
            c_N2K();

            if (length > 0)
            {
              lastTime = Environment.TickCount;
              if (ProgressInterval == 0 || lastTime - currentTime >= ProgressInterval)
              {
                e = new FileSystemProgressEventArgs(asyncOp, TransferState.Uploading, transferredBytes, tempTransferredLength + length, item);
                FileSystemProgressEventArgs.c_XCK(e);
                currentTime = lastTime;
                tempTransferredLength = 0;
                lastTransferred = transferredBytes;
              }
              else
                tempTransferredLength += length;
            }

            if (item.c_XOK())
              break;
          }
        }

        // Set last command's result code and message.
        c_WKM = c_T6C.c_VCM;
      }
      catch (Exception ex)
      {
        c_XVE(ex);
        throw;
      }
      finally
      {
        if (c_F6K != FtpTransferMode.Block)
          c_T6C = null;

        if (c_V8K != null)
          ((Stream)c_V8K).Close();

        c_OKM = null;
        if (previousTransferType != (FileTransferType)(-1))
        {
          c_B9K = previousTransferType;
        }
      }
      return transferredBytes;
    }

    internal long c_O3K(bool download, ProgressFileItem item, Stream destination, AsyncOperation asyncOp)
    {
      string remotePath = item.SourceFileInfo.FullName;
      remotePath = c_DBM(remotePath);

      long offset = item.SourceOffset;
      long inputLength = item.c_EGK;
      string command = "RETR " + remotePath;

      c_CNF();
      try
      {
        c_T6C = new c_P3(true, this, c_T6C, command, offset, inputLength, asyncOp);

        c_V8K = new c_Y2(c_T6C);

        c_V8K.c_G5K = c_RCM;
        c_V8K.c_J5K = c_SCM;
        c_W8K(asyncOp, false, command, c_T6C, offset, download ? TransferState.Downloading : TransferState.Copying);
      }
      catch (Exception ex)
      {
        c_FNF();
        c_XVE(ex);
        throw;
      }

      long transferredLength = 0L, tempTransferredLength = 0L;
      int currentTime = Environment.TickCount, lastTime;
      long lastTransferred = 0;
      try
      {
        // Transfer file.
        Stream stream = c_V8K;
        if (c_F6K == FtpTransferMode.ZlibCompressed)
          stream = new ZlibStream(stream);

        int length;
        FileSystemProgressEventArgs e;

        e = new FileSystemProgressEventArgs(asyncOp, download ? TransferState.Downloading : TransferState.Uploading, 0, 0L, item);
        FileSystemProgressEventArgs.c_XCK(e);
        do
        {
          length = c_MAM;
          if (inputLength >= 0L)
            length = unchecked((int)Math.Min((inputLength - transferredLength), length));

          if (length != 0)
            length = stream.Read(c_Y7H, 0, length);

          if (length == 0)
          {
            if (transferredLength > lastTransferred)
            {
              e = new FileSystemProgressEventArgs(asyncOp, download ? TransferState.Downloading : TransferState.Uploading, transferredLength, tempTransferredLength, item);
              FileSystemProgressEventArgs.c_XCK(e);
            }
            break;
          }

          destination.Write(c_Y7H, 0, length);
          transferredLength += length;

          c_NVE();
          c_N2K();

          lastTime = Environment.TickCount;
          if (ProgressInterval == 0 || lastTime - currentTime >= ProgressInterval)
          {
            e = new FileSystemProgressEventArgs(asyncOp, download ? TransferState.Downloading : TransferState.Uploading, transferredLength, tempTransferredLength + length, item);
            FileSystemProgressEventArgs.c_XCK(e);
            currentTime = lastTime;
            tempTransferredLength = 0L;
            lastTransferred = transferredLength;
          }
          else
            tempTransferredLength += length;

          if (item.c_XOK())
          {
            item.State = TransferState.TransferCompleted;
            break;
          }
        }
        while (true);
      }
      catch (Exception ex)
      {
        c_XVE(ex);
        throw;
      }
      finally
      {
        if (c_F6K != FtpTransferMode.Block)
          c_T6C = null;

        if (c_V8K != null)
          ((Stream)c_V8K).Close();
      }

      return transferredLength;
    }

    internal override Stream c_DPK(
      AbstractFileInfo file, long offset, AsyncOperation asyncOp)
    {
      return c_UKM(c_DBM(file.FullName), SeekOrigin.Begin, offset, asyncOp);
    }

    internal override System.IO.Stream c_EPK(
      AbstractFileInfo file, long offset, AsyncOperation asyncOp)
    {
      return c_VKM(c_DBM(file.FullName), SeekOrigin.Begin, offset, asyncOp);
    }

    #region IFileSystem members

    /// <summary>
    /// Gets features supported by the FTP FileSystem.
    /// </summary>
    [Browsable(false),
    EditorBrowsable(EditorBrowsableState.Never),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override FileSystemFeatures FileSystemFeatures
    {
      get { return c_F2K; }
    }

    #endregion

    /// <summary>
    /// Indicates whether to force the UploadFiles, DownloadFiles and DeleteDirectory methods
    /// to change directory before listing remote directory while transferring or deleting files.
    /// </summary>
    [Description("Indicates whether to force the UploadFiles, DownloadFiles and DeleteDirectory methods to change directory before listing remote directory while transferring or deleting files.")]
    [Category("Behavior")]
    [DefaultValue(true)]
    public bool ChangeDirectoryBeforeListing
    {
      get { return c_BMM; }
      set { c_BMM = value; }
    }

    internal override bool c_GFK
    {
      get { return c_BMM; }
      set { c_BMM = value; }
    }

    /// <summary>
    /// Indicates whether to force the UploadFiles, DownloadFiles and DeleteDirectory methods
    /// to change directory before transferring or deleting files.
    /// </summary>
    [Description("Indicates whether to force the UploadFiles, DownloadFiles and DeleteDirectory methods to change directory before transferring or deleting files.")]
    [Category("Behavior")]
    [DefaultValue(false)]
    public bool ChangeDirectoryBeforeFileOperation
    {
      get { return c_CMM; }
      set { c_CMM = value; }
    }

    internal override bool c_HGK
    {
      get { return c_CMM; }
      set { c_CMM = value; }
    }

#pragma warning disable 1591

    internal override FileSystem c_ABC()
    {
      Ftp fs = new Ftp();
      c_KPK(fs);
      fs.c_AMM = this.c_AMM;
      fs.c_U3B = this.c_U3B;
      fs.c_R9B = this.c_R9B;
      fs.c_X0E = this.c_X0E;
      fs.c_X9K = this.c_X9K;

      fs.c_BMM = this.c_BMM;
      fs.c_CMM = this.c_CMM;

      fs.c_J7K = this.c_J7K;
      fs.c_G2K = this.c_G2K;
      fs.c_K2K = this.c_K2K;
      fs.c_M2K = this.c_M2K;
      fs.c_J2K = this.c_J2K;
      fs.c_KHM = this.c_KHM;
      fs.c_PCM = this.c_PCM;
      fs.c_MHM = this.c_MHM;
      fs.c_LHM = this.c_LHM;
      fs.c_ACM = this.c_ACM;
      fs.c_Z9K = this.c_Z9K;
      fs.c_JAM = this.c_JAM;
      fs.c_NHM = this.c_NHM;
      fs.c_A8K = this.c_A8K;
      fs.c_M9K = this.c_M9K;
      fs.c_OAM = this.c_OAM;
      fs.c_M8K = this.c_M8K;
      fs.c_H8K = this.c_H8K;
      fs.c_RHM = this.c_RHM;
      fs.c_SHM = this.c_SHM;
      fs.c_H9K = this.c_H9K;
      fs.c_PBM = this.c_PBM;
      fs.c_J2B = this.c_J2B;
      fs.c_Y1E = this.c_Y1E;
      fs.c_G7B = this.c_G7B;
      fs.c_OHM = this.c_OHM;
      fs.c_MCM = this.c_MCM;
      fs.c_A7K = this.c_A7K;
      fs.c_L6K = this.c_L6K;
      fs.c_S2K = this.c_S2K;
      fs.c_O2B = this.c_O2B;
      fs.c_EOF = this.c_EOF;
      fs.c_Z8K = this.c_Z8K;
      fs.c_R7K = this.c_R7K;
      fs.c_LAM = this.c_LAM;
      fs.c_MAM = this.c_MAM;
      fs.c_RCM = this.c_RCM;
      fs.c_SCM = this.c_SCM;
      fs.c_U5K = this.c_U5K;
      fs.c_J9K = this.c_J9K;
      fs.c_C9K = this.c_C9K;
      fs.c_B9K = this.c_B9K;
      fs.c_HRF = this.c_HRF;
      fs.StateChanged = this.StateChanged;
      fs.at = this.at;
      fs.c_ZKM = this.c_ZKM;
      fs.CertificateReceived = this.CertificateReceived;
      fs.CertificateRequired = this.CertificateRequired;
      return fs;
    }

    internal bool c_NMM
    {
      get { return c_VQB == RemoteFileSystemState.Closed; }
    }

    internal c_CO c_CO
    {
      get { return c_PQF; }
      set
      {
        lock (this)
        {
          c_PQF = value;
          if (c_C1H != null)
            c_C1H.c_OQF(value, c_QQF);
          if (c_T6C != null)
          {
            c_T6C.c_OQF(value, c_QQF);
          }
        }
      }
    }

    internal event c_G3 TlsDebug
    {
      add
      {
        lock (this)
        {
          c_QQF += value;
          if (c_C1H != null)
            c_C1H.c_OQF(c_PQF, c_QQF);
          if (c_T6C != null)
          {
            c_T6C.c_OQF(c_PQF, c_QQF);
          }
        }
      }

      remove
      {
        lock (this)
        {
          c_QQF -= value;
          if (c_C1H != null)
            c_C1H.c_OQF(c_PQF, c_QQF);
          if (c_T6C != null)
          {
            c_T6C.c_OQF(c_PQF, c_QQF);
          }
        }
      }
    }

    internal virtual void c_N3H(c_E3 args)
    {
      c_G3 tlsDebug = c_QQF;
      if (tlsDebug != null)
        tlsDebug(this, args);
    }
#pragma warning restore 1591

    #region Properties

    /// <summary>
    /// Gets features supported by the Ftp protocol.
    /// </summary>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public FtpFeatures Features
    {
      get { return c_U5K; }
    }

    /// <summary>
    /// Gets the local ip number and port for a TCP connection, or null
    /// if not connected.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Not connected to the server.
    /// </exception>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public EndPoint LocalEndPoint
    {
      get
      {
        lock (c_AQB)
        {
          if (c_C1H == null)
            throw new InvalidOperationException("Not connected to the server.");

          return c_C1H.c_OWB;
        }
      }
    }

    /// <summary>
    /// Gets the remote ip number and port for a TCP connection, or null
    /// if not connected.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Not connected to the server.
    /// </exception>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public EndPoint RemoteEndPoint
    {
      get
      {
        lock (c_AQB)
        {
          if (c_C1H == null)
            throw new InvalidOperationException("Not connected to the server.");

          return c_C1H.c_PWB;
        }
      }
    }

    /// <summary>
    /// Gets the Ftp component's state.
    /// </summary>
    /// <returns>A RemoteFileSystemState value indicating the Ftp component's state.</returns>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public RemoteFileSystemState State
    {
      get { return c_VQB; }
    }

    /// <summary>
    /// Gets the value indicating transfer state.
    /// </summary>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TransferState TransferState
    {
      get { return c_LNF; }
    }

    /// <summary>
    /// Gets the server's type.
    /// </summary>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public FtpServerType ServerType
    {
      get { return c_L6K; }
    }

    /// <summary>
    /// Gets or sets the length of time in milliseconds before the operation times out. If
    /// the value is -1 or 0, the request does not time out. Default is 60000 (60 seconds).
    /// </summary>
    [Description("Specifies the length of time in milliseconds before the operation times out. If the value is -1 or 0, the request does not time out. Default is 60000 (60 seconds)."), Category("Behavior")]
    [DefaultValue(60000)]
    public int Timeout
    {
      get { return c_O2B; }
      set
      {
        if (value < -1)
          throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
        else if (value < 1)
          value = -1;
        else if (value < 1000)
          value = 1000;

        c_O2B = value;
      }
    }

    /// <summary>
    /// Gets or sets the length of time before the operation times out.
    /// </summary>
    [Description("Specifies the length of time before the abort operation times out."), Category("Behavior")]
    [DefaultValue(3000)]
    public int AbortTimeout
    {
      get { return c_EOF; }
      set
      {
        if (value < 1000)
          value = 1000;
        c_EOF = value;
      }
    }


    /// <summary>
    /// Gets a value that indicates whether the connection to the
    /// server is secured via SSL.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Not connected to the server.
    /// </exception>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsConnectionSecured
    {
      get
      {
        lock (c_AQB)
        {
          if (c_C1H == null)
            throw new InvalidOperationException("Not connected to the server.");

          return c_DOF;
        }
      }
    }

    /// <summary>
    /// Indicates whether data transfers are secure.
    /// </summary>
    [Description("Indicates whether data transfers are secure."), Category("Data Transfer")]
    [DefaultValue(true)]
    public bool SecureDataTransfers
    {
      get { return c_Z8K; }
      set
      {
        c_Z8K = value;
      }
    }

    /// <summary>
    /// Gets or sets the IP adress for the data stream. Set to null for the default IP address
    /// (the local IP address used for the connection to the server).
    /// </summary>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IPAddress DataAddress
    {
      get { return c_R7K; }
      set
      {
        c_CNF();
        c_R7K = value;
        c_FNF();
      }
    }

    #endregion
  }
}
