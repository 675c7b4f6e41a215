/*
 * Edits two MIDI render settings. It preloads both combo boxes from Settings.Default and tracks
 * the selections in fields through SelectionChanged handlers. On Save it writes those fields back,
 * persists the settings and sets DialogResult to true.
 */
using RenneTo.MusicEditor.Core;
using RenneTo.MusicEditor.UI.Properties;
using System.Windows;
using System.Windows.Controls;

namespace Activation.Dialogs;

internal sealed partial class MidiSettingsWindow : Window
{
    private int baseNoteIndex;
    private MidiInstrument selectedInstrument;

    public MidiSettingsWindow()
    {
        InitializeComponent();
        int baseNoteIndexForRender = (int)Settings.Default.BaseNoteIndexForRender;
        string[] noteNamesWithIntonation = MidiPlayback.GetInstrumentNames();
        BaseNoteCombo.ItemsSource = noteNamesWithIntonation;
        // A stored index outside the item list falls back to MidiPlayback.DefaultInstrumentIndex;
        // e.g. a stored 40 with 30 items selects the default.
        if (baseNoteIndexForRender >= 0 && baseNoteIndexForRender < noteNamesWithIntonation.Length)
        {
            BaseNoteCombo.SelectedIndex = baseNoteIndexForRender;
        }
        else
        {
            BaseNoteCombo.SelectedIndex = (int)MidiPlayback.DefaultInstrumentIndex;
        }
        InstrumentCombo.ItemsSource = MidiInstrumentExtensions.InstrumentNames;
        MidiInstrument midiInstrument = (MidiInstrument)Settings.Default.MidiInstrument;
        // An invalid stored instrument leaves the combo unselected and the field at
        // default(MidiInstrument) until the user picks one.
        if (MidiInstrumentExtensions.IsValid(midiInstrument))
        {
            SetMidiInstrument(midiInstrument);
            InstrumentCombo.SelectedIndex = (int)midiInstrument;
        }
    }

    public int GetBaseNoteIndex()
    {
        return baseNoteIndex;
    }

    private void SetBaseNoteIndex(int value)
    {
        baseNoteIndex = value;
    }

    public MidiInstrument GetMidiInstrument()
    {
        return selectedInstrument;
    }

    private void SetMidiInstrument(MidiInstrument value)
    {
        selectedInstrument = value;
    }

    private void BaseNoteCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        SetBaseNoteIndex(BaseNoteCombo.SelectedIndex);
    }

    private void InstrumentCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The combo's item order must match the MidiInstrument numbering, because the index is
        // cast straight to the enum.
        SetMidiInstrument((MidiInstrument)InstrumentCombo.SelectedIndex);
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        // The tracked fields are saved, not the combo boxes read directly; setting DialogResult
        // afterwards closes a window shown with ShowDialog.
        Settings.Default.BaseNoteIndexForRender = GetBaseNoteIndex();
        Settings.Default.MidiInstrument = (int)GetMidiInstrument();
        Settings.Default.Save();
        DialogResult = true;
    }
}
