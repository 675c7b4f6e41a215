/*
 * Wraps one named log4net logger behind static calls and builds error handling on top of it.
 * Initialize stores the logger once. The level methods map LogLevel to log4net's Error, Warn and
 * Debug, and the report methods build a message from an exception plus its data entries before
 * logging it at Error. HandleException logs the exception, shows a message box and can then shut
 * the application down; ReportWithElement first climbs the element tree to find that box's owner
 * window. ZipLogFolder and SendErrorReport package the rolling log folder and mail a report with
 * machine and licence details.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Windows;
using App.Player;
using log4net;
using log4net.Appender;

/// <summary>
/// Static wrapper over a single log4net logger. Logging calls do nothing until Initialize has run,
/// but ZipLogFolder needs it to have run.
/// </summary>
public static class AppLogger {
	/// <summary>
	/// Set only by Initialize, and never replaced after the first successful call.
	/// </summary>
	private static ILog logger;

	/// <summary>
	/// Guards the logging calls; once true it never returns to false, because SetInitialized is
	/// only ever called with true.
	/// </summary>
	private static bool initialized;

	public static bool IsInitialized() {
		return initialized;
	}

	private static void SetInitialized(bool value) {
		AppLogger.initialized = value;
	}

	public static ILog GetLogger() {
		return AppLogger.logger;
	}

	/// <summary>
	/// A second call is ignored even with a different name, so the first name passed decides the
	/// logger for the rest of the run.
	/// </summary>
	public static void Initialize(string name) {
		if (!AppLogger.IsInitialized()) {
			AppLogger.SetInitialized(true);
			AppLogger.logger = LogManager.GetLogger(name);
		}
	}

	public static void Write(LogLevel level, string message) {
		if (AppLogger.IsInitialized()) {
			// A LogLevel value outside the three cases, such as one cast from an int, matches no
			// branch and nothing is logged.
			switch (level) {
			case LogLevel.Error:
				AppLogger.logger.Error(message);
				break;
			case LogLevel.Warning:
				AppLogger.logger.Warn(message);
				break;
			case LogLevel.Debug:
				AppLogger.logger.Debug(message);
				break;
			}
		}
	}

	/// <summary>
	/// log4net applies string.Format-style placeholders, e.g. format "{0} of {1}" with args {3, 10}
	/// logs "3 of 10".
	/// </summary>
	public static void WriteFormat(AppLogger.LogLevel level, string format, Object[] args) {
		if (AppLogger.IsInitialized()) {
			switch (level) {
			case AppLogger.LogLevel.Error:
				AppLogger.logger.ErrorFormat(format, args);
				break;
			case AppLogger.LogLevel.Warning:
				AppLogger.logger.WarnFormat(format, args);
				break;
			case AppLogger.LogLevel.Debug:
				AppLogger.logger.DebugFormat(format, args);
				break;
			}
		}
	}

	/// <summary>
	/// The text holds the outer type and message, then an "Inner exception:" header with type and
	/// message for each level of the InnerException chain, outermost first. Unlike the logging
	/// calls, this runs without checking initialization.
	/// </summary>
	public static void ShowErrorDialog(Exception exception, System.Windows.Window owner) {
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(exception.GetType().ToString() + " : " + exception.Message);
		for (Exception e = exception.InnerException; e != null; e = e.InnerException)
		{
			stringBuilder.AppendLine("Inner exception:");
			stringBuilder.AppendLine(e.GetType().ToString() + " : " + e.Message);
		}
		if (owner == null)  {
			MessageBox.Show(stringBuilder.ToString(), "Exception in Halaguru-OE", MessageBoxButton.OK, MessageBoxImage.Hand);
		} else {
			MessageBox.Show(owner, stringBuilder.ToString(), "Exception in Halaguru-OE", MessageBoxButton.OK, MessageBoxImage.Hand);
		}
	}

	public static void DebugMasked(string message, bool escape) {
		if (AppLogger.IsInitialized()) {
			// When escape is true the text is passed through ArgumentGuard.EscapeControlCharacters before it is logged.
			AppLogger.logger.Debug(escape?
				ArgumentGuard.EscapeControlCharacters(message): message);
		}
	}

	/// <summary>
	/// Label and text are joined by CRLF so the text starts on its own line; only the text is ever
	/// escaped, never the label.
	/// </summary>
	public static void DebugLabeled(string label, string text, bool escape) {
		if (AppLogger.IsInitialized()) {
			AppLogger.logger.Debug(label + "\r\n" + (escape?
				ArgumentGuard.EscapeControlCharacters(text): text));
		}
	}

	public static void DebugException(string message, Exception exception) {
		if (AppLogger.IsInitialized()) {
			AppLogger.logger.Debug(message, exception);
		}
	}

	public static void ReportError(string message, Exception exception) {
		// Wrapping in TrackedException makes ReportException always take its TrackedException
		// branch.
		AppLogger.ReportException(new TrackedException(message, exception));
	}

	/// <summary>
	/// Uses the key/value pairs from GetDataEntries rather than Exception.Data, each written as
	/// "key : value". Passing the exception to log4net makes its details and stack trace part of
	/// the log entry.
	/// </summary>
	private static void LogTrackedException(TrackedException exception) {
		StringBuilder stringBuilder = new StringBuilder(exception.Message);
		if (exception.GetDataEntries().Count > 0) {
			foreach (KeyValuePair<string, string> kv in exception.GetDataEntries()) {
				stringBuilder.AppendLine(kv.Key + " : " + kv.Value);
			}
		}
		AppLogger.logger.Error(stringBuilder.ToString(), exception);
	}

	/// <summary>
	/// Each Exception.Data entry becomes a multi-line block, with key and value on separate
	/// indented lines.
	/// </summary>
	private static void LogException(Exception exception) {
		StringBuilder stringBuilder = new StringBuilder(exception.Message);
		if (exception.Data.Count > 0) {
			foreach (System.Collections.DictionaryEntry dictionaryEntry in exception.Data) {
				stringBuilder.AppendLine(string.Format(" Data param:\r\n Key = {0}\r\n Value = {1}", dictionaryEntry.Key, dictionaryEntry.Value));
			}
		}
		AppLogger.logger.Error(stringBuilder.ToString(), exception);
	}

	public static void ReportException(Exception exception) {
		if (AppLogger.IsInitialized()) {
			// The "as" test also matches subclasses of TrackedException; any other exception type
			// goes through Exception.Data.
			TrackedException trackedException = exception as TrackedException;
			if (trackedException != null) {
				AppLogger.LogTrackedException(trackedException);
			} else {
				AppLogger.LogException(exception);
			}
		}
	}

	public static void ErrorMasked(string message, bool escape) {
		if (AppLogger.IsInitialized()) {
			AppLogger.logger.Error(escape?
				ArgumentGuard.EscapeControlCharacters(message): message);
		}
	}

	public static void HandleException(Exception exception, bool exit) {
		if (AppLogger.IsInitialized()) {
			// Passes no owner, so the box is unowned. When logging is uninitialized, neither the
			// box nor the shutdown happens.
			AppLogger.HandleException(exception, exit, null);
		}
	}

	private static void HandleException(Exception exception, bool exit, System.Windows.Window owner) {
		if (!AppLogger.IsInitialized()) {
			return;
		}

		// The exception is logged before the modal box blocks, so the log holds it even while the
		// user leaves the box open. Shutdown with exit code 1 only follows once the box is
		// dismissed.
		AppLogger.ReportException(exception);
		AppLogger.ShowErrorDialog(exception, owner);
		if (exit) {
			System.Windows.Application.Current.Shutdown(1);
			return;
		}
	}

	public static void ReportElementError(string message, Exception exception, FrameworkElement element) {
		if (AppLogger.IsInitialized()) {
			// Passes exit as false, so this path never ends the application.
			AppLogger.ReportWithElement(new TrackedException(message, exception), false, element);
		}
	}

	public static void ReportWithElement(TrackedException exception, bool exit, System.Windows.FrameworkElement element) {
		if (AppLogger.IsInitialized()) {
			FrameworkElement frameworkElement;
			// Checks the element itself first, then its logical parents. The climb stops at the
			// first parent that is not a FrameworkElement, and then falls through to the unowned
			// case.
			for (frameworkElement = element; frameworkElement != null;
			     frameworkElement = (frameworkElement.Parent as FrameworkElement))
			{
				Window window = frameworkElement as System.Windows.Window;
				if (window != null) {
					AppLogger.HandleException(exception, exit, window);
					return;
				}
			}
			// Without a window the dialog has no owner; exit still shuts the application down.
			AppLogger.HandleException(exception, exit, null);
		}
	}

	public static void ShowSendLogsWindow(System.Windows.Window owner, LicenseManager license) {
		// The version is that of the assembly calling this method, not of this class's assembly.
		// ShowDialog blocks until the window closes.
		new SendLogsWindow(owner, license, Assembly.GetCallingAssembly()?.GetName()?.Version).ShowDialog();
	}

	public static void ZipLogFolder(string zipPath) {
		// Takes the first RollingFileAppender in the logger's repository and zips the directory
		// that holds its current file. With no such appender nothing is written to zipPath.
		IAppender[] appenders = AppLogger.logger.Logger.Repository.GetAppenders();
		RollingFileAppender rollingFileAppender = appenders.FirstOrDefault(appender => appender is RollingFileAppender) as RollingFileAppender;
		if (rollingFileAppender != null) {
			AppLogger.ZipFolder(Path.GetDirectoryName(((FileAppender)rollingFileAppender).File), zipPath);
		}
	}

	private static void ZipFolder(string folder, string zipPath) {
		ZipUtility.CompressDirectory(folder, zipPath, "CyteTro", false, "Password");
	}

	/// <summary>
	/// attachmentPath is the path of the file attached. Send is synchronous. The finally block disposes
	/// everything even when Send throws, and the exception still reaches the caller.
	/// </summary>
	internal static void SendErrorReport(string attachmentPath, LicenseManager license, Version version, string issue, System.Windows.Window owner) {
		// Declared outside the try so the finally block can dispose whichever objects were created
		// before a failure.
		StringBuilder stringBuilder = null;
		MailMessage mailMessage = null;
		SmtpClient smtpClient = null;
		Process process = null;
		try {
			// The process is used only for its name in the report body.
			process = Process.GetCurrentProcess();
			stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("Issue: '" + issue);
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(process.ProcessName + " running on:");
			stringBuilder.AppendLine("Output App version: " + ((version == null)?
				"N/A": version.ToString()));
			stringBuilder.AppendLine("OS: " + Environment.OSVersion.ToString() + ", 64-bit: " + Environment.Is64BitOperatingSystem.ToString());
			stringBuilder.AppendLine(string.Concat(new object[] {
				"CPU: ", Environment.ProcessorCount, " cores, .NET ", Environment.Version
			}));
			stringBuilder.AppendLine("Memory: " + MemoryInfo.GetUsedMemory().ToString());
			// The time is formatted with the current culture's default DateTime format.
			stringBuilder.AppendLine("Current UTC: " + DateTime.UtcNow.ToString());
			// Without a licence that loads, the user is asked for details instead.
			if (license != null && license.LoadLicense()) {
				stringBuilder.AppendLine("User: '" + license.GetLicenseFieldOne() + "' from customer: '" + license.GetLicenseFieldTwo());
				stringBuilder.AppendLine("Eligible versions: " + license.GetLicenseFieldThree());
				stringBuilder.AppendLine("Expires: " + license.GetExpiryDate().ToLongDateString());
			} else {
				DetailsWindow inputDialog = null;
				// The dialog is modal and shown on the UI thread, since the report is built on a worker
				// thread. Its fields are read afterwards whatever way it was closed.
				System.Windows.Application.Current.Dispatcher.Invoke(() => {
					inputDialog = new DetailsWindow(owner, "Please provide your first and last name for our records.", false);
					inputDialog.ShowDialog();
				});
				stringBuilder.AppendLine("User: '" + inputDialog.GetFullName() + " " + inputDialog.GetCompany() + "' from customer: '" + inputDialog.GetEmail());
				stringBuilder.AppendLine("User holds no error reporting valid license for this output, we ask that you attach a valid license or demo request key to this report, an request a fix or accomodation. Thank you!");
				stringBuilder.AppendLine("We monitor this email address closely. Thank you for the confidence in our tools.");
			}
			// The body is plain text. Disposing the message in the finally block also disposes its
			// attachment, which releases the attached file.
			mailMessage = new MailMessage {
				From = new MailAddress("error.reports@mailer.example"), To = {
					new MailAddress("support.lead@helpdesk.example"), new MailAddress("support.team@helpdesk.example")
				}, Subject = "Error Report from CyteTro", Attachments = {
					new Attachment(attachmentPath)
				}, Body = stringBuilder.ToString(), IsBodyHtml = false
			};
			// Port 587 with EnableSsl uses STARTTLS. The credentials come from the
			// ErrorReportUserName and ErrorReportPassword app settings, and a missing key gives a
			// null value.
			smtpClient = new SmtpClient("smtp.gmail.com", 587) {
				EnableSsl = true, UseDefaultCredentials = false, Credentials = new NetworkCredential(ConfigurationManager.AppSettings["ErrorReportUserName"], ConfigurationManager.AppSettings["ErrorReportPassword"])
			};
			smtpClient.Send(mailMessage);
		} finally {
			smtpClient?.Dispose();
			mailMessage?.Dispose();
			process?.Dispose();
		}
	}

	public enum LogLevel {
		Error,
		Warning,
		Debug
	}
}
