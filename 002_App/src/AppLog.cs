/*
 * Wraps one log4net logger behind static methods that write messages at three levels, record
 * exceptions with their attached key-value data, show error dialogs, zip the log folder and mail
 * an error report. Initialize must run first. It sets the shared logger and the flag that the
 * write and report methods check, so before it those calls return without doing anything.
 * Exceptions passed to ShowError or ShowErrorAt reach HandleException, which logs them through
 * ReportException, then shows the dialog and can shut the application down. SendErrorReport
 * gathers process, machine and license or user details into a plain-text mail with a log file
 * attached.
 */
using App.Player;
using log4net;
using log4net.Appender;
using log4net.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Windows;

public static class AppLog
{
    /// <summary>
    /// Stays null until Initialize runs. ZipLogFolder reads it without checking the flag, so it
    /// needs Initialize to have run first.
    /// </summary>
    private static ILog log;
    private static bool initialized = false;
    public static bool IsEnabled()
    {
        return initialized;
    }
    private static void setInitialized(bool value)
    {
        AppLog.initialized = value;
    }
    public static ILog Logger()
    {
        return log;
    }
    public static void Initialize(String name)
    {
        // Only the first call takes effect; a later call with another name keeps the first logger.
        if (IsEnabled()) { return; }
        setInitialized(true);
        log = LogManager.GetLogger(name);
    }

    public enum LogLevel { Error, Warning, Debug }

    public static void Write(LogLevel level, string message)
    {
        if (!IsEnabled()) { return; }

        // A value outside the three members matches no case and writes nothing.
        switch (level)
        {
            case LogLevel.Error:
                log.Error(message);
                break;
            case LogLevel.Warning:
                log.Warn(message);
                break;
            case LogLevel.Debug:
                log.Debug(message);
                break;
        }
    }

    /// <summary>
    /// The message is a composite format string, so a {0} in it is filled from arguments[0] by
    /// log4net's format methods.
    /// </summary>
    public static void WriteFormat(LogLevel level, string message, object[] arguments)
    {
        if (!IsEnabled()) { return; }

        switch (level)
        {
            case LogLevel.Error:
                log.ErrorFormat(message, arguments);
                break;
            case LogLevel.Warning:
                log.WarnFormat(message, arguments);
                break;
            case LogLevel.Debug:
                log.DebugFormat(message, arguments);
                break;
        }
    }

	/// <summary>
	/// Shows the exception and its inner exceptions in a message box.
	/// </summary> 
	public static void ShowErrorDialog(Exception ex, Window window){

        // Each exception in the chain adds its full type name and message. For example, an
        // exception wrapping one inner exception gives three lines: the outer one, the header and
        // the inner one.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(ex.GetType().ToString() + ": " + ex.Message);
        for (var i = ex.InnerException; i != null; i = i.InnerException)
        {
            sb.AppendLine("Inner exception:");
            sb.AppendLine(i.GetType().ToString() + ": " + i.Message);
        }

		// This method does not check IsEnabled, so the box appears even before Initialize. With a
		// window the box is shown in front of that owner; without one it has no owner.
		if (window == null) {
			MessageBox.Show(sb.ToString(), "An internal error occurred.", MessageBoxButton.OK, MessageBoxImage.Error);
		} else {
			MessageBox.Show(window, sb.ToString(), "An internal error occurred.", MessageBoxButton.OK, MessageBoxImage.Error);
		}
    }

    public static void DebugMessage(string message, bool formatForLog)
    {
        if (!IsEnabled()) { return; }

        // When formatForLog is true the text goes through ArgumentGuard.EscapeControlCharacters before it
        // is written.
        Write(LogLevel.Debug, (formatForLog ? ArgumentGuard.EscapeControlCharacters(message) : message));
    }

    public static void DebugConcatenated(string message, string data, bool formatForLog)
    {
        if (!IsEnabled()) { return; }

        // Writes "message: data" at debug level. Only data is escaped; message is written as
        // given.
        Write(LogLevel.Debug, message + ": " + (formatForLog ? ArgumentGuard.EscapeControlCharacters(data) : data));
    }

    public static void DebugException(string message, Exception x)
    {
        if (!IsEnabled()) { return; }

        // Uses log4net's overload that takes the exception, so the exception object reaches the
        // appenders together with the message.
        log.Debug(message, x);
    }

