using System.IO;
using ProtoBuf;

/// <summary>
/// Protobuf bytes of the program's objects, and the container that lets protobuf carry a
/// two-dimensional array.
/// </summary>
internal static class ProtoArrayConverter
{
    public static byte[] ToBytes<T>(T value)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.Serialize(stream, value);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Ints holds the row and column counts, Items the elements row by row.
    /// </summary>
    public static ArrayContainer<T> ToArrayContainer<T>(T[,] values)
    {
        T[] items = new T[values.Length];
        int columns = values.GetLength(1);
        for (int row = 0; row < values.GetLength(0); row++)
        {
            for (int column = 0; column < columns; column++)
            {
                items[row * columns + column] = values[row, column];
            }
        }
        return new ArrayContainer<T> { Ints = new[] { values.GetLength(0), columns }, Items = items };
    }

    public static T[,] To2DArray<T>(ArrayContainer<T> container)
    {
        if (container == null)
        {
            return null;
        }
        int rows = container.Ints[0];
        int columns = container.Ints[1];
        T[,] values = new T[rows, columns];
        for (int row = 0; row < rows; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                values[row, column] = container.Items[row * columns + column];
            }
        }
        return values;
    }
}
