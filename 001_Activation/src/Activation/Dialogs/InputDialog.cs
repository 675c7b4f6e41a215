namespace Activation.Dialogs
{
    public sealed class InputDialog : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        private string name;

        private string alias;

        private string email;

        internal System.Windows.Controls.DockPanel messagePanel;

        internal System.Windows.Controls.TextBlock messageText;

        internal System.Windows.Controls.TextBox nameBox;

        internal System.Windows.Controls.TextBox aliasBox;

        internal System.Windows.Controls.TextBox emailBox;

        internal System.Windows.Controls.Button okButton;

        internal System.Windows.Controls.Button skipButton;

        private bool contentLoaded;

        public InputDialog(System.Windows.Window owner = null, string message = null, bool allowSkip = true)
        {
            InitializeComponent();
            if (owner != null)
            {
                Owner = owner;
            }

            if (!string.IsNullOrWhiteSpace(message))
            {
                messageText.Text = message;
                messagePanel.Visibility = System.Windows.Visibility.Visible;
            }

            if (!allowSkip)
            {
                skipButton.IsEnabled = false;
                skipButton.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        public new string Name
        {
            get => name;
            set
            {
                name = value;
            }
        }

        public string Alias
        {
            get => alias;
            set
            {
                alias = value;
            }
        }

        public string Email
        {
            get => email;
            set
            {
                email = value;
            }
        }

        private void OnOkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            e.Handled = true;
            DialogResult = true;
        }

        private void OnNameLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            nameBox.Background = IsNameValid() ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.LightPink;
        }

        private void OnAliasLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            aliasBox.Background = IsAliasValid() ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.LightPink;
        }

        private void OnEmailLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateEmailBackground();
        }

        private void OnEmailTextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            e.Handled = true;
            ReadFields();
            UpdateEmailBackground();
            UpdateOkButton();
        }

        private void OnTextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            e.Handled = true;
            ReadFields();
            UpdateOkButton();
        }

        private void UpdateEmailBackground()
        {
            emailBox.Background = IsEmailValid() ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.LightPink;
        }

        private void ReadFields()
        {
            Name = nameBox.Text;
            Alias = aliasBox.Text;
            Email = emailBox.Text;
        }

        private void UpdateOkButton()
        {
            bool firstNameChecksOut = IsNameValid();
            bool lastNameChecksOut = IsAliasValid();
            bool emailChecksOut = IsEmailValid();
            okButton.IsEnabled = firstNameChecksOut && lastNameChecksOut && emailChecksOut;
        }

        private bool IsNameValid() => !string.IsNullOrWhiteSpace(Name);

        private bool IsAliasValid() => !string.IsNullOrWhiteSpace(Alias);

        private bool IsEmailValid()
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                return false;
            }

            if (Email.Length > 254)
            {
                return false;
            }

            if (Email.Split(new[] { '@' }, System.StringSplitOptions.RemoveEmptyEntries).Length != 2)
            {
                return false;
            }

            return true;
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
            System.Uri resourceLocater = new System.Uri(StringTable.Get(-2074894362), System.UriKind.Relative);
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
                    this.messagePanel = ((System.Windows.Controls.DockPanel)(target));
                    return;
                case 2:
                    this.messageText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 3:
                    this.nameBox = ((System.Windows.Controls.TextBox)(target));
                    this.nameBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnTextChanged);
                    this.nameBox.LostFocus += new System.Windows.RoutedEventHandler(this.OnNameLostFocus);
                    return;
                case 4:
                    this.aliasBox = ((System.Windows.Controls.TextBox)(target));
                    this.aliasBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnTextChanged);
                    this.aliasBox.LostFocus += new System.Windows.RoutedEventHandler(this.OnAliasLostFocus);
                    return;
                case 5:
                    this.emailBox = ((System.Windows.Controls.TextBox)(target));
                    this.emailBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnEmailTextChanged);
                    this.emailBox.LostFocus += new System.Windows.RoutedEventHandler(this.OnEmailLostFocus);
                    return;
                case 6:
                    this.okButton = ((System.Windows.Controls.Button)(target));
                    this.okButton.Click += new System.Windows.RoutedEventHandler(this.OnOkClick);
                    return;
                case 7:
                    this.skipButton = ((System.Windows.Controls.Button)(target));
                    return;
            }
            this.contentLoaded = true;
        }
    }
}
