using ComponentPro;

namespace ComponentPro.Net
{
    /// <summary>
    /// Defines the method that can be used to customize FTP authentication
    /// on FTP proxy server side.
    /// </summary>
    /// <remarks>
    /// The <see cref="Authenticate"/> method is used by the <see cref="FtpProxy"/> class
    /// to authenticate the user. You can derive from this interface
    /// and implement your own authentication procedure. You must also
    /// inherit from the <see cref="FtpProxy"/> class and override
    /// the <see cref="FtpProxy.CreateProxyProcessor"/> method to return
    /// an instance of your implementation.
    /// <para>
    /// The <see cref="Ftp"/> class is an FTP client that handles the FTP
    /// communication on client side. You can use it to send FTP commands etc.
    /// </para>
    /// <para>
    /// You can also override the <see cref="OnSendingUserCommand"/>,
    /// <see cref="OnUserCommandSent"/>, <see cref="OnSendingPasswordCommand"/>
    /// and <see cref="OnPasswordCommandSent"/> methods to augment the FTP
    /// communication. Please see the method documentation for more details.
    /// </para>
    /// </remarks>
    public interface IFtpProxyProcessor
    {
        /// <summary>
        /// Called by the <see cref="FtpProxy.Attach"/> method to authenticate
        /// the user.
        /// </summary>
        /// <param name="welcomeMessage">The welcome message received from remote FTP server.</param>
        /// <param name="asyncOp"> An <see cref="AsyncOperation">AsyncOperation</see> that
        /// represents this command.</param>
        /// 
        /// <returns>The reply to be sent to the FTP client.</returns>
        /// 
        /// <remarks>
        /// Normally you should implement this method to send the welcome
        /// message to the FTP client and retrieve user name and password
        /// from the FTP client. Then you should reply (or not reply) with
        /// success message if the user name/password is accepted, or reply
        /// an error messagfe if the user name/password is rejected.
        /// </remarks>
        string Authenticate(string welcomeMessage, ComponentPro.AsyncOperation asyncOp);

        /// <summary>
        /// Called by the <see cref="FtpProxy"/> class to add connection
        /// specified or authenticated information to the FTP USER command right
        /// before the USER command is actually sent to the remote FTP server.
        /// </summary>
        /// <param name="user">The USER command being sent.</param>
        /// <param name="asyncOp"> An <see cref="AsyncOperation">AsyncOperation</see> that
        /// represents this command.</param>
        /// <returns>True to send the <paramref name="user"/> string to the remote FTP server,
        /// false to not send the command and use the response returned in the
        /// <paramref name="user"/> string as the response of the USER command.
        /// </returns>
        /// <remarks>
        /// This method gives you an opportunity to change or augment the behavior
        /// of the <see cref="FtpProxy"/> class. For example, normally the built-in authentication
        /// processor sends user name in the form of "<see cref="Ftp.UserName"/>@<see cref="Ftp.RemoteHost">RemoteHost</see>"
        /// in the USER command. You can implement a similar authentication processor
        /// to modify the user name before it's sent to the remote FTP server.
        /// </remarks>
        bool OnSendingUserCommand(ref string user, ComponentPro.AsyncOperation asyncOp);

        /// <summary>
        /// Called by the <see cref="FtpProxy"/> class to mssage the response of
        /// the USER command received from remote FTP server right before it's
        /// returned or processed.
        /// </summary>
        /// <param name="user">The response received from remote FTP server.</param>
        /// <param name="asyncOp"> An <see cref="AsyncOperation">AsyncOperation</see> that
        /// represents this command.</param>
        /// <returns>
        /// The USER response to be returned by the <see cref="FtpProxy.Attach"/> method
        /// otherwise null if the response doesn't need to be returned.
        /// </returns>
        /// <remarks>
        /// Normally the <see cref="OnSendingUserCommand"/> and <see cref="OnPasswordCommandSent"/>
        /// methods should be enough to handle the login FTP communication. However,
        /// you may want to change the USER command response if you have modified
        /// the responsed with the <see cref="OnSendingUserCommand"/> method, or
        /// you simply want the USER response to be under your control.
        /// </remarks>
        FtpResponse OnUserCommandSent(string user, ComponentPro.AsyncOperation asyncOp);

        /// <summary>
        /// Called by the <see cref="FtpProxy"/> class to add connection
        /// specified or authenticated information to the FTP PASS command right
        /// before the PASS command is actually sent to the remote FTP server.
        /// </summary>
        /// <param name="password">The PASS command being sent.</param>
        /// <param name="asyncOp"> An <see cref="AsyncOperation">AsyncOperation</see> that
        /// represents this command.</param>
        /// <returns>True to send the <paramref name="password"/> string to the remote FTP server,
        /// false to not send the command and use the response returned in the
        /// <paramref name="password"/> string as the response of the USER command.
        /// </returns>
        /// <remarks>
        /// This method gives you an opportunity to change or augment the behavior
        /// of the <see cref="FtpProxy"/> class. For example, normally the built-in authentication
        /// processor sends password in the form of "<see cref="Ftp.Password"/>@<see cref="Ftp.RemoteHost">RemoteHost</see>"
        /// in the USER command, if the remote FTP address is different from the
        /// one for authentication. You can implement a similar authentication processor
        /// to modify the user name before it's sent to the remote FTP server.
        /// </remarks>
        bool OnSendingPasswordCommand(ref string password, ComponentPro.AsyncOperation asyncOp);

        /// <summary>
        /// Called by the <see cref="FtpProxy"/> class to mssage the response of
        /// the PASS command received from remote FTP server right before it's
        /// returned or processed.
        /// </summary>
        /// <param name="password">The response received from remote FTP server.</param>
        /// <param name="asyncOp"> An <see cref="AsyncOperation">AsyncOperation</see> that
        /// represents this command.</param>
        /// <returns>
        /// Normally you don't need to modify the response of the PASS command. However,
        /// you may need to modify the response if you have modified the responsed
        /// with the <see cref="OnSendingPasswordCommand"/> method to do some IP-based
        /// authentication in which success response of PASS command could depend
        /// on the PASV response.
        /// </returns>
        FtpResponse OnPasswordCommandSent(string password, ComponentPro.AsyncOperation asyncOp);

        /// <summary>
        /// Returns or sets the proxy holding this processor.
        /// </summary>
        ComponentPro.Net.FtpProxy Proxy { get; set; }

        /// <summary>
        /// Returns or sets the FPT client connecting to remote FTP server.
        /// </summary>
        Ftp Client { get; set; }
    }
}
