/*
 * Holds a broker's host name and port, both fixed at construction, plus two independent flags for
 * connecting and connected that callers set. Nothing here stops both flags from being true at the
 * same time.
 */
namespace TortaVex
{
    internal class BrokerConnection
    {
        public string HostName
        {
            get { return _hostName; }
        }
        
        public int Port
        {
            get { return _port; }
        }

        public bool Connecting
        {
            get { return _connecting; }
            set { _connecting = value; }
        }

        public bool Connected
        {
            get { return _connected; }
            set { _connected = value; }
        }



        private string _hostName = "";
        private int _port;
        private bool _connecting;
        private bool _connected;

        public BrokerConnection(string hostname, int port)
        {
            _hostName = hostname;
            _port = port;
        }
    }
}
