/// <summary>
/// Holds a settable string; ReadByte returns the constant 4 regardless of that string.
/// </summary>
internal sealed class ValueHolder : ByteSource
{
	private string text;

	public string GetText()
	{
		return text;
	}

	public void SetText(string value)
	{
		text = value;
	}

	public override byte ReadByte()
	{
		return 4;
	}
}
