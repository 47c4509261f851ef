using System.IO;
using System.Text;

namespace NorleRio
{
    /// <summary>
    /// Keeps a running CRC over every string written, so the checksum line at the end of an export
    /// covers all text that came before it.
    /// </summary>
    public class MyStreamWriter:StreamWriter
    {
        public MyStreamWriter(string path):base (path)
        {
            
        }
        public ushort crc = 0;
        /// <summary>
        /// Calculates the CRC of the passed string and then calls the StreamWriter implementation.
        /// </summary>
        public override void Write(string value)
        {
            // Only the string overloads are hooked; other Write overloads, such as Write(int),
            // leave the CRC unchanged. Non-ASCII characters are hashed as '?'.
            byte[] bytes = Encoding.ASCII.GetBytes(value);
            foreach (byte b in bytes)
            {
                this.crc = CRC16.CRC16_single(crc, b);
            }
            base.Write(value);
        }
        /// <summary>
        /// Calculates the CRC of the passed string and then calls the StreamWriter implementation.
        /// </summary>
        public override void WriteLine(string value)
        {
            // The line terminator is written as chars, outside Write(string), so it is not part of
            // the CRC. The base WriteLine(string) is not called: on Mono it calls Write(string).
            Write(value);
            base.Write(CoreNewLine);
        }
    }

}
