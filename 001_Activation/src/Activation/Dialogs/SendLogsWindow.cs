namespace Activation.Dialogs
{
    sealed class SendLogsWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        private System.Version version;

        private LicenseManager edition;

        internal System.Windows.Controls.Grid rootGrid;

        internal System.Windows.Controls.TextBox inputBox;

        internal System.Windows.Controls.Label hintLabel;

        internal System.Windows.Controls.Button submitButton;

        internal System.Windows.Controls.Grid progressPanel;

        internal System.Windows.Controls.ProgressBar progressBar;

        private bool contentLoaded;

        public SendLogsWindow(System.Windows.Window owner = null, LicenseManager edition = null, System.Version version = null)
        {
            InitializeComponent();
            if (owner != null)
            {
                Owner = owner;
            }
            else
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            this.edition = edition;
            this.version = version;
        }

        private void OnSubmitClick(object sender, System.Windows.RoutedEventArgs e)
        {
            progressPanel.Visibility = System.Windows.Visibility.Visible;
            progressBar.IsIndeterminate = true;
            string issue = inputBox.Text;
            System.Threading.Tasks.Task.Factory.StartNew(
                delegate
                {
                    try
                    {
                        using (TempFile tempFile = new TempFile(StringTable.Get(-2074895326), null))
                        {
                            AppLogger.ZipLogFolder(tempFile.GetPath());
                            AppLogger.SendErrorReport(tempFile.GetPath(), edition, version, issue, this);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        AppLogger.ReportException(ex);
                        Dispatcher.Invoke(
                            delegate
                            {
                                AppLogger.ShowErrorDialog(ex, Owner);
                            });
                    }
                    Dispatcher.Invoke(
                        delegate
                        {
                            DialogResult = true;
                        });
                }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, System.Threading.Tasks.TaskScheduler.Default);
        }

        private void OnInputTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            bool editDone = inputBox.Text.Length >= 10;
            submitButton.IsEnabled = editDone;
            hintLabel.Visibility = editDone ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            e.Handled = true;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringTable.Get(-2074894371), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.rootGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 2:
                    this.inputBox = ((System.Windows.Controls.TextBox)(target));
                    this.inputBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnInputTextChanged);
                    return;
                case 3:
                    this.hintLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 4:
                    this.submitButton = ((System.Windows.Controls.Button)(target));
                    this.submitButton.Click += new System.Windows.RoutedEventHandler(this.OnSubmitClick);
                    return;
                case 5:
                    this.progressPanel = ((System.Windows.Controls.Grid)(target));
                    return;
                case 6:
                    this.progressBar = ((System.Windows.Controls.ProgressBar)(target));
                    return;
            }
            this.contentLoaded = true;
        }
    }
}
