namespace TortaVex
{
    public class IpEndpoint
    {
        private string _key;
        private string _ipAddressStr;
        private int _port;

        public string Key
        {
            get { return _key; }
        }

        public IpEndpoint(string ipAddress, int port)
        {
            _ipAddressStr = ipAddress;
            _port = port;
            _key = _ipAddressStr + ":" + _port.ToString();
        }
    }
}
