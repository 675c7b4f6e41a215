/*
 * Wraps one element of an array as a value: the array plus an index vector pick the element, which
 * GetElement and SetElement reach through Array.GetValue and Array.SetValue. Clone and AssignFrom
 * copy only the references, so every copy addresses the same storage.
 */
using System;

sealed class ArrayValue2 : ElementValue
{
    private Array array;
    private int[] indices;

    public Array GetArray()
    {
        return array;
    }

    public void SetArray(Array newArray)
    {
        array = newArray;
    }

    public int[] GetIndices()
    {
        return indices;
    }

    public void SetIndices(int[] newIndices)
    {
        indices = newIndices;
    }


    public override object GetElement()
    {
        // The number of indices must match the array's rank and each index must be in range, or
        // Array.GetValue throws.
        return GetArray().GetValue(GetIndices());
    }

    public override void SetElement(object value)
    {
        GetArray().SetValue(value, GetIndices());
    }

    public override ValueBase Clone()
    {
        ArrayValue2 dataValueArray = new ArrayValue2();
        dataValueArray.SetArray(GetArray());
        dataValueArray.SetIndices(GetIndices());
        dataValueArray.SetOwner(GetOwner());
        dataValueArray.SetTag(GetTag());
        return dataValueArray;
    }
    
    public override ValueBase AssignFrom(ValueBase source)
    {
        // The tag is copied before the kind check, so a rejected source still leaves its tag here.
        SetTag(source.GetTag());
        if (source.GetValueKind() == 12)
        {
            ArrayValue2 dataValueArray = (ArrayValue2)source;
            SetArray(dataValueArray.GetArray());
            SetIndices(dataValueArray.GetIndices());
            SetOwner(dataValueArray.GetOwner());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }
    
    public override bool IsEqualTo(ElementValue compareValue)
    {
        ArrayValue2 dataValueArray = (ArrayValue2)compareValue;
        // The arrays are compared by reference, so two distinct arrays with the same contents
        // still count as unequal.
        return GetArray() == dataValueArray.GetArray() && ArrayHelper.AreEqual(GetIndices(), dataValueArray.GetIndices());
    }
}
