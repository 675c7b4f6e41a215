namespace A
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Activation.Dialogs;
    using RenneTo.MusicEditor.Core;

    /// <summary>
    /// SectionGridBuilder under the names the main window and the section picker call. The
    /// main window shows grid lines itself, so its grids are built with them hidden.
    /// </summary>
    internal static class PDF
    {
        internal static Brush M { get { return SectionGridBuilder.SpringGreenBrush; } }

        internal static Brush O { get { return SectionGridBuilder.IvoryBrush; } }

        internal static SplashPanel J(MusicSection section, RoutedEventHandler gotFocus, RoutedEventHandler lostFocus, RoutedEventHandler autoTab)
        {
            return section.BuildGridWithOptions(new SectionGridBuilder.GridBuildOptions(false, false, gotFocus, lostFocus, autoTab));
        }

        internal static SplashPanel J(MusicSection section)
        {
            return section.BuildGrid(false);
        }

        internal static Brush F(MusicCellType cellType)
        {
            return SectionGridBuilder.GetFocusedBrush(cellType);
        }

        internal static Grid aru(MusicSection section)
        {
            return section.BuildGridElement(new SectionGridBuilder.GridBuildOptions());
        }
    }
}
