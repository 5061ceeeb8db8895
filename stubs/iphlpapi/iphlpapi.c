/*
 * Stand-in for Windows' iphlpapi.dll on Linux: GetAdaptersAddresses, doing the real work from
 * getifaddrs. It lays out one IP_ADAPTER_ADDRESSES (the XP/2003 form that TortaVex's IpHlpData.cs
 * reads) for each interface, chained through Next, each with its chain of unicast addresses whose
 * sockaddrs carry Windows' family numbers (2: IPv4, 23: IPv6). Strings are one-byte characters,
 * as Marshal.PtrToStringAuto reads them under Mono on Linux.
 */
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <netpacket/packet.h>
#include <stdint.h>
#include <string.h>

#define ERROR_SUCCESS 0
#define ERROR_BUFFER_OVERFLOW 111
#define ERROR_NO_DATA 232
#define WIN_AF_INET6 23

typedef struct {
    struct sockaddr *lpSockaddr;
    int iSockaddrLength;
} SOCKET_ADDRESS;

typedef struct IP_ADAPTER_UNICAST_ADDRESS {
    uint32_t Length;
    uint32_t Flags;
    struct IP_ADAPTER_UNICAST_ADDRESS *Next;
    SOCKET_ADDRESS Address;
    int PrefixOrigin;
    int SuffixOrigin;
    int DadState;
    uint32_t ValidLifetime;
    uint32_t PreferredLifetime;
    uint32_t LeaseLifetime;
} IP_ADAPTER_UNICAST_ADDRESS;

typedef struct IP_ADAPTER_ADDRESSES {
    uint32_t Length;
    uint32_t IfIndex;
    struct IP_ADAPTER_ADDRESSES *Next;
    char *AdapterName;
    IP_ADAPTER_UNICAST_ADDRESS *FirstUnicastAddress;
    void *FirstAnycastAddress;
    void *FirstMulticastAddress;
    void *FirstDnsServerAddress;
    char *DnsSuffix;
    char *Description;
    char *FriendlyName;
    unsigned char PhysicalAddress[8];
    uint32_t PhysicalAddressLength;
    uint32_t Flags;
    uint32_t Mtu;
    uint32_t IfType;
    int OperStatus;
} IP_ADAPTER_ADDRESSES;

/* Hands out the next size bytes of buffer, zeroed and 8-byte aligned; with no buffer it only counts. */
static void *take(char *buffer, size_t *used, size_t size)
{
    void *p = buffer ? buffer + *used : NULL;
    if (p)
        memset(p, 0, size);
    *used += (size + 7) & ~(size_t)7;
    return p;
}

/* Lays the adapters of family (0: both) out in buffer and returns the bytes they take. */
static size_t layout(struct ifaddrs *all, uint32_t family, char *buffer)
{
    size_t used = 0;
    IP_ADAPTER_ADDRESSES *last = NULL;

    for (struct ifaddrs *first = all; first; first = first->ifa_next) {
        struct ifaddrs *entry = all;
        while (entry != first && strcmp(entry->ifa_name, first->ifa_name) != 0)
            entry = entry->ifa_next;
        if (entry != first)
            continue; /* the interface's first entry makes its adapter */

        size_t nameSize = strlen(first->ifa_name) + 1;
        IP_ADAPTER_ADDRESSES *adapter = take(buffer, &used, sizeof(IP_ADAPTER_ADDRESSES));
        char *name = take(buffer, &used, nameSize);
        IP_ADAPTER_UNICAST_ADDRESS **tail = NULL;
        if (adapter) {
            memcpy(name, first->ifa_name, nameSize);
            adapter->Length = sizeof(IP_ADAPTER_ADDRESSES);
            adapter->IfIndex = if_nametoindex(name);
            adapter->AdapterName = adapter->Description = adapter->FriendlyName = name;
            adapter->DnsSuffix = name + nameSize - 1;
            adapter->IfType = (first->ifa_flags & IFF_LOOPBACK) ? 24 : 6;
            adapter->OperStatus = (first->ifa_flags & IFF_UP) ? 1 : 2;
            tail = &adapter->FirstUnicastAddress;
            if (last)
                last->Next = adapter;
            last = adapter;
        }

        for (entry = first; entry; entry = entry->ifa_next) {
            if (!entry->ifa_addr || strcmp(entry->ifa_name, first->ifa_name) != 0)
                continue;
            int af = entry->ifa_addr->sa_family;
            if (af == AF_PACKET) {
                struct sockaddr_ll *link = (struct sockaddr_ll *)entry->ifa_addr;
                if (adapter) {
                    adapter->PhysicalAddressLength = link->sll_halen < 8 ? link->sll_halen : 8;
                    memcpy(adapter->PhysicalAddress, link->sll_addr, adapter->PhysicalAddressLength);
                }
                continue;
            }
            if (!(af == AF_INET && (family == 0 || family == AF_INET)) &&
                !(af == AF_INET6 && (family == 0 || family == WIN_AF_INET6)))
                continue;

            size_t addrSize = af == AF_INET ? sizeof(struct sockaddr_in) : sizeof(struct sockaddr_in6);
            IP_ADAPTER_UNICAST_ADDRESS *unicast = take(buffer, &used, sizeof(IP_ADAPTER_UNICAST_ADDRESS));
            struct sockaddr *addr = take(buffer, &used, addrSize);
            if (unicast) {
                memcpy(addr, entry->ifa_addr, addrSize);
                if (af == AF_INET6)
                    addr->sa_family = WIN_AF_INET6;
                unicast->Length = sizeof(IP_ADAPTER_UNICAST_ADDRESS);
                unicast->Address.lpSockaddr = addr;
                unicast->Address.iSockaddrLength = addrSize;
                *tail = unicast;
                tail = &unicast->Next;
            }
        }
    }
    return used;
}

uint32_t GetAdaptersAddresses(uint32_t Family, uint32_t Flags, void *Reserved,
                              IP_ADAPTER_ADDRESSES *AdapterAddresses, uint32_t *SizePointer)
{
    struct ifaddrs *all;
    if (getifaddrs(&all) != 0)
        return ERROR_NO_DATA;

    uint32_t result = ERROR_SUCCESS;
    size_t needed = layout(all, Family, NULL);
    if (!AdapterAddresses || *SizePointer < needed) {
        *SizePointer = needed;
        result = ERROR_BUFFER_OVERFLOW;
    } else {
        layout(all, Family, (char *)AdapterAddresses);
    }
    freeifaddrs(all);
    return result;
}
