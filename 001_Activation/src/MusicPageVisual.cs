using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using RenneTo.MusicEditor.Core;

/// <summary>
/// One printed page of MusicDocumentPaginator: its header in the top margin, then its rows,
/// each cell in its column's share of the width, in the cell's weight, colour, underline and
/// alignment. With option set, every cell gets a light border.
/// </summary>
internal sealed class MusicPageVisual : FrameworkElement
{
    private readonly List<MusicDocumentPaginator.RowLayout> rows;
    private readonly FontFamily fontFamily;
    private readonly double fontSize;
    private readonly bool option;
    private Thickness margin;
    private string header;

    public MusicPageVisual(List<MusicDocumentPaginator.RowLayout> rows, FontFamily fontFamily, double fontSize, bool option)
    {
        this.rows = rows;
        this.fontFamily = fontFamily;
        this.fontSize = fontSize;
        this.option = option;
    }

    public void SetMargin(Thickness value)
    {
        margin = value;
    }

    public void SetHeader(string value)
    {
        header = value;
    }

    /// <summary>
    /// A visual to read the display's DPI from.
    /// </summary>
    public static Visual CreateDpiSource()
    {
        return new DrawingVisual();
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
        double contentWidth = ActualWidth - margin.Left - margin.Right;
        if (!string.IsNullOrEmpty(header))
        {
            drawingContext.DrawText(Format(header, false, Colors.Black, pixelsPerDip), new Point(margin.Left, margin.Top / 2));
        }
        double y = margin.Top;
        foreach (MusicDocumentPaginator.RowLayout row in rows)
        {
            double x = margin.Left;
            foreach (MusicDocumentPaginator.CellLayout cellLayout in row.Cells)
            {
                MusicCell cell = cellLayout.Cell;
                double width = contentWidth * cellLayout.Width;
                if (option)
                {
                    drawingContext.DrawRectangle(null, new Pen(Brushes.LightGray, 1), new Rect(x, y, width, row.Height));
                }
                if (!string.IsNullOrWhiteSpace(cell.Text))
                {
                    // Measured as MusicDocumentPaginator measures: only multiline cells wrap, at
                    // the cell's whole width; the others stay on one line.
                    FormattedText text = Format(cell.Text, cell.Bold, cell.FontColor, pixelsPerDip);
                    double left = x;
                    if (cell.AllowMultiline)
                    {
                        text.MaxTextWidth = Math.Floor(width);
                        text.TextAlignment = cell.Alignment == HorizontalAlignment.Center ? TextAlignment.Center
                            : cell.Alignment == HorizontalAlignment.Right ? TextAlignment.Right
                            : cell.Alignment == HorizontalAlignment.Stretch ? TextAlignment.Justify
                            : TextAlignment.Left;
                    }
                    else if (cell.Alignment == HorizontalAlignment.Center)
                    {
                        left += (width - text.WidthIncludingTrailingWhitespace) / 2;
                    }
                    else if (cell.Alignment == HorizontalAlignment.Right)
                    {
                        left += width - text.WidthIncludingTrailingWhitespace;
                    }
                    if (cell.DoubleUnderline)
                    {
                        text.SetTextDecorations(Activation.Dialogs.MusicCellTextBox.DoubleUnderlineDecorations);
                    }
                    else if (cell.Underline)
                    {
                        text.SetTextDecorations(TextDecorations.Underline);
                    }
                    drawingContext.DrawText(text, new Point(left, y + 4));
                }
                x += width;
            }
            y += row.Height;
        }
    }

    private FormattedText Format(string text, bool bold, Color color, double pixelsPerDip)
    {
        Typeface typeface = new Typeface(fontFamily, FontStyles.Normal, bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
        return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, new SolidColorBrush(color), pixelsPerDip);
    }
}
