/*
 * Opens a TCP listener on the configured port and on the first address the resolver returns for
 * "localhost", and stops it again. Start reports failure as false instead of throwing, and neither
 * member accepts connections.
 */
using System.Net;
using System.Net.Sockets;

namespace BRIDETOR.InetLib.Protocols.Tcp
{
    public class TcpServer
    //--------------------
    {
        private TcpListener listener;
        /// <summary>
        /// With the default of 0, TcpListener lets the system pick a free port.
        /// </summary>
        private int port;

        //-------------
        public TcpServer()
        {}

        //-------------
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        //-------------
        public bool Start()
        {
            try
            {
                IPHostEntry iphe = Dns.GetHostEntry("localhost");
                IPAddress[] ipa = iphe.AddressList;
                // Whether the IPv4 or the IPv6 loopback address comes first depends on the
                // resolver's order.
                IPAddress ip = ipa[0];
                listener = new TcpListener(ip, port);
                listener.Start();
            }
            catch
            {
                return false;
            }

            return true;
        }

        //-------------
        public void Stop()
        {
            // Calling Stop before any Start does nothing.
            if (listener == null)
            {
                return;
            }
            listener.Stop();
        }
    }
}
