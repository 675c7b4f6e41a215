/*
 * Records a WPF window's position, size and state, and later reapplies them to a window, clamping
 * size and position so the window lands on the virtual screen.
 */
using System.Runtime.Serialization;
using System.Windows;

namespace RenneTo.MusicEditor.Core
{
    [DataContract(Namespace = "http://www.musicnotation.example/")]
    public sealed class WindowPositionSettings
    {
        #region Constructors

        public WindowPositionSettings(
            double top,
            double left,
            double height,
            double width,
            WindowState state)
        {
            Top = top;
            Left = left;
            Height = height;
            Width = width;
            State = state != WindowState.Minimized ? state : WindowState.Normal; // Make sure we don't start minimized
        }

        #endregion Constructors

        #region Properties

        [DataMember]
        public double Top { get; private set; }

        [DataMember]
        public double Left { get; private set; }

        [DataMember]
        public double Height { get; private set; }

        [DataMember]
        public double Width { get; private set; }

        [DataMember]
        public WindowState State { get; private set; }

        #endregion Properties

        #region Methods

        public void RestoreWindowSettings(Window window)
        {
            var top = Top;
            var left = Left;
            // Both coordinates negative means there is no usable position, so the window keeps its
            // own startup placement; a single negative value is only raised to 0 below.
            if (top < 0 && left < 0)
            {
                return;
            }

            // Size is bounded below by the window's minimum and above by the virtual screen.
            var height = System.Math.Min(System.Math.Max(Height, window.MinHeight), SystemParameters.VirtualScreenHeight);
            var width = System.Math.Min(System.Math.Max(Width, window.MinWidth), SystemParameters.VirtualScreenWidth);

            // A window more than half off the bottom or right is pulled back to touch that edge:
            // with a screen height of 1080, a top of 1000 and a height of 400, 1000 + 200 exceeds
            // 1080, so top becomes 680.
            if (top + height / 2 > SystemParameters.VirtualScreenHeight)
            {
                top = SystemParameters.VirtualScreenHeight - height;
            }
            if (left + width / 2 > SystemParameters.VirtualScreenWidth)
            {
                left = SystemParameters.VirtualScreenWidth - width;
            }

            window.Top = System.Math.Max(top, 0);
            window.Left = System.Math.Max(left, 0);
            window.Height = height;
            window.Width = width;
            window.WindowState = State;
            // Manual placement makes WPF use the Top and Left set here.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
        }

        #endregion Methods
    }
}
