using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace TortaVex
{
    public struct SOCKADDRIPV6
    {
        public System.Int64 sa_family;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] sa_data;

    };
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
}
