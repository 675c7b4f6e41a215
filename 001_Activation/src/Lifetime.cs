using System;
using System.Collections;

internal static class Lifetime
{
    /// <summary>
    /// Holds a value and disposes it, or each disposable item of it, when disposed.
    /// </summary>
    internal sealed class Lease<T> : IDisposable
    {
        private readonly T value;

        public Lease(T value)
        {
            this.value = value;
        }

        public T GetValue()
        {
            return value;
        }

        public void Dispose()
        {
            if (value is IDisposable disposable)
            {
                disposable.Dispose();
            }
            else if (value is IEnumerable items)
            {
                foreach (object item in items)
                {
                    (item as IDisposable)?.Dispose();
                }
            }
        }
    }
}
