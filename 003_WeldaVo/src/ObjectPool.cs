using System;
using System.Collections.Generic;

/*
* Simple poolcontrol for reusable Objects objects, does not like reference-using (self-containing) objects!
*/
sealed class ObjectPool<T0> where T0 : new()
{
    readonly Stack<T0> buffer;

    public ObjectPool(int count = 16)
    {
        this.buffer = new Stack<T0>(count);
    }

    public T0 Rent()
    {
        if (this.buffer.Count != 0)
            return this.buffer.Pop();
        return new T0();
    }
    public void Return(T0 list)
    {
        if (list == null)
            throw new System.ArgumentException("must have value");
        this.buffer.Push(list);
    }
}
