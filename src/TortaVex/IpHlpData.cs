/*
 * Managed copies of the native IP Helper and socket-address structures, read from unmanaged memory
 * with Marshal.PtrToStructure. AdapterInfo reads IP_ADAPTER_ADDRESSES_XP2K3 records, follows
 * FirstUnicastAddress to IP_ADAPTER_UNICAST_ADDRESS nodes, and then follows
 * SOCKET_ADDRESS.lpSockAddr to a SOCKADDR or SOCKADDRIPV6. Fields are read in declaration order,
 * so adding or reordering a field shifts every later offset.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace TortaVex
{
    /// <summary>
    /// An 8-byte leading field followed by 16 address bytes; AdapterInfo passes only sa_data to
    /// IPAddress.
    /// </summary>
    public struct SOCKADDRIPV6
    {
        public System.Int64 sa_family;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] sa_data;

    };
    /// <summary>
    /// A 4-byte int family followed by exactly 4 bytes, the size IPAddress needs to build an IPv4
    /// address.
    /// </summary>
    public struct SOCKADDR
    {
        public int sa_family;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] sa_data;
    };

    public struct SOCKADDR2
    {
        public int sa_family;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] sa_data;
    };

    
    /// <summary>
    /// These enums are marshaled as ints, so each member's value comes from its position after the
    /// explicit zero.
    /// </summary>
    public enum IP_PREFIX_ORIGIN
    {
        IpPrefixOriginOther = 0,
        IpPrefixOriginManual,
        IpPrefixOriginWellKnown,
        IpPrefixOriginDhcp,
        IpPrefixOriginRouterAdvertisement,
    };

    public enum IP_SUFFIX_ORIGIN
    {
        IpSuffixOriginOther = 0,
        IpSuffixOriginManual,
        IpSuffixOriginWellKnown,
        IpSuffixOriginDhcp,
        IpSuffixOriginLinkLayerAddress,
        IpSuffixOriginRandom,
    };

    public enum IP_DAD_STATE
    {
        IpDadStateInvalid=0,
        IpDadStateTentative,
        IpDadStateDuplicate,
        IpDadStateDeprecated,
        IpDadStatePreferred,
    };

    /// <summary>
    /// Only the zero value exists, passed to request default behaviour.
    /// </summary>
    public enum GAA_FLAGS
    {
        GAA_FLAG_DEFAULT = 0,
    };

    /// <summary>
    /// Only the loopback value is defined; AdapterInfo compares the raw IfType against it to skip
    /// such adapters.
    /// </summary>
    public enum IF_TYPE
    {
        IF_TYPE_SOFTWARE_LOOPBACK = 24,
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct SOCKET_ADDRESS
    {
        public IntPtr lpSockAddr;
        public int iSockaddrLength;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct IP_ADAPTER_UNICAST_ADDRESS
    {
        /// <summary>
        /// Next links to the following node, or is zero at the end; Address points at the sockaddr
        /// itself.
        /// </summary>
        public uint Length;
        public uint Flags;
        public IntPtr Next;
        public SOCKET_ADDRESS Address;
        public IP_PREFIX_ORIGIN PrefixOrigin;
        public IP_SUFFIX_ORIGIN SuffixOrigin;
        public IP_DAD_STATE DadState;
        public uint ValidLifetime;
        public uint PreferredLifetime;
        public uint LeaseLifetime;
    };

    /// <summary>
    /// IP_ADAPTER_ADDRESSES as Windows XP and Server 2003 lay it out, up to OperStatus.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IP_ADAPTER_ADDRESSES_XP2K3
    {
        public uint Length;
        public uint IfIndex;
        public IntPtr Next;
        public IntPtr AdapterName;
        public IntPtr FirstUnicastAddress;
        public IntPtr FirstAnycastAddress;
        public IntPtr FirstMulticastAddress;
        public IntPtr FirstDnsServerAddress;
        public IntPtr DnsSuffix;
        public IntPtr Description;
        public IntPtr FriendlyName;

        /// <summary>
        /// Fixed at eight bytes by MAX_ADAPTER_ADDRESS_LENGTH; the number of meaningful bytes is in
        /// PhysicalAddressLength.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = IpHlpConstants.MAX_ADAPTER_ADDRESS_LENGTH)]
        public byte[] PhysicalAddress;

        public uint PhysicalAddressLength;
        public uint Flags;
        public uint Mtu;
        public uint IfType;
        public uint OperStatus;
    };
}
