using System;
using System.Runtime.InteropServices;

namespace nVe.ViewModel
{
    /// <summary>
    /// Field order and sizes mirror the native adapter record. Marshal.SizeOf of this struct is the
    /// size used when copying, so adding, removing or reordering fields breaks every field read
    /// after the change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct IPAdapterInfo
    {
        /// <summary>
        /// Kept first so each record's link to the next adapter sits at its start.
        /// </summary>
        private readonly IntPtr nextPointer;
        internal int ComboIndex;                              // Combination index
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        internal string? AdapterName;                       // Adapter name [MAX_ADAPTER_NAME_LENGTH+4]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
        internal string? Description;                   // Adapter description
        internal int AddressLength;                            // Length of hardware address ('address'), typically 6

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        internal byte[]? Address;   // physical media address, really only 6 bytes used
        internal int Index;                 // Adapter index
        internal IPAdapterType_T Type;
        internal int DhcpEnabled;              // Non-zero if DHCP is enabled
        private readonly IntPtr CurrentIPAddress;
        internal IPAddrString IPAddressList;     // For this adapter
        internal IPAddrString GatewayList;      // For this adapter
        internal IPAddrString DhcpServer;           // For this adapter
        /// <summary>
        /// A bool field marshals as a 4-byte Win32 BOOL by default.
        /// </summary>
        internal bool HaveWins;                    // If Non-zero, next 2 fields are valid  
        internal IPAddrString PrimaryWinsServer;
        internal IPAddrString SecondaryWinsServer;
        internal int LeaseObtained;                   // Seconds since 1-1-1970
        internal int LeaseExpires;                    // Seconds since 1-1-1970          
        internal readonly IntPtr NextPointer
        {
            get { return nextPointer; }
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct IPAddrString
    {
        private readonly IntPtr nextPointer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        internal string? IPAddressString;           // dotted IP address string 
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        internal string? IPMaskString;              // dotted IP mask string
        /// <summary>
        /// The value DeleteIPAddress takes to remove this address.
        /// </summary>
        internal int Context;                          // NTE context
        internal readonly IntPtr NextPointer
        {
            get { return nextPointer; }
        }
    }
}
