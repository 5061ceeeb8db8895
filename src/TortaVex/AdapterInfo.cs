/*
 * Collects the machine's non-loopback adapter addresses as "ip;ifindex;mac" strings.
 * IpHlpNetworkAdapterUtil.GetAdaptersAddresses is asked for the InterNetwork family and returns
 * one IP_ADAPTER_ADDRESSES_XP2K3 per adapter. For each adapter, the first six PhysicalAddress
 * bytes are formatted as a MAC. The native unicast address list is then walked with
 * Marshal.PtrToStructure, reading each sockaddr into an IPAddress. A sockaddr that is neither IPv4
 * nor IPv6 aborts the whole call with an exception instead of returning a partial list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using log4net;
using System.Reflection;


namespace TortaVex
{
    public class AdapterInfo
    {
        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        internal readonly static ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets the list of network adapter addresses
        /// in format IPV4address;ifindex;adaptermac
        /// </summary>
        public static ArrayList GetAdaptersAddressList()
        {
            List<IP_ADAPTER_ADDRESSES_XP2K3> addr;

            IpHlpNetworkAdapterUtil util = new IpHlpNetworkAdapterUtil();
            ArrayList rslt = new ArrayList();

            // The adapter list comes back through addr; default flags and the InterNetwork family
            // are passed through unchanged.
            util.GetAdaptersAddresses(
                AddressFamily.InterNetwork,
                    GAA_FLAGS.GAA_FLAG_DEFAULT, 
                        out addr);
            
            log.Info("Number of network adapters found: " + addr.Count);

            foreach (IP_ADAPTER_ADDRESSES_XP2K3 aa in addr)
            {
                string friendly_name = Marshal.PtrToStringAuto(aa.FriendlyName);
                IF_TYPE if_type = (IF_TYPE)aa.IfType;

                // loop back adapters lack any mac address
                // ignore them
                if (if_type != IF_TYPE.IF_TYPE_SOFTWARE_LOOPBACK)
                {
                    string mac = string.Empty;

                    // Only the first six of the eight PhysicalAddress bytes are used, as two
                    // uppercase hex digits joined by colons, e.g. bytes 00 1A 2B 3C 4D 5E give
                    // "00:1A:2B:3C:4D:5E".
                    for (int i = 0; i < 6; i++)
                    {
                        mac += string.Format("{0:X2}", aa.PhysicalAddress[i]);
                        if (i < 5)
                        {
                            mac += ":";
                        }
                    }
                    log.InfoFormat("Network adapter: [{0}]", friendly_name.ToString());
                    log.InfoFormat("MAC Address: [{0}]", mac);

                    // FirstUnicastAddress heads a native linked list chained through Next, and a
                    // zero pointer ends it, so an adapter with no addresses adds nothing.
                    IntPtr unicast = aa.FirstUnicastAddress;
                    if (unicast != IntPtr.Zero)
                    {
                        do
                        {
                            // marshal the ptr to an IP_ADAPTER_UNICAST_ADDRESS
                            // then we can marshal the SockAddreess to a SockAddr structure
                            // and then we need to do one of two things to the data
                            // IPV4- Marshal ((sockaddr_in)sockaddr).sin_addr to an IPAddress
                            // IPV6 - Marshal ((sockadd_in6)sockaddr).sin6_addr to a IPAddress
                            IP_ADAPTER_UNICAST_ADDRESS ua = (IP_ADAPTER_UNICAST_ADDRESS)
                                Marshal.PtrToStructure(unicast, typeof(IP_ADAPTER_UNICAST_ADDRESS));
                            SOCKET_ADDRESS sock = ua.Address;
                            // The next pointer is taken before this node is parsed, so the loop
                            // condition below tests the following node.
                            unicast = ua.Next;

                            IPAddress sockaddr = null;
                            // The leading int holds the family; for IPv4, the four bytes after it
                            // are the address handed to IPAddress.
                            SOCKADDR sa = (SOCKADDR)Marshal.PtrToStructure(sock.lpSockAddr, typeof(SOCKADDR));
                            if (sa.sa_family == (int)AddressFamily.InterNetwork)
                            {
                                sockaddr = new IPAddress(sa.sa_data);
                            }
                            else if (sa.sa_family == (int)AddressFamily.InterNetworkV6)
                            {
                                // IPv6 uses a different layout, so the same pointer is read again
                                // as SOCKADDRIPV6 to get its 16 address bytes.
                                SOCKADDRIPV6 s2 = (SOCKADDRIPV6)Marshal.PtrToStructure(sock.lpSockAddr, typeof(SOCKADDRIPV6));
                                sockaddr = new IPAddress(s2.sa_data);
                            }
                            // Any other family leaves sockaddr null and throws, discarding entries
                            // already gathered.
                            if (sockaddr == null)
                                throw new MemberAccessException("Could not parse the interface's IP Address.");

                            log.InfoFormat("IP Address: [{0}]", sockaddr.ToString());

                            // add the IP address; mac we have
                            if (if_type != IF_TYPE.IF_TYPE_SOFTWARE_LOOPBACK) 
                                rslt.Add(
                                    sockaddr.ToString() + ";" + aa.IfIndex.ToString() + ";" + mac
                                    );
                        } while (unicast != IntPtr.Zero);
                    }

                }

            }

            // Empty when no adapters are returned or every adapter is loopback.
            return rslt;
        }
    }
}
