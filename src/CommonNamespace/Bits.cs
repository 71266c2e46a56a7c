using System;

namespace CommonNamespace
{
    /// <summary>
    /// Single-bit access to flag words; bit 0 is the least significant.
    /// </summary>
    public static class Bits
    {
        public static bool GET_BIT(uint value, int bit)
        {
            return (value & (1u << bit)) != 0;
        }

        public static void SET_BIT(ref uint value, int bit)
        {
            value |= (1u << bit);
        }

        public static void RESET_BIT(ref uint value, int bit)
        {
            value &= ~(1u << bit);
        }
    }
}
