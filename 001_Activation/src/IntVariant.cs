/*
 * Stores a single int as a ValueBase so that it can take values from boxed objects or from other
 * ValueBase kinds. SetBoxedValue and CopyFrom both end in SetValue, converting each source type to
 * int on the way. Clone produces a separate IntVariant that holds the same value and the metadata
 * returned by GetMetadata.
 */
using System;

internal sealed partial class IntVariant : ValueBase
{
    private int m_value;

    public IntVariant(int value) : this()
    {
        m_value = value;
    }

    public int GetValue()
    {
        return m_value;
    }

    public void SetValue(int value)
    {
        m_value = value;
    }

    public override object GetBoxedValue()
    {
        return GetValue();
    }

    public override void SetBoxedValue(object value)
    {
        // Long, unsigned and floating-point boxes are cast directly. In the default unchecked
        // context, fractions truncate toward zero (3.9 becomes 3) and large integers keep their
        // low 32 bits (2^32 + 1 becomes 1).
        if (value is long longValue)
        {
            SetValue((int)longValue);
            return;
        }
        if (value is ushort ushortValue)
        {
            SetValue(ushortValue);
            return;
        }
        if (value is uint uintValue)
        {
            SetValue((int)uintValue);
            return;
        }
        if (value is ulong ulongValue)
        {
            SetValue((int)ulongValue);
            return;
        }
        if (value is float floatValue)
        {
            SetValue((int)floatValue);
            return;
        }
        if (value is double doubleValue)
        {
            SetValue((int)doubleValue);
            return;
        }
        // Any other type goes through Convert.ToInt32, which returns 0 for null and throws for
        // values outside the int range.
        SetValue(Convert.ToInt32(value));
    }

    public override ValueBase Clone()
    {
        IntVariant copy = new IntVariant();
        copy.SetValue(m_value);
        copy.SetMetadata(GetMetadata());
        return copy;
    }

    public override ValueBase CopyFrom(ValueBase source)
    {
        // Metadata is copied before the kind is checked, so an unsupported kind throws after this
        // instance's metadata has already been replaced.
        SetMetadata(source.GetMetadata());
        switch (source.GetKind())
        {
            case ValueKind.Boolean:
                // A Boolean becomes 0 or 1.
                SetValue(Convert.ToByte(((BooleanValue)source).GetValue()));
                break;

            case ValueKind.Char:
                SetValue(((CharCell)source).GetValue());
                break;

            case ValueKind.Byte:
                SetValue(((ByteValue)source).GetValue());
                break;

            case ValueKind.Int32:
                SetValue(((IntVariant)source).GetValue());
                break;

            case ValueKind.SByte:
                SetValue(((SByteCell)source).ReadSByte());
                break;

            case ValueKind.UInt16:
                SetValue(((UShortCell)source).ReadUShort());
                break;

            case ValueKind.Default:
                SetValue(Convert.ToInt32(((DefaultValue)source).GetValue()));
                break;

            case ValueKind.FloatFromInt:
                SetValue(Convert.ToInt32(((FloatFromIntValue)source).GetValue()));
                break;

            case ValueKind.Array:
                SetValue(Convert.ToInt32(((ArrayValueSource)source).GetValue()));
                break;

            case ValueKind.IntPtr:
                SetValue((int)((DateValue)source).GetValue());
                break;

            case ValueKind.UIntPtr:
                // Going through uint makes values above int.MaxValue wrap negative; for example,
                // uint.MaxValue becomes -1.
                SetValue((int)(uint)((UIntPtrValue)source).GetValue());
                break;

            case ValueKind.Single:
                SetValue((int)((FloatValue)source).GetValue());
                break;

            case ValueKind.Double:
                SetValue((int)((FloatVariant)source).GetValue());
                break;

            case ValueKind.Decimal:
                // The decimal-to-int cast truncates and throws OverflowException when the value
                // lies outside the int range.
                SetValue((int)((DecimalValue)source).GetValue());
                break;

            case ValueKind.Date:
                SetValue((int)((DateVariant)source).GetValue());
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
        // Returns this instance so that the call can be chained.
        return this;
    }
}
