/*
 * A modal preview window that shows a paginated document in its Viewer with the viewer's toolbar
 * hidden. ShowPaginator renders a DocumentPaginator into a temporary XPS file, loads the resulting
 * fixed document sequence into the viewer and blocks in ShowDialog. Only after the dialog closes
 * are the XPS package and the temporary file disposed. Pressing Escape closes the window.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Xps.Packaging;

namespace Activation.Dialogs
{
    internal sealed partial class DocumentPreviewWindow : Window
    {
        public DocumentPreviewWindow(string titleSuffix, double height, double width, Window owner)
        {
            this.InitializeComponent();
            // Appends to the title set in markup rather than replacing it.
            base.Title += titleSuffix;
            base.Height = height;
            base.Width = width;
            base.Owner = owner;
            // Builds the template now so FindName can locate the toolbar part before the window is
            // shown; if the template has no such part, the toolbar stays visible.
            this.Viewer.ApplyTemplate();
            ContentControl contentControl = this.Viewer.Template.FindName("PART_ToolBarHolder", this.Viewer) as ContentControl;
            if (contentControl != null)
            {
                contentControl.Visibility = Visibility.Collapsed;
            }
        }

        public IDocumentPaginatorSource GetDocument()
        {
            return this.Viewer.Document;
        }

        public void SetDocument(IDocumentPaginatorSource document)
        {
            this.Viewer.Document = document;
        }

        public void ShowPaginator(DocumentPaginator paginator)
        {
            TempFile tempFile = null;
            XpsDocument xpsDocument = null;
            try
            {
                tempFile = new TempFile("xpsprev.xps", true);
                xpsDocument = new XpsDocument(tempFile.GetPath(), FileAccess.ReadWrite);
                XpsDocument.CreateXpsDocumentWriter(xpsDocument).Write(paginator);
                FixedDocumentSequence fixedDocumentSequence = xpsDocument.GetFixedDocumentSequence();
                this.SetDocument(fixedDocumentSequence);
                // The viewer reads from the open package, so disposal has to wait until ShowDialog
                // returns.
                this.ShowDialog();
            }
            finally
            {
                // The package is closed before the temp file is disposed, the reverse of the order
                // in which they were created.
                ArgumentGuard.DisposeIfNotNull(xpsDocument);
                tempFile?.Dispose();
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
