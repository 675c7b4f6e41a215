// Obfuscator proxies of the main window (TJU), the section picker and the About window: each
// stands for one member, which it calls. GJU, HC and WJU read the hidden tables.
namespace A
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using Activation.Dialogs;
    using Microsoft.Win32;
    using RenneTo.MusicEditor.Core;
    using RenneTo.MusicEditor.UI.Properties;
    using Syncfusion.Windows.Tools.Controls;

    internal static class GJU { internal static string J(int offset) { return StringPool.Get(offset); } }

    internal static class HC { internal static string J(int offset) { return StringPool.Get(offset); } }

    internal static class WJU
    {
        internal static int J(int offset) { return ConstantPool.ReadInt32(offset); }

        internal static double ars(int offset) { return ConstantPool.ReadDouble(offset); }
    }

    internal static class DLZ { internal static string U { get { return AppData.DataFilePath; } } }

    internal static class UAU { internal static Settings J() { return Settings.Default; } }

    internal static class TRU { internal static bool J(Settings settings) { return settings.ShowGridLines; } }

    internal static class JJZ { internal static void J(Settings settings, bool value) { settings.ShowGridLines = value; } }

    internal static class VRU { internal static bool J(Settings settings) { return settings.AutoTab; } }

    internal static class DDU { internal static void J(Settings settings, bool value) { settings.AutoTab = value; } }

    internal static class JRU { internal static int J(Settings settings) { return settings.MaxRecentDocuments; } }

    internal static class QYU { internal static int J(Settings settings) { return settings.MaxRecentSections; } }

    internal static class DYU { internal static StringCollection J(Settings settings) { return settings.RecentDocuments; } }

    internal static class RIU { internal static void J(Settings settings, StringCollection value) { settings.RecentDocuments = value; } }

    internal static class NYU { internal static string J(Settings settings) { return settings.RecentSections; } }

    internal static class FNU { internal static void J(Settings settings, string value) { settings.RecentSections = value; } }

    internal static class EYU { internal static string J(Settings settings) { return settings.SelectedExpansionSet; } }

    internal static class IDU { internal static void J(Settings settings, string value) { settings.SelectedExpansionSet = value; } }

    internal static class SQU { internal static string J(Settings settings) { return settings.WindowPosition; } }

    internal static class AQU { internal static void J(Settings settings, string value) { settings.WindowPosition = value; } }

    internal static class PQU { internal static string J(Settings settings) { return settings.DockingLayout; } }

    internal static class JQU { internal static void J(Settings settings, string value) { settings.DockingLayout = value; } }

    internal static class EQU { internal static double J(Settings settings) { return settings.Top; } }

    internal static class OQU { internal static double J(Settings settings) { return settings.Left; } }

    internal static class BQU { internal static double J(Settings settings) { return settings.Height; } }

    internal static class MQU { internal static double J(Settings settings) { return settings.Width; } }

    internal static class LQU { internal static WindowState J(Settings settings) { return settings.WindowState; } }

    internal static class FDU { internal static string J(Settings settings) { return settings.AvailableVersion; } }

    internal static class VAU { internal static double J(Settings settings) { return settings.SectionWindowWidth; } }

    internal static class FAU { internal static double J(Settings settings) { return settings.SectionWindowHeight; } }

    internal static class FVU { internal static void J(Settings settings, double value) { settings.SectionWindowWidth = value; } }

    internal static class DAU { internal static void J(Settings settings, double value) { settings.SectionWindowHeight = value; } }

    internal static class QAU { internal static void J(Settings settings) { settings.Save(); } }

    internal static class DNU { internal static void J(Settings settings) { settings.Reset(); } }

    internal static class VIU { internal static double J(MusicDocument document) { return document.FontSize; } }

    internal static class GHU { internal static void J(MusicDocument document, double value) { document.FontSize = value; } }

    internal static class ZIU { internal static bool J(MusicDocument document) { return document.PrintLandscape; } }

    internal static class HHU { internal static void J(MusicDocument document, bool value) { document.PrintLandscape = value; } }

    internal static class UIU { internal static double J(MusicDocument document) { return document.PageMargin; } }

    internal static class RHU { internal static void J(MusicDocument document, double value) { document.PageMargin = value; } }

    internal static class VZU { internal static string J(MusicSection section) { return section.Name; } }

    internal static class DGU { internal static bool J(MusicSection section) { return section.AutoRepeat; } }

    internal static class QGU { internal static bool J(MusicSection section, MusicCellType cellType) { return section.ContainsMusicCellOfType(cellType); } }

    internal static class NGU { internal static MusicSection J(MusicSection section) { return new MusicSection(section); } }

    internal static class VVU { internal static MusicSection J(MusicSection section, bool copySampleText) { return section.Clone(copySampleText); } }

    internal static class CGU { internal static MusicCell J(MusicSection section, int row, int column) { return section[row, column]; } }

    internal static class AGU { internal static MusicSection J() { return CyteTro.Sections.EditSectionWindow.BlankLine; } }

    internal static class TZU { internal static void J(MusicSection section, MusicCell cell, int row, int column) { section.AddCell(cell, row, column); } }

    internal static class PZU { internal static void J(MusicCell cell, bool value) { cell.AllowAutoTab = value; } }

    internal static class XZU { internal static void J(MusicCell cell, bool value) { cell.TabToSameCellType = value; } }

    internal static class FXU { internal static Color J(MusicCell cell) { return cell.FontColor; } }

    internal static class IFZ { internal static ReadOnlyDictionary<string, ExpansionPair[]> J(ShortcutTextExpansions expansions) { return expansions.ToPairDictionary(); } }

    internal static class AHU { internal static void J(MusicCellTextBox cell, bool value) { cell.SetOverwriting(value); } }

    internal static class UHU { internal static void J(MusicCellTextBox cell, AutoOctaveRoutedEventHandler handler) { cell.AddAutoOctaveHandler(handler); } }

    internal static class PMU { internal static void F(MusicCellTextBox cell, bool value) { cell.SelectedEnd = value; } }

    internal static class AXU { internal static void F(Control control, HorizontalAlignment value) { control.HorizontalContentAlignment = value; } }

    internal static class JXU { internal static void F(Control control, Brush value) { control.Foreground = value; } }

    internal static class TKU { internal static void F(MusicCellTextBox cell, bool value) { cell.Underline = value; } }

    internal static class VKU { internal static void F(MusicCellTextBox cell, bool value) { cell.DoubleUnderline = value; } }

    internal static class PHU { internal static bool J(Control control) { return control.IsTabStop; } }

    internal static class IQU { internal static bool J(TextBoxBase textBox) { return !textBox.IsReadOnly; } }

    internal static class ZWU { internal static bool J(UIElement element) { return element.IsKeyboardFocused; } }

    internal static class RGU { internal static DependencyObject J(FrameworkElement element) { return element.Parent; } }

    internal static class BCZ { internal static FrameworkElement J(object value) { return value as FrameworkElement; } }

    internal static class OEU { internal static void J(UIElement element, int value) { Grid.SetColumn(element, value); } }

    internal static class MFF { internal static Brush J(Color color) { return BrushFactory.a(color); } }

    internal static class KWU { internal static string J(TextRoutedEventArgs e) { return e.GetText(); } }

    internal static class JWU { internal static string J(TextRoutedEventArgs e) { return e.GetText(); } }

    internal static class GFZ { internal static SolidColorBrush J(ColorChangedEventArgs e) { return e.Brush(); } }

    internal static class WFZ { internal static HorizontalAlignment J(TextJustificationChangedEventArgs e) { return e.TextAlignment; } }

    internal static class VWU { internal static void J(ContextMenu menu, RoutedEventHandler handler) { menu.Closed += handler; } }

    internal static class ZAZ { internal static string[] J(TextExpansionMenu menu) { return menu.Expansion; } }

    internal static class UAZ { internal static string J(TextExpansionMenu menu) { return menu.KeyText; } }

    internal static class QFU { internal static Assembly J() { return Assembly.GetExecutingAssembly(); } }

    internal static class WZU { internal static string J(Assembly assembly) { return assembly.Location; } }

    internal static class GZU { internal static string J(string path) { return Path.GetDirectoryName(path); } }

    internal static class IUZ { internal static AssemblyName J(string path) { return AssemblyName.GetAssemblyName(path); } }

    internal static class UUU { internal static Version J(AssemblyName name) { return name.Version; } }

    internal static class TIU { internal static FileNotFoundException J(string message) { return new FileNotFoundException(message); } }

    internal static class MWU { internal static string J(string path) { return Path.GetFullPath(path); } }

    internal static class WAU { internal static string J(string path) { return Path.GetFileName(path); } }

    internal static class RZU { internal static string J(string a, string b, string c) { return string.Concat(a, b, c); } }

    internal static class DHU { internal static string J() { return Environment.NewLine; } }

    internal static class LRU { internal static string J() { return Guid.NewGuid().ToString(); } }

    internal static class DEU { internal static byte[] J(string text) { return Convert.FromBase64String(text); } }

    internal static class QEU { internal static Encoding J() { return Encoding.UTF8; } }

    internal static class QQU { internal static Version J() { return new Version(); } }

    internal static class XDU { internal static double J(double? value) { return Math.Round(value.Value); } }

    internal static class FGU { internal static void J(Action action) { Task.Run(action); } }

    internal static class WNU { internal static void J(SaveFileDialog dialog, bool value) { dialog.AddExtension = value; } }

    internal static class HNU { internal static void J(SaveFileDialog dialog, bool value) { dialog.OverwritePrompt = value; } }

    internal static class RNU { internal static void J(SaveFileDialog dialog, bool value) { dialog.CheckPathExists = value; } }

    internal static class NUZ { internal static void J(ComboBox comboBox, bool value) { comboBox.IsDropDownOpen = value; } }

    internal static class VQU { internal static WindowPositionSettings J(Window window) { return new WindowPositionSettings(window.Top, window.Left, window.Height, window.Width, window.WindowState); } }

    internal static class CQU { internal static WindowPositionSettings J(double top, double left, double height, double width, WindowState state) { return new WindowPositionSettings(top, left, height, width, state); } }

    internal static class KQU { internal static void J(WindowPositionSettings settings, Window window) { settings.RestoreWindowSettings(window); } }

    internal static class OFF { internal static MessageBoxResult J(Window owner, string text, string caption, string yesText, string noText, MessageBoxImage icon) { return MessageBoxHelper.ShowOwnedYesNoMessage(owner, text, caption, yesText, noText, icon); } }

    internal static class AAU { internal static double J(FrameworkElement element) { return element.MinWidth; } }

    internal static class JAU { internal static double J(FrameworkElement element) { return element.MinHeight; } }

    internal static class UVU { internal static double J(FrameworkElement element) { return element.Width; } }

    internal static class JVU { internal static double J(FrameworkElement element) { return element.Height; } }

    internal static class ZAU { internal static void J(FrameworkElement element, double value) { element.Width = value; } }

    internal static class QZU { internal static void J(FrameworkElement element, double value) { element.Height = value; } }

    internal static class DZU { internal static double J(double a, double b) { return Math.Max(a, b); } }

    internal static class KRU { internal static int J(FontCatalog fonts) { return fonts.Count; } }

    internal static class PRU { internal static FontFamily J(FontCatalog fonts, string name) { return fonts[name]; } }

    internal static class YFZ { internal static System.Collections.Generic.IEnumerable<string> J(FontCatalog fonts) { return fonts.Keys; } }

    internal static class HYU { internal static DockState J(UIElement element) { return DockingManager.GetState(element); } }

    internal static class XUZ { internal static void J(DockingManager manager, UIElement element, DockState state) { DockingManager.SetState(element, state); } }

    internal static class TUZ { internal static void J(DockingManager manager, UIElement element) { manager.ActivateWindow(element); } }

    internal static class VUZ { internal static void J(DockingManager manager, UIElement element) { manager.CloseWindow(element); } }

    internal static class ZUZ { internal static void J(UIElement element, object header) { DockingManager.SetHeader(element, header); } }

    internal static class UQU { internal static void J(DockingManager manager, TextWriter writer) { manager.SaveDockState(writer); } }

    internal static class TQU { internal static void J(DockingManager manager, TextReader reader) { manager.LoadDockState(reader); } }

    internal static class AUZ { internal static string J(App.Player.MediaChangedEventArgs e) { return e.NewPath; } }
}
