// The names the terminal's files use for types the Network unit holds under other names.
global using SslSecurityMode = ComponentPro.Net.SecurityMode;
global using ProxyBase = ComponentPro.Net.WebProxyEx;
