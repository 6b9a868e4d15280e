using System.Net;
using ComponentPro.IO.FileSystem;
using ComponentPro.Net;

/// <summary>
/// Contract taking a user name together with a service, endpoint, password or SecureShellPublicKey.
/// Some methods return bool and others return c_ci or c_cl objects, and c_7b4d9b64 returns a string
/// array for the user.
/// </summary>
internal interface c_cg
{
    
    bool c_6d86317c(string userName, EndPoint endPoint, string first, string second);
    
    bool c_67fb114b(string userName, string password);
    
    c_ci c_f53f9c4d(string userName, string service, EndPoint endPoint);
    
    c_cl c_c0db6906(string userName, string service, EndPoint endPoint);
    
    c_ci c_f602893b(string userName, string service, EndPoint endPoint, SecureShellPublicKey key);
    
    bool c_44eadc0f(string userName, string service, EndPoint endPoint, SecureShellPublicKey key);
    
    c_ci c_f080c371(string userName, string service, EndPoint endPoint, string password);
    
    string[] c_7b4d9b64(string userName, string service, EndPoint endPoint);
}
