using System.Runtime.InteropServices;
using UnityEngine.Networking;

namespace Unity
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class GeneratedNetworkCode
    {
        public GeneratedNetworkCode()
        {
        }

        /// <summary>
        /// Wire format is a ushort count, then each element. Null is sent as count 0, so it reads
        /// back as an empty array.
        /// </summary>
        public static void _WriteArrayString_None(NetworkWriter writer, string[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                // The ushort cast wraps above 65535: 70000 elements send a count of 4464 and only
                // that many entries.
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < num; i = (ushort)(i + 1))
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArrayUInt32_None(NetworkWriter writer, uint[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < num; i = (ushort)(i + 1))
                {
                    // Packed encoding; the reader must use ReadPackedUInt32 in the same order.
                    writer.WritePackedUInt32(value[i]);
                }
            }
        }

        public static string[] _ReadArrayString_None(NetworkReader reader)
        {
            string[] strs;
            int num = reader.ReadUInt16();
            // Count 0 gives an empty array, never null.
            if (num == 0)
            {
                strs = new string[0];
            }
            else
            {
                string[] str = new string[num];
                ushort num1 = 0;
                while (num1 < num)
                {
                    str[num1] = reader.ReadString();
                    num1 = (ushort)(num1 + 1);
                }
                strs = str;
            }
            return strs;
        }

        public static uint[] _ReadArrayUInt32_None(NetworkReader reader)
        {
            uint[] num;
            int num1 = reader.ReadUInt16();
            if (num1 == 0)
            {
                num = new uint[0];
            }
            else
            {
                uint[] num2 = new uint[num1];
                ushort num3 = 0;
                while (num3 < num1)
                {
                    num2[num3] = reader.ReadPackedUInt32();
                    num3 = (ushort)(num3 + 1);
                }
                num = num2;
            }
            return num;
        }
    }
}
