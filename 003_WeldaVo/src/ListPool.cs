using System.Collections.Generic;
using System.Collections;

/*
 * Simple poolcontrol for reusable objects, does not like reference-using (self-containing) objects!
 */
sealed class ListPool<T0> where T0 : IList,new()
{
    readonly Stack<T0> buffer;

    public ListPool(int count= 16)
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
        list.Clear();
        this.buffer.Push(list);
    }
}
