/*
 * Node that carries one owner reference, which CopyFrom and Clone pass across; both share the same
 * owner object rather than duplicating it.
 */
using System;

internal sealed class CloneState : UnsupportedValueBase
{
    private INode owner;

    public INode GetOwner()
    {
        return owner;
    }

    public void SetOwner(INode owner)
    {
        this.owner = owner;
    }

    public override INode CopyFrom(INode node)
    {
        a(node.yv());
        int kind = node.a();
        // Only nodes reporting kind 25 are accepted; any other kind throws before the owner is
        // taken.
        if (kind == 25)
        {
            SetOwner(((CloneState)node).GetOwner());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override INode Clone()
    {
        CloneState copy = new CloneState();
        copy.SetOwner(GetOwner());
        copy.a(yv());
        return copy;
    }
}
