using System.Windows.Media;

internal static class BrushFactory
{
    /// <summary>
    /// A frozen solid brush, so it can be shared.
    /// </summary>
    internal static Brush CreateFrozen(Color color)
    {
        SolidColorBrush brush = new SolidColorBrush(color);
        brush.Freeze();
        return brush;
    }
}
