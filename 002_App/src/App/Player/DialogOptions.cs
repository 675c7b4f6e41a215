namespace App.Player
{
    /// <summary>
    /// What the progress dialog shows: a detail line, an Abort button, an indeterminate bar and
    /// a title.
    /// </summary>
    public sealed class DialogOptions
    {
        public static readonly DialogOptions Default = new DialogOptions(false, false, true, null);

        private readonly bool showDetail;
        private readonly bool canCancel;
        private readonly bool indeterminate;
        private readonly string title;

        public DialogOptions(bool showDetail, bool canCancel, bool indeterminate, string title)
        {
            this.showDetail = showDetail;
            this.canCancel = canCancel;
            this.indeterminate = indeterminate;
            this.title = title;
        }

        public bool ShowDetail()
        {
            return showDetail;
        }

        public bool CanCancel()
        {
            return canCancel;
        }

        public bool IsIndeterminate()
        {
            return indeterminate;
        }

        public string GetTitle()
        {
            return title;
        }
    }
}
