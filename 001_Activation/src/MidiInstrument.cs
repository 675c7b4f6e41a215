/// <summary>
/// A General MIDI program number, 0 to 127; MidiInstrumentExtensions holds the names.
/// </summary>
public enum MidiInstrument
{
}
