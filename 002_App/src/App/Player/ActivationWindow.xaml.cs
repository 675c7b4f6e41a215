/*
 * Lets the user paste a license key, checks it with a LicenseManager and, when it is valid, saves
 * it to the file path given to the constructor. For the two free editions it can also send a
 * license request to a web service. The constructor picks that edition's resource path, product
 * code, display name and salt, which the request button label and the request handler then read.
 * The request handler first collects contact details in a modal DetailsWindow. It then sends them
 * on a ProgressDialog worker and uses the Dispatcher to bring each outcome message back to the UI
 * thread.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Web;

using LogicNP.CryptoLicensing;
using RestSharp;
using Cymevik.Core.Wpf;

namespace App.Player
{
    /// <summary>
    /// Interaction logic for ActivationWindow.xaml
    /// </summary>
    public sealed partial class ActivationWindow : Window
    {
        /// <summary>
        /// Full path of the file a valid key is saved to. Its directory is kept in basedir so it
        /// can be created before saving.
        /// </summary>
        string licenseKeyFileToUnlock;
        string basedir;
        /// <summary>
        /// Stays null for None and for any edition not listed in the constructor's switch.
        /// </summary>
        EditionInfo editionInfo;

        public ActivationWindow(string licenseKeyFileToUnlock, bool betaPersonal,
            CymevikFreeEditions edition = CymevikFreeEditions.None)
        {
            // Checked before InitializeComponent, so a null path fails before any UI is built.
            // Path.GetDirectoryName below also needs this value.
            if (licenseKeyFileToUnlock == null)
            {
                throw new ArgumentNullException(nameof(licenseKeyFileToUnlock));
            }

            InitializeComponent();

            if (betaPersonal)
            {
                Title = $"{this.Title} (Personal edition) (Beta)";
            }

            // Only CarnaticReader and BackupLite get edition data. For None the request button is
            // collapsed, so the request handler is not reachable from it.
            switch (edition)
            {
                case CymevikFreeEditions.None:
                    this.RequestButton.Visibility = Visibility.Collapsed;
                    break;
                case CymevikFreeEditions.CarnaticReader:
                    editionInfo = new EditionInfo("backup_system_db.db.1/<app-id>", "ReaderSupport",
                        "Help and support",
                        "<client-validator-key>");
                    break;
                case Cymevik.Core.Wpf.CymevikFreeEditions.BackupLite:
                    editionInfo = new EditionInfo("lite-licensing-backup2/<app-id>", "BackupLiteSupport",
                        "Help and support",
                        "<client-validator-key>");
                    break;
                default:
                    break;
            }

            if (editionInfo != null)
            {
                // The placeholder is replaced by the display name, giving "Request a license key
                // from Help and support".
                this.RequestButton.Content = "Request a license key from /Support".Replace("/Support", editionInfo.GetDisplayName());
            }

            this.licenseKeyFileToUnlock = licenseKeyFileToUnlock;
            // Stored for M_ApplyLicenseKey, which creates this folder if it is missing before
            // writing the license file.
            this.basedir = Path.GetDirectoryName(licenseKeyFileToUnlock);
            // Pre-fills a ready-made request text that carries this machine's code hash, so the
            // user can copy it into a message to support.
            this.StatusBox.Text =
                $"Hi, could you please provide me with a registration code for this computer? Here is my computer code: {LicenseManager.GetMachineCodeHash()}";
        }

        public string GetLicenseKey()
        {
            return this.LicenseKeyBox.Text;
        }
        public void SetLicenseKey(string text)
        {
            // Null becomes an empty string, so the box never holds a null Text.
            this.LicenseKeyBox.Text = text ?? string.Empty;
        }

        /// <summary>
        /// Works in three stages. The DetailsWindow collects name, company and email, and only a
        /// true DialogResult goes on. The send then runs inside ProgressDialog.Show off the UI
        /// thread. Each message box is raised through Dispatcher.Invoke, because WPF windows must
        /// be touched on the UI thread.
        /// </summary>
        void M_GetLicenseKey(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            try
            {
                DetailsWindow detailsWindow = new DetailsWindow(this, "Free trial expired. Please send an email to this email id to request registration details. Make sure that you explain clearly to customer support that you would like to continue using the free trial. Email id: " + editionInfo.GetDisplayName() + ".", true);
                if (detailsWindow.ShowDialog() == true)
                {
                    WorkerResult result = ProgressDialog.Show(this, "Trying to send email...", () =>
                    {
                        try
                        {
                            // The payload pairs the edition's product code with the three values
                            // read from the now closed details window.
                            var requestJson = JsonHelper.Serialize(
                                new LicenseManager.LicenseRequestData(
                                    new Cymevik.Core.CymevikProductCode(editionInfo.GetProductCode()),
                                    detailsWindow.GetFullName(),
                                    detailsWindow.GetCompany(),
                                    detailsWindow.GetEmail(),
                                    null
                                    ), false);

                            // data is the Base64 of the UTF-8 JSON. signature is encoded from the
                            // same JSON with the edition salt appended, so it changes whenever
                            // either of them changes.
                            var dataBytes = System.Text.Encoding.UTF8.GetBytes(requestJson);
                            var data = ArgumentGuard.ToBase64String(dataBytes);
                            var signature = ArgumentGuard.ToBase64String(System.Text.Encoding.UTF8.GetBytes(requestJson + editionInfo.GetSalt()), true);

                            var client = new RestClient(LicenseManager.GetServiceUrl());
                            // Both values are added as parameters of a GET to the edition's
                            // resource path under the service URL. For GET requests, RestSharp
                            // places them in the query string.
                            var request = new RestRequest(editionInfo.GetResourcePath(), Method.GET);

                            request.AddParameter("data", data);
                            request.AddParameter("signature", signature);
                            var response = client.Execute(request);

                            AppLogger.DebugLabeled(response.Content, string.Format(" [({0}) {1}]", response.StatusCode, response.StatusDescription), false);

                            // Any status other than 200 is reported as an unreachable server, and
                            // the body is not parsed.
                            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                this.Dispatcher.Invoke(() => ShowGenericError());
                                return;
                            }

                            // Only a 200 body is deserialized. Its Successful flag chooses between
                            // the sent and the failed message.
                            var responseObj = JsonHelper.Deserialize<LicenseManager.ActivationResponse>(response.Content);
                            if (responseObj.Successful)
                            {
                                this.Dispatcher.Invoke(() => ShowRequestSent());
                            }
                            else
                            {
                                AppLogger.ErrorMasked("No response from web server", false);
                                AppLogger.ErrorMasked(responseObj.Details, false);
                                AppLogger.DebugMasked($"First name: [{detailsWindow.GetFullName()}], last name: [{detailsWindow.GetCompany()}], {detailsWindow.GetEmail()}", false);

                                this.Dispatcher.Invoke(() => ShowRequestFailed());
                            }
                        } catch (Exception ex)
                        {
                            // Exceptions thrown in the worker are shown here and caught, so they
                            // do not reach the WorkerResult checked below.
                            this.Dispatcher.Invoke(() => AppLogger.ShowErrorDialog(ex, this));
                        }
                    }, new DialogOptions(false, false, true, "Sending request..."));
                    // Shows errors that ProgressDialog reports itself, after it returns on the UI
                    // thread.
                    if (result.HasError()) {
                        AppLogger.ShowErrorDialog(result.GetError(), this);
                    }
                }
            } catch(Exception ex)
            {
                // Catches failures that happen while creating or showing the details window or the
                // progress dialog.
                AppLogger.ShowErrorDialog(ex, this);
            }
        }
        void M_ShowAbout(object sender, RoutedEventArgs e)
        {
            AppLogger.ShowSendLogsWindow(this, null);
        }
        /// <summary>
        /// Checks the typed key with a short-lived LicenseManager in default mode. Only a Valid
        /// status leads to the key being saved and the window closing. The finally block disposes
        /// the manager and restores the cursor on every path, including the early return and any
        /// exception.
        /// </summary>
        void M_ApplyLicenseKey(object sender, RoutedEventArgs e)
        {
            Cursor oldCursor = this.Cursor;
            LicenseManager licenseMethods = null;

            try
            {
                string licenseKey = this.GetLicenseKey();
                this.Cursor = Cursors.Wait;

                // Logs only the key's length, never the key itself, and a null key logs 0.
                AppLogger.DebugLabeled("ND.END.1.2: ", $"(key length {licenseKey?.Length ?? 0})", true);

                licenseMethods = new LicenseManager(ActivationMode.Default, null, null);
                licenseMethods.SetLicenseCode(licenseKey);

                var status = licenseMethods.GetStatus();
                AppLogger.DebugLabeled("ND.END.1.3: ", status.ToString(), false);

                // A Deactivated status is retried once after deleting the deactivation record, so
                // a key that was deactivated earlier can be applied again.
                if (status == LicenseStatus.Deactivated)
                {
                    licenseMethods.DeleteDeactivationRecord();
                    status = licenseMethods.GetStatus();
                }

                if (status == LicenseStatus.Valid)
                {
                    // The folder must exist before SaveLicense writes the file.
                    if (!Directory.Exists(basedir)) Directory.CreateDirectory(basedir);

                    // Storage switches to file mode with the target path only after validation has
                    // passed.
                    licenseMethods.SetStorageMode(ActivationMode.File);
                    licenseMethods.SetFileStoragePath(licenseKeyFileToUnlock);
                    licenseMethods.SaveLicense();

                    // Setting DialogResult closes this modal window and makes ShowDialog return
                    // true.
                    DialogResult = true;
                    return;
                }
                else
                {
                    // Reached for any status other than Valid, including a Deactivated key that is
                    // still not valid after the retry, and the window stays open.
                    AppLogger.ErrorMasked(licenseMethods.GetStatusSummary(), false);
                    MessageBox.Show(this, @"The punctuation is mandatory (dots and dashes):
License key is *invalid*
Please contact customer support for registration details
", "Invalid license key", MessageBoxButton.OK, MessageBoxImage.Hand);

                    // Focusing and selecting lets the user paste a corrected key over the rejected
                    // one.
                    LicenseKeyBox.Focus();
                    LicenseKeyBox.SelectAll();
                }

                e.Handled = true;
            } finally
            {
                licenseMethods?.Dispose();
                this.Cursor = oldCursor;
            }
        }

        MessageBoxResult ShowGenericError()
        {
            return MessageBox.Show(this, "Could not reach the license server. Please try again later.");
        }

        MessageBoxResult ShowRequestSent()
        {
            return MessageBox.Show(this, "Your request has been sent. You will receive the registration details by email.");
        }

        MessageBoxResult ShowRequestFailed()
        {
            return MessageBox.Show(this, "Your request could not be processed. Please contact customer support.");
        }

        /// <summary>
        /// Holds fixed per-edition data. Its setters are private and called only from the
        /// constructor.
        /// </summary>
        sealed class EditionInfo
        {
            string resourcePath;
            string productCode;
            string displayName;
            string salt;

            public EditionInfo(string resourcePath, string productCode, string displayName, string salt)
            {
                SetResourcePath(resourcePath);
                SetProductCode(productCode);
                SetDisplayName(displayName);
                SetSalt(salt);
            }

            public string GetResourcePath() { return resourcePath; }
            void SetResourcePath(string value) { resourcePath = value; }

            public string GetProductCode() { return productCode; }
            void SetProductCode(string value) { productCode = value; }

            public string GetDisplayName() { return displayName; }
            void SetDisplayName(string value) { displayName = value; }

            public string GetSalt() { return salt; }
            void SetSalt(string value) { salt = value; }
        }
    }
}
