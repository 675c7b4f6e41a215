internal static class ArrayExtensions
{
    /// <summary>
    /// A shallow copy, so the caller cannot change the original array.
    /// </summary>
    public static T[] Clone<T>(T[] values)
    {
        return (T[])values.Clone();
    }
}
