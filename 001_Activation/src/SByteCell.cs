/*
 * Holds one sbyte and converts values into it, either from boxed objects or from other cells.
 * SetValue tests the boxed runtime type in a fixed order and casts explicitly, sending anything
 * else through Convert.ToSByte. CopyFrom first passes the source's alk() result to a(). It then
 * picks a branch by the source's a() result, casts the source to the cell type of that branch and
 * narrows its value. Clone makes a new cell with the same value and alk() result.
 */
using System;

internal sealed class SByteCell : ValueBase {
	private sbyte value;

	public sbyte ReadSByte() {
		return value;
	}

	public void WriteSByte(sbyte a) {
		this.value = a;
	}

	public override object GetBoxedValue() {
		return this.ReadSByte();
	}

	public override void SetValue(object a) {
		// In an unchecked context an explicit cast keeps the low 8 bits, e.g. int 200 becomes -56.
		// The Convert fallback instead throws OverflowException for out-of-range values and
		// returns 0 for null.
		if (a is byte) {
			this.WriteSByte((sbyte)((byte)a));
		} else if (a is short) {
			this.WriteSByte((sbyte)((short)a));
		} else if (a is int) {
			this.WriteSByte((sbyte)((int)a));
		} else if (a is long) {
			this.WriteSByte((sbyte)((long)a));
		} else if (a is ushort) {
			this.WriteSByte((sbyte)((ushort)a));
		} else if (a is uint) {
			this.WriteSByte((sbyte)((uint)a));
		} else if (a is ulong) {
			this.WriteSByte((sbyte)((ulong)a));
		} else if (a is float) {
			this.WriteSByte((sbyte)((float)a));
		} else if (a is double) {
			this.WriteSByte((sbyte)((double)a));
		} else {
			this.WriteSByte(Convert.ToSByte(a));
		}
	}

	/// <summary>
	/// Creates a copy of this cell.
	/// </summary>
	/// <returns>A copy of this cell.</returns>
	public override ValueBase Clone() {
		SByteCell copy = new SByteCell();
		copy.WriteSByte(value);
		copy.a(alk());
		return copy;
	}

	/// <summary>
	/// Copies the value of a specified cell into this cell.
	/// </summary>
	/// <returns>This cell.</returns>
	public override ValueBase CopyFrom(ValueBase a) {
		// This runs before the switch, so it has already taken effect when an unmatched code
		// throws ArgumentOutOfRangeException.
		base.a(a.alk());

		// Branchy explicit conversion switch.
		switch (a.a()) {
		case 19:
			this.WriteSByte(Convert.ToSByte(((BooleanValue)a).GetValue()));
			break;
		case 1:
			this.WriteSByte(((SByteCell)a).ReadSByte());
			break;
		case 21:
			this.WriteSByte(Convert.ToSByte(((FloatFromIntValue)a).a()));
			break;
		case 7:
			this.WriteSByte((sbyte)((CharCell)a).a());
			break;
		case 5:
			this.WriteSByte((sbyte)((ByteValue)a).a());
			break;
		case 10:
			this.WriteSByte((sbyte)((IntVariant)a).GetValue());
			break;
		case 15:
			this.WriteSByte((sbyte)((UShortCell)a).ReadUShort());
			break;
		case 24:
			this.WriteSByte((sbyte)((DateVariant)a).a());
			break;
		case 22:
			this.WriteSByte((sbyte)((DefaultValue)a).a());
			break;
		case 14:
			this.WriteSByte((sbyte)((DecimalValue)a).a());
			break;
		case 11:
			this.WriteSByte(Convert.ToSByte(((ArrayValueSource)a).a()));
			break;
		case 26:
			this.WriteSByte((sbyte)(int)((DateValue)a).a());
			break;
		case 16:
			this.WriteSByte((sbyte)((FloatValue)a).GetValue());
			break;
		case 17:
			this.WriteSByte((sbyte)((FloatVariant)a).a());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
