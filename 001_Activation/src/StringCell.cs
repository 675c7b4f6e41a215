/// <summary>
/// Stores one string; ReadByte ignores it and always returns the constant 4.
/// </summary>
internal sealed class StringCell : ByteSource {
	private string value;

	public string ReadString() {
		return this.value;
	}

	public void WriteString(string value) {
		this.value = value;
	}

	public override byte ReadByte() {
		return 4;
	}
}
