/*
 * Routed event arguments that carry one string, fixed at construction, for the given routed event.
 */
using System.Windows;

public sealed class TextRoutedEventArgs : RoutedEventArgs
{
    private string text;

    public TextRoutedEventArgs(string text, RoutedEvent routedEvent) : base(routedEvent)
    {
        this.text = text;
    }

    public string GetText()
    {
        return text;
    }
}
