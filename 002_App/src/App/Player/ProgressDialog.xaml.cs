using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WorkResult = WorkerResult;

namespace App.Player {
    /// <summary>
    /// A dialog window that runs an operation in the background and shows its progress.
    /// </summary>
    public sealed partial class ProgressDialog : Window, IDisposable {
        /// <summary>
        /// Boolean indicating whether the dialog is locked against closing while the operation runs.
        /// </summary>
        private volatile Boolean locked = false;

        /// <summary>
        /// The BackgroundWorker instance.
        /// </summary>
        private BackgroundWorker worker = null;

        /// <summary>
        /// The current result.
        /// </summary>
        private WorkResult result = null;

        /// <summary>
        /// Boolean to hold whether the object has been disposed.
        /// </summary>
        private Boolean disposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="App.Player.ProgressDialog"/> class.
        /// </summary>
        /// <param name="options">
        /// The options to display within the dialog window.
        /// </param>
        public ProgressDialog(DialogOptions options) {
            this.InitializeComponent();
            // A null options argument falls back to DialogOptions.Default, so every later call on
            // options has an instance to work on.
            if (options == null) {
                options = DialogOptions.Default;
            }
            double top, right;
            // The bar sits just below the message at top 22. When the detail line (top 18) is
            // shown, the bar moves down to 38, and the window grows from 100 to 110 to keep the
            // same space underneath.
            if (options.ShowDetail()) {
                top = 38;
                this.Height = 110;
                this.DetailBlock.Visibility = Visibility.Visible;
            } else {
                top = 22;
                this.Height = 100;
                this.DetailBlock.Visibility = Visibility.Collapsed;
            }
            // A right margin of 74 leaves room for the 70-wide Abort button plus a 4-pixel gap.
            // Without the button, the bar spans the full width.
            if (options.CanCancel() == true) {
                right = 74;
                this.CancelButton.Visibility = Visibility.Visible;
            } else {
                right = 0;
                this.CancelButton.Visibility = Visibility.Collapsed;
            }
            // A null or empty title keeps the title set in the XAML.
            if (String.IsNullOrEmpty(options.GetTitle()) == false) {
                this.Title = options.GetTitle();
            }
            // Both margin values are settled above, so the bar is placed once here.
            this.Progress.Margin = new Thickness(0, top, right, 0);
            this.Progress.IsIndeterminate = options.IsIndeterminate();
        }

        /// <summary>
        /// Gets the description text.
        /// </summary>
        /// <returns>The description text.</returns>
        public String GetMessage() {
            return this.MessageBlock.Text;
        }

        /// <summary>
        /// Sets the description text.
        /// </summary>
        /// <param name="value">The description text.</param>
        public void SetMessage(String value) {
            this.MessageBlock.Text = value;
        }

        /// <summary>
        /// Gets the detailed description text.
        /// </summary>
        /// <returns>The detailed description text.</returns>
        public String GetDetail() {
            return this.DetailBlock.Text;
        }

        /// <summary>
        /// Sets the detailed description text.
        /// </summary>
        /// <param name="value">The detailed description text.</param>
        public void SetDetail(String value) {
            this.DetailBlock.Text = value;
        }

        /// <summary>
        /// Gets the current result.
        /// </summary>
        /// <returns>The current result.</returns>
        internal WorkResult GetResult() {
            return this.result;
        }

        /// <summary>
        /// Sets the result.
        /// </summary>
        /// <param name="value">
        /// The result.
        /// </param>
        private void SetResult(WorkResult value) {
            this.result = value;
        }

