namespace A
{
    using System;
    using System.Windows;
    using log4net;

    /// <summary>
    /// AppLogger under the names the main window and the About window call.
    /// </summary>
    internal static class RFF
    {
        internal static void J(string message, bool mask) { AppLogger.DebugMasked(message, mask); }

        internal static void J(string message, Exception exception) { AppLogger.DebugException(message, exception); }

        internal static void J(string label, string text, bool mask) { AppLogger.DebugLabeled(label, text, mask); }

        internal static void F(Exception exception) { AppLogger.ReportException(exception); }

        internal static void F(string message, bool mask) { AppLogger.ErrorMasked(message, mask); }

        internal static void J(Exception exception, bool exit) { AppLogger.HandleException(exception, exit); }

        internal static void J(TrackedException exception, bool exit, FrameworkElement element) { AppLogger.ReportWithElement(exception, exit, element); }

        internal static void J(string message, Exception exception, FrameworkElement element) { AppLogger.ReportElementError(message, exception, element); }

        internal static ILog J() { return AppLogger.GetLogger(); }

        internal static void J(Window owner, LicenseManager license) { AppLogger.ShowVersionDialog(owner, license); }
    }
}
