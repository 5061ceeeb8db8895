using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace TortaVex
{
    /// <summary>
    /// Reads this machine's network adapters through GetAdaptersAddresses in iphlpapi.dll.
    /// </summary>
    public class IpHlpNetworkAdapterUtil
    {
        [DllImport("iphlpapi.dll")]
        private static extern uint GetAdaptersAddresses(uint Family, uint Flags, IntPtr Reserved,
            IntPtr AdapterAddresses, ref uint SizePointer);

        /// <summary>
        /// Fills addresses with the adapters and returns GetAdaptersAddresses' result. The pointers
        /// in each entry point into a buffer that is never freed, so they stay valid to follow.
        /// </summary>
        public uint GetAdaptersAddresses(AddressFamily family, GAA_FLAGS flags,
            out List<IP_ADAPTER_ADDRESSES_XP2K3> addresses)
        {
            addresses = new List<IP_ADAPTER_ADDRESSES_XP2K3>();

            uint size = 0;
            uint result = GetAdaptersAddresses((uint)family, (uint)flags, IntPtr.Zero, IntPtr.Zero, ref size);
            if (result != IpHlpConstants.ERROR_BUFFER_OVERFLOW)
                return result;

            IntPtr buffer = Marshal.AllocHGlobal((int)size);
            result = GetAdaptersAddresses((uint)family, (uint)flags, IntPtr.Zero, buffer, ref size);
            if (result != IpHlpConstants.ERROR_SUCCESS)
            {
                Marshal.FreeHGlobal(buffer);
                return result;
            }

            IntPtr next = buffer;
            while (next != IntPtr.Zero)
            {
                IP_ADAPTER_ADDRESSES_XP2K3 adapter = (IP_ADAPTER_ADDRESSES_XP2K3)
                    Marshal.PtrToStructure(next, typeof(IP_ADAPTER_ADDRESSES_XP2K3));
                addresses.Add(adapter);
                next = adapter.Next;
            }
            return result;
        }
    }
}
