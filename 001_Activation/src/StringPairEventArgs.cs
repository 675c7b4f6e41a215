/*
 * Routed event arguments carrying two strings. The constructor sets both through private setters,
 * and handlers read them through methods, so they cannot change the values.
 */
using System.Windows;

public sealed class StringPairEventArgs : RoutedEventArgs
{
	private string primaryText;

	private string secondaryText;

	public string PrimaryText()
	{
		return primaryText;
	}

	private void SetPrimaryText(string value)
	{
		primaryText = value;
	}

	public string SecondaryText()
	{
		return secondaryText;
	}

	private void SetSecondaryText(string value)
	{
		secondaryText = value;
	}

	public StringPairEventArgs(string primary, string secondary, RoutedEvent routedEvent)
		: base(routedEvent)
	{
		this.SetPrimaryText(primary);
		this.SetSecondaryText(secondary);
	}
}
