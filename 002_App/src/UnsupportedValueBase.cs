/*
 * Derived nodes reject both Clone overloads by throwing InvalidOperationException.
 */
using System;

internal abstract class UnsupportedValueBase : INode
{
    public override object Clone()
    {
        throw new InvalidOperationException();
    }

    public override void Clone(object value)
    {
        throw new InvalidOperationException();
    }
}
