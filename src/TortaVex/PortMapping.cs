/*
 * Tracks one router port mapping: the local port, the requested and granted external ports, the
 * protocol and the status. Code in the same assembly records the granted port with SetExternalPort
 * and moves the status with SetMappingStatus, which reports each real change to
 * PortMapper.SharedInstance.
 */
using System.Net.Sockets;
using System.Timers;
using log4net;
namespace TortaVex
{
    /// <summary>
    /// PortMapping represents a login-session-specific assignment, for a
    /// specified (internal || IGD) IP address and port number, of a specified
    /// (external || computer) port number, a port mapping protocol, and a
    /// requested external client address
    /// </summary>
    public class PortMapping
    {
        /// <summary>externalPort 0 is reserved and indicates an unmapped status</summary>
        private ushort localPort;
        /// <summary>
        /// Stays 0 until SetExternalPort is called, and is reset to 0 whenever the status becomes
        /// Unmapped.
        /// </summary>
        private ushort externalPort;

        private ushort desiredExternalPort;
        private PortMappingStatus mappingStatus;
        private PortMappingTransportProtocol transportProtocol;

        /// <summary>
        /// PortMapping initializer.
        /// </summary>
        /// <param name="localPort">the port number of the impacted port on this host</param>
        /// <param name="desiredExternalPort">the port number of the impacted port on the IGD</param>
        /// <param name="protocol">the protocol type (TCP/IP/etc) of the impacted port</param>
        public PortMapping(ushort localPort, ushort desiredExternalPort, PortMappingTransportProtocol protocol) {
            this.localPort = localPort;
            this.desiredExternalPort = desiredExternalPort;
            this.transportProtocol = protocol;
            // The starting status is set directly, so no change is reported for a new mapping.
            this.mappingStatus = PortMappingStatus.Unmapped;
        }

        public ushort LocalPort {
            get { return localPort; }
        }

        public ushort DesiredExternalPort {
            get { return desiredExternalPort; }
        }

        public PortMappingTransportProtocol TransportProtocol {
            get { return transportProtocol; }
        }

        public ushort ExternalPort {
            get { return externalPort; }
        }

        public PortMappingStatus MappingStatus {
            get { return mappingStatus; }
        }

        internal void SetExternalPort(ushort port) {
            // Sets the port without touching the status or sending any notification.
            this.externalPort = port;
        }

        internal void SetMappingStatus(PortMappingStatus newMappingStatus) {
            // Setting the status it already has does nothing, so no duplicate notification is
            // sent.
            if (mappingStatus != newMappingStatus) {
                mappingStatus = newMappingStatus;
                if (mappingStatus == PortMappingStatus.Unmapped)
                {
                    externalPort = 0;
                }
                // Runs after the status and port are updated, so the handler reads the new values,
                // for example Unmapped together with ExternalPort 0.
                PortMapper.SharedInstance.OnDidChangeMappingStatus(this);
            }
        }
    }
}
