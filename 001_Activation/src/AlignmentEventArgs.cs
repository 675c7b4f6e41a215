/*
 * Carries a WPF HorizontalAlignment as event data; the value is fixed by the constructor and read
 * back through Alignment().
 */
using System;
using System.Windows;

internal sealed class AlignmentEventArgs : EventArgs
{
	private HorizontalAlignment alignment;

	public AlignmentEventArgs(HorizontalAlignment alignment)
	{
		this.SetAlignment(alignment);
	}

	public HorizontalAlignment Alignment()
	{
		return alignment;
	}

	private void SetAlignment(HorizontalAlignment value)
	{
		alignment = value;
	}
}
