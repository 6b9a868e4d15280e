// The Ftp parts (094) name these without their using directives: the socket flags and select mode of the control
// connection (SocketSelectMode is .NET's SelectMode), and the crypto transforms of MODE Z and protected replies.
global using System.Net.Sockets;
global using System.Security.Cryptography;
global using SocketSelectMode = System.Net.Sockets.SelectMode;
// 090's FtpWebRequest names: its security mode is 094's SslSecurityMode, its handlers the EventHandler<T> forms.
global using FtpSecurityMode = ComponentPro.Net.SslSecurityMode;
global using RemoteFileSystemStateChangedEventHandler = System.EventHandler<ComponentPro.IO.RemoteFileSystemStateChangedEventArgs>;
global using FileSystemProgressEventHandler = System.EventHandler<ComponentPro.IO.FileSystemProgressEventArgs>;
