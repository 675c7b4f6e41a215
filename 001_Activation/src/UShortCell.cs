/*
 * Holds one ushort and converts values into it, either from boxed objects or from other cells.
 * SetValue tests the boxed runtime type in a fixed order and casts explicitly, sending anything
 * else through Convert.ToUInt16. CopyFrom first passes the source's alk() result to a(). It then
 * picks a branch by the source's a() result, casts the source to the cell type of that branch and
 * narrows or widens its value. Clone makes a new cell with the same value and alk() result.
 */
using System;

internal sealed class UShortCell : ValueBase {
	private ushort value;

	public ushort ReadUShort() {
		return value;
	}

	public void WriteUShort(ushort a) {
		this.value = a;
	}

	public override object GetBoxedValue() {
		return this.ReadUShort();
	}

	public override void SetValue(object a) {
		// With no sbyte branch, a negative sbyte reaches Convert.ToUInt16 and throws
		// OverflowException. A negative int is cast instead, e.g. -1 becomes 65535 in an unchecked
		// context.
		if (a is short) {
			this.WriteUShort((ushort)((short)a));
		} else if (a is int) {
			this.WriteUShort((ushort)((int)a));
		} else if (a is long) {
			this.WriteUShort((ushort)((long)a));
		} else if (a is uint) {
			this.WriteUShort((ushort)((uint)a));
		} else if (a is ulong) {
			this.WriteUShort((ushort)((ulong)a));
		} else if (a is float) {
			this.WriteUShort((ushort)((float)a));
		} else if (a is double) {
			this.WriteUShort((ushort)((double)a));
		} else {
			this.WriteUShort(Convert.ToUInt16(a));
		}
	}

	/// <summary>
	/// Creates a copy of this cell.
	/// </summary>
	/// <returns>A copy of this cell.</returns>
	public override ValueBase Clone() {
		UShortCell copy = new UShortCell();
		copy.WriteUShort(value);
		copy.a(alk());
		return copy;
	}

	/// <summary>
	/// Copies the value of a specified cell into this cell.
	/// </summary>
	/// <returns>This cell.</returns>
	public override ValueBase CopyFrom(ValueBase a) {
		// This runs before the switch, so it has already taken effect when an unmatched code
		// throws.
		base.a(a.alk());

		// Branchy explicit conversion switch.
		switch (a.a()) {
		case 19:
			// The bool becomes 0 or 1 through Convert.ToByte, then widens to ushort.
			this.WriteUShort((ushort)Convert.ToByte(((BooleanValue)a).GetValue()));
			break;
		case 7:
			this.WriteUShort((ushort)((CharCell)a).a());
			break;
		case 5:
			this.WriteUShort((ushort)((ByteValue)a).a());
			break;
		case 10:
			this.WriteUShort((ushort)((IntVariant)a).GetValue());
			break;
		case 1:
			this.WriteUShort((ushort)((SByteCell)a).ReadSByte());
			break;
		case 15:
			this.WriteUShort(((UShortCell)a).ReadUShort());
			break;
		case 24:
			this.WriteUShort((ushort)((DateVariant)a).a());
			break;
		case 22:
			this.WriteUShort((ushort)((DefaultValue)a).a());
			break;
		case 14:
			this.WriteUShort((ushort)((DecimalValue)a).a());
			break;
		case 21:
			this.WriteUShort(Convert.ToUInt16(((FloatFromIntValue)a).a()));
			break;
		case 11:
			this.WriteUShort(Convert.ToUInt16(((ArrayValueSource)a).a()));
			break;
		case 26:
			this.WriteUShort((ushort)(int)((DateValue)a).a());
			break;
		case 3:
			// The value goes through uint first, then narrows to ushort.
			this.WriteUShort((ushort)(uint)((UIntPtrValue)a).GetValue());
			break;
		case 16:
			this.WriteUShort((ushort)((FloatValue)a).GetValue());
			break;
		case 17:
			this.WriteUShort((ushort)((FloatVariant)a).a());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
