/*
 * Shows a WPF message box modelled on the system one. The constructor builds the XAML, swaps
 * button captions for strings loaded from user32.dll resources, and then applies caption, message,
 * button set and icon. Each button click stores its MessageBoxResult and closes the window, and
 * GetResult returns MessageBoxResult.None if the window was closed another way. The setter methods
 * let callers replace captions afterward, adding an access-key underscore when it is missing.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Activation.Dialogs;

internal sealed partial class MessageBoxWindow : Window
{
    /// <summary>
    /// Starts at default(MessageBoxResult), which is None, until a button click sets it.
    /// </summary>
    private MessageBoxResult result;

    [DllImport("kernel32.dll", EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto)]
    private static extern IntPtr GetModuleHandle(string moduleName);

    [DllImport("user32.dll", EntryPoint = "LoadString", CharSet = CharSet.Auto)]
    private static extern int LoadString(IntPtr instance, uint id, StringBuilder buffer, int bufferSize);

    internal MessageBoxWindow(string message, string caption = null, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
    {
        // The XAML elements must exist before the captions, message, buttons and icon below are
        // applied to them.
        InitializeComponent();
        LoadSystemButtonTexts();
        // A null, empty or whitespace caption keeps the title defined in XAML.
        if (!string.IsNullOrWhiteSpace(caption))
        {
            Title = caption;
        }
        SetMessageText(message);
        ConfigureButtons(button);
        ConfigureIcon(icon);
    }

    internal string GetMessageText()
    {
        return MessageText.Text;
    }

    internal void SetMessageText(string value)
    {
        MessageText.Text = value;
    }

    internal string GetOkButtonText()
    {
        // Returns the content as stored, including the access-key underscore, e.g. "_OK".
        return OkButton.Content.ToString();
    }

    internal void SetOkButtonText(string value)
    {
        OkButton.Content = EnsureAccessKey(value);
    }

    internal string GetCancelButtonText()
    {
        return CancelButton.Content.ToString();
    }

    internal void SetCancelButtonText(string value)
    {
        CancelButton.Content = EnsureAccessKey(value);
    }

    internal string GetYesButtonText()
    {
        return YesButton.Content.ToString();
    }

    internal void SetYesButtonText(string value)
    {
        YesButton.Content = EnsureAccessKey(value);
    }

    internal string GetNoButtonText()
    {
        return NoButton.Content.ToString();
    }

    internal void SetNoButtonText(string value)
    {
        NoButton.Content = EnsureAccessKey(value);
    }

    public MessageBoxResult GetResult()
    {
        return result;
    }

    public void SetResult(MessageBoxResult value)
    {
        result = value;
    }

    /// <summary>
    /// Only OKCancel and YesNoCancel show Cancel, and both Yes/No sets hide OK; any other value,
    /// including OK, keeps the XAML layout and focuses OK.
    /// </summary>
    private void ConfigureButtons(MessageBoxButton button)
    {
        switch (button)
        {
            case MessageBoxButton.OKCancel:
                OkButton.Focus();
                CancelButton.Visibility = Visibility.Visible;
                break;
            case MessageBoxButton.YesNo:
                YesButton.Visibility = Visibility.Visible;
                YesButton.Focus();
                NoButton.Visibility = Visibility.Visible;
                // YesNo has no Cancel button, so No becomes the button triggered by the Escape
                // key.
                NoButton.IsCancel = true;
                OkButton.Visibility = Visibility.Collapsed;
                break;
            case MessageBoxButton.YesNoCancel:
                YesButton.Visibility = Visibility.Visible;
                YesButton.Focus();
                NoButton.Visibility = Visibility.Visible;
                CancelButton.Visibility = Visibility.Visible;
                OkButton.Visibility = Visibility.Collapsed;
                break;
            default:
                OkButton.Focus();
                break;
        }
    }

    private void ConfigureIcon(MessageBoxImage icon)
    {
        // MessageBoxImage aliases share these cases: Error and Stop equal Hand, Warning equals
        // Exclamation, and Information equals Asterisk.
        switch (icon)
        {
            case MessageBoxImage.None:
                IconImage.Visibility = Visibility.Collapsed;
                break;
            case MessageBoxImage.Exclamation:
                IconImage.Source = ToImageSource(SystemIcons.Exclamation);
                IconImage.Visibility = Visibility.Visible;
                break;
            case MessageBoxImage.Hand:
                IconImage.Source = ToImageSource(SystemIcons.Hand);
                IconImage.Visibility = Visibility.Visible;
                break;
            case MessageBoxImage.Asterisk:
                IconImage.Source = ToImageSource(SystemIcons.Information);
                IconImage.Visibility = Visibility.Visible;
                break;
            case MessageBoxImage.Question:
                IconImage.Source = ToImageSource(SystemIcons.Question);
                IconImage.Visibility = Visibility.Visible;
                break;
            // Any undefined value also falls back to the information icon.
            default:
                IconImage.Source = ToImageSource(SystemIcons.Information);
                IconImage.Visibility = Visibility.Visible;
                break;
        }
    }

    private void LoadSystemButtonTexts()
    {
        // Each loaded string replaces the XAML caption only when it is non-blank, and it gets a
        // leading "_" so its first letter becomes the access key.
        string s = LoadUser32String(800u);
        string s2 = LoadUser32String(801u);
        string s3 = LoadUser32String(805u);
        string s4 = LoadUser32String(806u);
        if (!string.IsNullOrWhiteSpace(s))
        {
            OkButton.Content = "_" + s;
        }
        if (!string.IsNullOrWhiteSpace(s2))
        {
            CancelButton.Content = "_" + s2;
        }
        if (!string.IsNullOrWhiteSpace(s3))
        {
            YesButton.Content = "_" + s3;
        }
        if (!string.IsNullOrWhiteSpace(s4))
        {
            NoButton.Content = "_" + s4;
        }
    }

    private static string LoadUser32String(uint id)
    {
        // GetModuleHandle does not load the module; if user32.dll is not loaded the handle is zero
        // and an empty string is returned.
        IntPtr intPtr = GetModuleHandle("user32.dll");
        if (intPtr == IntPtr.Zero)
        {
            return string.Empty;
        }
        StringBuilder stringBuilder = new StringBuilder(1024);
        // LoadString returns the number of characters copied into the 1024-character buffer; zero
        // or less means no string was found, so an empty string is returned.
        if (LoadString(intPtr, id, stringBuilder, 1024) <= 0)
        {
            return string.Empty;
        }
        // Leading '&' Win32 mnemonic markers are stripped so the caller can add WPF's "_" instead;
        // e.g. "&Yes" becomes "Yes" and then "_Yes".
        return stringBuilder.ToString().TrimStart('&');
    }

    private static ImageSource ToImageSource(Icon icon)
    {
        // Int32Rect.Empty converts the whole icon, and the empty size options keep the icon's own
        // size.
        return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
    }

    private static string EnsureAccessKey(string text)
    {
        // An underscore anywhere counts as an existing access key: "Save_As" stays as it is, while
        // "Retry" becomes "_Retry".
        if (text.Contains("_"))
        {
            return text;
        }
        return "_" + text;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        // Handled stops the routed click from going further, and the result is stored before Close
        // so it is already set when the window closes.
        e.Handled = true;
        SetResult(MessageBoxResult.OK);
        Close();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        SetResult(MessageBoxResult.Cancel);
        Close();
    }

    private void YesButton_Click(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        SetResult(MessageBoxResult.Yes);
        Close();
    }

    private void NoButton_Click(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        SetResult(MessageBoxResult.No);
        Close();
    }
}
