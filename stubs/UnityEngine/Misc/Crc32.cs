// CRC-32 checksum used by the stand-ins for Animator.StringToHash and PNG chunks (Unity engine replacement for running the game outside Unity).
using System.Text;

namespace UnityEngine
{
    internal static class Crc32
    {
        static readonly uint[] s_table = BuildTable();

        static uint[] BuildTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        public static uint Compute(byte[] data, int offset, int count)
        {
            uint crc = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++)
            {
                crc = s_table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        public static uint Compute(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            return Compute(bytes, 0, bytes.Length);
        }
    }
}
