namespace ComponentPro.Net.Mail
{
  using System;
  using System.IO;
  using System.Net;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Text;
  using System.ComponentModel;

  using ComponentPro;
  using ComponentPro.Licensing.Mail;
  using ComponentPro.Net;

  /// <summary>
  /// Provides members for connecting to an IMAP4 server, searching, downloading, uploading
  /// e-mail messages. In addition to managing e-mail messages, it also allows you to manage
  /// IMAP mailbox easily.
  /// </summary>
  public partial class Imap : Component, MailClientBase
  {
    #region Constants and Fields
    const int SelectOperationId = 15;
    const int DeselectOperationId = 14;
    const int CopyMessageOperationId = 20;

    /// <summary>
    /// Specifies the amount of time to wait for a complete response from server.
    /// </summary>
    int timeout = 60*1000;

    /// <summary>
    /// Specifies the timeout before operation cancellation.
    /// </summary>
    int abortTimeout = 3*1000;

    object lck = new object();

    ImapFeatures serverFeatureFilter = ImapFeatures.UniqueIdPlus | ImapFeatures.LiteralPlus | ImapFeatures.Idle;
    ImapSessionMode sessionMode = ImapSessionMode.Default;
    #endregion Constants and Fields

    #region Events

    // -------------------------------------------------------
    //  SelectCompleted Event
    // -------------------------------------------------------

    /// <summary>
    /// Occurs when an asynchronous SelectAsync operation completes.
    /// </summary>
    [Description("Occurs when an asynchronous SelectAsync operation completes.")]
    public event AsyncCompletedEventHandler SelectCompleted
    {
      add { ax += value; }
      remove { ax -= value; }
    }

    #region SelectAsync

    /// <summary>
    /// Raises the SelectCompleted event.
    /// </summary>
    /// <param name="e">
    /// A AsyncCompletedEventArgs that contains event data.
    /// </param>
    /// <param name="sender">
    /// The source of the event.
    /// </param>
    protected virtual void OnSelectCompleted( object sender, AsyncCompletedEventArgs e )
    {
      // The delegate is copied to a local before the null check, so a handler removed on another
      // thread cannot cause a null call between the check and the invocation.
      AsyncCompletedEventHandler handler = ax;
      if (handler != null)
        handler( sender, e );
    }

    /// <summary>
    /// Starts an asynchronous operation to select a folder.
    /// </summary>
    /// <param name="folder">
    /// A System.String that specifies the name of the folder to selected.
    /// </param>
    /// <param name="readOnly">
    /// A Boolean value indicating whether a read-only folder should be selected.
    /// </param>
    /// <param name="callback">
    /// A System.ComponentModel.AsyncCompletedEventHandler to the method delegate to invoke
    /// when the operation completes.
    /// </param>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.SelectCompleted
    /// event is raised.
    /// </param>
    public Task SelectAsync(
      string folder,
      bool readOnly,
      AsyncCompletedEventHandler callback,
      object userState = null )
    {
      // A null folder throws at once, before any asynchronous work is queued.
      if (folder == null)
        throw new ArgumentNullException( "folder" );
      // The folder and read-only flag are packed in this order for ExecuteOperation to unpack
      // under SelectOperationId.
      return AsyncOperationRunner.Run( this, callback, userState,
        new AsyncOperationHandler( ExecuteOperation ), SelectOperationId,
        new object[] { folder, readOnly } );
    }
    /// <summary>
    /// Starts an asynchronous operation to select a folder.
    /// </summary>
    /// <param name="folder">
    /// A System.String that specifies the name of the folder to selected.
    /// </param>
    /// <param name="readOnly">
    /// A Boolean value indicating whether a read-only folder should be selected.
    /// </param>
    public Task SelectAsync( string folder, bool readOnly )
    {
      // The overloads without a callback route completion through OnSelectCompleted, which raises
      // the SelectCompleted event.
      return SelectAsync( folder, readOnly, OnSelectCompleted, null );
    }
    /// <summary>
    /// Starts an asynchronous operation to select a folder.
    /// </summary>
    /// <param name="folder">
    /// A System.String that specifies the name of the folder to selected.
    /// </param>
    /// <param name="callback">
    /// A System.ComponentModel.AsyncCompletedEventHandler to the method delegate to invoke
    /// when the operation completes.
    /// </param>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.SelectCompleted
    /// event is raised.
    /// </param>
    public Task SelectAsync( string folder, AsyncCompletedEventHandler callback,
      object userState = null )
    {
      return SelectAsync( folder, false, callback, userState );
    }
    /// <summary>
    /// Starts an asynchronous operation to select a folder.
    /// </summary>
    /// <param name="folder">
    /// A System.String that specifies the name of the folder to selected.
    /// </param>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.SelectCompleted
    /// event is raised.
    /// </param>
    public Task SelectAsync( string folder, object userState = null )
    {
      return SelectAsync( folder, false, OnSelectCompleted, userState );
    }
    #endregion SelectAsync