        /// <summary>
        /// Shows the dialog window with the specified action.
        /// </summary>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <returns>The result of the operation.</returns>
        private WorkResult RunWork(Object action) {
            // Null is rejected before the window locks or a worker starts, so no dialog appears.
            if (action == null) {
                throw new ArgumentNullException(nameof(action), "The specified action can not be NULL.");
            }
            WorkResult outcome = null;
            // Locking before the worker starts means OnWindowClosing refuses any user close, such
            // as the title bar or Alt+F4, for the whole run.
            this.locked = true;
            // A second RunWork call on the same dialog replaces the earlier worker, and the old
            // one is disposed first.
            if (worker != null) {
                worker.Dispose();
            }
            worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // This runs on a thread-pool thread, so the action must not touch the window directly
            // and reaches the UI only through ReportProgress. The accepted delegate types are
            // distinct, so at most one branch matches. By covariance, a Func returning any
            // reference type also matches Func<Object>.
            worker.DoWork += (sender, e) => {
                if (action is Action) {
                    ((Action)action)();
                    return;
                } else if (action is Action<BackgroundWorker>) {
                    ((Action<BackgroundWorker>)action).Invoke(sender as BackgroundWorker);
                    return;
                } else if (action is Action<BackgroundWorker, DoWorkEventArgs>) {
                    ((Action<BackgroundWorker, DoWorkEventArgs>)action).Invoke(sender as BackgroundWorker, e);
                    return;
                } else if (action is Func<Object>) {
                    // Only the Func forms set e.Result here. The Action forms leave it unset
                    // unless the action writes e.Result itself through DoWorkEventArgs.
                    e.Result = ((Func<Object>)action)();
                    return;
                } else if (action is Func<BackgroundWorker, Object>) {
                    e.Result = ((Func<BackgroundWorker, Object>)action)(sender as BackgroundWorker);
                    return;
                } else if (action is Func<BackgroundWorker, DoWorkEventArgs, Object>) {
                    e.Result = ((Func<BackgroundWorker, DoWorkEventArgs, Object>)action)(sender as BackgroundWorker, e);
                    return;
                }
                // BackgroundWorker catches exceptions thrown in DoWork, including this one, and
                // passes them to RunWorkerCompleted as e.Error. They reach the caller inside the
                // WorkResult rather than being thrown from RunWork.
                throw new InvalidOperationException("The specified action is not of the accepted delegates.");
            };
            // This is raised on the UI thread because the worker was started from it. The outcome
            // is stored before the close is posted, so it is already set when ShowDialog returns.
            worker.RunWorkerCompleted += (sender, e) => {
                outcome = new WorkResult(e);
                // Send is the highest dispatcher priority, so the close runs ahead of other queued
                // work. locked must be cleared before Close, or OnWindowClosing would cancel the
                // close and the dialog would stay open.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback((state) => {
                    this.locked = false;
                    this.Close();
                }), null);
            };
            worker.ProgressChanged += (sender, e) => {
                // Once cancellation is pending, updates are dropped so the aborting text set by
                // OnAbortButtonClick stays visible.
                if (worker.CancellationPending == false) {
                    var text = e.UserState as String;
                    // A report without a string state clears the detail line rather than leaving
                    // stale text.
                    if (text == null) {
                        text = String.Empty;
                    }
                    // The bar's range is 0 to 100, and ProgressBar coerces values outside it to
                    // the nearer end.
                    this.Progress.Value = (Double)e.ProgressPercentage;
                    this.SetDetail(text);
                }
            };
            // The work must start before ShowDialog, which blocks in a nested message loop until
            // the completed handler closes the window.
            worker.RunWorkerAsync();
            this.ShowDialog();
            return outcome;
        }

        /// <summary>
        /// Invokes when the abort button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Instance containing the event data.</param>
        private void OnAbortButtonClick(Object sender, RoutedEventArgs e) {
            // CancelAsync only sets CancellationPending, so the action has to poll it through
            // ShouldCancel or CheckCancelOrReport and then return. The Action and Func<Object>
            // forms get no worker and so run to completion. Disabling the button means
            // cancellation is requested only once.
            if (worker != null && worker.WorkerSupportsCancellation == true) {
                this.SetDetail("Aborting the operation, please wait...");
                this.CancelButton.IsEnabled = false;
                worker.CancelAsync();
            }
        }

        /// <summary>
        /// Invokes when the window is closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Instance containing the event data.</param>
        private void OnWindowClosing(Object sender, CancelEventArgs e) {
            // While locked, the close is refused. The worker is disposed only when the window
            // actually closes.
            e.Cancel = this.locked;
            if (this.locked == false) {
                if (worker != null) {
                    worker.Dispose();
                }
                worker = null;
            }
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Action action) {
            return ProgressDialog.ShowCore(owner, information, action, null);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <param name="options">
        /// The options to display within the dialog window.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Action action, DialogOptions options) {
            return ProgressDialog.ShowCore(owner, information, action, options);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Action<BackgroundWorker> action) {
            return ProgressDialog.ShowCore(owner, information, action, null);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <param name="options">
        /// The options to display within the dialog window.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Action<BackgroundWorker> action, DialogOptions options) {
            return ProgressDialog.ShowCore(owner, information, action, options);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Action<BackgroundWorker, DoWorkEventArgs> action) {
            return ProgressDialog.ShowCore(owner, information, action, null);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <param name="options">
        /// The options to display within the dialog window.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Action<BackgroundWorker, DoWorkEventArgs> action, DialogOptions options) {
            return ProgressDialog.ShowCore(owner, information, action, options);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Func<Object> action) {
            return ProgressDialog.ShowCore(owner, information, action, null);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <param name="options">
        /// The options to display within the dialog window.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Func<Object> action, DialogOptions options) {
            return ProgressDialog.ShowCore(owner, information, action, options);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Func<BackgroundWorker, Object> action) {
            return ProgressDialog.ShowCore(owner, information, action, null);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <param name="options">
        /// The options to display within the dialog window.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Func<BackgroundWorker, Object> action, DialogOptions options) {
            return ProgressDialog.ShowCore(owner, information, action, options);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Func<BackgroundWorker, DoWorkEventArgs, Object> action) {
            return ProgressDialog.ShowCore(owner, information, action, null);
        }

        /// <summary>
        /// Shows the dialog with the specified information and action.
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog window.
        /// </param>
        /// <param name="information">
        /// The information to display to the user.
        /// </param>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        /// <param name="options">
        /// The options to display within the dialog window.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static WorkResult Show(Window owner, String information, Func<BackgroundWorker, DoWorkEventArgs, Object> action, DialogOptions options) {
            return ProgressDialog.ShowCore(owner, information, action, options);
        }

        /// <summary>
        /// Shows the specified information.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="information">The information.</param>
        /// <param name="action">The action.</param>
        /// <param name="options">The options.</param>
        /// <returns>The result of the operation.</returns>
        private static WorkResult ShowCore(Window owner, String information, Object action, DialogOptions options) {
            WorkResult outcome = null;
            // Owner is set before ShowDialog so that CenterOwner places the dialog over it. The
            // using block disposes the worker once RunWork returns, including when it throws.
            using (var dialog = new ProgressDialog(options) { Owner = owner }) {
                // Null or empty information leaves the message line blank.
                if (String.IsNullOrEmpty(information) == false) {
                    dialog.SetMessage(information);
                }
                outcome = dialog.RunWork(action);
            }
            return outcome;
        }

        /// <summary>
        /// Checks whether cancellation is pending and marks the event arguments as cancelled.
        /// </summary>
        /// <param name="worker">
        /// The BackgroundWorker instance.
        /// </param>
        /// <param name="e">
        /// The worker event arguments.
        /// </param>
        /// <returns>
        /// True if pending cancellation; otherwise false.
        /// </returns>
        public static Boolean ShouldCancel(BackgroundWorker worker, DoWorkEventArgs e) {
            // Setting e.Cancel makes RunWorkerCompleted report the run as cancelled, but the
            // action must still return on its own. The result is e.Cancel, so it is also true if
            // the action set it earlier. A null worker or e throws NullReferenceException.
            if (worker.WorkerSupportsCancellation == true) {
                if (worker.CancellationPending == true) {
                    e.Cancel = true;
                }
            }
            return e.Cancel;
        }

        /// <summary>
        /// Notifies progress with the specified state.
        /// </summary>
        /// <param name="worker">
        /// The BackgroundWorker instance.
        /// </param>
        /// <param name="state">
        /// The sate to report.
        /// </param>
        public static void ReportMessage(BackgroundWorker worker, String state) {
            // ReportProgress throws InvalidOperationException on a worker not set to report
            // progress, so the guard makes this a no-op there; the dialog's own worker always
            // reports. A percentage of 0 moves the bar back to the start with each message.
            if (worker.WorkerReportsProgress == true) {
                worker.ReportProgress(0, state);
            }
        }

        /// <summary>
        /// Notifies progress with the specified state.
        /// </summary>
        /// <param name="worker">
        /// The BackgroundWorker instance.
        /// </param>
        /// <param name="state">
        /// The sate to report.
        /// </param>
        /// <param name="args">
        /// The format arguments.
        /// </param>
        public static void ReportMessage(BackgroundWorker worker, String state, Object[] args) {
            if (worker.WorkerReportsProgress == true) {
                // String.Format throws FormatException when state has placeholders that args does
                // not cover.
                worker.ReportProgress(0, String.Format(state, args));
            }
        }

        /// <summary>
        /// Notifies progress the specified percentage.
        /// </summary>
        /// <param name="worker">
        /// The BackgroundWorker instance.
        /// </param>
        /// <param name="percent">
        /// The percent to notify.
        /// </param>
        /// <param name="state">
        /// The state to notify.
        /// </param>
        public static void ReportProgress(BackgroundWorker worker, Int32 percent, String state) {
            // The percent is passed through unchecked, and the dialog's bar clamps it to 0..100.
            if (worker.WorkerReportsProgress == true) {
                worker.ReportProgress(percent, state);
            }
        }

        /// <summary>
        /// Notifies progress the specified percentage.
        /// </summary>
        /// <param name="worker">
        /// The BackgroundWorker instance.
        /// </param>
        /// <param name="percent">
        /// The percent to notify.
        /// </param>
        /// <param name="state">
        /// The state to notify.
        /// </param>
        /// <param name="args">
        /// The format arguments.
        /// </param>
        public static void ReportProgress(BackgroundWorker worker, Int32 percent, String state, Object[] args) {
            if (worker.WorkerReportsProgress == true) {
                worker.ReportProgress(percent, String.Format(state, args));
            }
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <param name="worker">The BackgroundWorker instance.</param>
        /// <param name="e">The worker event arguments.</param>
        /// <param name="description">The description.</param>
        /// <returns>True if pending cancellation; otherwise false.</returns>
        public static Boolean CheckCancelOrReport(BackgroundWorker worker, DoWorkEventArgs e, String description) {
            // Nothing is reported once cancellation is pending. A true result means the action
            // should return now.
            if (ProgressDialog.ShouldCancel(worker, e) == true) {
                return true;
            }
            if (worker.WorkerReportsProgress == true) {
                worker.ReportProgress(0, description);
            }
            return false;
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <param name="worker">The BackgroundWorker instance.</param>
        /// <param name="e">The worker event arguments.</param>
        /// <param name="description">The description.</param>
        /// <param name="args">The format arguments.</param>
        /// <returns>True if pending cancellation; otherwise false.</returns>
        public static Boolean CheckCancelOrReport(BackgroundWorker worker, DoWorkEventArgs e, String description, Object[] args) {
            if (ProgressDialog.ShouldCancel(worker, e) == true) {
                return true;
            }
            if (worker.WorkerReportsProgress == true) {
                worker.ReportProgress(0, String.Format(description, args));
            }
            return false;
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <param name="worker">The BackgroundWorker instance.</param>
        /// <param name="e">The worker event arguments.</param>
        /// <param name="percent">The percent.</param>
        /// <param name="description">The description.</param>
        /// <returns>True if pending cancellation; otherwise false.</returns>
        public static Boolean CheckCancelOrReport(BackgroundWorker worker, DoWorkEventArgs e, Int32 percent, String description) {
            if (ProgressDialog.ShouldCancel(worker, e) == true) {
                return true;
            }
            if (worker.WorkerReportsProgress == true) {
                worker.ReportProgress(percent, description);
            }
            return false;
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <param name="worker">The BackgroundWorker instance.</param>
        /// <param name="e">The worker event arguments.</param>
        /// <param name="percent">The percent.</param>
        /// <param name="description">The description.</param>
        /// <param name="args">The format arguments.</param>
        /// <returns>True if pending cancellation; otherwise false.</returns>
        public static Boolean CheckCancelOrReport(BackgroundWorker worker, DoWorkEventArgs e, Int32 percent, String description, Object[] args) {
            if (ProgressDialog.ShouldCancel(worker, e) == true) {
                return true;
            }
            if (worker.WorkerReportsProgress == true) {
                worker.ReportProgress(percent, String.Format(description, args));
            }
            return false;
        }

        /// <summary>
        /// Internal method to handle the dispose state. 
        /// </summary>
        /// <param name="disposing">Whether to dispose or not.</param>
        private void Dispose(Boolean disposing) {
            // After the first call, repeated Dispose calls do nothing.
            if (disposed == false) {
                if (disposing == true) {
                    if (worker != null) {
                        worker.Dispose();
                    }
                    worker = null;
                }
                this.disposed = true;
            }
        }

        /// <summary>
        /// <see cref="M:System.IDisposable.Dispose"/>
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
        }
    }
}
