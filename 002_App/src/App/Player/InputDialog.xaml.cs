/*
 * General modal prompt with a caller-set title, a question label and one answer box preset to a
 * default answer. OK sets DialogResult true, and the caller then reads GetAnswer. The font setters
 * resize the answer box to one line of the new font.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace App.Player
{
    /// <summary>
    /// Interaction logic for UserInput.xaml
    /// </summary>
    public sealed partial class InputDialog : Window
    {
        string initialText;
        /// <summary>
        /// Mirrors what SetQuestionVisible last set, and is true until it is called.
        /// </summary>
        bool showQuestion = true;

        public InputDialog(Window owner, 
            string title = "Input",
            string question = "Question",
            string defaultAnswer = "")
        {
            InitializeComponent();
            Title = title;
            // initialText keeps the value as passed, even null, while the label shows an empty
            // string in its place.
            SetQuestion(text: question);
            this.AnswerBox.Text = defaultAnswer;
            if (owner != null)
            {
                Owner = owner;
            }
        }

        void M_OK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        /// <summary>
        /// Runs once the content is rendered, so the default answer is highlighted and typing
        /// replaces it.
        /// </summary>
        void Window_ContentRendered(object sender, EventArgs e)
        {
            this.AnswerBox.SelectAll();
            this.AnswerBox.Focus();
        }

        public string GetAnswer()
        {
            return this.AnswerBox.Text;
        }

        public string GetQuestion()
        {
            return this.initialText;
        }

        /**
            Pass null if there is no text to display
         */
        public void SetQuestion(string text)
        {
            this.initialText = text;
            this.QuestionLabel.Content = text ?? string.Empty;
        }

        public FontFamily GetAnswerFontFamily()
        {
            return this.AnswerBox.FontFamily;
        }

        public void SetAnswerFontFamily(FontFamily v)
        {
            this.AnswerBox.FontFamily = v;
            this.UpdateHeightOfTxtAnswer();
        }

        public double GetAnswerFontSize()
        {
            return this.AnswerBox.FontSize;
        }

        public void SetAnswerFontSize(double v)
        {
            this.AnswerBox.FontSize = v;
            UpdateHeightOfTxtAnswer();
        }

        public bool GetQuestionVisible()
        {
            return this.showQuestion;
        }

        public void SetQuestionVisible(bool v)
        {
            showQuestion = v;
            this.QuestionPanel.Visibility = showQuestion? Visibility.Visible : Visibility.Collapsed;
        }

        public Style GetButtonStyle() { return OkButton.Style; }
        public void SetButtonStyle(Style style)
        {
            this.OkButton.Style = style;
            this.CancelButton.Style = style;
        }
        void UpdateHeightOfTxtAnswer()
        {
            // Sets the height to one line of text plus 2. For example, FontSize 12 with
            // LineSpacing 1.2 gives ceil(14.4) = 15, so the height becomes 17.
            this.AnswerBox.Height = Math.Ceiling(this.AnswerBox.FontSize * AnswerBox.FontFamily.LineSpacing) + 2;
        }
    }
}
