/*
 * Holds the details of one authentication exchange as plain public fields: the method name, the
 * host, the challenge and response strings, and a URI, all filled in by the constructor.
 */
using System;
using System.Net.Sockets;
using ComponentPro.Net;
using ComponentPro.Security.Authentication;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    internal sealed class FtpAuthenticationMethodInfo
    {
        public string Name;
        public string Challenge;
        public string Response;
        public string Host;
        public string Uri;
        
        public FtpAuthenticationMethodInfo(SspiAuthenticationMethod authenticationMethod, string host, string challenge, string response, string uri)
        {
            // The name is the enum value's ToString() text, so it matches the member name of
            // SspiAuthenticationMethod rather than a separate label.
            Name = authenticationMethod.ToString();
            Host = host;
            Challenge = challenge;
            Response = response;
            Uri = uri;
        }
    }
}
