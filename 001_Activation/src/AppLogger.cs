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
/// but OpenLogFolder needs it to have run.
/// </summary>
public static class AppLogger {
	private static ILog logger;

	private static bool initialized;

	public static bool IsInitialized() {
		return initialized;
	}

	private static void SetInitialized(bool a) {
		AppLogger.initialized = a;
	}

	public static ILog GetLogger() {
		return AppLogger.logger;
	}

	/// <summary>
	/// Only the first call takes effect. Later calls with another name keep the first logger.
	/// </summary>
	public static void Initialize(string a) {
		if (!AppLogger.IsInitialized()) {
			AppLogger.SetInitialized(true);
			AppLogger.logger = LogManager.GetLogger(a);
		}
	}

	public static void Write(LogLevel a, string b) {
		if (AppLogger.IsInitialized()) {
			// Values outside the three enum members are dropped silently.
			switch (a) {
			case LogLevel.Error:
				AppLogger.logger.Error(b);
				break;
			case LogLevel.Warning:
				AppLogger.logger.Warn(b);
				break;
			case LogLevel.Debug:
				AppLogger.logger.Debug(b);
				break;
			}
		}
	}

	public static void WriteFormat(AppLogger.LogLevel a, string b, Object[] c) {
		if (AppLogger.IsInitialized()) {
			switch (a) {
			case AppLogger.LogLevel.Error:
				AppLogger.logger.ErrorFormat(b, c);
				break;
			case AppLogger.LogLevel.Warning:
				AppLogger.logger.WarnFormat(b, c);
				break;
			case AppLogger.LogLevel.Debug:
				AppLogger.logger.DebugFormat(b, c);
				break;
			}
		}
	}

	public static void ShowErrorDialog(Exception a, System.Windows.Window b) {
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(a.GetType().ToString() + " : " + a.Message);
		Exception e = default;
		// Walks the whole InnerException chain, adding a header line for each level.
		for (e = a.InnerException; (e != null)?
			true: false; e = e.InnerException)
		{
			stringBuilder.AppendLine("Inner exception:");
			stringBuilder.AppendLine(e.GetType().ToString() + " : " + e.Message);
		}
		// With no owner window the message box is shown unowned.
		if (b == null)  {
			MessageBox.Show(stringBuilder.ToString(), "Exception in Halaguru-OE", MessageBoxButton.OK, MessageBoxImage.Hand);
		} else {
			MessageBox.Show(b, stringBuilder.ToString(), "Exception in Halaguru-OE", MessageBoxButton.OK, MessageBoxImage.Hand);
		}
	}

	public static void DebugMasked(string a, bool b) {
		if (AppLogger.IsInitialized()) {
			// When b is true the text is passed through ArgumentGuard.EscapeControlCharacters before it is logged.
			AppLogger.logger.Debug(b?
				ArgumentGuard.EscapeControlCharacters(a): a);
		}
	}

	public static void DebugLabeled(string a, string b, bool c) {
		if (AppLogger.IsInitialized()) {
			AppLogger.logger.Debug(a + "\r\n" + (c?
				ArgumentGuard.EscapeControlCharacters(b): b));
		}
	}

	public static void DebugException(string a, Exception b) {
		if (AppLogger.IsInitialized()) {
			AppLogger.logger.Debug(a, b);
		}
	}

	public static void ReportError(string a, Exception b) {
		AppLogger.ReportException(new TrackedException(a, b));
	}

	private static void LogTrackedException(TrackedException a) {
		StringBuilder stringBuilder = new StringBuilder(a.Message);
		if (a.GetDataEntries().Count > 0) {
			foreach (KeyValuePair<string, string> kv in a.GetDataEntries()) {
				stringBuilder.AppendLine(kv.Key + " : " + kv.Value);
			}
		}
		// The exception goes to log4net as well, so its stack trace is recorded beside the text.
		AppLogger.logger.Error(stringBuilder.ToString(), a);
	}

	private static void LogException(Exception a) {
		StringBuilder stringBuilder = new StringBuilder(a.Message);
		if (a.Data.Count > 0) {
			foreach (System.Collections.DictionaryEntry dictionaryEntry in a.Data) {
				stringBuilder.AppendLine(string.Format(" Data param:\r\n Key = {0}\r\n Value = {1}", dictionaryEntry.Key, dictionaryEntry.Value));
			}
		}
		AppLogger.logger.Error(stringBuilder.ToString(), a);
	}

	public static void ReportException(Exception a) {
		if (AppLogger.IsInitialized()) {
			// TrackedException carries its own data entries, which are logged instead of
			// Exception.Data.
			TrackedException trackedException = a as TrackedException;
			if (trackedException != null) {
				AppLogger.LogTrackedException(trackedException);
			} else {
				AppLogger.LogException(a);
			}
		}
	}

	public static void ErrorMasked(string a, bool b) {
		if (AppLogger.IsInitialized()) {
			AppLogger.logger.Error(b?
				ArgumentGuard.EscapeControlCharacters(a): a);
		}
	}

	public static void HandleException(Exception a, bool b) {
		if (AppLogger.IsInitialized()) {
			// This public overload always shows the dialog with no owner window.
			AppLogger.HandleException(a, b, (System.Windows.Window)null);
		}
	}

