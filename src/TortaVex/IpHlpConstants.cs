namespace TortaVex
{
    public class IpHlpConstants
    {
        /// <summary>
        /// Indicates that the function was successful.
        /// </summary>
        public const int ERROR_SUCCESS = 0;

        /// <summary>
        /// The data area passed to a system call is too small.
        /// A size requirement was stored inside the structure at the pointer
        /// passed in. Reallocate the PIP_ADAPTER_INFO structure to 
        /// the "Size" member and call the function again.
        /// </summary>
        public const uint ERROR_BUFFER_OVERFLOW = 111;
        public const int MAX_ADAPTER_NAME = 128;
        public const int MAX_ADAPTER_NAME_LENGTH = 256;
        public const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;
        public const int MAX_ADAPTER_ADDRESS_LENGTH = 8;
    }

}
