/*
 * Defines two enums for a router port mapping: its transport protocol and its lifecycle status.
 * Unmapped and UDP are the first members, so an unset value of either type reads as Unmapped or
 * UDP.
 */
namespace TortaVex
{
    /// <summary>
    /// PortMapping indicates the protocol of the port mapping
    /// </summary>
    public enum PortMappingTransportProtocol {
        UDP,
        TCP
    }

    /// <summary>
    /// Status indicates whether a port mapping is currently valid
    /// </summary>
    public enum PortMappingStatus {
        /// <summary>Port mapping has not been completed or is not active</summary>
        Unmapped,
        /// <summary>Port mapping has been requested but response not received yet</summary>
        Mapping,
        /// <summary>Port mapping is complete, the mapping is established</summary>
        Mapped,
        /// <summary>Port mapping is in the process of being removed.</summary>
        Unmapping
    }
}
