/*
 * Holds one uint as a node value. The value can be read boxed, set from any object, cloned along
 * with its flag, or filled from another node by switching on that node's kind and casting it to
 * the matching node class. Kinds with no numeric mapping throw ArgumentOutOfRangeException.
 */
using System;

internal sealed class UIntVariant : INode
{
	private uint value;

	public uint GetValue()
	{
		return this.value;
	}

	public void SetValue(uint newValue)
	{
		this.value = newValue;
	}

	public override object GetBoxedValue()
	{
		return this.GetValue();
	}

	public override void SetFromObject(object source)
	{
		// These explicit casts wrap or truncate rather than fail in C#'s default unchecked
		// context. A short of -1 becomes 4294967295, and a double of 3.9 becomes 3.
		if (source is short)
		{
			this.SetValue((uint)(short)source);
			return;
		}
		if (source is int)
		{
			this.SetValue((uint)(int)source);
			return;
		}
		if (source is long)
		{
			this.SetValue((uint)(long)source);
			return;
		}
		if (source is ulong)
		{
			this.SetValue((uint)(ulong)source);
			return;
		}
		if (source is float)
		{
			this.SetValue((uint)(float)source);
			return;
		}
		if (source is double)
		{
			this.SetValue((uint)(double)source);
			return;
		}
		// Everything else, uint included, goes through Convert.ToUInt32, which throws for values
		// outside the uint range or for types it cannot convert.
		this.SetValue(Convert.ToUInt32(source));
	}

	public override INode Clone()
	{
		UIntVariant copy = new UIntVariant();
		copy.SetValue(this.value);
		copy.SetFlag(GetFlag());
		return copy;
	}

	public override INode CopyFrom(INode source)
	{
		// The flag is copied before the kind is checked, so even when an unsupported kind throws,
		// this node already carries the source's flag.
		this.SetFlag(source.GetFlag());
		// Each case casts source to one node class. If the reported kind and the actual class
		// disagree, the cast throws InvalidCastException.
		switch (source.GetKind())
		{
		default:
			throw new ArgumentOutOfRangeException();
		case EEncryptAlgorithm.UInt8:
			this.SetValue(Convert.ToByte(((ByteValue)source).GetValue()));
			break;
		case EEncryptAlgorithm.ESingleFloat:
			this.SetValue((uint)((Int16Value)source).GetValue());
			break;
		case EEncryptAlgorithm.UInt64:
			this.SetValue((uint)((Int16ValueBox)source).GetValue());
			break;
		case EEncryptAlgorithm.Double:
			this.SetValue((uint)((IntVariant)source).GetValue());
			break;
		case EEncryptAlgorithm.Int8:
			this.SetValue((uint)((BoolValue)source).GetValue());
			break;
		case EEncryptAlgorithm.Int64:
			this.SetValue((uint)((CharValue)source).GetValue());
			break;
		case EEncryptAlgorithm.UInt32:
			this.SetValue(((UIntVariant)source).GetValue());
			break;
		case EEncryptAlgorithm.Boolean:
			this.SetValue((uint)((ShortVariant)source).GetValue());
			break;
		case EEncryptAlgorithm.Int16:
			this.SetValue((uint)((DoubleValue)source).GetValue());
			break;
		case EEncryptAlgorithm.Decimal:
			this.SetValue(Convert.ToUInt32(((DateTimeValue)source).GetValue()));
			break;
		case EEncryptAlgorithm.OctetBuf:
			this.SetValue(Convert.ToUInt32(((BooleanVariant)source).GetValue()));
			break;
		case EEncryptAlgorithm.SignedBetweenType:
			// The pointer-sized value is narrowed to int first, then reinterpreted as uint.
			this.SetValue((uint)(int)((IntPtrValue)source).GetValue());
			break;
		case EEncryptAlgorithm.Char:
			this.SetValue((uint)((NativeWord)source).Word());
			break;
		case EEncryptAlgorithm.Single:
			this.SetValue((uint)((FloatValue)source).GetValue());
			break;
		case EEncryptAlgorithm.ESingleDouble:
			this.SetValue((uint)((CharVariant)source).GetValue());
			break;
		case EEncryptAlgorithm.Null:
		case EEncryptAlgorithm.Empty:
		case EEncryptAlgorithm.DBNull:
		case EEncryptAlgorithm.DateTime:
		case EEncryptAlgorithm.UInt16:
		case EEncryptAlgorithm.TimeSpan:
		case EEncryptAlgorithm.String:
		case EEncryptAlgorithm.Object:
		case EEncryptAlgorithm.Guid:
		case EEncryptAlgorithm.ByteArray:
		case EEncryptAlgorithm.Array:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
