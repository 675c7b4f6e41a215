/*
 * A WPF application that checks the license at startup, records the results in Properties and then
 * opens the main window. When no other process shares this process's name, a splash host is shown
 * and given a three-second span and a wait on licenseChecked. CheckLicense sets licenseChecked in
 * its finally block, so that wait is released on every outcome. Exceptions from the AppDomain,
 * from unobserved tasks and from the dispatcher all go to one handler that reports and handles
 * them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using App.Player;
using CmdLine;
using EnumsNET;
using Cymevik.Core.Wpf;
using RenneTo.MusicEditor.Core;
using log4net.Config;
using LogicNP.CryptoLicensing;

namespace Activation.Dialogs
{
    internal sealed partial class MusicEditorApp : Application
    {
        /// <summary>
        /// NotCheckedStatus is the value status holds until a loaded license reports one. The other
        /// statuses are tested as whole flag sets or as exact matches in CheckLicense.
        /// </summary>
        private const LicenseStatus NotCheckedStatus = (LicenseStatus)134217725;
        private const LicenseStatus ActivationRequiredStatus = (LicenseStatus)16;
        private const LicenseStatus RejectedStatus = (LicenseStatus)26500;
        private const LicenseStatus ValidStatus = (LicenseStatus)0;

        public MusicEditorApp()
        {
            // Logging is configured before any other initialization, so later messages and
            // failures can be logged.
            XmlConfigurator.Configure();
            AppLogger.Initialize(StringTable.Get(-2074877465));
            LicenseManager.Initialize(StringTable.Get(-2074872328), SectionGridBuilder.PublicKeyBlob, AppData.Editions);
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => HandleUnhandledException((Exception)e.ExceptionObject);
            TaskScheduler.UnobservedTaskException += (sender, e) => HandleUnhandledException(e.Exception);
            DispatcherUnhandledException += (sender, e) =>
            {
                // Marking the exception handled keeps WPF from ending the application after a
                // UI-thread exception.
                e.Handled = true;
                HandleUnhandledException(e.Exception);
            };
        }

        private static void HandleUnhandledException(Exception exception)
        {
            // A null exception is ignored, with nothing reported.
            if (exception == null)
            {
                return;
            }
            AppLogger.ReportException(exception);
            AppLogger.HandleException(exception, true);
        }

        /// <summary>
        /// Returns the edition named by the active feature when the status is exactly ValidStatus,
        /// and Unlicensed on every other completed path. Exceptions propagate to OnStartup, but
        /// licenseChecked is still set first.
        /// </summary>
        private MusicEditorEditions CheckLicense(ManualResetEvent licenseChecked)
        {
            AppLogger.DebugMasked(StringTable.Get(-2074872349), false);
            LicenseManager license = null;
            try
            {
                license = new LicenseManager(ActivationMode.File, AppData.DataFilePath, null);
                bool loaded = license.LoadLicense();
                AppLogger.DebugMasked(string.Format(StringTable.Get(-2074872448), AppData.DataFilePath, loaded), true);
                LicenseStatus status = NotCheckedStatus;
                // When LoadLicense returns false, the activation dialog runs instead of the update
                // path.
                if (loaded)
                {
                    status = license.GetStatus();
                    AppLogger.DebugMasked(string.Format(StringTable.Get(-2074872404), status), true);
                    // The update runs only when every bit of ActivationRequiredStatus is present.
                    // The lambda reassigns status, so the checks below see the post-update status.
                    // Messages go through Dispatcher.Invoke, so they are shown on the UI thread
                    // whichever thread raises them.
                    if (FlagEnums.HasAllFlags(status, ActivationRequiredStatus))
                    {
                        AppLogger.DebugMasked(StringTable.Get(-2074872490), true);
                        using (TransparentOverlay progress = new TransparentOverlay())
                        {
                            DialogOptions options = new DialogOptions(false, false, true, StringTable.Get(-2074872470));
                            ProgressDialog.Show(progress.OverlayWindow(), StringTable.Get(-2074872560),
                                () => status = license.ApplyLicenseUpdate(status, AppData.DataFilePath,
                                    message => Dispatcher.Invoke(() => MessageBox.Show(message)),
                                    AppLogger.GetLogger(), null),
                                options);
                        }
                        AppLogger.DebugMasked(string.Format(StringTable.Get(-2074872404), status), true);
                    }
                }
                else
                {
                    // The dialog is told whether the status equals ActivationRequiredStatus
                    // exactly, which is stricter than the flag test used in the update branch.
                    ActivationDialog dialog = new ActivationDialog(AppData.DataFilePath, license.GetStatus() == ActivationRequiredStatus, CymevikFreeEditions.CarnaticReader);
                    bool? result = dialog.ShowDialog();
                    // A null dialog result counts as not activated.
                    bool activated = result == true;
                    AppLogger.DebugMasked(string.Format(StringTable.Get(-2074872541), activated), false);
                    if (!activated)
                    {
                        return MusicEditorEditions.Unlicensed;
                    }
                    // The license is reloaded so that status reflects what the activation wrote to
                    // the data file.
                    license.LoadLicense();
                    status = license.GetStatus();
                }

                // This check applies to both branches and needs every bit of RejectedStatus to be
                // present.
                if (FlagEnums.HasAllFlags(status, RejectedStatus))
                {
                    AppLogger.DebugMasked(string.Format(StringTable.Get(-2074872404), status), true);
                    MessageBox.Show(StringTable.Get(-2074872628));
                    return MusicEditorEditions.Unlicensed;
                }

                if (status == ValidStatus)
                {
                    AppLogger.DebugMasked(string.Format(StringTable.Get(-2074871927), license.GetCryptoLicense().Features), true);
                    return Enums.ToObject<MusicEditorEditions>(license.GetActiveFeature().GetId());
                }

                // Any status that is neither rejected nor valid is logged with the status as data,
                // along with the license's status exceptions.
                TrackedException error = new TrackedException(StringTable.Get(-2074872726), StringTable.Get(-2074872827));
                error.AddData(StringTable.Get(-2074871835), status.ToString(), true);
                AppLogger.HandleException(error, false);
                AppLogger.DebugMasked(license.GetStatusExceptions(), true);
                return MusicEditorEditions.Unlicensed;
            }
            finally
            {
                // Setting the event in finally releases the splash wait even when an exception
                // leaves CheckLicense.
                licenseChecked.Set();
                AppLogger.DebugMasked(StringTable.Get(-2074871875), false);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            AutoResetEvent instanceSignal = null;
            ManualResetEvent licenseChecked = new ManualResetEvent(false);
            try
            {
                // In a second instance, instanceSignal stays null, so no splash is shown and the
                // wait before the main window is skipped.
                if (!IsAlreadyRunning())
                {
                    instanceSignal = new AutoResetEvent(false);
                    SplashScreenHost watcher = new SplashScreenHost(StringTable.Get(-2074871973), instanceSignal);
                    watcher.ShowWhile(TimeSpan.FromSeconds(3d), () => licenseChecked.WaitOne());
                }

                // Each step is null-conditional, so a missing assembly, name or version falls back
                // to a fixed string.
                string version = Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString();
                if (version == null)
                {
                    version = StringTable.Get(-2074871938);
                }
                AppLogger.DebugMasked(string.Format(StringTable.Get(-2074871954), version, EpochClock.Epoch), false);

                base.OnStartup(e);

                string argument = string.Empty;
                // Only the first token is examined. An unrecognised command throws, and the catch
                // below shuts down with code 1. The recognised command opens the send-logs window
                // and exits without a license check. A parameter's value is kept only if it is not
                // blank.
                List<CommandArgument> arguments = CommandLine.Tokenize();
                if (arguments.Count > 0)
                {
                    CommandArgument first = arguments[0];
                    if (first.IsCommand())
                    {
                        if (!first.Command.Equals(StringTable.Get(-2074872006), StringComparison.OrdinalIgnoreCase))
                        {
                            throw new TrackedException(StringTable.Get(-2074872023), StringTable.Get(-2074872124) + first.Token + StringTable.Get(-2074892989));
                        }
                        AppLogger.ShowSendLogsWindow(null, null);
                        Shutdown(1);
                        return;
                    }
                    if (first.IsParameter())
                    {
                        argument = first.Value;
                    }
                }

                if (!string.IsNullOrWhiteSpace(argument))
                {
                    Properties[StringTable.Get(-2074872176)] = argument;
                }

                MusicEditorEditions edition = CheckLicense(licenseChecked);
                // A zero edition value ends startup with exit code 1 before any window opens.
                if ((int)edition == 0)
                {
                    AppLogger.Write(AppLogger.LogLevel.Error, StringTable.Get(-2074872186));
                    Shutdown(1);
                    return;
                }

                bool valid;
                // A second manager reloads the file independently. Because && short-circuits,
                // clock skew is checked only when the load succeeds.
                using (LicenseManager model = new LicenseManager(ActivationMode.File, AppData.DataFilePath, null))
                {
                    valid = model.LoadLicense() && model.CheckClockSkew(AppLogger.GetLogger());
                }

                Properties[StringTable.Get(-2074872248)] = valid;
                Properties[StringTable.Get(-2074872200)] = edition == MusicEditorEditions.Base;
                if (instanceSignal != null)
                {
                    // Blocks until the splash host signals, so the main window does not open
                    // before the splash finishes.
                    instanceSignal.WaitOne();
                }
                // The main window opens only on the success path, so every earlier return or
                // exception opens no window.
                MainWindow = new CyteTro.MainWindow();
                MainWindow.Show();
            }
            catch (Exception ex)
            {
                // Any failure during startup is wrapped, handled and ends the application with
                // exit code 1.
                AppLogger.HandleException(new TrackedException(StringTable.Get(-2074872312), ex), false);
                Shutdown(1);
            }
            finally
            {
                // Both events are disposed on every path, after CheckLicense has already set
                // licenseChecked.
                instanceSignal?.Dispose();
                licenseChecked?.Dispose();
            }
        }

        private bool IsAlreadyRunning()
        {
            using (Process current = Process.GetCurrentProcess())
            using (Lifetime.Lease<Process[]> processes = new Lifetime.Lease<Process[]>(Process.GetProcessesByName(current.ProcessName)))
            {
                // The returned array includes the current process, so more than one match means
                // another instance with the same name is running.
                return processes.GetValue().Length > 1;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            AppLogger.Write(AppLogger.LogLevel.Debug, StringTable.Get(-2074872285));
            base.OnExit(e);
        }
    }
}
