// Obfuscator proxies of the editor controls in this folder (HighlightAdorner, TextExpansionMenu,
// TextJustificationSelector and the command holders): each stands for one member, which it calls.
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using RenneTo.MusicEditor.Core;
    using RQF = Activation.Dialogs.MusicCellTextBox;

    internal static class EMU { internal static Brush J() { return SystemColors.HighlightBrush; } }

    internal static class YPZ { internal static RQF J(UIElement value) { return value as RQF; } }

    internal static class SMU
    {
        internal static void J(UIElement element) { element.InvalidateVisual(); }

        internal static void F(UIElement element) { element.InvalidateVisual(); }
    }

    internal static class GMU { internal static void J(ref Rect rect, Size size) { rect = new Rect(size); } }

    internal static class WMU { internal static Size J(UIElement element) { return element.RenderSize; } }

    internal static class IMU { internal static UIElement J(System.Windows.Documents.Adorner adorner) { return adorner.AdornedElement; } }

    internal static class HMU { internal static void J(ref Rect rect, double width, double height) { rect.Inflate(width, height); } }

    internal static class RMU { internal static void J(DrawingContext context, Brush brush, Pen pen, Rect rect) { context.DrawRectangle(brush, pen, rect); } }

    internal static class AOU { internal static void J(FrameworkElement element, object value) { element.DataContext = value; } }

    internal static class ZOU { internal static void J(TextJustificationSelector selector) { selector.InitializeComponent(); } }

    internal static class UOU { internal static void J(Dictionary<HorizontalAlignment, ImageSource> images, HorizontalAlignment key, ImageSource value) { images.Add(key, value); } }

    internal static class TKZ { internal static ImageSource J(object value) { return (ImageSource)value; } }

    internal static class ICU { internal static object J(FrameworkElement element, object key) { return element.TryFindResource(key); } }

    internal static class DBU { internal static void J(Image image, ImageSource source) { image.Source = source; } }

    internal static class JOU { internal static ImageSource J(Dictionary<HorizontalAlignment, ImageSource> images, HorizontalAlignment key) { return images[key]; } }

    internal static class FOU { internal static HorizontalAlignment J(TextJustificationSelector selector) { return selector.CurrentTextJustification; } }

    internal static class COU { internal static void J(TextJustificationSelector selector, HorizontalAlignment value) { selector.CurrentTextJustification = value; } }

    internal static class QBU { internal static CommandBindingCollection J(UIElement element) { return element.CommandBindings; } }

    internal static class NBU { internal static int J(CommandBindingCollection bindings, CommandBinding binding) { return bindings.Add(binding); } }

    internal static class OXU { internal static DependencyProperty J(string name, Type type, Type ownerType, PropertyMetadata metadata) { return DependencyProperty.Register(name, type, ownerType, metadata); } }

    internal static class HUU { internal static Type J(RuntimeTypeHandle handle) { return Type.GetTypeFromHandle(handle); } }

    internal static class AKZ { internal static RuntimeTypeHandle J() { return typeof(HorizontalAlignment).TypeHandle; } }

    internal static class VKZ { internal static RuntimeTypeHandle J() { return typeof(TextJustificationSelector).TypeHandle; } }

    internal static class EPZ { internal static RuntimeTypeHandle J() { return typeof(EditorCommands).TypeHandle; } }

    internal static class OPZ { internal static RuntimeTypeHandle J() { return typeof(ListCommands).TypeHandle; } }

    internal static class SPZ { internal static RuntimeTypeHandle J() { return typeof(LogCommands).TypeHandle; } }

    internal static class TOU { internal static PropertyMetadata J(object defaultValue, PropertyChangedCallback callback) { return new PropertyMetadata(defaultValue, callback); } }

    internal static class VOU { internal static RoutedUICommand J(string text, string name, Type ownerType) { return new RoutedUICommand(text, name, ownerType); } }

    internal static class OMU { internal static RoutedCommand J(string name, Type ownerType) { return new RoutedCommand(name, ownerType); } }

    internal static class SXU { internal static object J(DependencyObject element, DependencyProperty property) { return element.GetValue(property); } }

    internal static class YXU { internal static void J(DependencyObject element, DependencyProperty property, object value) { element.SetValue(property, value); } }

    internal static class KOU { internal static Exception J(string message) { return new ArgumentException(message); } }

    internal static class LOU { internal static object J(ExecutedRoutedEventArgs e) { return e.Parameter; } }

    internal static class MOU { internal static void J(Popup popup, bool isOpen) { popup.IsOpen = isOpen; } }

    internal static class BFU { internal static void J(RoutedEventArgs e, bool handled) { e.Handled = handled; } }

    internal static class UKZ { internal static TextJustificationSelector J(DependencyObject element) { return element as TextJustificationSelector; } }

    internal static class BOU { internal static object J(ref DependencyPropertyChangedEventArgs e) { return e.NewValue; } }

    internal static class OOU { internal static void J(EventHandler<TextJustificationChangedEventArgs> handler, object sender, TextJustificationChangedEventArgs e) { handler.Invoke(sender, e); } }

    internal static class KBU { internal static int J(int a, int b) { return Math.Min(a, b); } }

    internal static class WPZ { internal static nuint J(ExpansionPair[] values) { return (nuint)values.Length; } }

    internal static class NPZ { internal static nuint J(char[] values) { return (nuint)values.Length; } }

    internal static class CBU { internal static int J(List<char> values) { return values.Count; } }

    internal static class IPZ { internal static char[] J(int length) { return new char[length]; } }

    internal static class RFU { internal static bool J(string value) { return string.IsNullOrEmpty(value); } }

    internal static class XBU { internal static string J(ExpansionPair pair) { return pair.KeyPress; } }

    internal static class VBU { internal static string J(ExpansionPair pair) { return pair.ExpansionText; } }

    internal static class PBU { internal static bool J(List<char> values, char value) { return values.Contains(value); } }

    internal static class HLU { internal static char J(string value, int index) { return value[index]; } }

    internal static class TBU { internal static char J(List<char> values, int index) { return values[index]; } }

    internal static class UZU { internal static string J(string format, object value) { return string.Format(format, value); } }

    internal static class ABU { internal static string[] J(string value, char[] separators) { return value.Split(separators); } }

    internal static class ZBU { internal static void J(Dictionary<string, string[]> values, string key, string[] value) { values.Add(key, value); } }

    internal static class FBU { internal static void J(HeaderedItemsControl item, object header) { item.Header = header; } }

    internal static class UBU { internal static string J(string separator, IEnumerable<string> values) { return string.Join(separator, values); } }

    internal static class WFU { internal static string J(string a, string b, string c) { return string.Concat(a, b, c); } }

    internal static class JBU { internal static void J(MenuItem item, string text) { item.InputGestureText = text; } }

    internal static class DMU { internal static void J(FrameworkElement element, object tag) { element.Tag = tag; } }

    internal static class NVU { internal static object J(FrameworkElement element) { return element.Tag; } }

    internal static class HPZ { internal static string[] J(object value) { return (string[])value; } }

    internal static class QMU { internal static void J(MenuItem item, RoutedEventHandler handler) { item.Click += handler; } }

    internal static class CVU { internal static ItemCollection F(ItemsControl control) { return control.Items; } }

    internal static class PVU { internal static int J(ItemCollection items, object item) { return items.Add(item); } }

    internal static class WBU { internal static KeyConverter J() { return new KeyConverter(); } }

    internal static class GBU { internal static string J(KeyConverter converter, object value) { return converter.ConvertToString(value); } }

    internal static class SBU { internal static string J(KeyConverter converter, object value) { return converter.ConvertToInvariantString(value); } }

    internal static class CPU { internal static Key J(KeyEventArgs e) { return e.Key; } }

    internal static class HBU { internal static string J(string value, string oldValue, string newValue) { return value.Replace(oldValue, newValue); } }

    internal static class GPZ { internal static readonly string[] J = null; }

    internal static class RBU { internal static bool J(Dictionary<string, string[]> values, string key, ref string[] value) { return values.TryGetValue(key, out value); } }

    internal static class XLU { internal static int J(string value) { return value.Length; } }

    internal static class EBU { internal static bool J(Key key) { return Keyboard.IsKeyToggled(key); } }

    internal static class SCU { internal static ModifierKeys J() { return Keyboard.Modifiers; } }

    internal static class OBU { internal static string J(string value) { return value.ToLower(); } }

    internal static class MBU { internal static void J(ContextMenu menu, bool isOpen) { menu.IsOpen = isOpen; } }

    internal static class RPZ { internal static MenuItem J(object value) { return value as MenuItem; } }
}
