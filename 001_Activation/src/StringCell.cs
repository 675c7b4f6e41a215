internal sealed class StringCell : ByteSource {
	private string value;

	public string ReadString() {
		return this.value;
	}

	public void WriteString(string a) {
		this.value = a;
	}

	/// <summary>
	/// Fixed kind code for string cells. Other cells dispatch on codes like this one.
	/// </summary>
	public override byte ReadByte() {
		return 4;
	}
}
