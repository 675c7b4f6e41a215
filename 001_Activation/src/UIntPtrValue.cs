using System;

internal sealed class UIntPtrValue : ValueBase
{
	private UIntPtr _value;

	/// <summary>
	/// Get value
	/// </summary>
	public UIntPtr GetValue()
	{
		return _value;
	}

	/// <summary>
	/// Set value
	/// </summary>
	public void SetValue(UIntPtr value)
	{
		_value = value;
	}

	public override ValueBase Copy()
	{
		UIntPtrValue copy = new UIntPtrValue();
		copy.SetValue(this._value);
		copy.a(alk());
		return copy;
	}

	public override object GetBoxedValue()
	{
		return GetValue();
	}

	public override void SetBoxedValue(object value)
	{
		SetValue((UIntPtr) value);
	}

	public override ValueBase AssignFrom(ValueBase property)
	{
		// This runs before the switch, so an unsupported kind still changes it before the throw.
		a(property.alk());

		// Each case number must match the concrete type cast below it, or the cast throws
		// InvalidCastException.
		switch (property.a())
		{
			case 3:
				SetValue(((UIntPtrValue) property).GetValue());
				break;
			case 7:
				SetValue((UIntPtr)(uint)((CharCell) property).a());
				break;
			case 10:
				// Unchecked casts to ulong wrap negative values to large ones. In a 32-bit
				// process, a UIntPtr built from a ulong above uint.MaxValue throws
				// OverflowException.
				SetValue((UIntPtr)(ulong)((IntVariant) property).GetValue());
				break;
			case 15:
				SetValue((UIntPtr)(uint)((UShortCell) property).ReadUShort());
				break;
			case 14:
				SetValue((UIntPtr)((DecimalValue) property).a());
				break;
			case 11:
				SetValue((UIntPtr)((ArrayValueSource) property).a());
				break;
			case 16:
				SetValue((UIntPtr)(ulong)((FloatValue) property).GetValue());
				break;
			case 17:
				SetValue((UIntPtr)(ulong)((FloatVariant) property).a());
				break;
			case 21:
				// Convert.ToUInt64 checks range, so a negative value throws OverflowException
				// instead of wrapping.
				SetValue(new UIntPtr(Convert.ToUInt64(((FloatFromIntValue) property).a())));
				break;
			case 22:
				SetValue((UIntPtr)(ulong)((DefaultValue) property).a());
				break;
			case 24:
				SetValue((UIntPtr)((DateVariant) property).a());
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return this;
	}

}
