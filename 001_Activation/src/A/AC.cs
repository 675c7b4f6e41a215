namespace A
{
    using System.IO;
    using ProtoBuf;

    /// <summary>
    /// Protobuf bytes of the undo records' sections.
    /// </summary>
    internal static class AC
    {
        internal static byte[] J<T>(T value)
        {
            return ProtoArrayConverter.a(value);
        }

        internal static T U<T>(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                return Serializer.Deserialize<T>(stream);
            }
        }
    }
}
