/*
 * Size limits and Win32 error codes for the IP Helper adapter calls; ERROR_BUFFER_OVERFLOW is what
 * GetAdaptersInfo returns when the buffer is too small.
 */
namespace nVe.ViewModel
{
    static class IPConfigConst
    {
        internal const int MAX_ADAPTER_NAME = 128;
        internal const int MAX_HOSTNAME_LEN = 128;
        internal const int MAX_DOMAIN_NAME_LEN = 128;
        internal const int MAX_SCOPE_ID_LEN = 256;
        internal const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;
        internal const int MAX_ADAPTER_NAME_LENGTH = 256;
        internal const int MAX_ADAPTER_ADDRESS_LENGTH = 8;
        internal const int DEFAULT_MINIMUM_ENTITIES = 32;
        internal const int ERROR_BUFFER_OVERFLOW = 111;
        internal const int ERROR_INSUFFICIENT_BUFFER = 122;
        internal const int ERROR_SUCCESS = 0;
        internal const long ERROR_DUP_DOMAINNAME = 1221L;
    }
}