    public static void LogException(string message, Exception x)
    {
        // Wrapping sends the exception down the IdentifiedException path in ReportException, so
        // its extra data is logged. The enabled check happens there.
        ReportException(new IdentifiedException(message, x));
    }

    private static void LogDetails(IdentifiedException x)
    {
        // Starts from the message, appends one line per extra-data pair, then logs at error level
        // with the exception attached.
        StringBuilder sb = new StringBuilder(x.Message);
        if (x.GetExtraData().Count > 0)
        {
            foreach (KeyValuePair<string, string> pair in x.GetExtraData())
            {
                sb.AppendLine(pair.Key + ": " + pair.Value);
            }
        }
       
        log.Error(sb.ToString(), x);
    }

    private static void LogDetails(Exception x)
    {
        // Works like the IdentifiedException overload but reads the standard Exception.Data
        // dictionary, turning keys and values into text with String.Format.
        StringBuilder sb = new StringBuilder(x.Message);
        if (x.Data.Count > 0)
        {
            foreach (System.Collections.DictionaryEntry pair in x.Data)
            {
                sb.AppendLine(String.Format("{0}: {1}", pair.Key, pair.Value));
            }
        }

        log.Error(sb.ToString(), x);
    }

    public static void ReportException(Exception ex){

        if (!IsEnabled()) { return; }

        // The cast chooses the overload. With the static type Exception, overload resolution would
        // always pick LogDetails(Exception), so the IdentifiedException overload is reached only
        // through this check.
        IdentifiedException identified = ex as IdentifiedException;
        if (identified != null)
        {
            LogDetails(identified);
            return;
        }
        
        LogDetails(ex);
    }

    public static void ErrorMessage(string message, bool formatForLog)
    {
        if (!IsEnabled()) { return; }

        Write(LogLevel.Error, (formatForLog ? ArgumentGuard.EscapeControlCharacters(message) : message));
    }

    public static void HandleException(Exception ex, bool exit)
    {
        // Because the flag is checked here, before Initialize no dialog appears and exit does not
        // shut the application down.
        if (!IsEnabled()) { return; } //-- logging of every type is disabled

        HandleException(ex, exit, null);
    }

    private static void HandleException(Exception ex, bool exit, Window window)
    {
        if (!IsEnabled()) { return; } //-- logging of every type is disabled

        // Logging comes first because the dialog blocks until it is dismissed, and the shutdown
        // follows it.
        ReportException(ex);
        ShowErrorDialog(ex, window);

        if (exit)
        {
            // Passes exit code 1 to the process. By this point the dialog has already been
            // dismissed.
            Application.Current.Shutdown(1);
        }
    }

    public static void ShowError(string message, Exception x, FrameworkElement frameworkElement)
    {
        if (!IsEnabled()) { return; }

        // Wraps the message and its cause, never exits, and lets ShowErrorAt find the owning
        // window.
        ShowErrorAt(new IdentifiedException(message, x), false, frameworkElement);
    }

    /// <summary>
    /// Reports the exception and shows it with the window that holds the given element as owner, if any.
    /// </summary>
    public static void ShowErrorAt(IdentifiedException ex, bool exit, FrameworkElement frameworkElement)
    {
        if (!IsEnabled()) { return; }

        // Climbs logical parents to the first Window. A null element, or one outside any window
        // tree, ends with an ownerless dialog; exit still shuts the application down.
        for (FrameworkElement element = frameworkElement; element != null; element = element.Parent as FrameworkElement)
        {
            Window window = element as Window;
            if (window != null)
            {
                HandleException(ex, exit, window);
                return;
            }
        }

        HandleException(ex, exit, null);
    }

    public static void ShowSendLogsWindow(Window owner, LicenseManager licenseManager)
    {
        // GetCallingAssembly names the assembly of the method that called ShowSendLogsWindow, so the
        // version shown is the caller's. The version stays null when unavailable.
        Assembly assembly = Assembly.GetCallingAssembly();
        Version version = (assembly != null) ? assembly.GetName()?.Version : null;
        // ShowDialog blocks until the window closes.
        new SendLogsWindow(owner, licenseManager, version).ShowDialog();
    }

