namespace TPGEContainers.Tests
{
    // Builds Mode S frames bit by bit (bit 1 the most significant bit of byte 0).
    internal static class Frames
    {
        public static byte[] Build(int lengthBits, params (int start, int bits, long value)[] fields)
        {
            byte[] frame = new byte[lengthBits / 8];
            foreach (var (start, bits, value) in fields)
            {
                for (int i = 0; i < bits; i++)
                {
                    int bit = start - 1 + i;
                    if (((value >> (bits - 1 - i)) & 1) != 0)
                    {
                        frame[bit / 8] |= (byte)(0x80 >> (bit % 8));
                    }
                }
            }
            return frame;
        }
    }
}
