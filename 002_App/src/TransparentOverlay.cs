using System;
using System.Windows;
using System.Windows.Media;

/// <summary>
/// Open a temporary transparent window. Dispose this object to close the temporary window. 
/// </summary>
public sealed class TransparentOverlay : IDisposable
{
    private Window window;

    public Window OverlayWindow()
    {
        return window;
    }

    private void SetOverlayWindow(Window value)
    {
        window = value;
    }

    /// <summary>
    /// An empty overlay in the middle of the screen, for dialogs that need an owner to centre on.
    /// </summary>
    public TransparentOverlay() : this(0, 0, 0, 0, WindowStartupLocation.CenterScreen)
    {
    }

    /// <summary>
    /// The weight argument sets the window's width.
    /// </summary>
    private TransparentOverlay(double height, double weight, double top, double left, WindowStartupLocation startUpLocation)
    {
        SetOverlayWindow(new Window()
        {
            WindowStartupLocation = startUpLocation,
            Height = height,
            Width = weight,
            Top = top,
            Left = left,
            Background = Brushes.Transparent,
            Foreground = Brushes.Transparent,
            WindowStyle = WindowStyle.None,
        });
        // Showing and then hiding creates the native window while leaving it invisible.
        OverlayWindow().Show();
        OverlayWindow().Hide();
    }
    /// <summary>
    /// Calling Dispose again does nothing, because the window reference is cleared after closing.
    /// </summary>
    public void Dispose()
    {
        if (OverlayWindow() != null)
        {
            OverlayWindow().Close();
            SetOverlayWindow(null);
        }
    }

}