    public static void ZipLogFolder(string targetPath)
    {
        // Takes the first RollingFileAppender configured for the logger's repository. If there is
        // none, nothing is zipped and no error is raised.
        RollingFileAppender appender = log.Logger.Repository.GetAppenders().FirstOrDefault(x => x is RollingFileAppender) as RollingFileAppender;
        if (appender != null)
        {
            // The whole folder holding the current log file is compressed, so other files in that
            // folder are included too.
            CompressLogFolder(Path.GetDirectoryName(appender.File), targetPath);
        }
    }

    private static void CompressLogFolder(string folderPath, string targetPath)
    {
        ZipUtility.CompressDirectory(folderPath, targetPath, StringResolver.GetString(1913274030), false, StringResolver.GetString(1913274042));
    }

    internal static void SendErrorReport(string logToSend, LicenseManager license, System.Version currentVersion, string descriptionOfError, Window win)
    {
        // Declared outside try so the finally block can dispose whichever of them were created
        // before a failure.
        MailMessage mail = null;
        SmtpClient client = null;
        Process currentProcess = null;
        try
        {
            currentProcess = Process.GetCurrentProcess();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SERIOUS: " + descriptionOfError);
            sb.AppendLine();
            sb.AppendLine(currentProcess.ProcessName + " client version ");
            sb.AppendLine("Client version: " + ((currentVersion != null) ? currentVersion.ToString() : "No client version was available"));

            sb.AppendLine("OS version: " + Environment.OSVersion.ToString() + " Is64bit=" + Environment.Is64BitOperatingSystem.ToString());
            sb.AppendLine("Num processors: " + Environment.ProcessorCount + "; CLR version: " + Environment.Version);
            sb.AppendLine("Memory used by browser: " + MemoryInfo.GetUsedMemory().ToString());

            sb.AppendLine("GpuProperties Face " + LicenseManager.GetMachineCodeBase64());

            // A license that loads supplies the user details. Otherwise a modal DetailsWindow
            // owned by win asks for name, company and email before the mail is built.
            if (license != null && license.LoadLicense())
            {
                sb.AppendLine("User " + license.GetLicenseFieldOne() + " from license " + license.GetLicenseFieldTwo());
                sb.AppendLine("Opened logfile " + license.GetLicenseFieldThree());
                sb.AppendLine(StringResolver.GetString(1913274295) + license.GetExpiryDate().ToLongDateString());
            }
            else
            {
                DetailsWindow detailsWindow = new DetailsWindow(win, "Description of issue", false);
                detailsWindow.ShowDialog();

                sb.AppendLine("User " + detailsWindow.GetFullName() + StringResolver.GetString(1913273399) + detailsWindow.GetCompany() + " from license " + detailsWindow.GetEmail());
                sb.AppendLine(StringResolver.GetString(1913273407));
                sb.AppendLine(StringResolver.GetString(1913273557));
            }

            mail = new MailMessage();
            mail.From = new MailAddress("errorreports@mail.example");
            mail.To.Add(new MailAddress("support@mail.example"));
            mail.To.Add(new MailAddress("developer@mail.example"));

            mail.Subject = "Morfologger error";

            // logToSend is a file path, and the attachment opens that file, so it must exist at
            // this point.
            mail.Attachments.Add(new Attachment(logToSend));
            mail.Body = sb.ToString();
            mail.IsBodyHtml = false;

            // With port 587 and EnableSsl set, the client upgrades the connection with STARTTLS
            // before sending.
            client = new SmtpClient("smtp.gmail.com", 587);
            client.EnableSsl = true;
            client.UseDefaultCredentials = false;
            // The user name and password come from the ErrorLogUserName and ErrorLogPassword
            // application settings; a missing key gives null.
            client.Credentials = new System.Net.NetworkCredential(System.Configuration.ConfigurationManager.AppSettings["ErrorLogUserName"], System.Configuration.ConfigurationManager.AppSettings["ErrorLogPassword"]);

            // There is no catch, so a send failure propagates to the caller after the finally
            // block has disposed the objects.
            client.Send(mail);
        }
        finally
        {
            client?.Dispose();
            mail?.Dispose();
            currentProcess?.Dispose();
        }

    }
}
