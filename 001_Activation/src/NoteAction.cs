using System;

/// <summary>
/// A digit typed into an empty Note cell, asking to move by that many cells.
/// </summary>
internal delegate void NoteAction(object sender, NoteNavigationEventArgs e);

internal sealed class NoteNavigationEventArgs : EventArgs
{
    private readonly int value;

    public NoteNavigationEventArgs(int value)
    {
        this.value = value;
    }

    public int Value()
    {
        return value;
    }
}
