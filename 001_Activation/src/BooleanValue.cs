/// <summary>
/// Holds a single bool that can be filled from other value kinds. AssignFrom copies the source's
/// tag, then switches on the source's kind number, casts the source to the matching type and
/// converts its value with Convert.ToBoolean, where a number gives true when nonzero; kind 19 is
/// copied as a bool directly. Kinds 2, 4, 6, 8, 9, 12, 13, 23 and 25, and any unlisted kind, throw
/// ArgumentOutOfRangeException after the tag has already been overwritten. SetObjectValue follows
/// the same Convert.ToBoolean rules, and Clone copies the bool and the tag.
/// </summary>
sealed class BooleanValue : ValueBase
{
    private bool value;

    public bool GetValue()
    {
        return value;
    }

    public void SetValue(bool newValue)
    {
        value = newValue;
    }

    public override object GetObjectValue()
    {
        return GetValue();
    }

    public override void SetObjectValue(object newValue)
    {
        SetValue(System.Convert.ToBoolean(newValue));
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        SetTag(source.GetTag());
        switch (source.GetValueKind())
        {
            case 10:
                SetValue(System.Convert.ToBoolean(((IntVariant)source).GetValue()));
                break;

            case 5:
                SetValue(System.Convert.ToBoolean(((ByteValue)source).GetValue()));
                break;

            case 14:
                SetValue(System.Convert.ToBoolean(((DecimalValue)source).GetValue()));
                break;

            case 21:
                SetValue(System.Convert.ToBoolean((object)((FloatFromIntValue)source).GetValue()));
                break;

            case 15:
                SetValue(System.Convert.ToBoolean(((UShortCell)source).ReadUShort()));
                break;

            case 3:
                SetValue(System.Convert.ToBoolean((object)((UIntPtrValue)source).GetValue()));
                break;

            case 22:
                SetValue(System.Convert.ToBoolean(((DefaultValue)source).GetValue()));
                break;

            case 11:
                SetValue(System.Convert.ToBoolean(((ArrayValueSource)source).GetValue()));
                break;

            case 1:
                SetValue(System.Convert.ToBoolean(((SByteCell)source).ReadSByte()));
                break;

            case 24:
                SetValue(System.Convert.ToBoolean(((DateVariant)source).GetValue()));
                break;

            case 7:
                SetValue(System.Convert.ToBoolean(((CharCell)source).GetValue()));
                break;

            case 26:
                SetValue(System.Convert.ToBoolean((object)((DateValue)source).GetValue()));
                break;

            case 19:
                SetValue(((BooleanValue)source).GetValue());
                break;

            case 2:
            case 4:
            case 6:
            case 8:
            case 9:
            case 12:
            case 13:
            case 23:
            case 25:
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }

    public override ValueBase Clone()
    {
        BooleanValue dataValueBoolean = new BooleanValue();
        dataValueBoolean.SetValue(value);
        dataValueBoolean.SetTag(GetTag());
        return dataValueBoolean;
    }
}
