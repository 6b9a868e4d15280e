/*
 * Gathers the IPv4 DNS servers configured on all local network interfaces and returns their text
 * forms, in first-seen order with duplicates dropped. GetDnsServers walks each interface's IP
 * properties and keeps only InterNetwork addresses, so IPv6 servers are skipped. It returns an
 * empty array when none are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;

internal static class DnsServerHelper
{
    /// <summary>
    /// 取得本機目前使用的DNS伺服器清單
    /// </summary>
    /// <returns>DNS伺服器清單</returns>
    [SecuritySafeCritical]
    public static string[] GetDnsServers()
    {
        //取得本機內建的網路界面清單
        NetworkInterface[] _InterfaceList = NetworkInterface.GetAllNetworkInterfaces();
        List<string> _DnsServerList = new List<string>();

        //逐一掃描每個網路界面
        foreach (NetworkInterface _Interface in _InterfaceList)
        {
            //取得此網路界面的IP設定
            IPInterfaceProperties _IpProperties = _Interface.GetIPProperties();

            IPAddressCollection _DnsList = _IpProperties.DnsAddresses;

            if (_DnsList.Count > 0)
            {
                //逐一掃描所有DNS伺服器
                foreach (IPAddress _DnsAddr in _DnsList)
                {
                    //確認此DNS伺服器可以支援IPv4
                    if (_DnsAddr.AddressFamily == AddressFamily.InterNetwork)
                    {
                        string _DnsString = _DnsAddr.ToString();
                        
                        //不包含在清單中
                        if (_DnsServerList.Contains(_DnsString) == false)
                            _DnsServerList.Add(_DnsString);
                    }
                }
            }
        }

        return _DnsServerList.ToArray();
    }
}
