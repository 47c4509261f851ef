namespace NorleRio
{
    /// <summary>
    /// CRC-16/ARC: polynomial 0x8005 reflected (0xA001), started at 0 by the caller.
    /// </summary>
    public static class CRC16
    {
        /// <summary>
        /// Folds one byte into the running CRC and returns the new value.
        /// </summary>
        public static ushort CRC16_single(ushort crc, byte b)
        {
            crc ^= b;
            for (int bit = 0; bit < 8; bit++)
            {
                if ((crc & 1) != 0)
                {
                    crc = (ushort)((crc >> 1) ^ 0xA001);
                }
                else
                {
                    crc >>= 1;
                }
            }
            return crc;
        }
    }
}
