using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using App.Player;
using Brushes = System.Windows.Media.Brushes;
using System.Windows.Media;

/// <summary>
/// Every plain Show method passes a null owner to its Owned counterpart. The Owned methods set
/// Owner only when one is given, so a null owner shows the dialog with no Owner assigned.
/// </summary>
public static class MessageBoxHelper
{
    /// <summary>
    /// Accepts message box arguments and displays the application's message dialog without an owner window.
    /// </summary>
    /// <param name="messageBoxText">Message box text.</param>
    /// <param name="caption">Second text handed to the dialog.</param>
    /// <param name="buttons">MessageBoxButton enum.</param>
    /// <param name="icon">MessageBoxImage enum.</param>
    /// <returns>The returned message box result.</returns>
    public static MessageBoxResult ShowMessage(string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon)
    {
        return ShowOwnedMessage(null, messageBoxText, caption, buttons, icon);
    }

    /// <summary>
    /// Accepts message box arguments and displays the application's message dialog with the specified Owner.
    /// </summary>
    /// <param name="owner">The owner / parent Window of the MessageBox.</param>
    /// <param name="messageBoxText">Message box text.</param>
    /// <param name="caption">Second text handed to the dialog.</param>
    /// <param name="buttons">MessageBoxButton enum.</param>
    /// <param name="icon">MessageBoxImage enum.</param>
    /// <returns>The returned message box result.</returns>
    public static MessageBoxResult ShowOwnedMessage(Window owner, string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon)
    {
        var msgBox = new MessageDialog(messageBoxText, caption, buttons, icon);
        // setting owner window, if specified.
        if (owner != null)
            msgBox.Owner = owner;
        // ShowDialog is modal and blocks until the dialog closes. The result is read only after it
        // returns.
        msgBox.ShowDialog();
        return msgBox.GetResult();
    }

    public static MessageBoxResult ShowCaptionedMessage(string primaryText, string caption, string okButtonText, MessageBoxImage icon)
    {
        return ShowOwnedCaptionedMessage(null, primaryText, caption, okButtonText, icon);
    }

    public static MessageBoxResult ShowOwnedCaptionedMessage(Window owner, string primaryText, string caption, string okButtonText, MessageBoxImage icon)
    {
        // The button set is fixed to OK here, so only the OK caption is replaced.
        var msgBox = new MessageDialog(primaryText, caption, MessageBoxButton.OK, icon);
        // setting owner window, if specified.
        if (owner != null)
            msgBox.Owner = owner;
        // Captions are set after construction and before ShowDialog, so they are in place before
        // the dialog is shown.
        msgBox.SetOkLabel(okButtonText);
        msgBox.ShowDialog();
        return msgBox.GetResult();
    }

    public static MessageBoxResult ShowOkCancelMessage(string primaryText, string caption, string okButtonText, string cancelText, MessageBoxImage icon)
    {
        return ShowOwnedOkCancelMessage(null, primaryText, caption, okButtonText, cancelText, icon);
    }

    public static MessageBoxResult ShowOwnedOkCancelMessage(Window owner, string primaryText, string caption, string okButtonText, string cancelText, MessageBoxImage icon)
    {
        // The button set is fixed to OKCancel, so the OK and Cancel captions are the two replaced.
        var msgBox = new MessageDialog(primaryText, caption, MessageBoxButton.OKCancel, icon);
        // setting owner window, if specified.
        if (owner != null)
            msgBox.Owner = owner;
        msgBox.SetOkLabel(okButtonText);
        msgBox.SetCancelLabel(cancelText);
        msgBox.ShowDialog();
        return msgBox.GetResult();
    }

    public static MessageBoxResult ShowYesNoMessage(string primaryText, string caption, string yesText, string noText, MessageBoxImage icon)
    {
        return ShowOwnedYesNoMessage(null, primaryText, caption, yesText, noText, icon);
    }

    public static MessageBoxResult ShowOwnedYesNoMessage(Window owner, string primaryText, string caption, string yesText, string noText, MessageBoxImage icon)
    {
        // The button set is fixed to YesNo, so only the Yes and No captions are replaced.
        var msgBox = new MessageDialog(primaryText, caption, MessageBoxButton.YesNo, icon);
        // setting owner window, if specified.
        if (owner != null)
            msgBox.Owner = owner;
        msgBox.SetYesLabel(yesText);
        msgBox.SetNoLabel(noText);
        msgBox.ShowDialog();
        return msgBox.GetResult();
    }

    public static MessageBoxResult ShowYesNoCancelMessage(string primaryText, string caption, string yesText, string noText, string cancelText, MessageBoxImage icon)
    {
        return ShowOwnedYesNoCancelMessage(null, primaryText, caption, yesText, noText, cancelText, icon);
    }

    public static MessageBoxResult ShowOwnedYesNoCancelMessage(Window owner, string primaryText, string caption, string yesText, string noText, string cancelText, MessageBoxImage icon)
    {
        // All three captions are set before the modal call, since nothing can change them while
        // ShowDialog blocks.
        var msgBox = new MessageDialog(primaryText, caption, MessageBoxButton.YesNoCancel, icon);
        // setting owner window, if specified.
        if (owner != null)
            msgBox.Owner = owner;
        msgBox.SetYesLabel(yesText);
        msgBox.SetNoLabel(noText);
        msgBox.SetCancelLabel(cancelText);
        msgBox.ShowDialog();
        return msgBox.GetResult();
    }
}
