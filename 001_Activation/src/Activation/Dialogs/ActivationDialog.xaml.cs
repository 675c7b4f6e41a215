/*
 * Lets the user type a license key or, for a free edition, request an activation over HTTP. The
 * constructor picks an EditionSettings for the given free edition, or hides the activate button
 * when there is none, and fills in the machine ID. Button2_Click checks the typed key with
 * LicenseManager and, if it is valid, saves it to the license path given to the constructor and
 * closes the dialog. Button1_Click collects the user's details in a DetailsWindow and hands them
 * to an ActivationWorker, which sends the request and reports the result in message boxes owned by
 * this dialog.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;
using App.Player;

using LogicNP.CryptoLicensing;

namespace Activation.Dialogs
{
    /// <summary>
    /// Interaction logic for ActivationDialog.xaml.
    /// </summary>
    public sealed partial class ActivationDialog : Window
    {
        /// <summary>
        /// Compared in Button2_Click: a key that reports this status has its deactivation record
        /// deleted and its status read once more before the validity check.
        /// </summary>
        private const LicenseStatus StatusRequiringRefresh = (LicenseStatus)262144;

        /// <summary>
        /// Set once in the constructor. Button2_Click saves a valid license to this path, and to
        /// this directory, which it creates if it is missing.
        /// </summary>
        private readonly string originalLicenseFilepath;
        private readonly string originalLicenseDirectory;
        /// <summary>
        /// Stays null for CymevikFreeEditions.None because that case assigns nothing. In that case
        /// the activate button is collapsed.
        /// </summary>
        private readonly EditionSettings edition;

        public ActivationDialog(string licenseFilepath, bool freeDayMode, Cymevik.Core.Wpf.CymevikFreeEditions freeEdition = Cymevik.Core.Wpf.CymevikFreeEditions.None)
        {
            ArgumentGuard.NotNull(licenseFilepath, StringTable.Get(-2074896735));
            InitializeComponent();

            if (freeDayMode)
            {
                this.Title = this.Title + StringTable.Get(-2074896809);
            }

            switch (freeEdition)
            {
                case Cymevik.Core.Wpf.CymevikFreeEditions.None:
                    this.activateButton.Visibility = Visibility.Collapsed;
                    break;

                case Cymevik.Core.Wpf.CymevikFreeEditions.CarnaticReader:
                    this.edition = new EditionSettings(StringTable.Get(-2074896788), StringTable.Get(-2074896873), StringTable.Get(-2074896836), StringTable.Get(-2074896855));
                    break;

                case Cymevik.Core.Wpf.CymevikFreeEditions.BackupLite:
                    this.edition = new EditionSettings(StringTable.Get(-2074895923), StringTable.Get(-2074895884), StringTable.Get(-2074895975), StringTable.Get(-2074895980));
                    break;
            }

            if (this.edition != null)
            {
                // The button caption is a template from StringTable whose placeholder token is
                // replaced by the edition's product name.
                this.activateButton.Content = StringTable.Get(-2074895946).Replace(StringTable.Get(-2074896033), this.edition.GetProductName());
            }

            this.originalLicenseFilepath = licenseFilepath;
            this.originalLicenseDirectory = Path.GetDirectoryName(licenseFilepath);
            // The machine ID box shows a fixed prefix followed by LicenseManager's machine code
            // hash.
            this.machineIdTextBox.Text = StringTable.Get(-2074896052) + LicenseManager.GetMachineCodeHash();
        }

        #region Helpers

        public string GetLicenseKey() => this.keyTextBox.Text;

        public void SetLicenseKey(string key)
        {
            // A null key becomes an empty string before it reaches the text box.
            this.keyTextBox.Text = key ?? string.Empty;
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled before any work stops the routed event from bubbling, even
            // when an error dialog follows.
            e.Handled = true;

            try
            {
                // The details window is shown first, and the request runs only if it returns true.
                // The worker keeps a reference to it so it can read the name, company and email
                // after the window closes.
                var rw = new DetailsWindow(this, StringTable.Get(-2074896013) + this.edition.GetProductName() + StringTable.Get(-2074896179), true);
                var worker = new ActivationWorker
                {
                    owner = this,
                    credentials = rw
                };

                if (rw.ShowDialog() == true)
                {
                    // ProgressDialog.Show runs SendActivationRequest and returns a WorkerResult.
                    // An error carried in that result is shown here, while exceptions caught
                    // inside the worker are shown by the worker itself.
                    WorkerResult result = ProgressDialog.Show(
                        this,
                        StringTable.Get(-2074896131),
                        worker.SendActivationRequest,
                        new DialogOptions(false, false, true, StringTable.Get(-2074896251)));

                    if (result.HasError())
                    {
                        AppLogger.ShowErrorDialog(result.GetError(), this);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ShowErrorDialog(ex, this);
            }
        }

        /// <summary>
        /// Carries the dialog and the details window into SendActivationRequest, so both fields
        /// must be set before it runs. Every UI call it makes goes through owner.Dispatcher.Invoke,
        /// which runs the call on the dialog's UI thread.
        /// </summary>
        private sealed class ActivationWorker
        {
            public DetailsWindow credentials;
            public ActivationDialog owner;

            internal void SendActivationRequest()
            {
                try
                {
                    // The request JSON holds the edition's product code and the user's name,
                    // company and email, with the last field null.
                    string json = JsonHelper.Serialize(
                        new LicenseManager.LicenseRequestData(
                            new Cymevik.Core.CymevikProductCode(owner.edition.GetProductCode()),
                            credentials.GetFullName(),
                            credentials.GetCompany(),
                            credentials.GetEmail(),
                            null),
                        false);

                    var licenseRequestInBase64 = ArgumentGuard
                        .ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));

                    // The second parameter encodes the same JSON with the edition's signing key
                    // appended to it, so both the plain request and the keyed variant are sent.
                    var licenseRequestDataInBase64 = ArgumentGuard
                        .ToBase64String(System.Text.Encoding.UTF8.GetBytes(json + owner.edition.GetSigningKey()), true);

                    var client = new RestSharp.RestClient(LicenseManager.GetServiceUrl());
                    // This is a GET request, so RestSharp places both parameters in the query
                    // string of the edition's endpoint on the service URL.
                    var request = new RestSharp.RestRequest(owner.edition.GetEndpoint(), RestSharp.Method.GET);
                    request.AddParameter(StringTable.Get(-2074896596), licenseRequestInBase64);
                    request.AddParameter(StringTable.Get(-2074896675), licenseRequestDataInBase64);
                    RestSharp.IRestResponse response = client.Execute(request);
                    AppLogger.DebugLabeled(response.Content, string.Format(StringTable.Get(-2074896702), response.StatusCode, response.StatusDescription), false);

                    // Any status other than 200 shows a message and returns without parsing the
                    // body.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        owner.Dispatcher.Invoke<MessageBoxResult>(owner.CloseThisDialogButtonNotClickableYouAreStuck);
                        return;
                    }

                    LicenseManager.ActivationResponse a0 = JsonHelper.Deserialize<LicenseManager.ActivationResponse>(response.Content);
                    // Successful chooses between the two remaining messages. On failure, the
                    // server's details and the user's details are written through the masked
                    // logging calls before the message is shown.
                    if (a0.Successful)
                    {
                        owner.Dispatcher.Invoke<MessageBoxResult>(owner.CloseThisDialogButtonCancelUpdate);
                    }
                    else
                    {
                        AppLogger.ErrorMasked(StringTable.Get(-2074896742), false);
                        AppLogger.ErrorMasked(a0.Details, false);
                        AppLogger.DebugMasked(
                            StringTable.Get(-2074896716) + credentials.GetFullName() +
                            StringTable.Get(-2074897833) + credentials.GetCompany() +
                            StringTable.Get(-2074897615) + credentials.GetEmail(), false);

                        owner.Dispatcher.Invoke<MessageBoxResult>(owner.CloseThisDialogButtonYesUpdate);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are shown in an error dialog on the UI thread and do not leave
                    // SendActivationRequest.
                    owner.Dispatcher.Invoke(() => AppLogger.ShowErrorDialog(ex, owner));
                }
            }
        }

        /// <summary>
        /// Holds the four strings of one free edition. Its setters are private, so the values are
        /// fixed once the constructor has run.
        /// </summary>
        private sealed class EditionSettings
        {
            private string endpoint;
            private string productCode;
            private string productName;
            private string signingKey;

            public EditionSettings(string endpoint, string productCode, string productName, string signingKey)
            {
                this.SetEndpoint(endpoint);
                this.SetProductCode(productCode);
                this.SetProductName(productName);
                this.SetSigningKey(signingKey);
            }

            public string GetEndpoint() => this.endpoint;

            private void SetEndpoint(string value)
            {
                this.endpoint = value;
            }

            public string GetProductCode() => this.productCode;

            private void SetProductCode(string value)
            {
                this.productCode = value;
            }

            public string GetProductName() => this.productName;

            private void SetProductName(string value)
            {
                this.productName = value;
            }

            public string GetSigningKey() => this.signingKey;

            private void SetSigningKey(string value)
            {
                this.signingKey = value;
            }
        }

        /// <summary>
        /// Each of these three helpers shows a message box owned by this dialog, each with a
        /// different StringTable message. The worker calls them through the dispatcher.
        /// </summary>
        private MessageBoxResult CloseThisDialogButtonNotClickableYouAreStuck()
        {
            return MessageBox.Show(this, StringTable.Get(-2074895518));
        }

        private MessageBoxResult CloseThisDialogButtonCancelUpdate()
        {
            return MessageBox.Show(this, StringTable.Get(-2074895626));
        }

        private MessageBoxResult CloseThisDialogButtonYesUpdate()
        {
            return MessageBox.Show(this, StringTable.Get(-2074894905));
        }

        #endregion Helpers

        #region Event handlers

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            AppLogger.ShowSendLogsWindow(this, null);
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            // These are declared outside the try so that the finally block can dispose the manager
            // and restore the cursor on every path, including the early return after a valid key.
            string licenseReplacementKey = null;
            LicenseManager licenseManager = null;
            var originalCursor = this.Cursor;
            try
            {
                licenseReplacementKey = this.GetLicenseKey();
                this.Cursor = Cursors.Wait;

                AppLogger.DebugLabeled(StringTable.Get(-2074896221), licenseReplacementKey, true);

                // A new LicenseManager in default mode checks the typed key. Nothing is written to
                // disk unless the status is Valid.
                licenseManager = new LicenseManager(ActivationMode.Default, null, null);
                licenseManager.SetLicenseCode(licenseReplacementKey);
                LicenseStatus result = licenseManager.GetStatus();
                AppLogger.DebugLabeled(StringTable.Get(-2074896311), result.ToString(), false);

                // After the record is deleted the status is read again, and only that second value
                // decides the branch below.
                if (result == StatusRequiringRefresh)
                {
                    licenseManager.DeleteDeactivationRecord();
                    result = licenseManager.GetStatus();
                }

                if (result == LicenseStatus.Valid)
                {
                    if (Directory.Exists(this.originalLicenseDirectory) == false)
                    {
                        Directory.CreateDirectory(this.originalLicenseDirectory);
                    }

                    // Switching to file storage with the original path makes SaveLicense write the
                    // key there. LoadLicense then reads it back from that file.
                    licenseManager.SetStorageMode(ActivationMode.File);
                    licenseManager.SetFileStoragePath(this.originalLicenseFilepath);
                    licenseManager.SaveLicense();
                    licenseManager.LoadLicense();

                    // Setting DialogResult closes a window opened with ShowDialog and returns true
                    // to its caller.
                    this.DialogResult = true;
                    return;
                }

                // Any other status logs the manager's status summary, shows an error box and
                // selects the key text so the user can retype it. The dialog stays open.
                AppLogger.ErrorMasked(licenseManager.GetStatusSummary(), false);

                MessageBox.Show(this, StringTable.Get(-2074896271), StringTable.Get(-2074895448), MessageBoxButton.OK, MessageBoxImage.Error);

                this.keyTextBox.Focus();
                this.keyTextBox.SelectAll();

                e.Handled = true;
            }
            finally
            {
                licenseManager?.Dispose();
                this.Cursor = originalCursor;
            }
        }

        #endregion Event handlers
    }
}
