/*
 * Resolves a host name or address text through DNS and returns the first IPv4 address in the list.
 * It returns null when there is none, for example when only IPv6 addresses come back, and errors
 * from Dns.GetHostEntry pass to the caller.
 */
using System.Net;
using System.Net.Sockets;


namespace BRIDETOR.InetLib.Protocols.DnsProt
{
    public static class DnsResolver
    {
        public static IPAddress Resolve(string hostNameOrAddress)
        {
            IPHostEntry iphe = Dns.GetHostEntry(hostNameOrAddress);
            IPAddress[] ipa = iphe.AddressList;

            IPAddress resultIpa = null;
            for (int i = 0; i < ipa.Length; i++)
            {
                IPAddress dnsIp = ipa[i];
                // The null check keeps the first IPv4 match; the loop still scans the rest without
                // changing it.
                if (resultIpa == null && dnsIp.AddressFamily == AddressFamily.InterNetwork)
                {
                    resultIpa = dnsIp;
                }
            }

            return resultIpa;
        }
    }
}
