namespace RenneTo.MusicEditor.Core
{
    /// <summary>
    /// The kind of a cell: Note cells hold swaras (auto-tab, beat markers, playback), Text cells
    /// multi-line text with shortcut expansion, Label cells fixed text, Blank cells nothing,
    /// PageBreak cells start a new printed page, and None is the cell built for a missing one.
    /// JSON stores the names and protobuf the numbers. The main window calls lyric cells
    /// NotationLyrics and page-break cells Comment.
    /// </summary>
    public enum MusicCellType
    {
        None = 0,
        Note = 1,
        Text = 2,
        Label = 3,
        Blank = 4,
        PageBreak = 5,
        NotationLyrics = Text,
        Comment = PageBreak
    }
}
