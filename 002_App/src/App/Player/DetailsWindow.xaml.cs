/*
 * Modal form that collects a full name, a company and an email address. Every text change copies
 * all three boxes into fields and enables OK only when all three checks pass. Lost-focus handlers
 * tint invalid boxes pink. After ShowDialog returns true, callers read the values through the
 * getters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Player
{
    /// <summary>
    /// Interaction logic for DetailsWindow.xaml
    /// </summary>
    public sealed partial class DetailsWindow : Window
    {
        string fullName;
        string company;
        string email;

        /// <summary>
        /// Owner is set only when one is passed. The message panel shows only for non-blank text,
        /// and allowSkip false both disables and hides the skip button.
        /// </summary>
        public DetailsWindow(Window Owner = null, string message = null, bool allowSkip = true)
        {
            InitializeComponent();
            if (Owner != null)
            {
                this.Owner = Owner;
            }

            if (!string.IsNullOrWhiteSpace(message))
            {
                MessageText.Text = message;
                MessagePanel.Visibility = Visibility.Visible;
            }

            if (!allowSkip)
            {
                SkipButton.IsEnabled = false;
                SkipButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The getters return the values last copied by UpdateValues, so they stay null until a
        /// text change has fired.
        /// </summary>
        public string GetFullName() { return this.fullName; }
        public void SetFullName(string value) { fullName = value; }

        public string GetCompany() { return this.company; }
        public void SetCompany(string value) { company = value; }

        public string GetEmail() { return this.email; }
        public void SetEmail(string value) { email = value; }

        void M_Submit(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DialogResult = true;
        }

        void M_NameLostFocus(object sender, RoutedEventArgs e)
        {
            // Name and company are tinted only on losing focus, while email is also re-tinted on
            // every change.
            NameBox.Background = IsNameValid() ? Brushes.White : Brushes.LightPink;
        }

        void M_CompanyLostFocus(object sender, RoutedEventArgs e)
        {
            CompanyBox.Background = IsCompanyValid() ? Brushes.White : Brushes.LightPink;
        }

        void M_EmailLostFocus(object sender, RoutedEventArgs e)
        {
            UpdateEmailBackground();
        }

        void M_EmailChanged(object sender, TextChangedEventArgs e)
        {
            e.Handled = true;
            // Values must be copied first, because the Is*Valid checks read the fields rather than
            // the text boxes.
            UpdateValues();
            UpdateEmailBackground();
            UpdateSubmitButton();
        }

        void M_DetailsChanged(object sender, TextChangedEventArgs e)
        {
            e.Handled = true;
            UpdateValues();
            UpdateSubmitButton();
        }

        void UpdateEmailBackground()
        {
            EmailBox.Background = IsEmailValid() ? Brushes.White : Brushes.LightPink;
        }

        void UpdateValues()
        {
            SetFullName(NameBox.Text);
            SetCompany(CompanyBox.Text);
            SetEmail(EmailBox.Text);
        }

        void UpdateSubmitButton()
        {
            bool nameValid = IsNameValid();
            bool companyValid = IsCompanyValid();
            bool emailValid = IsEmailValid();
            // The non-short-circuit & runs all three checks, but the result equals that of &&.
            OkButton.IsEnabled = nameValid & companyValid & emailValid;
        }

        bool IsNameValid()
        {
            return !string.IsNullOrWhiteSpace(GetFullName());
        }

        bool IsCompanyValid()
        {
            return !string.IsNullOrWhiteSpace(GetCompany());
        }

        bool IsEmailValid()
        {
            if (string.IsNullOrWhiteSpace(GetEmail()))
            {
                return false;
            }
            if (GetEmail().Length > 254)
            {
                return false;
            }
            return GetEmail().Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries).Length == 2;
        }
    }
}
