/*
 * Represents one slot of an array. Value reads and writes items at index on every access, so it
 * always shows the array's current contents. CopyFrom and Clone copy only the array reference and
 * the index.
 */
using System;

internal sealed class ArrayElement : ElementBase
{
    private Array items;
    private long index;

    public Array GetItems()
    {
        return this.items;
    }

    public void SetItems(Array items)
    {
        this.items = items;
    }

    public Int64 GetIndex()
    {
        return this.index;
    }

    public void SetIndex(Int64 index)
    {
        this.index = index;
    }

    /// <summary>
    /// Array.GetValue and SetValue take a long index and expect a one-dimensional array. An index
    /// outside its bounds throws IndexOutOfRangeException.
    /// </summary>
    public override object Value
    {
        get
        {
            return this.items.GetValue(this.index);
        }
        set
        {
            this.items.SetValue(value, this.index);
        }
    }

    public override INode CopyFrom(INode source)
    {
        ((INode)this).a(source.yv());
        int num = source.a();
        // Only a source whose check returns 20 is cast and copied. Any other source throws
        // ArgumentOutOfRangeException.
        if (num == 20)
        {
            ArrayElement array = (ArrayElement)source;
            this.SetItems(array.GetItems());
            this.SetIndex(array.GetIndex());
            this.a(((ElementBase)array).a());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override INode Clone()
    {
        ArrayElement clone = new ArrayElement();
        clone.SetItems(this.items);
        clone.SetIndex(this.index);
        clone.a(base.a());
        ((INode)clone).a(this.yv());
        return clone;
    }

    /// <summary>
    /// Two elements are equal when they have the same index and the very same array object, because
    /// == on Array compares references. An argument that is not an ArrayElement fails the cast.
    /// </summary>
    public override bool Equals(ElementBase other)
    {
        ArrayElement array = (ArrayElement)other;
        return this.GetIndex() == array.GetIndex() && this.GetItems() == array.GetItems();
    }
}