	private static void HandleException(Exception a, bool b, System.Windows.Window c) {
		if (!AppLogger.IsInitialized()) {
			return;
		}

		// Logged before the modal dialog blocks, so the entry exists even if the process is killed
		// while the dialog is open. Shutdown with exit code 1 happens only after the dialog is
		// closed.
		AppLogger.ReportException(a);
		AppLogger.ShowErrorDialog(a, c);
		if (b) {
			System.Windows.Application.Current.Shutdown(1);
			return;
		}
	}

	public static void ReportElementError(string a, Exception b, FrameworkElement c) {
		if (AppLogger.IsInitialized()) {
			AppLogger.ReportWithElement(new TrackedException(a, b), false, c);
		}
	}

	public static void ReportWithElement(TrackedException a, bool b, System.Windows.FrameworkElement c) {
		if (AppLogger.IsInitialized()) {
			FrameworkElement frameworkElement;
			// Climbs logical parents to find the owning Window. Elements not yet in a window's
			// tree reach null.
			for (frameworkElement = c; frameworkElement != null;
			     frameworkElement = (frameworkElement.Parent as FrameworkElement))
			{
				Window window = frameworkElement as System.Windows.Window;
				if (window != null) {
					Window window2 = frameworkElement as System.Windows.Window;
					AppLogger.HandleException((Exception)a, b, window2);
					return;
				}
			}
			// Without a window the dialog has no owner; b still shuts the application down.
			AppLogger.HandleException((Exception)a, b, (System.Windows.Window)null);
		}
	}

	public static void ShowVersionDialog(System.Windows.Window a, LicenseManager b) {
		// Reports the version of the assembly that called this method, or null if none is found.
		new KeyEntryWindow(a, b, Assembly.GetCallingAssembly()?.GetName()?.Version).ShowDialog();
	}

	public static void OpenLogFolder(string a) {
		IAppender[] appenders = AppLogger.logger.Logger.Repository.GetAppenders();
		// Only the first rolling-file appender is used. If none is configured, nothing opens.
		RollingFileAppender rollingFileAppender = appenders.FirstOrDefault(appender => appender is RollingFileAppender) as RollingFileAppender;
		if (rollingFileAppender != null) {
			AppLogger.OpenFolder(Path.GetDirectoryName(((FileAppender)rollingFileAppender).File), a);
		}
	}

	private static void OpenFolder(string a, string b) {
		ZipUtility.CompressDirectory(a, b, "CyteTro", false, "Password");
	}

	/// <summary>
	/// a is the path of the file attached. Send is synchronous. The finally block disposes
	/// everything even when Send throws, and the exception still reaches the caller.
	/// </summary>
	internal static void SendErrorReport(string a, LicenseManager b, Version c, string d, System.Windows.Window e) {
		StringBuilder stringBuilder = null;
		MailMessage mailMessage = null;
		SmtpClient smtpClient = null;
		Process process = null;
		try {
			Process currentProcess = Process.GetCurrentProcess();
			process = currentProcess;
			StringBuilder stringBuilder2 = new StringBuilder();
			stringBuilder = stringBuilder2;
			stringBuilder.AppendLine("Issue: '" + d);
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(process.ProcessName + " running on:");
			stringBuilder.AppendLine("Output App version: " + ((c == null)?
				"N/A": c.ToString()));
			stringBuilder.AppendLine("OS: " + Environment.OSVersion.ToString() + ", 64-bit: " + Environment.Is64BitOperatingSystem.ToString());
			stringBuilder.AppendLine(string.Concat(new object[] {
				"CPU: ", Environment.ProcessorCount, " cores, .NET ", Environment.Version
			}));
			stringBuilder.AppendLine("Memory: " + MemoryInfo.GetUsedMemory().ToString());
			stringBuilder.AppendLine("Current UTC: " + DateTime.UtcNow.ToString());
			// Without a licence that loads, the user is asked for details instead.
			if (b != null && b.LoadLicense()) {
				stringBuilder.AppendLine("User: '" + b.GetLicenseFieldOne() + "' from customer: '" + b.GetLicenseFieldTwo());
				stringBuilder.AppendLine("Eligible versions: " + b.GetLicenseFieldThree());
				stringBuilder.AppendLine("Expires: " + b.GetExpiryDate().ToLongDateString());
			} else {
				DetailsWindow inputDialog = null;
				// The dialog is modal and shown on the UI thread, since the report is built on a worker
				// thread. Its fields are read afterwards whatever way it was closed.
				System.Windows.Application.Current.Dispatcher.Invoke(() => {
					inputDialog = new DetailsWindow(e, "Please provide your first and last name for our records.", false);
					inputDialog.ShowDialog();
				});
				stringBuilder.AppendLine("User: '" + inputDialog.GetFullName() + " " + inputDialog.GetCompany() + "' from customer: '" + inputDialog.GetEmail());
				stringBuilder.AppendLine("User holds no error reporting valid license for this output, we ask that you attach a valid license or demo request key to this report, an request a fix or accomodation. Thank you!");
				stringBuilder.AppendLine("We monitor this email address closely. Thank you for the confidence in our tools.");
			}
			mailMessage = new MailMessage {
				From = new MailAddress("error.reports@mailer.example"), To = {
					new MailAddress("support.lead@helpdesk.example"), new MailAddress("support.team@helpdesk.example")
				}, Subject = "Error Report from CyteTro", Attachments = {
					new Attachment(a)
				}, Body = stringBuilder.ToString(), IsBodyHtml = false
			};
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
