extern alias network;

// The port range of the proxy code is the Network unit's; the Network assembly is referenced under an alias because
// its ComponentPro.Net proxy enums and ProxySocket would meet this unit's (ComponentPro.Net.Mail) ones.
global using PortRange = network::ComponentPro.Net.PortRange;
