using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Xml.Serialization;
using ProtoBuf;

/// <summary>
/// SkipConstructor makes deserialization set the members directly, and member numbers 1 to 4 fix
/// the wire format.
/// </summary>
[ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
public struct ByteColor
{
	public ByteColor(Color c) {
		this.Alpha = c.A;
		this.Red = c.R;
		this.Green = c.G;
		this.Blue = c.B;
	}
	[ProtoMember(1)]
	public byte Alpha {
		get;set;
	}
	[ProtoMember(2)]
	public byte Red {
		get;set;
	}
	[ProtoMember(3)]
	public byte Green {
		get;set;
	}
	[ProtoMember(4)]
	public byte Blue {
		get;set;
	}
	public Color ToColor() {
		return Color.FromArgb(Alpha, Red, Green, Blue);
	}
}
