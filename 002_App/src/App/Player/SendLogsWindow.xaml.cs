/*
 * Lets the user describe a problem, then zips the log folder and sends it with the issue text,
 * license and version as an error report. Submit is enabled only once the text reaches 10
 * characters. Sending runs on a thread-pool task while an indeterminate progress bar shows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Threading;

namespace App.Player
{
    /// <summary>
    /// Interaction logic for SendLogsWindow.xaml
    /// </summary>
    internal sealed partial class SendLogsWindow : Window
    {
        Version version;
        LicenseManager license;

        public SendLogsWindow(Window owner = null, LicenseManager license = null, Version version = null)
        {
            InitializeComponent();
            if (owner != null)
            {
                this.Owner = owner;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            this.license = license;
            this.version = version;
        }

        /// <summary>
        /// The report is archived and sent on a worker thread, so the window and its progress
        /// indicator stay live; dialogs go through the dispatcher.
        /// </summary>
        void OnSubmitClick(object sender, RoutedEventArgs e)
        {
            this.ProgressGrid.Visibility = Visibility.Visible;
            this.ProgressIndicator.IsIndeterminate = true;

            // The text is read here on the UI thread, because the task cannot touch IssueBox.
            var issue = this.IssueBox.Text;
            // TaskScheduler.Default puts the work on the thread pool and not on the calling UI
            // context.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The temporary zip is disposed once sending ends, whether it succeeded or
                    // threw.
                    using (var logsZip = new TempFile("error-logs", null))
                    {
                        AppLogger.ZipLogFolder(logsZip.GetFilePath());
                        AppLogger.SendErrorReport(logsZip.GetFilePath(), license, version, issue, this);
                    }
                } catch (Exception ex)
                {
                    AppLogger.ReportException(ex);
                    Dispatcher.Invoke(() => AppLogger.ShowErrorDialog(ex, this.Owner));
                }

                // Runs after success and also after a reported failure, so the window closes in
                // both cases.
                Dispatcher.Invoke(() => this.DialogResult = true);
            },
            CancellationToken.None,
            TaskCreationOptions.None,
            TaskScheduler.Default);
        }
        void OnInputTextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, 9 characters keeps Submit disabled and the hint visible, while 10
            // enables Submit and hides the hint.
            var enableBtn = this.IssueBox.Text.Length >= 10;
            this.SubmitButton.IsEnabled = enableBtn;

            this.HintLabel.Visibility = enableBtn ? Visibility.Collapsed : Visibility.Visible;

            e.Handled = true;
        }
    }
}
