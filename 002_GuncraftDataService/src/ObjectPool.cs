/*
 * Reuses list objects: Rent pops a pooled one or creates a new one when the pool is empty, and
 * Return clears a list before pushing it back.
 */
using System.Collections;
using System.Collections.Generic;

sealed class ObjectPool<T0> where T0 : IList, new()
{
    readonly Stack<T0> pool;

    internal ObjectPool(int capacity = 16) => pool = new Stack<T0>(capacity);

    internal T0 Rent()
    {
        if (pool.Count == 0) return new T0();
        return pool.Pop();
    }

    internal void Return(T0 item)
    {
        item.Clear();
        pool.Push(item);
    }
}
