/*
 * Holds one note's position, velocity and instrument as a read-only record. The setters are
 * private and only the constructor calls them, so a note never changes after construction. Neither
 * position nor velocity is range-checked.
 */
using RenneTo.MusicEditor.Core;

#nullable enable

public sealed class MidiNote
{
    private int position;
    private double velocity;
    private MidiInstrument instrument;

    public MidiNote(int position, double velocity, MidiInstrument instrument)
    {
        SetPosition(position);
        SetVelocity(velocity);
        SetInstrument(instrument);
    }

    public int GetPosition()
    {
        return position;
    }

    private void SetPosition(int value)
    {
        position = value;
    }

    public double GetVelocity()
    {
        return velocity;
    }

    private void SetVelocity(double value)
    {
        velocity = value;
    }

    public MidiInstrument GetInstrument()
    {
        return instrument;
    }

    private void SetInstrument(MidiInstrument value)
    {
        instrument = value;
    }
}
