/*
 * Message text for the SSH code, kept as constants. Some carry composite format placeholders {0}
 * and {1} that must be filled with string.Format before use. The private constructor means the
 * class serves only as a holder of these constants.
 */
namespace ComponentPro.Net
{
    internal class c_NTK
    {
        /// <summary>
        /// Each of these two takes one argument, the packet named in the message.
        /// </summary>
        public const string c_HYK = "Unexpected packet {0}.";
        public const string c_Q6K = "Unsupported packet {0}.";
        /// <summary>
        /// Channel and port-forwarding messages run from here.
        /// </summary>
        public const string c_RBM = "Window overflow.";
        /// <summary>
        /// Takes two arguments: the first follows "Cannot open channel;", the second ends the text.
        /// </summary>
        public const string c_SBM = "Cannot open channel; {0}. {1}.";
        public const string c_H9K = "This method can only open session channels.";
        public const string c_UBM = "The channel has been closed.";
        public const string c_WBM = "The request has failed.";
        public const string c_CCM = "The channel is not connected.";
        public const string c_L9K = "The specified port is already forwarder.";
        public const string c_O9K = "The specified forwarding handle is no longer valid.";
        public const string c_N9K = "Unable to start port forwarding.";
        public const string c_P9K = "Unable to start port forwarding.";
        public const string c_S9K = "Cannot change parameters that are being used for a session.";
        /// <summary>
        /// Connection and protocol messages follow, from server close and lost connections through
        /// version checks and key exchange.
        /// </summary>
        public const string c_SSC = "The connection was closed by the server.";
        public const string c_X5K = "The connection was aborted.";
        public const string c_V2K = "The connection was lost.";
        public const string c_Z5K = "The SSH connection failed.";
        public const string c_T5K = "Cannot perform requested operation in current session state.";
        public const string c_R6K = "Packet for non-existent channel received.";
        public const string c_OXA = "Requested service is not implemented.";
        public const string c_M6K = "Unexpected {0} message received.";
        public const string c_S6K = "Duplicate SSH_MSG_NEWKEYS received.";
        public const string c_V6K = "The session has already been connected.";
        public const string c_SAA = "Unsupported protocol version.";
        public const string c_C7K = "Welcome message is too long.";
        public const string c_R7K = "The client and the server have no common algorithms.";
        public const string c_T2K = "Key exchange failed.";
        public const string c_J5K = "The server key was rejected by the client.";
        /// <summary>
        /// Authentication state and failure messages start here.
        /// </summary>
        public const string c_ULD = "Already authenticated.";
        public const string c_W7K = "Authentication is already in progress.";
        public const string c_GFM = "The user must change the password first.";
        /// <summary>
        /// {0} receives the list of methods the server supports; c_FZA and c_H8K use the same
        /// placeholder.
        /// </summary>
        public const string c_C9K = "No suitable authentication method is supported. Supported methods: '{0}'.";
        public const string c_FZA = "Authentication method not supported. Supported methods: '{0}'.";
        public const string c_V8K = "Interactive authentication announced but rejected.";
        public const string c_H8K = "Authentication was partially successful, but server requires additional authentication with: '{0}'.";
        /// <summary>
        /// Takes the prompt text as {0} and the pass number as {1}.
        /// </summary>
        public const string c_S8K = "Authentication prompt '{0}' (pass {1}) cannot be answered programmatically. Use KeyboardInteractiveAuthentication event instead.";
        public const string c_P5K = "Interactive authentication cannot continue due to missing request handler.";
        public const string c_N5K = "Authentication canceled.";
        /// <summary>
        /// Password and key failures follow, ending with the password-change results.
        /// </summary>
        public const string c_Y7K = "Either private key or password must be specified.";
        public const string c_V5K = "Error while sending packet.";
        public const string c_A7K = "Error while receiving data.";
        public const string c_JEM = "Host key algorithm mismatch.";
        public const string c_KEM = "Server signature is not valid.";
        public const string c_BDM = "Missing algorithm.";
        public const string c_CDM = "Either RSA or DSS has to be specified.";
        public const string c_HFM = "Unsupported hash algorithm.";
        public const string c_V9K = "Invalid Base-64 encoding.";
        public const string c_J8K = "A supplied password or user name is incorrect.";
        public const string c_U8K = "Supplied information not accepted by the server.";
        public const string c_B9K = "A public key corresponding to the supplied private key was not accepted by the server or the user name is incorrect.";
        public const string c_X7K = "The password was not changed because the new password was not acceptable.";
        public const string c_JFM = "The password has not been changed. Either password changing was not supported, or the old password was bad.";
        public const string c_KFM = "Password was changed but authentication was failed for another reason.";
        /// <summary>
        /// GSSAPI-specific failures, covering mechanism choice, the target host name and refusal by
        /// the server.
        /// </summary>
        public const string c_E8K = "Unsupported GSSAPI mechanism.";
        public const string c_W8K = "The target hostname needs to be specified.";
        public const string c_A8K = "None of the specified GSSAPI algorithms is supported.";
        public const string c_B8K = "GSSAPI authentication refused by the server.";
        public const string c_F8K = "GSSAPI authentication failed.";
        /// <summary>
        /// Packet decoding and integrity messages; the two length messages take the byte count as
        /// {0}.
        /// </summary>
        public const string c_BUK = "Invalid decoder state.";
        public const string c_Q5K = "Received a packet that is too long - {0} bytes.";
        public const string c_EUK = "Attempt to send a packet that is too long - {0} bytes.";
        public const string c_CUK = "Received invalid packet.";
        public const string c_PUK = "Message authentication code is invalid.";
        /// <summary>
        /// Timeout text, independent of protocol.
        /// </summary>
        public const string c_D5 = "The operation was not completed within the specified time limit.";
        /// <summary>
        /// Text for a server that turns out to speak FTP rather than SSH.
        /// </summary>
        public const string c_B7K = "You are trying to connect to an FTP or FTP/SSL server that is not supported by UltimateSftp and UltimateSsh. Please use UltimateFtp instead. It is available at http://www.vendor.example/ftp/";
        /// <summary>
        /// This message and the next give hints for a peer that may not be an SSH server at all.
        /// </summary>
        public const string c_Z6K = "The connection was closed by the server. Make sure you are connecting to an SSH or SFTP server.";
        public const string c_Y6K = "Timeout exceeded while waiting for welcome message. Make sure you are connecting to an SSH or SFTP server.";
        /// <summary>
        /// Compression, decompression and decryption errors close the list.
        /// </summary>
        public const string c_MFM = "Unsupported compression stream.";
        public const string c_LUK = "Error while compressing data.";
        public const string c_QUK = "Error while decompressing data.";
        public const string c_NUK = "Error while decrypting data.";

        /// <summary>
        /// Private, so no instances exist; only the constants are used.
        /// </summary>
        private c_NTK()
        {
        }
    }
}
