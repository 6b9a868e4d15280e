using System.ComponentModel;
using System.Net.Sockets;

namespace ComponentPro.Net
{
    /// <summary>Defines a proxy processor interface, used with an anonymous FTP proxy.</summary>
    public interface IFtpProxyProcessor
    {

        ///<summary>Gets the Ftp's Proxy property.</summary>
        ///<remarks>See the Ftp.Proxy property for more information.</remarks>
        ///<returns>Returns a FtpProxy object which is initialized with the Ftp object's proxy info.</returns>
        FtpProxy Proxy { get; set; }

        ///<summary>Gets the Ftp's Client property.</summary>
        ///<remarks>See the Ftp.Client property for more information.</remarks>
        ///<returns>Returns a Ftp object which is the FTP client object.</returns>
        Ftp Client { get; set; }

        /// <summary>Processes the welcome response from the FTP server.</summary>
        /// <remarks>This method provides you a way to access and process the welcome response came
        /// from the FTP server. The parameter passed in is the server's original response to the first USER command.
        /// You need to parse this response to see if it is an HTTP proxy or a firewall which do port operation on the fly.
        /// If you feel that the client should send commands for establishing a tunneling connection manually, you need to send
        /// the commands using the methods of the Ftp object passed in to you. No matter how you process it, this method
        /// must return a response ending with 220 to indicate the server is ready for a new user. The returned response
        /// will be the Response property of the FtpResponse you receive in the Login event.</remarks>
        /// <param name="welcomeMessage">The welcome message from the server to the first USER command.</param>
        /// <param name="asyncOp">The AsyncOperation object.</param>
        /// <returns>A string object, which is the response for the client as a successful login. For FTP proxies, you must return a response the begins
        /// with a 220 group code to indicate the server is ready for a new user.</returns>
        string Authenticate (string welcomeMessage, AsyncOperation asyncOp);

        /// <summary>Processes a sending user command.</summary>
        /// <remarks>This method is called by the Ftp object before it sends the USER command to the server. This gives you a chance
        /// to add parts to the user name.
        /// </remarks>
        /// <param name="user">The user name to send to the server. By setting the new value you can cause the Ftp object to send the new value instead the old one.
        /// Note, the new value will not replace the user name property in the Ftp object.</param>
        /// <param name="asyncOp">The AsyncOperation object.</param>
        /// <returns>Return false to stop the Ftp object from sending the user command to the server, or true to continue sending.</returns>
        bool OnSendingUserCommand (ref string user, AsyncOperation asyncOp);

        /// <summary>Processes the USER command's response.</summary>
        /// <remarks>This method is called by the Ftp object once the response from the server is available. This gives you a chance to process the response to
        /// the USER command.
        /// </remarks>
        /// <param name="user">The user name sent to the server.</param>
        /// <param name="asyncOp">The AsyncOperation object.</param>
        /// <returns>If you want to change the reply received from the server, you can return a new FtpResponse object.
        /// Otherwise, if you just want to inspect the response, return null.</returns>
        FtpResponse OnUserCommandSent (string user, AsyncOperation asyncOp);

        /// <summary>Processes a sending password command.</summary>
        /// <remarks>This method is called by the Ftp object before it sends the PASS command to the server. This gives you a chance
        /// to add parts to the password.</remarks>
        /// <param name="password">The password to send to the server. By setting the new value you can cause the Ftp object to send the new value instead the old one.
        /// Note, the new value will not replace the password property in the Ftp object.</param>
        /// <param name="asyncOp">The AsyncOperation object.</param>
        /// <returns>Return false to stop the Ftp object from sending the password command to the server, or true to continue sending.</returns>
        bool OnSendingPasswordCommand (ref string password, AsyncOperation asyncOp);

        /// <summary>Processes the PASS command's response.</summary>
        /// <remarks>This method is called by the Ftp object once the response from the server is available. This gives you a chance to process the response to
        /// the PASS command.
        /// </remarks>
        /// <param name="password">The password sent to the server.</param>
        /// <param name="asyncOp">The AsyncOperation object.</param>
        /// <returns>If you want to change the reply received from the server, you can return a new FtpResponse object.
        /// Otherwise, if you just want to inspect the response, return null.</returns>
        FtpResponse OnPasswordCommandSent (string password, AsyncOperation asyncOp);
        
    }


}
