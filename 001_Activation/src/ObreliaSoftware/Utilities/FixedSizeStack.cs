using System;
using System.Collections.Generic;

namespace ObreliaSoftware.Utilities
{
    /// <summary>
    /// A last-in, first-out stack of at most the given number of items: a push onto a full stack
    /// drops the oldest item.
    /// </summary>
    internal sealed class FixedSizeStack<T>
    {
        private readonly LinkedList<T> items = new LinkedList<T>();
        private readonly int capacity;

        public FixedSizeStack(int capacity, IEnumerable<T> initialItems)
        {
            this.capacity = capacity;
            foreach (T item in initialItems ?? new T[0])
            {
                Push(item);
            }
        }

        public int Count => items.Count;

        public void Push(T item)
        {
            items.AddFirst(item);
            if (items.Count > capacity)
            {
                items.RemoveLast();
            }
        }

        public T Pop()
        {
            if (items.Count == 0)
            {
                throw new InvalidOperationException("The stack is empty.");
            }
            T item = items.First.Value;
            items.RemoveFirst();
            return item;
        }

        public void Clear()
        {
            items.Clear();
        }
    }
}
