using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Threading;

namespace App.Player
{
    /// <summary>
    /// Interaction logic for UpdateChecker.xaml
    /// </summary>
    internal sealed partial class KeyEntryWindow : Window
    {
        Version latestVersion;
        LicenseManager licenseMethods;

        /// <summary>
        /// Without an owner, the window centres on the screen.
        /// </summary>
        public KeyEntryWindow(Window Owner = null, LicenseManager licenseMethods = null, Version latestVersion = null)
        {
            InitializeComponent();
            if (Owner != null)
            {
                this.Owner = Owner;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            this.licenseMethods = licenseMethods;
            this.latestVersion = latestVersion;
        }

        /// <summary>
        /// The report is archived and sent on a worker thread, so the window and its progress
        /// indicator stay live; dialogs go through the dispatcher.
        /// </summary>
        void M_Check(object sender, RoutedEventArgs e)
        {
            this.ProgressGrid.Visibility = Visibility.Visible;
            this.ProgressIndicator.IsIndeterminate = true;

            var url = this.KeyBox.Text;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The temporary file lives only for the open and send calls.
                    using (var downloadedFile = new TempFile("error-logs", null))
                    {
                        AppLogger.ZipLogFolder(downloadedFile.GetFilePath());
                        AppLogger.SendErrorReport(downloadedFile.GetFilePath(), licenseMethods, latestVersion, url, this);
                    }
                } catch (Exception ex)
                {
                    AppLogger.ReportException(ex);
                    Dispatcher.Invoke(() => AppLogger.ShowErrorDialog(ex, this.Owner));
                }

                // Closes the dialog with true even after a failure has been shown.
                Dispatcher.Invoke(() => this.DialogResult = true);
            },
            CancellationToken.None,
            TaskCreationOptions.None,
            TaskScheduler.Default);
        }
        void M_BypassValidationButNotWaiting(object sender, TextChangedEventArgs e)
        {
            // Send is enabled from 10 characters: 9 leaves it disabled, 10 enables it.
            var enableBtn = this.KeyBox.Text.Length >= 10;
            this.SubmitButton.IsEnabled = enableBtn;

            this.HintLabel.Visibility = enableBtn ? Visibility.Collapsed : Visibility.Visible;

            e.Handled = true;
        }
    }
}
