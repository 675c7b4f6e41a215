/*
 * Wraps one int as a ScalarValueBase; Clone copies the number and the alk() result into a new
 * instance.
 */
using System;

internal sealed class IntValue : ScalarValueBase
{
    private int value;

    public int GetValue() => value;

    public void SetValue(int newValue)
    {
        value = newValue;
    }

    public override ValueBase CopyFrom(ValueBase source)
    {
        a(source.alk());
        // Only a source whose a() gives 23 is accepted; any other throws, though a(source.alk())
        // has already run.
        switch (source.a())
        {
            case 23:
                SetValue(((IntValue)source).GetValue());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override ValueBase Clone()
    {
        var clone = new IntValue
        {
            value = value
        };
        clone.a(alk());
        return clone;
    }
}
