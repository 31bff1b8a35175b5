namespace ZALRELIN.Common
{
    /// <summary>
    /// Word size of the operating system. X32 and X64 are other names of Bit32 and Bit64.
    /// </summary>
    public enum OSBits
    {
        Unknown = 0,
        Bit16 = 16,
        Bit32 = 32,
        Bit64 = 64,
        /// <summary>Itanium: 64 bits, told apart from x64.</summary>
        IA64 = 1,
        X32 = Bit32,
        X64 = Bit64,
    }
}
