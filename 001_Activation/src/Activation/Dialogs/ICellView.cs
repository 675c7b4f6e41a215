namespace Activation.Dialogs
{
    /// <summary>
    /// A control that shows one MusicCell.
    /// </summary>
    internal interface ICellView
    {
    }
}
