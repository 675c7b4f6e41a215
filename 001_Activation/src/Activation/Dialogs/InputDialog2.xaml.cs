/*
 * A modal single-line input dialog with a title, an optional question label and a text box
 * preloaded with a default answer. The OK button sets DialogResult to true, and the caller reads
 * GetAnswer after ShowDialog returns. Getter and setter pairs expose the question text and its
 * visibility, the answer box's font, and one style applied to both buttons. Each font change
 * resizes the answer box to fit one line of text.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Activation.Dialogs
{
    public sealed partial class InputDialog2 : Window
    {
        private string question;
        /// <summary>
        /// Kept in its own field because SetQuestionVisible collapses the whole HostControl rather
        /// than just the label; the question starts visible.
        /// </summary>
        private bool questionVisible = true;

        public InputDialog2(Window owner, string title = "Input", string question = "Question", string defaultAnswer = "")
        {
            this.InitializeComponent();
            base.Title = title;
            this.SetQuestion(question);
            this.AnswerBox.Text = defaultAnswer;
            // With a null owner, Owner is left unset and the dialog has no owner window.
            if (owner != null)
            {
                base.Owner = owner;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            base.DialogResult = true;
        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            // Runs after the first render, so the default answer is selected and typing replaces
            // it.
            this.AnswerBox.SelectAll();
            this.AnswerBox.Focus();
        }

        public string GetAnswer()
        {
            return this.AnswerBox.Text;
        }

        public string GetQuestion()
        {
            return this.question;
        }

        public void SetQuestion(string value)
        {
            this.question = value;
            // The field keeps a null value as given, while the label shows an empty string.
            this.QuestionLabel.Content = value ?? string.Empty;
        }

        public FontFamily GetFontFamily()
        {
            return this.AnswerBox.FontFamily;
        }

        public void SetFontFamily(FontFamily value)
        {
            this.AnswerBox.FontFamily = value;
            this.UpdateAnswerBoxHeight();
        }

        public double GetFontSize()
        {
            return this.AnswerBox.FontSize;
        }

        public void SetFontSize(double value)
        {
            this.AnswerBox.FontSize = value;
            this.UpdateAnswerBoxHeight();
        }

        public bool GetQuestionVisible()
        {
            return this.questionVisible;
        }

        public void SetQuestionVisible(bool value)
        {
            this.questionVisible = value;
            this.HostControl.Visibility = (this.questionVisible ? Visibility.Visible : Visibility.Collapsed);
        }

        public Style GetButtonStyle()
        {
            return this.OkButton.Style;
        }

        public void SetButtonStyle(Style value)
        {
            this.OkButton.Style = value;
            this.CancelButton.Style = value;
        }

        private void UpdateAnswerBoxHeight()
        {
            // Height is one line of text plus 2: for example, font size 12 with a LineSpacing of
            // 1.2 gives Ceiling(14.4) + 2 = 17.
            this.AnswerBox.Height = Math.Ceiling(this.AnswerBox.FontSize * this.AnswerBox.FontFamily.LineSpacing) + 2;
        }
    }
}