    // -------------------------------------------------------
    //  DeselectCompleted Event
    // -------------------------------------------------------

    /// <summary>
    /// Occurs when an asynchronous DeselectAsync operation completes.
    /// </summary>
    [Description("Occurs when an asynchronous DeselectAsync operation completes.")]
    public event AsyncCompletedEventHandler DeselectCompleted
    {
      add { ay += value; }
      remove { ay -= value; }
    }

    #region DeselectAsync

    /// <summary>
    /// Raises the DeselectCompleted event.
    /// </summary>
    /// <param name="e">
    /// A AsyncCompletedEventArgs that contains event data.
    /// </param>
    /// <param name="sender">
    /// The source of the event.
    /// </param>
    protected virtual void OnDeselectCompleted( object sender, AsyncCompletedEventArgs e )
    {
      AsyncCompletedEventHandler handler = ay;
      if ( handler != null )
        handler( sender, e );
    }

    /// <summary>
    /// Starts an asynchronous operation to terminates the selection of the current folder and
    /// returns the mailbox to the authenticated state.
    /// </summary>
    /// <param name="purgeDeleted">
    /// A Boolean value indicating whether deleted messages should be purged from
    /// the current folder.
    /// </param>
    /// <param name="callback">
    /// A System.ComponentModel.AsyncCompletedEventHandler to the method delegate to invoke
    /// when the operation completes.
    /// </param>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.DeselectCompleted
    /// event is raised.
    /// </param>
    public Task DeselectAsync(
      bool purgeDeleted, AsyncCompletedEventHandler callback, object userState = null )
    {
      // No folder argument applies here; only the purge flag is passed along with
      // DeselectOperationId.
      return AsyncOperationRunner.Run( this, callback, userState,
        new AsyncOperationHandler( ExecuteOperation ), DeselectOperationId,
        new object[] { purgeDeleted } );
    }
    /// <summary>
    /// Starts an asynchronous operation to terminates the selection of the current folder and
    /// returns the mailbox to the authenticated state.
    /// </summary>
    /// <param name="purgeDeleted">
    /// A Boolean value indicating whether deleted messages should be purged from
    /// the current folder.
    /// </param>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.DeselectCompleted
    /// event is raised.
    /// </param>
    public Task DeselectAsync( bool purgeDeleted, object userState = null )
    {
      return DeselectAsync( purgeDeleted, OnDeselectCompleted, userState );
    }
    /// <summary>
    /// Starts an asynchronous operation to terminates the selection of the current folder and
    /// returns the mailbox to the authenticated state.
    /// </summary>
    /// <param name="callback">
    /// A System.ComponentModel.AsyncCompletedEventHandler to the method delegate to invoke
    /// when the operation completes.
    /// </param>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.DeselectCompleted
    /// event is raised.
    /// </param>
    public Task DeselectAsync( AsyncCompletedEventHandler callback, object userState = null )
    {
      return DeselectAsync( false, callback, userState );
    }
    /// <summary>
    /// Starts an asynchronous operation to terminates the selection of the current folder and
    /// returns the mailbox to the authenticated state.
    /// </summary>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.DeselectCompleted
    /// event is raised.
    /// </param>
    public Task DeselectAsync( object userState )
    {
      return DeselectAsync( false, OnDeselectCompleted, userState );
    }
    /// <summary>
    /// Starts an asynchronous operation to terminates the selection of the current folder and
    /// returns the mailbox to the authenticated state.
    /// </summary>
    public Task DeselectAsync()
    {
      // Deselecting without arguments never purges deleted messages.
      return DeselectAsync( false, OnDeselectCompleted );
    }
    #endregion DeselectAsync

    #endregion Events

    #region Basic Properties
    /// <summary>
    /// Gets the name of the mail account owner required for authentication.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public string UserName
    {
      get
      {
        return c_NBA;
      }
    }

    /// <summary>
    /// Gets the name of the mail server connected to.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public string ServerName
    {
      get
      {
        return c_EJA;
      }
    }

    /// <summary>
    /// Gets the port number used to send network data to the mail server.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public int ServerPort
    {
      get
      {
        return c_OTD;
      }
    }

    /// <summary>
    /// Gets the currently selected folder.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Folder WorkingFolder
    {
      get
      {
        lock ( lck )
        {
          // Reading this property requires a live connection; EnsureConnection runs under the same
          // lock that guards the other connection-state reads.
          EnsureConnection();
          return c_DPE;
        }
      }
    }


    /// <summary>
    /// Gets or sets the proxy used to handle Internet requests.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public WebProxyEx Proxy
    {
      get
      {
        lock ( lck )
        {
          // The proxy is created lazily on first read, so the getter never returns null. The
          // setter also rejects null.
          if ( c_NUD == null )
            c_NUD = new WebProxyEx();
          return c_NUD as WebProxyEx;
        }
      }
      set
      {
        if ( value == null )
          throw new ArgumentNullException( "value" );
        // Setting the proxy on a disposed instance throws, but the getter has no such check.
        EnsureNotDisposed();
        c_NUD = value;
        OnSettingChanged();
      }
    }

