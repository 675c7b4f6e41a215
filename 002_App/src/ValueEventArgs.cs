/*
 * Event arguments carrying one value, which is set in the constructor and read through Value().
 */
using System;

internal sealed class ValueEventArgs<T> : EventArgs
{
    private T _value;

    public ValueEventArgs(T val)
    {
        SetValue(val);
    }

    public T Value()
    {
        return _value;
    }

    protected void SetValue(T val)
    {
        _value = val;
    }
}
