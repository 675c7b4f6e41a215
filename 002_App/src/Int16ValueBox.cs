/// <summary>
/// Node holding one 16-bit signed value, filled either from a boxed number or from another node.
/// SetBoxedValue narrows common numeric types with explicit casts and hands anything else to
/// Convert.ToInt16. CopyFrom picks a cast by the number the source's a() returns.
/// </summary>
internal sealed class Int16ValueBox : INode {
    private short value;
    public short GetValue() {
        return this.value;
    }
    public void SetValue(short value) {
        this.value = value;
    }
    public override object GetBoxedValue() {
        return this.GetValue();
    }
    public override void SetBoxedValue(object value) {
        // In the default unchecked context these casts keep the low 16 bits, so int 70000 becomes
        // 4464, and float or double values are truncated toward zero, so 3.9 gives 3.
        if (value is int) {
            this.SetValue((short)(int)value);
            return;
        }
        if (value is long) {
            this.SetValue((short)(long)value);
            return;
        }
        if (value is ushort) {
            this.SetValue((short)(ushort)value);
            return;
        }
        if (value is uint) {
            this.SetValue((short)(uint)value);
            return;
        }
        if (value is ulong) {
            this.SetValue((short)(ulong)value);
            return;
        }
        if (value is float) {
            this.SetValue((short)(float)value);
            return;
        }
        if (value is double) {
            this.SetValue((short)(double)value);
            return;
        }
        // Other types, including a boxed short, reach Convert.ToInt16, which returns 0 for null
        // and throws OverflowException when the value is out of range.
        this.SetValue(System.Convert.ToInt16(value));
    }
    public override INode Clone() {
        Int16ValueBox result = new Int16ValueBox();
        result.SetValue(this.value);
        result.a(yv());
        return result;
    }
    public override INode CopyFrom(INode a) {
        // This call runs before the switch, so it has already taken effect when an unknown code
        // throws ArgumentOutOfRangeException.
        this.a(a.yv());
        // Each case casts the source to the node type matching its code and narrows its value to
        // short; code 5 is this same type and is copied directly.
        switch (a.a()) {
        case 19:
            this.SetValue((short)System.Convert.ToByte(((ByteValue)a).a()));
            break;
        case 7:
            this.SetValue((short)((Int16Value)a).a());
            break;
        case 1:
            this.SetValue((short)((BoolValue)a).a());
            break;
        case 5:
            this.SetValue(((Int16ValueBox)a).GetValue());
            break;
        case 10:
            this.SetValue((short)((IntVariant)a).GetValue());
            break;
        case 22:
            this.SetValue((short)((ShortVariant)a).a());
            break;
        case 21:
            this.SetValue(System.Convert.ToInt16((object)((DateTimeValue)a).a()));
            break;
        case 15:
            this.SetValue((short)((CharValue)a).a());
            break;
        case 24:
            this.SetValue((short)((UIntVariant)a).GetValue());
            break;
        case 14:
            this.SetValue((short)((DoubleValue)a).a());
            break;
        case 17:
            this.SetValue((short)((CharVariant)a).a());
            break;
        case 16:
            this.SetValue((short)((FloatValue)a).GetValue());
            break;
        case 26:
            this.SetValue((short)(int)((IntPtrValue)a).a());
            break;
        case 11:
            this.SetValue(System.Convert.ToInt16(((BooleanVariant)a).a()));
            break;
        default:
            throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
}