    /// <summary>
    /// Gets or sets the encoding used to read messages.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Encoding Encoding
    {
      get
      {
        return c_DAA;
      }
      set
      {
        if ( value == null )
          throw new ArgumentNullException( "value" );
        EnsureNotDisposed();
        c_DAA = value;
        OnSettingChanged();
      }
    }

    /// <summary>
    /// Gets or sets the advanced settings for the Imap client.
    /// </summary>
    [Description("Advanced settings for the Imap object.")]
    [Category("Behavior")]
    public ImapConfig Config
    {
      get { return c_GRE; }
      set
      {
        if ( value == null )
          throw new ArgumentNullException( "value", "Value cannot be null." );
        c_GRE = value;
      }
    }

    /// <summary>
    /// Gets supported features of the IMAP4 server after a successful connection.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public ImapFeatures SupportedFeatures
    {
      get
      {
        lock ( lck )
        {
          EnsureConnection();
          return c_BPE;
        }
      }
    }

    /// <summary>
    /// Gets or sets the features the mail client is allow to use.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public ImapFeatures EnabledFeatures
    {
      get
      {
        return serverFeatureFilter;
      }
      set
      {
        EnsureNotDisposed();
        serverFeatureFilter = value;
        OnSettingChanged();
      }
    }

    /// <summary>
    /// Gets supported authentication methods of the IMAP4 server after a successful connection.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public ImapAuthenticationMethod[] SupportedAuthenticationMethods
    {
      get
      {
        lock ( lck )
        {
          EnsureConnection();
          return c_APE;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the current session is secured using TLS protocol.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool IsConnectionSecured
    {
      get
      {
        lock ( lck )
        {
          EnsureConnection();
          return c_GPE;
        }
      }
    }



    /// <summary>
    /// Gets or sets the amount of time to wait for a complete response from server. Set to -1
    /// for infinite timeout.
    /// </summary>
    [Description("Specifies the length of time in, milliseconds, before the operation times out.")]
    [DefaultValue(60*1000)]
    [Category("Behavior")]
    public int Timeout
    {
      get
      {
        return timeout;
      }
      set
      {
        // Negative values below -1 are rejected outright; -1 is the only accepted infinite marker.
        if ( value < -1 )
          throw ExceptionHelper.CreateArgumentOutOfRange( "value", value, "Timeout is out of range of valid values." );
        // Zero is normalized to -1 (infinite) rather than treated as an immediate timeout.
        // Positive values under one second are raised to 1000, so setting 250 stores 1000 and
        // setting 0 stores -1.
        if ( value < 1 )
          value = -1;
        else
          if ( value < 1000 )
            value = 1000;

        // Validation runs before the disposed check, so an out-of-range value throws
        // ArgumentOutOfRange even on a disposed instance.
        EnsureNotDisposed();
        timeout = value;

        // Settings listeners are notified only after the stored value has been updated.
        OnSettingChanged();
      }
    }

    /// <summary>
    /// Gets or sets the length of time in milliseconds before the cancellation operation times out.
    /// </summary>
    [Description("Specifies the length of time before the cancellation operation times out.")]
    [DefaultValue(3000)]
    [Category("Behavior")]
    public int AbortTimeout
    {
      get
      {
        return abortTimeout;
      }
      set
      {
        // There is no infinite option here: any value under 1000, including 0 and negatives,
        // becomes 1000, so setting -1 stores 1000.
        if ( value < 1000 )
          value = 1000;

        EnsureNotDisposed();
        abortTimeout = value;
        OnSettingChanged();
      }
    }
    #endregion Basic Properties

    #region Status Changers and Triggers

    /// <summary>
    /// Gets the State of the mail client.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public MailClientState State
    {
      get { return c_KX; }
    }

    /// <summary>
    /// Gets a value indicating the local endpoint that the client socket is using for
    /// communications.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public EndPoint LocalEndPoint
    {
      get
      {
        lock ( lck )
        {
          EnsureConnection();
          return c_W9.LocalEndPoint;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating the remote endpoint that the client socket is using for
    /// communications.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public EndPoint RemoteEndPoint
    {
      get
      {
        lock ( lck )
        {
          EnsureConnection();
          return c_W9.RemoteEndPoint;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether a connection has been made after checking the connection state
    /// using a null query.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool IsConnected
    {
      get
      {
        // Disposal is reported as an exception rather than as false.
        if ( c_KX == MailClientState.Disposed )
          throw new ObjectDisposedException( c_UEA );
        if ( !c_VOE )
          return false;

        // The connection counts as live only if the probe returns null. Any non-null result means
        // the null query failed.
        return ProbeConnection() == null;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the connection has been Authenticated (and authorized)
    /// with the mail server.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool IsAuthenticated
    {
      get
      {
        return c_YTD;
      }
    }

    /// <summary>
    /// Gets a value indicating whether cleartext login is disabled by the server
    /// due to lack of secure connection.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool ClearTextLoginDisabled
    {
      get
      {
        return c_CPE;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the Imap object is occupied with previous operation
    /// (i.e. reading a message).
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool IsBusy
    {
      get { return c_QV; }
    }
    #endregion Status Changers and Triggers

    /// <summary>
    /// Initializes a new instance of the Imap class.
    /// </summary>
    public Imap()
    {
      this.Initialize();
    }

    /// <summary>
    /// Initializes a new instance of the Imap class that adds itself to the designer-supported
    /// container.
    /// </summary>
    /// <param name="container">
    /// An IContainer that represents the the designer-supported container.
    /// </param>
    public Imap( IContainer container )
    {
      // The container is checked before Initialize runs, so a null container creates no license
      // check and takes no instance number.
      if ( container == null )
        throw new ArgumentNullException( "container" );

      this.Initialize();

      // The container is added only after initialization completes.
      container.Add( this );
    }

    /// <summary>
    /// Initializes the Imap object.
    /// </summary>
    void Initialize()
    {
      UltimateLicenseManager.Execute();
      RuntimeConfigHelper.ExecuteOnce();

      #region Set Default Encoding
      // The default read encoding is derived from the system ANSI code page. Windows code pages
      // with an ISO-8859 counterpart are mapped to that charset name, for example 1252 to
      // "iso-8859-1". The 1256 and 1258 pages fall back to UTF-8.
      int codePage = EncodingHelper.Default.CodePage;
      string bodyCharset;
      switch ( codePage )
      {
      case ( 1250 ):
        bodyCharset = "iso-8859-2";
        break; //Central Europe (Windows)
      case ( 1251 ):
        bodyCharset = "windows-1251";
        break; //Cyrillic (Windows)
      case ( 1252 ):
        bodyCharset = "iso-8859-1";
        break; //Western European (Windows)
      case ( 1253 ):
        bodyCharset = "iso-8859-7";
        break; //Greek (Windows)
      case ( 1254 ):
        bodyCharset = "iso-8859-9";
        break; //Turkish (Windows)
      case ( 1255 ):
        bodyCharset = "iso-8859-8";
        break; //Hebrew (Windows)
      case ( 1256 ):
        bodyCharset = "utf-8";
        break; //Arabic (Windows)
      case ( 1257 ):
        bodyCharset = "iso-8859-13";
        break; //Baltic (Windows)
      case ( 1258 ):
        bodyCharset = "utf-8";
        break; //Vietnamese
      case ( 874 ):
        bodyCharset = "iso-8859-11";
        break; //Thai (Windows)
      // Any code page not listed leaves bodyCharset null, and the system default encoding is then
      // used as is.
      default:
        bodyCharset = null;
        break;
      }

      if ( bodyCharset != null )
        c_DAA = EncodingHelper.GetEncoding( bodyCharset );
      else
        c_DAA = EncodingHelper.Default;
      #endregion Set Default Encoding

      // Assigned through the property so the non-null check in its setter applies.
      Config = new ImapConfig();

      // Each instance gets a process-wide sequence number from a shared counter. Interlocked keeps
      // numbers distinct when instances are built on several threads; ToString reports this
      // number.
      c_D6 = Interlocked.Increment( ref c_U9 );
      RegisterInstance();
    }


    #region Public Methods
    /// <summary>
    /// Sends a cancellation request to the IMAP4 server.
    /// </summary>
    public void Cancel()
    {
      // While still connecting there is no command to abort, so cancellation tears the connection
      // down instead.
      if ( c_KX == MailClientState.Connecting )
      {
        Disconnect();
        return;
      }

      // Abort is sent at most once per busy period. The flag set after SendAbort stops repeated
      // Cancel calls from sending another abort, and an idle client ignores Cancel.
      lock ( lck )
      {
        if ( !c_QV )
          return;

        if ( c_SOE )
          return;

        SendAbort();

        c_SOE = true;
      }
    }

    #region Connect
    /// <summary>
    /// Connects to the specified IMAP4 server with automatic detection of security layer.
    /// </summary>
    /// <param name="serverName">
    /// A String that contains the name or IP address of the mail server.
    /// </param>
    public string Connect( string serverName )
    {
      // The port is given as DefaultPort here, whereas the security-only overload passes 0. Both
      // go through ValidateServerName, which may adjust the port for the security mode.
      return Connect( serverName, DefaultPort, SecurityMode.Auto );
    }
    /// <summary>
    /// Connects to the specified IMAP4 server with automatic detection of security layer.
    /// </summary>
    /// <param name="serverName">
    /// A String that contains the name or IP address of the mail server.
    /// </param>
    /// <param name="serverPort">
    /// Am Int32 that contains the port number used to send network data to the mail server.
    /// </param>
    public string Connect( string serverName, int serverPort )
    {
      return Connect( serverName, serverPort, SecurityMode.Auto );
    }
    /// <summary>
    /// Connects to the specified IMAP4 server.
    /// </summary>
    /// <param name="serverName">
    /// A String that contains the name or IP address of the mail server.
    /// </param>
    /// <param name="security">
    /// A SecurityMode that specifies the chosen security mode.
    /// </param>
    public string Connect( string serverName, SecurityMode security )
    {
      return Connect( serverName, 0, security );
    }
    /// <summary>
    /// Connects to the specified IMAP4 server.
    /// </summary>
    /// <param name="serverName">
    /// A String that contains the name or IP address of the mail server.
    /// </param>
    /// <param name="serverPort">
    /// Am Int32 that contains the port number used to send network data to the mail server.
    /// </param>
    /// <param name="securityMode">
    /// A SecurityMode that specifies the chosen security mode.
    /// </param>
    public string Connect( string serverName, int serverPort, SecurityMode securityMode )
    {
      // Server name and port are passed by ref and may be rewritten before the connection attempt
      // uses them.
      ValidateServerName( ref serverName, ref serverPort, securityMode );
      return PerformConnection( serverName, serverPort, null, securityMode, c_TBA );
    }
    #endregion Connect

    /// <summary>
    /// Disconnects from the mail server.
    /// </summary>
    public string Disconnect()
    {
      return PerformDisconnection();
    }

    /// <summary>
    /// Upgrades a mail connection that has been established over an insecured layer to support
    /// message encryption.
    /// </summary>
    public void UpgradeConnection()
    {
      PerformUpgradeConnection( null );
    }

    #region Authenticate
    /// <summary>
    /// Authenticates and authorizes the session with the IMAP4 server using the specified
    /// username and password.
    /// </summary>
    /// <param name="userName">
    /// Specifies the name of the user account on the mail server.
    /// </param>
    /// <param name="password">
    /// Specifies the password of the user account on the mail server.
    /// </param>
    public void Authenticate( string userName, string password )
    {
      Authenticate( userName, password, ImapAuthenticationMethod.Auto );
    }
    /// <summary>
    /// Authenticates and authorizes the session with the IMAP4 server using special credentials.
    /// </summary>
    /// <param name="method">
    /// An ImapAuthenticationMethod that specifies the authentication mechanism.
    /// </param>
    public void Authenticate( ImapAuthenticationMethod method )
    {
      PerformAuthentication( method );
    }
    public void Authenticate( SspiAuthenticationMethod mechanism, string targetName, string userName, string password, string domain )
    {
      PerformAuthentication( new MailCredentials( mechanism, targetName, userName, password, domain ) );
    }
    /// <summary>
    /// Authenticates and authorizes the session with the IMAP4 server using the specified
    /// username, password, and authentication mechanism.
    /// </summary>
    /// <param name="userName">
    /// Specifies the name of the user account on the mail server.
    /// </param>
    /// <param name="password">
    /// Specifies the password of the user account on the mail server.
    /// </param>
    /// <param name="method">
    /// An ImapAuthenticationMethod that specifies the authentication mechanism.
    /// </param>
    public void Authenticate( string userName, string password, ImapAuthenticationMethod method )
    {
      // Whitespace-only user names and passwords are rejected as empty, not just zero-length ones.
      if ( userName == null )
        throw new ArgumentNullException( "userName" );
      else
        if ( userName.Trim().Length == 0 )
          throw new ArgumentException( "Argument cannot be empty.", "userName" );

      if ( password == null )
        throw new ArgumentNullException( "password" );
      else
        if ( password.Trim().Length == 0 )
          throw new ArgumentException( "Argument cannot be empty.", "password" );

      PerformAuthentication( userName, password, method );
    }

    /// <summary>
    /// Authenticates and authorizes the session with the IMAP4 server using a token.
    /// </summary>
    /// <param name="token">
    /// Specifies the token of the user account on the mail server.
    /// </param>
    /// <param name="method">
    /// An ImapAuthenticationMethod that specifies the authentication mechanism. This parameter
    /// must be set to ImapAuthenticationMethod.OAuth20.
    /// </param>
    public void Authenticate( string token, ImapAuthenticationMethod method )
    {
      if ( token == null )
        throw new ArgumentNullException( "token" );
      else
        if ( token.Trim().Length == 0 )
          throw new ArgumentException( "Argument cannot be empty.", "token" );

      // Only OAuth20 accepts a bare token; any other method fails with an ImapException before
      // anything is sent.
      if ( method != ImapAuthenticationMethod.OAuth20 )
        throw new ImapException( string.Format(
            "Authentication method {0} is not token-based.", method ),
          MailClientExceptionStatus.OperationFailure );

      // The user name is passed as null and the token takes the password slot of the same
      // authentication path.
      PerformAuthentication( (string)null, token, method );
    }
    #endregion Authenticate

    /// <summary>
    /// Checks for updates in the current mailbox.
    /// </summary>
    public bool CheckForUpdates( int duration )
    {
      // Duration must be at least 1, and the parameterless overload uses exactly that minimum.
      if ( duration < 1 )
        throw new ArgumentOutOfRangeException( "duration", duration, "Argument is out of range of valid values." );

      return PerformCheckForUpdates( duration );
    }
    /// <summary>
    /// Checks for updates in the current mailbox.
    /// </summary>
    public bool CheckForUpdates()
    {
      return CheckForUpdates( 1 );
    }

    /// <summary>
    /// Sends a command to the IMAP4 server.
    /// </summary>
    public void SendCommand( string command, params object[] parameters )
    {
      if ( command == null )
        throw new ArgumentNullException( "command" );
      else
        if ( command.Trim().Length == 0 )
          throw new ArgumentException( "Argument cannot be empty.", "command" );

      // An empty params array is allowed; only a null array is rejected.
      if ( parameters == null )
        throw new ArgumentNullException( "parameters" );

      DoImapCommand( command, parameters );
    }
    /// <summary>
    /// Read response from the server.
    /// </summary>
    public ImapResponse ReadResponse()
    {
      return DoReadResponse();
    }

    /// <summary>
    /// Returns the name and the per-instance sequence number, so instances are distinguishable in
    /// logs.
    /// </summary>
    public override string ToString()
    {
      return string.Format( "{0}: {1}", c_UEA, c_D6 );
    }

    /// <summary>
    /// Copies a message in the messageInbox to a different folder.
    /// </summary>
    /// <returns>
    /// An ImapCopyMessageReference object that contains information about the destination folder
    /// and the new message UIDs
    /// </returns>
    public ImapCopyMessageReference CopyMessage( ImapMessageSet messageSet, string destinationFolder )
    {
      if ( messageSet == null )
        throw new ArgumentNullException( "messageSet" );
      if ( destinationFolder == null )
        throw new ArgumentNullException( "destinationFolder" );
      else
        if ( destinationFolder.Length == 0 )
          throw new ArgumentException( "Argument cannot be empty.", "destinationFolder" );

      return DoCopyMessage( messageSet, destinationFolder );
    }
    /// <summary>
    /// Copies a message in the messageInbox to a different folder.
    /// </summary>
    public ImapCopyMessageReference CopyMessage( int messageInboxIndex, string destinationFolder )
    {
      // A single sequence number or unique id is wrapped as a one-element message set, so every
      // overload shares the same validation and copy path.
      return CopyMessage( ImapMessageSet.Create( messageInboxIndex ), destinationFolder );
    }
    /// <summary>
    /// Copies a message in the messageInbox to a different folder.
    /// </summary>
    public ImapCopyMessageReference CopyMessage( string uniqueId, string destinationFolder )
    {
      return CopyMessage( ImapMessageSet.Create( uniqueId ), destinationFolder );
    }

    /// <summary>
    /// Moves a message in the messageInbox to a different folder.
    /// If the server supports the UniquePlus extension (UIDPLUS) the unique id
    /// of the message will remain unchanged. Otherwise, the message will be
    /// assigned a new sequence number by IMAP server.
    /// </summary>
    public void MoveMessage( int sequenceNumber, string destinationFolder )
    {
      // The move is three separate steps: copy, delete, then deselect with purge. If the copy
      // throws, nothing is deleted. If the delete or deselect fails, the message stays in both
      // folders. The final step leaves no folder selected.
      CopyMessage( sequenceNumber, destinationFolder );
      DeleteMessage( sequenceNumber );
      // Deselecting with purge expunges every deleted-flagged message in the current folder, not
      // only the one just moved.
      Deselect( true );
    }

    /// <summary>
    /// Moves a message in the messageInbox to a different folder based on the specified
    /// unique id. If the server supports the UniquePlus extension (UIDPLUS) the unique id
    /// of the message will remain unchanged. Otherwise, the message will be
    /// assigned a new sequence number by IMAP server.
    /// </summary>
    public void MoveMessage( string uniqueId, string destinationFolder )
    {
      CopyMessage( uniqueId, destinationFolder );
      DeleteMessage( uniqueId );
      Deselect( true );
    }

    /// <summary>
    /// Moves a message in the messageInbox to a different folder based on the specified
    /// message set. If the server supports the UniquePlus extension (UIDPLUS) the unique id
    /// of the message will remain unchanged. Otherwise, the message will be
    /// assigned a new sequence number by IMAP server.
    /// </summary>
    /// <param name="messageSet">
    /// Specifies the set of messages to be moved.
    /// </param>
    public void MoveMessage( ImapMessageSet messageSet, string destinationFolder )
    {
      CopyMessage( messageSet, destinationFolder );
      DeleteMessage( messageSet );
      Deselect( true );
    }


    public string UploadMessage( string folder, MailMessage message, ImapMessageFlags flags, params string[] keywords )
    {
      if ( folder == null )
        throw new ArgumentNullException( "folder" );
      if ( folder.Length == 0 )
        throw new ArgumentException( "Argument cannot be empty.", "folder" );
      if ( message == null )
        throw new ArgumentNullException( "message" );

      // Flags and keywords are passed through unvalidated, and keywords may be null.
      return PerformUpload( folder, message, flags, keywords );
    }

    public string UploadMessage( string folder, string from, string to, string subject, string body, ImapMessageFlags flags, params string[] keywords )
    {
      if ( folder == null )
        throw new ArgumentNullException( "folder" );
      if ( folder.Length == 0 )
        throw new ArgumentException( "Argument cannot be empty.", "folder" );

      return PerformUpload( folder, from, to, subject, body, flags, keywords );
    }

    public string UploadMessage( string folder, Stream input, ImapMessageFlags flags, params string[] keywords )
    {
      if ( folder == null )
        throw new ArgumentNullException( "folder" );
      if ( folder.Length == 0 )
        throw new ArgumentException( "Argument cannot be empty.", "folder" );
      if ( input == null )
        throw new ArgumentNullException( "input" );

      return PerformUpload( folder, input, flags, keywords );
    }

    public string UploadMessage( string folder, string path, ImapMessageFlags flags, params string[] keywords )
    {
      if ( folder == null )
        throw new ArgumentNullException( "folder" );
      if ( folder.Length == 0 )
        throw new ArgumentException( "Argument cannot be empty.", "folder" );
      if ( path == null )
        throw new ArgumentNullException( "path" );

      return PerformUpload( folder, path, flags, keywords );
    }

    public string UploadMessage( string folder, MailMessage message )
    {
      // The keywords argument is a null array, not an empty one, so the main overload receives
      // keywords == null.
      return UploadMessage( folder, message, ImapMessageFlags.None, null );
    }

    public string UploadMessage( string folder, string from, string to, string subject, string body )
    {
      return UploadMessage( folder, from, to, subject, body, ImapMessageFlags.None, null );
    }

    public string UploadMessage( string folder, Stream input )
    {
      return UploadMessage( folder, input, ImapMessageFlags.None, null );
    }

    public string UploadMessage( string folder, string path )
    {
      return UploadMessage( folder, path, ImapMessageFlags.None, null );
    }

    public string UploadMessage( string folder, MailMessage message, ImapMessageFlags flags )
    {
      return UploadMessage( folder, message, flags, null );
    }

    public string UploadMessage( string folder, string from, string to, string subject, string body, ImapMessageFlags flags )
    {
      return UploadMessage( folder, from, to, subject, body, flags, null );
    }

    public string UploadMessage( string folder, Stream input, ImapMessageFlags flags )
    {
      return UploadMessage( folder, input, flags, null );
    }

    public string UploadMessage( string folder, string path, ImapMessageFlags flags )
    {
      return UploadMessage( folder, path, flags, null );
    }

    public string UploadRawMessage( string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate )
    {
      return UploadRawMessage( folder, input, flags, internalDate, null );
    }

    public string UploadRawMessage( string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, params string[] keywords )
    {
      if ( folder == null )
        throw new ArgumentNullException( "folder" );
      if ( folder.Length == 0 )
        throw new ArgumentException( "Argument cannot be empty.", "folder" );
      if ( input == null )
        throw new ArgumentNullException( "input" );
      // Unlike the other upload overloads, the raw upload requires an explicit internal date.
      if ( internalDate == null )
        throw new ArgumentNullException( "internalDate" );

      // Reading Length requires a seekable stream; a non-seekable stream throws
      // NotSupportedException here. Streams longer than int.MaxValue bytes are rejected before any
      // upload starts.
      long length = input.Length;
      if ( length > int.MaxValue )
        throw new InvalidOperationException( "Stream is too long." );

      return PerformUploadRaw( folder, input, flags, internalDate, keywords );
    }
    #endregion Public Methods

    #region Events
    // -------------------------------------------------------
    //  CopyMessageCompleted Event
    // -------------------------------------------------------

    /// <summary>
    /// Occurs after a CopyMessageAsync call has been completed.
    /// </summary>
    [Description("Occurs after a CopyMessageAsync call has been completed.")]
    public event ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> CopyMessageCompleted
    {
      add { az += value; }
      remove { az -= value; }
    }

    #region CopyMessageAsync

    /// <summary>
    /// Raises the CopyMessageCompleted event.
    /// </summary>
    /// <param name="e">
    /// An ExtendedAsyncCompletedEventArgs that contains event data.
    /// </param>
    protected virtual void OnCopyMessageCompleted( object sender, ExtendedAsyncCompletedEventArgs<ImapCopyMessageReference> e )
    {
      ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> handler = az;
      if ( handler != null )
        handler( sender, e );
    }

    /// <summary>
    /// Starts an asynchronous operation to copy a message.
    /// </summary>
    /// <param name="callback">
    /// A ExtendedAsyncCompletedEventHandler to the method delegate to invoke when the
    /// operation completes.
    /// </param>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.CopyMessageCompleted
    /// event is raised.
    /// </param>
    public Task<ImapCopyMessageReference> CopyMessageAsync( ImapMessageSet messageSet, string destinationFolder, ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> callback, object userState = null )
    {
      if ( messageSet == null )
        throw new ArgumentNullException( "messageSet" );
      if ( destinationFolder == null )
        throw new ArgumentNullException( "destinationFolder" );
      else
        if ( destinationFolder.Length == 0 )
          throw new ArgumentException( "Argument cannot be empty.", "destinationFolder" );
      // The validation above runs synchronously, so a bad argument throws to the caller rather
      // than arriving through the completion callback. The operation id tells the shared
      // ExecuteOperation which action to run, with the arguments packed in the object array in
      // this order.
      return AsyncOperationRunner.Run<ImapCopyMessageReference>( this, callback, userState,
        new AsyncOperationHandler( ExecuteOperation ), CopyMessageOperationId,
        new object[] { messageSet, destinationFolder } );
    }
    /// <summary>
    /// Starts an asynchronous operation to copy a message.
    /// </summary>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.CopyMessageCompleted
    /// event is raised.
    /// </param>
    public Task<ImapCopyMessageReference> CopyMessageAsync( ImapMessageSet messageSet, string destinationFolder, object userState = null )
    {
      return CopyMessageAsync( messageSet, destinationFolder, OnCopyMessageCompleted, userState );
    }
    /// <summary>
    /// Starts an asynchronous operation to copy a message.
    /// </summary>
    /// <param name="callback">
    /// A ExtendedAsyncCompletedEventHandler to the method delegate to invoke when the
    /// operation completes.
    /// </param>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.CopyMessageCompleted
    /// event is raised.
    /// </param>
    public Task<ImapCopyMessageReference> CopyMessageAsync( int messageInboxIndex, string destinationFolder, ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> callback, object userState = null )
    {
      return CopyMessageAsync( ImapMessageSet.Create( messageInboxIndex ), destinationFolder, callback, userState );
    }
    /// <summary>
    /// Starts an asynchronous operation to copy a message.
    /// </summary>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.CopyMessageCompleted
    /// event is raised.
    /// </param>
    public Task<ImapCopyMessageReference> CopyMessageAsync( int messageInboxIndex, string destinationFolder, object userState = null )
    {
      return CopyMessageAsync( messageInboxIndex, destinationFolder, OnCopyMessageCompleted, userState );
    }

    /// <summary>
    /// Starts an asynchronous operation to copy a message.
    /// </summary>
    /// <param name="callback">
    /// A ExtendedAsyncCompletedEventHandler to the method delegate to invoke when the
    /// operation completes.
    /// </param>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.CopyMessageCompleted
    /// event is raised.
    /// </param>
    public Task<ImapCopyMessageReference> CopyMessageAsync( string uniqueId, string destinationFolder, ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> callback, object userState = null )
    {
      return CopyMessageAsync( ImapMessageSet.Create( uniqueId ), destinationFolder, callback, userState );
    }
    /// <summary>
    /// Starts an asynchronous operation to copy a message.
    /// </summary>
    /// <param name="userState">
    /// A user-defined object expected to match up when the Imap.CopyMessageCompleted
    /// event is raised.
    /// </param>
    public Task<ImapCopyMessageReference> CopyMessageAsync( string uniqueId, string destinationFolder, object userState = null )
    {
      return CopyMessageAsync( uniqueId, destinationFolder, OnCopyMessageCompleted, userState );
    }
    #endregion CopyMessageAsync

    // -------------------------------------------------------
    //  MoveMessageCompleted Event
    // -------------------------------------------------------

    /// <summary>
    /// Occurs when an asynchronous MoveMessageAsync operation completes.
    /// </summary>
    [Description("Occurs when an asynchronous MoveMessageAsync operation completes.")]
    public event AsyncCompletedEventHandler MoveMessageCompleted
    {
      add { ba += value; }
      remove { ba -= value; }
    }

    #region MoveMessageAsync

    /// <summary>
    /// Raises the MoveMessageCompleted event.
    /// </summary>
    /// <param name="e">
    /// A AsyncCompletedEventArgs that contains event data.
    /// </param>
    /// <param name="sender">
    /// The source of the event.
    /// </param>
    protected virtual void OnMoveMessageCompleted( object sender, AsyncCompletedEventArgs e )
    {
      AsyncCompletedEventHandler handler = ba;
      if ( handler != null )
        handler( sender, e );
    }
    #endregion MoveMessageAsync
    #endregion Events
  }
}
