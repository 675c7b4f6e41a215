namespace RenneTo.MusicEditor.Core
{
    /// <summary>
    /// A note letter typed into an overwriting Note cell; the text is the letter.
    /// </summary>
    public delegate void AutoOctaveRoutedEventHandler(object sender, TextRoutedEventArgs e);

    /// <summary>
    /// A Text cell asking for its shortcut to be expanded; the text is the cell's text.
    /// </summary>
    public delegate void ShortcutTextExpansionRoutedEventHandler(object sender, TextRoutedEventArgs e);
}
