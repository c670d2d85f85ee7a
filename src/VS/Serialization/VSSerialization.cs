/*
 * Two contracts for objects that save and load themselves on a stream, one handed a shared
 * BinaryFormatter and one writing the bytes itself.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace VS.Serialization
{
    public interface ISerializable
    {
        void Read(BinaryFormatter bf, Stream stream);

        void Write(BinaryFormatter bf, Stream stream);
    }

    public interface ISerializableCustom
    {
        void Read(Stream stream);

        void Write(Stream stream);
    }
}
