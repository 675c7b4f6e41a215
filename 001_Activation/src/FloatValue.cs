/*
 * Holds a single float inside the ValueBase family and converts other value kinds into it.
 * CopyFrom always copies the source's tag first, then dispatches on GetKind, casting the source to
 * the type that matches each code and converting its value to float. An unlisted kind throws
 * ArgumentOutOfRangeException, but by then the tag has already been overwritten while the float is
 * unchanged. Clone copies both the value and the tag.
 */
using System;

internal sealed partial class FloatValue : ValueBase
{
    private float value;

    public float GetValue()
    {
        return value;
    }

    public void SetValue(float newValue)
    {
        value = newValue;
    }

    public override object BoxedValue
    {
        get { return GetValue(); }
        // Inside the setter, value is the assigned object, not the field, so assigning a boxed int
        // 3 stores 3f.
        set { SetValue(Convert.ToSingle(value)); }
    }

    public override ValueBase Clone()
    {
        FloatValue copy = new FloatValue();
        copy.SetValue(value);
        copy.SetTag(GetTag());
        return copy;
    }

    public override ValueBase CopyFrom(ValueBase source)
    {
        SetTag(source.GetTag());
        switch (source.GetKind())
        {
            case 16:
                SetValue(((FloatValue)source).GetValue());
                break;
            case 7:
                SetValue((float)((CharCell)source).GetValue());
                break;
            case 5:
                SetValue((float)((ByteValue)source).GetValue());
                break;
            case 10:
                SetValue((float)((IntVariant)source).GetValue());
                break;
            case 1:
                SetValue((float)((SByteCell)source).ReadSByte());
                break;
            case 15:
                SetValue((float)((UShortCell)source).ReadUShort());
                break;
            case 14:
                SetValue((float)((DecimalValue)source).GetValue());
                break;
            case 17:
                SetValue((float)((FloatVariant)source).GetValue());
                break;
            case 11:
                SetValue((float)((ArrayValueSource)source).GetValue());
                break;
            case 21:
                // This kind converts through Convert.ToSingle on the boxed result rather than
                // through a direct cast.
                SetValue(Convert.ToSingle((object)((FloatFromIntValue)source).GetValue()));
                break;
            case 22:
                SetValue((float)((DefaultValue)source).GetValue());
                break;
            case 24:
                SetValue((float)((DateVariant)source).GetValue());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        // Returns this instance so the call can be chained.
        return this;
    }
}
