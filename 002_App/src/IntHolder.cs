/// <summary>
/// Holds one int that SetValue replaces and GetValue returns.
/// </summary>
internal sealed class IntHolder {
	int value;

	public int GetValue()
	{
		int c = this.value;
		return c;
	}

	public void SetValue(int value)
	{
		this.value = value;
	}
}
