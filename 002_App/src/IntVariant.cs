/*
 * Sets an integer node's value from a boxed object or copies it from another node, converting each
 * source kind to int.
 */
using System;

internal sealed partial class IntVariant {
	/// <summary>
	/// Explicit casts truncate fractions toward zero, so a double 3.7 becomes 3, while the
	/// Convert.ToInt32 fallback rounds, so a decimal 3.7 becomes 4.
	/// </summary>
	public override void SetFromObject(object a) {
	if (a is long) {
		this.SetValue((int)(long)a);
	}
	else if (a is ushort) {
		this.SetValue((int)(ushort)a);
	}
	else if (a is uint) {
		this.SetValue((int)(uint)a);
	}
	else if (a is ulong) {
		this.SetValue((int)(ulong)a);
	}
	else if (a is float) {
		this.SetValue((int)(float)a);
	}
	else if (a is double) {
		this.SetValue((int)(double)a);
	}
	else {
		this.SetValue(Convert.ToInt32(a));
	}
}

	public override INode CopyFrom(INode a)
	{
		this.SetState(a.GetState());
		// The kind code picks the cast used to read the source; state is copied before this, so an
		// unknown kind throws after overwriting it.
		switch (a.GetKind())
		{
		case 19:
			this.SetValue((int)System.Convert.ToByte(((ByteValue)a).GetValue()));
			break;
		case 7:
			this.SetValue((int)((Int16Value)a).GetValue());
			break;
		case 5:
			this.SetValue((int)((Int16ValueBox)a).GetValue());
			break;
		case 10:
			this.SetValue(((IntVariant)a).GetValue());
			break;
		case 1:
			// Convert.ToInt32 turns true into 1 and false into 0.
			this.SetValue(Convert.ToInt32(((BoolValue)a).GetValue()));
			break;
		case 15:
			this.SetValue((int)((CharValue)a).GetValue());
			break;
		case 22:
			this.SetValue(Convert.ToInt32(((ShortVariant)a).GetValue()));
			break;
		case 21:
			this.SetValue(Convert.ToInt32((object)((DateTimeValue)a).GetValue()));
			break;
		case 11:
			this.SetValue(Convert.ToInt32(((BooleanVariant)a).GetValue()));
			break;
		case 26:
			this.SetValue((int)(IntPtr)((IntPtrValue)a).GetValue());
			break;
		case 3:
			this.SetValue((int)(uint)(UIntPtr)((NativeWord)a).Word());
			break;
		case 16:
			this.SetValue((int)((FloatValue)a).GetValue());
			break;
		case 17:
			this.SetValue((int)((CharVariant)a).GetValue());
			break;
		case 14:
			this.SetValue((int)((DoubleValue)a).GetValue());
			break;
		case 24:
			this.SetValue((int)((UIntVariant)a).GetValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
