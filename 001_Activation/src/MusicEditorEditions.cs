/// <summary>
/// The licensed editions; the values are the licence feature ids of AppData.Editions.
/// </summary>
internal enum MusicEditorEditions
{
    Unlicensed = 0,
    Base = 1,
    Editor = 2
}
