/*
 * Shows a WPF window that stands in for MessageBox.Show and takes the same button and image enums.
 * The constructor loads button captions from a system module through Win32 LoadString, sets the
 * title and message, and then shows buttons and an icon according to the arguments. Each button
 * click stores a MessageBoxResult and closes the window, so the caller reads GetResult after the
 * dialog returns. If the window closes without a button handler running, the result keeps its
 * default value, MessageBoxResult.None.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace App.Player
{
	internal sealed partial class MessageDialog : Window
	{
		public MessageBoxResult GetResult()
		{
			MessageDialog dialog = this;
			return dialog.result;
		}

		public void SetResult(MessageBoxResult value)
		{
			MessageDialog dialog = this;
			dialog.result = value;
		}

		[DllImport("kernel32.dll", EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto)]
		private static extern IntPtr GetModuleHandle(string moduleName);

		[DllImport("user32.dll", EntryPoint = "LoadString", CharSet = CharSet.Auto)]
		private static extern int LoadString(IntPtr instance, uint id, StringBuilder buffer, int bufferSize);

        /// <summary>
        /// The system labels are loaded right after InitializeComponent, so they replace the markup
        /// captions before the buttons are configured.
        /// </summary>
        internal MessageDialog(string message, string title = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
		{
            InitializeComponent();
            LoadSystemLabels();
            if (!string.IsNullOrWhiteSpace(title))
            {
                Title = title;
            }
            SetMessage(message);
			ConfigureButtons(buttons);
			ConfigureIcon(icon);
		}

		internal string GetMessage()
		{
			MessageDialog dialog = this;
			return dialog.messageText.Text;
		}

		internal void SetMessage(string value)
		{
			MessageDialog dialog = this;
			dialog.messageText.Text = value;
		}

		internal string GetOkLabel()
		{
			MessageDialog dialog = this;
			// Returns the content as stored, so it includes any prefix added by the setter or by
			// LoadSystemLabels.
			return dialog.okButton.Content.ToString();
		}

		internal void SetOkLabel(string value)
		{
			MessageDialog dialog = this;
			// Routed through AddAccessKey, so a caller-supplied label ends up with the same prefix
			// as the system labels.
			dialog.okButton.Content = AddAccessKey(value);
		}

		internal string GetCancelLabel()
		{
			MessageDialog dialog = this;
			return dialog.cancelButton.Content.ToString();
		}

		internal void SetCancelLabel(string value)
		{
			MessageDialog dialog = this;
			dialog.cancelButton.Content = AddAccessKey(value);
		}

		internal string GetYesLabel()
		{
			MessageDialog dialog = this;
			return dialog.yesButton.Content.ToString();
		}

		internal void SetYesLabel(string value)
		{
			MessageDialog dialog = this;
			dialog.yesButton.Content = AddAccessKey(value);
		}

		internal string GetNoLabel()
		{
			MessageDialog dialog = this;
			return dialog.noButton.Content.ToString();
		}

		internal void SetNoLabel(string value)
		{
			MessageDialog dialog = this;
			dialog.noButton.Content = AddAccessKey(value);
		}

		/// <summary>
		/// This method only makes buttons visible or collapses OK. Buttons it does not touch keep
		/// whatever visibility the markup gave them.
		/// </summary>
		private void ConfigureButtons(MessageBoxButton buttons)
		{
			switch (buttons)
			{
			case MessageBoxButton.OK:
			default:
				this.okButton.Focus();
				return;
			case MessageBoxButton.OKCancel:
				this.okButton.Focus();
				this.cancelButton.Visibility = Visibility.Visible;
				return;
			case MessageBoxButton.YesNo:
				this.yesButton.Visibility = Visibility.Visible;
				this.yesButton.Focus();
                noButton.Visibility = Visibility.Visible;
                // IsCancel makes Escape activate No, because this layout has no Cancel button to
                // receive it.
                noButton.IsCancel = true;
                this.okButton.Visibility = Visibility.Collapsed;
				return;
			case MessageBoxButton.YesNoCancel:
				this.yesButton.Visibility = Visibility.Visible;
				this.yesButton.Focus();
                noButton.Visibility = Visibility.Visible;
                this.cancelButton.Visibility = Visibility.Visible;
				this.okButton.Visibility = Visibility.Collapsed;
				return;
			}
		}

		/// <summary>
		/// The WPF enum gives one value several names: Warning equals Exclamation, Error and Stop
		/// equal Hand, and Information equals Asterisk. Each of those names therefore reaches one
		/// of these cases.
		/// </summary>
		private void ConfigureIcon(MessageBoxImage image)
		{
			Icon icon;
			switch (image)
			{
			case MessageBoxImage.None:
				this.iconImage.Visibility = Visibility.Collapsed;
				return;
			case MessageBoxImage.Exclamation:
				icon = SystemIcons.Exclamation;
				break;
			case MessageBoxImage.Hand:
				icon = SystemIcons.Hand;
				break;
			case MessageBoxImage.Asterisk:
				icon = SystemIcons.Information;
				break;
			case MessageBoxImage.Question:
				icon = SystemIcons.Question;
				break;
			default:
				icon = SystemIcons.Information;
				break;
			}
			// Converts the System.Drawing icon to a WPF ImageSource, because the Image control
			// cannot display an Icon directly.
			this.iconImage.Source = MessageDialog.ToImageSource(icon);
			this.iconImage.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Each string that loads non-blank replaces the markup caption with the resolved prefix
		/// followed by the text. Blank results leave the existing caption unchanged.
		/// </summary>
		private void LoadSystemLabels()
		{
			string okText = MessageDialog.LoadSystemString(800U);
			string cancelText = MessageDialog.LoadSystemString(801U);
			string yesText = MessageDialog.LoadSystemString(805U);
			string noText = MessageDialog.LoadSystemString(806U);
			if (!string.IsNullOrWhiteSpace(okText))
			{
				this.okButton.Content = StringResolver.GetString(1913267189) + okText;
			}
			if (!string.IsNullOrWhiteSpace(cancelText))
			{
				this.cancelButton.Content = StringResolver.GetString(1913267189) + cancelText;
			}
			if (!string.IsNullOrWhiteSpace(yesText))
			{
				this.yesButton.Content = StringResolver.GetString(1913267189) + yesText;
			}
			if (!string.IsNullOrWhiteSpace(noText))
			{
				this.noButton.Content = StringResolver.GetString(1913267189) + noText;
			}
		}

		/// <summary>
		/// GetModuleHandle only finds a module that is already loaded and does not load one. A zero
		/// handle or a zero-length LoadString result yields an empty string.
		/// </summary>
		private static string LoadSystemString(uint id)
		{
			IntPtr intPtr = MessageDialog.GetModuleHandle(StringResolver.GetString(1913267197));
			if (intPtr == IntPtr.Zero)
			{
				return string.Empty;
			}
			// The buffer holds 1024 characters, and LoadString truncates any longer text to fit.
			StringBuilder stringBuilder = new StringBuilder(1024);
			if (MessageDialog.LoadString(intPtr, id, stringBuilder, 1024) <= 0)
			{
				return string.Empty;
			}
			// Strips leading ampersands only, so "&Yes" becomes "Yes" before the caller adds its
			// own prefix.
			return stringBuilder.ToString().TrimStart(new char[] { '&' });
		}

		private static ImageSource ToImageSource(Icon source)
		{
			Icon icon = source;
			// Int32Rect.Empty converts the whole icon, using its native size.
			return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
		}

		/// <summary>
		/// Adds the resolved prefix only when the label does not already contain it anywhere, so
		/// passing a label through twice does not double the prefix.
		/// </summary>
		private static string AddAccessKey(string label)
		{
			if (!label.Contains(StringResolver.GetString(1913267189)))
			{
				return StringResolver.GetString(1913267189) + label;
			}
			return label;
		}

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Each handler marks the event handled and records its result before calling Close, so
            // the value is already stored when ShowDialog returns.
            e.Handled = true;
            SetResult(MessageBoxResult.OK);
            base.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            SetResult(MessageBoxResult.Cancel);
            base.Close();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            SetResult(MessageBoxResult.Yes);
            base.Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            SetResult(MessageBoxResult.No);
            base.Close();
        }

		private MessageBoxResult result;
	}
}
