/*
 * Holds an Array as a ValueBase. Clone and CopyFrom hand the same Array reference along, so both
 * instances then share one array and a change to its items shows through either.
 */
using System;

internal sealed class ArrayValue : ValueBase
{
    private Array elements;

    public Array GetElements() => elements;

    public void SetElements(Array value) => elements = value;

    public override object GetValue() => GetElements();

    public override void SetValue(object value) => SetElements((Array)value);

    public override ValueBase Clone()
    {
        var clone = new ArrayValue
        {
            elements = elements
        };
        clone.a(alk());
        return clone;
    }

    public override ValueBase CopyFrom(ValueBase source)
    {
        a(source.alk());
        // Only sources whose a() gives 11 or 13 are taken; any other throws
        // ArgumentOutOfRangeException, after a(source.alk()) above has already run.
        switch (source.a())
        {
            case 11:
                SetElements((Array)((ArrayValueSource)source).a());
                break;

            case 13:
                SetElements(((ArrayValue)source).GetElements());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
