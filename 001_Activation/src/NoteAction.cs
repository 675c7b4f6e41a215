using System;

/// <summary>
/// A digit typed into an empty Note cell, asking to move by that many cells.
/// </summary>
internal delegate void NoteAction(object sender, Hc e);

internal sealed class Hc : EventArgs
{
    private readonly int value;

    public Hc(int value)
    {
        this.value = value;
    }

    public int Value()
    {
        return value;
    }
}
