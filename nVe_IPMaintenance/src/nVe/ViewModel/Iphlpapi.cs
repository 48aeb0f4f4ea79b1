using System;
using System.Security;

namespace nVe.ViewModel
{
    /// <summary>
    /// Class that wraps the PInvoke calls into the IP helper API
    /// </summary>
    internal static class Iphlpapi
    {
        #region Target Methods

        /// <summary>
        /// Adapter information (including their IP address information).
        /// </summary>
        /// <param name="PAdapterInfoBuffer">If null, 'size' will be set to required size</param>
        /// <param name="size">max size, on ouput will be set to the size actually used</param>
        /// <returns> 0 on success, else error code (111 if buffer is too small)</returns>
        internal static int GetAdaptersInfo(byte[]? PAdapterInfoBuffer, ref int size)
        {
            // GetContext calls this twice: first with null to learn the size, then with a buffer
            // of exactly that size.
            return NativeMethods.GetAdaptersInfo(PAdapterInfoBuffer, ref size);
        }

        /// <summary>
        /// Adds an IP address on a specified adapter (must have at least one IP address).
        /// </summary>
        /// <returns>0 if successful, error code otherwise</returns>
        internal static int AddIPAddress(int Address, int IpMask, int IfIndex, ref int NTEContext, ref int NTEInstance)
        {
            // Address and mask are 32-bit values whose bytes are in network order. On success the
            // native call writes the new entry's context and instance into the two refs, and the
            // context is what DeleteIPAddress takes.
            return NativeMethods.AddIPAddress(Address, IpMask, IfIndex, ref NTEContext, ref NTEInstance);
        }

        /// <summary>
        /// Deletes an IP address from a specified adapter (must have at least one IP address).
        /// </summary>
        /// <returns>0 on success, error code otherwise.</returns>
        internal static int DeleteIPAddress(int NTEContext)
        {
            // The context is the per-address value from an adapter's address list, not an adapter
            // index.
            return NativeMethods.DeleteIPAddress(NTEContext);
        }
        #endregion
    }

    /// <summary>
    /// Utility class for marshalling pointers to and from
    /// </summary>
    internal static class MemoryCopier
    {
        /// <summary>
        /// Converts IP address info in unmanaged memory block to a structure.
        /// Memory blocks must have already been allocated.
        /// WARNING: Use a 'src' size that is the actual size of the IPAddrString structure.
        /// Do NOT use the size of the IPAddrString class!
        /// </summary>
        internal static void IntPtr_To_IPAddrString(ref IPAddrString dst, IntPtr src, int size)
        {
            // Callers pass Marshal.SizeOf of the struct, so the copy matches its marshalled
            // layout.
            NativeMethods.IntPtr_To_IPAddrString(ref dst, src, size);
        }

        /// <summary>
        /// Converts IP adapter info in managed memory block to a structure.
        /// Memory blocks must have already been allocated.
        /// WARNING: Use a 'src' size that is the actual size of the IPAdapterInfo structure.
        /// Do NOT use the size of the IpAdapterInfo class!
        /// </summary>
        internal static void ByteArray_To_IPAdapterInfo(ref IPAdapterInfo dst, byte[] src, int size)
        {
            // Reads only the first record at the start of the buffer. Further records are reached
            // through NextPointer.
            NativeMethods.ByteArray_To_IPAdapterInfo(ref dst, src, size);
        }

        /// <summary>
        /// Converts IP adapter info in unmanaged memory block to a structure.
        /// Memory blocks must have already been allocated.
        /// WARNING: Use a 'src' size that is the actual size of the IPAdapterInfo structure.
        /// Do NOT use the size of the IpAdapterInfo class!
        /// </summary>
        internal static void IntPtr_To_IPAdapterInfo(ref IPAdapterInfo dst, IntPtr src, int size)
        {
            // Used for each record after the first while walking the adapter list.
            NativeMethods.IntPtr_To_IPAdapterInfo(ref dst, src, size);
        }
    }
}
