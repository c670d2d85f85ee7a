/*
 * Serializes string and uint arrays for Unity's NetworkWriter and reads them back with
 * NetworkReader, each as a 16-bit element count followed by the elements. Each writer pairs with
 * the reader of the same element type. The two must be called in matching order on the stream,
 * since nothing marks where an array starts or what it holds. Strings use the writer's plain
 * string encoding and uints its packed form.
 */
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

        public static void _WriteArrayString_None(NetworkWriter writer, string[] value)
        {
            if (value == null)
            {
                // A null array goes out as count 0, so it reads back as an empty array, not null.
                writer.Write((ushort)0);
            }
            else
            {
                // The length is cut to 16 bits. 70000 elements write a count of 4464 and only the
                // first 4464 elements, and 65536 elements write count 0 and nothing else.
                ushort count = (ushort)value.Length;
                writer.Write(count);
                for (ushort i = 0; i < count; i = (ushort)(i + 1))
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
                ushort count = (ushort)value.Length;
                writer.Write(count);
                for (ushort i = 0; i < count; i = (ushort)(i + 1))
                {
                    // Packed values must be read back with ReadPackedUInt32, as the matching
                    // reader does.
                    writer.WritePackedUInt32(value[i]);
                }
            }
        }

        public static string[] _ReadArrayString_None(NetworkReader reader)
        {
            string[] result;
            // A count of 0 gives a new empty array; otherwise exactly that many strings are read,
            // in writing order.
            int count = reader.ReadUInt16();
            if (count == 0)
            {
                result = new string[0];
            }
            else
            {
                string[] array = new string[count];
                ushort i = 0;
                while (i < count)
                {
                    array[i] = reader.ReadString();
                    i = (ushort)(i + 1);
                }
                result = array;
            }
            return result;
        }

        public static uint[] _ReadArrayUInt32_None(NetworkReader reader)
        {
            uint[] result;
            int count = reader.ReadUInt16();
            if (count == 0)
            {
                result = new uint[0];
            }
            else
            {
                uint[] array = new uint[count];
                ushort i = 0;
                while (i < count)
                {
                    array[i] = reader.ReadPackedUInt32();
                    i = (ushort)(i + 1);
                }
                result = array;
            }
            return result;
        }
    }
}
