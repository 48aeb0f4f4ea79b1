/*
 * P/Invoke declarations for IP Helper and for RtlMoveMemory, which is imported three times under
 * different names to copy raw bytes into the IPAddrString and IPAdapterInfo structures.
 * GetAdaptersInfo takes the buffer size by reference and reports the needed size when the buffer
 * is too small. AddIPAddress returns an NTE context that DeleteIPAddress later takes to remove
 * that address.
 */
using System;
using System.Runtime.InteropServices;

namespace nVe.ViewModel
{
    static class NativeMethods
    {
        [DllImport("Iphlpapi.dll", CharSet = CharSet.Auto)]
        internal static extern int GetAdaptersInfo(byte[] PAdapterInfoBuffer, ref int size);

        [DllImport("Iphlpapi.dll", CharSet = CharSet.Auto)]
        internal static extern int AddIPAddress(int Address, int IpMask, int IfIndex, ref int NTEContext, ref int NTEInstance);

        [DllImport("Iphlpapi.dll", CharSet = CharSet.Auto)]
        internal static extern int DeleteIPAddress(int NTEContext);

        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        internal static extern void IntPtr_To_IPAddrString(ref IPAddrString dst, IntPtr src, int size);

        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        internal static extern void ByteArray_To_IPAdapterInfo(ref IPAdapterInfo dst, byte[] src, int size);

        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        internal static extern void IntPtr_To_IPAdapterInfo(ref IPAdapterInfo dst, IntPtr src, int size);
    }
}
