/*
 * Lays out a MusicDocument for WPF printing by turning every section row into a RowLayout whose
 * height depends on how its wrapped text measures. Paginate then packs these rows into pages by
 * the height left between the margins, and GetPage builds a MusicPageVisual for one page when
 * asked. Changing the page size or margin recomputes the boxes and repaginates at once. A page
 * range only shifts page numbers and the count. Single-line cells too wide for their column are
 * collected for callers through GetOverflowCells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using RenneTo.MusicEditor.Core;

public sealed class MusicDocumentPaginator : System.Windows.Documents.DocumentPaginator
{
	public MusicDocumentPaginator(MusicDocument document, FontFamily fontFamily, Size pageSize, double margin, bool option = false)
	{
		this.margin = margin;
		this.pageSize = pageSize;
		this.document = document;
		this.columnWidths = MusicDocumentPaginator.GetColumnFractions(document.Sections);
		this.fontFamily = fontFamily;
		this.fontSize = document.FontSize;
		this.option = option;
		this.UpdateBoxes();
		this.Paginate();
	}
	private static readonly CultureInfo Culture = CultureInfo.CurrentCulture;
	private Rect bleedBox;
	private Rect contentBox;
	private readonly List<RowLayout> rows = new List<RowLayout>();
	private Size pageSize;
	private readonly List<CellPosition> overflowCells = new List<CellPosition>();
	private readonly FontFamily fontFamily;
	private readonly double fontSize;
	private readonly bool option;
	private readonly List<double[]> columnWidths;
	private double margin;
	public string GetHeader()
	{
		return this.header;
	}
	public void SetHeader(string header)
	{
		this.header = header;
	}
	public IReadOnlyList<CellPosition> GetOverflowCells()
	{
		return this.overflowCells;
	}
	public override DocumentPage GetPage(int pageNumber)
	{
		if (this.pageRange.HasValue)
		{
			// With a range set, callers number pages from the range start: with PageFrom 3, a
			// request for page 0 becomes index 2, the third page.
			pageNumber += this.pageRange.Value.PageFrom - 1;
		}
		MusicPageVisual pageVisual = new MusicPageVisual(this.pages[pageNumber].Rows, this.fontFamily, this.fontSize, this.option);
		pageVisual.Width = this.PageSize.Width;
		pageVisual.Height = this.PageSize.Height;
		pageVisual.SetMargin(new Thickness(this.GetMargin()));
		pageVisual.SetHeader(this.GetHeader());
		// Measure, Arrange and UpdateLayout give the standalone visual its layout before
		// DocumentPage captures it.
		pageVisual.Measure(this.PageSize);
		pageVisual.Arrange(this.bleedBox);
		pageVisual.UpdateLayout();
		DocumentPage documentPage = new DocumentPage(pageVisual, this.PageSize, this.bleedBox, this.contentBox);
		return documentPage;
	}
	private double lineHeight;
	private readonly MusicDocument document;
	private List<Page> pages;
	private string header;
	private Nullable<System.Windows.Controls.PageRange> pageRange;
	private double rowHeight;
	public override bool IsPageCountValid
	{
		get
		{
			return true;
		}
	}
	public override int PageCount
	{
		get
		{
			if (this.pageRange.HasValue)
			{
				// The range is inclusive, so PageFrom 2 and PageTo 4 give a count of 3.
				return this.pageRange.Value.PageTo - this.pageRange.Value.PageFrom + 1;
			}
			return this.pages.Count;
		}
	}
	public override Size PageSize
	{
		get
		{
			return this.pageSize;
		}
		set
		{
			// Setting the page size redoes the full layout, just as SetMargin does.
			this.pageSize = value;
			this.UpdateBoxes();
			this.Paginate();
		}
	}
	public double GetMargin()
	{
		return this.margin;
	}
	public void SetMargin(double margin)
	{
		this.margin = margin;
		this.UpdateBoxes();
		this.Paginate();
	}
	public override IDocumentPaginatorSource Source
	{
		get
		{
			return null;
		}
	}
	private void UpdateBoxes()
	{
		this.bleedBox = new Rect(new Point(0.0, 0.0), this.pageSize);
		this.contentBox = new Rect(this.pageSize);
		// new Rect(size) starts at the origin, and inflating by the negated margin shrinks every
		// side. For example, 800x1000 with margin 50 gives a 700x900 box at (50,50).
		this.contentBox.Inflate(-this.GetMargin(), -this.GetMargin());
	}
	private void MeasureRows()
	{
		this.overflowCells.Clear();
		this.rows.Clear();
		// The DPI scale is passed to every FormattedText so that text is measured as it will
		// render.
		double pixelsPerDip = VisualTreeHelper.GetDpi(MusicPageVisual.CreateDpiSource()).PixelsPerDip;
		double availableWidth = this.pageSize.Width - 2.0 * this.margin;
		Typeface normalTypeface = new Typeface(this.fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
		Typeface boldTypeface = new Typeface(this.fontFamily, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
		// Line height is the font's line spacing times the size, rounded up: 1.2 × 14 = 16.8
		// becomes 17, which makes rowHeight 25.
		this.lineHeight = Math.Ceiling(this.fontFamily.LineSpacing * this.fontSize);
		this.rowHeight = this.lineHeight + 8.0;
		List<MusicSection> sections = this.document.Sections;
		for (int sectionIndex = 0; sectionIndex < sections.Count; sectionIndex++)
		{
			MusicSection section = sections[sectionIndex];
			double[] fractions = this.columnWidths[sectionIndex];
			for (int rowIndex = 0; rowIndex < section.RowCount; rowIndex++)
			{
				int lineCount = 1;
				CellLayout[] cells = new CellLayout[section.ColumnCount];
				for (int columnIndex = 0; columnIndex < section.ColumnCount; columnIndex++)
				{
					MusicCell cell = section[rowIndex, columnIndex];
					if (!string.IsNullOrWhiteSpace(cell.Text))
					{
						// A column gets its section fraction of the width inside the margins,
						// rounded down: 700 × 0.25 gives 175.
						double cellWidth = Math.Floor(availableWidth * fractions[columnIndex]);
						FormattedText text = new FormattedText(cell.Text, Culture, FlowDirection.LeftToRight, cell.Bold ? boldTypeface : normalTypeface, this.fontSize, Brushes.Black, pixelsPerDip);
						if (cell.AllowMultiline)
						{
							// MaxTextWidth makes the text wrap, so Height counts the wrapped
							// lines. A height of 40 with a lineHeight of 17 rounds up to 3 lines,
							// and the tallest cell sets the row.
							text.MaxTextWidth = cellWidth;
							int textLines = (int)Math.Ceiling(text.Height / this.lineHeight);
							lineCount = Math.Max(lineCount, textLines);
						}
						else if (text.WidthIncludingTrailingWhitespace > cellWidth)
						{
							// Text that is not multiline is never wrapped. If it is too wide, its
							// position is recorded, with the section index as the first value.
							this.overflowCells.Add(new CellPosition(sectionIndex, rowIndex, columnIndex));
						}
					}
					// Blank cells still get a layout so that the later columns keep their
					// fractions.
					cells[columnIndex] = new CellLayout(cell, fractions[columnIndex]);
				}
				// Each extra line adds one lineHeight: with 3 lines, 25 + 17 × 2 = 59.
				this.rows.Add(new RowLayout(cells, this.rowHeight + this.lineHeight * (lineCount - 1)));
			}
		}
	}
	private void Paginate()
	{
		this.MeasureRows();
		// Pages are filled only up to the height between the top and bottom margins.
		double availableHeight = this.pageSize.Height - 2.0 * this.GetMargin();
		this.pages = new List<Page>();
		double usedHeight = 0.0;
		Page page = new Page();
		foreach (RowLayout row in this.rows)
		{
			// A page-break row, or a row that would reach the available height, closes the current
			// page. Because the test is >=, a row that exactly fills the page moves to the next
			// one. If the first row triggers this, the closed page is empty.
			if (row.HasPageBreak || usedHeight + row.Height >= availableHeight)
			{
				this.pages.Add(page);
				page = new Page();
				usedHeight = 0.0;
			}
			// Page-break rows end a page but are not placed on any page.
			if (!row.HasPageBreak)
			{
				page.Rows.Add(row);
				usedHeight += row.Height;
			}
		}
		// The last page is always added, so pages holds at least one entry even for a document
		// with no rows.
		this.pages.Add(page);
	}
	private static List<double[]> GetColumnFractions(List<MusicSection> sections)
	{
		List<double[]> fractions = new List<double[]>(sections.Count);
		foreach (MusicSection section in sections)
		{
			// Column widths are read as percentages, so 25 becomes 0.25.
			fractions.Add(section.ColumnWidths.Select(width => width / 100.0).ToArray());
		}
		return fractions;
	}
	public void SetPageRange(System.Windows.Controls.PageRange pageRange)
	{
		// Setting a range does not repaginate; it changes only what GetPage and PageCount report.
		this.pageRange = new Nullable<System.Windows.Controls.PageRange>(pageRange);
	}
	internal sealed class RowLayout
	{
		public RowLayout(CellLayout[] cells, double height)
		{
			this.Cells = cells;
			this.Height = height;
			// A row counts as a page break if any of its cells has the PageBreak type.
			this.HasPageBreak = cells.Any(cell => cell.Cell.CellType == MusicCellType.PageBreak);
		}
		public CellLayout[] Cells;
		public bool HasPageBreak;
		public double Height;
	}
	internal sealed class Page
	{
		public Page()
		{
		}
		public List<MusicDocumentPaginator.RowLayout> Rows = new List<RowLayout>();
	}
	public sealed class CellPosition
	{
		public CellPosition(int index, int row, int column)
		{
			this.SetIndex(index);
			this.Row = row;
			this.Column = column;
		}
		private int index;
		public int GetIndex()
		{
			return this.index;
		}
		private void SetIndex(int index)
		{
			this.index = index;
		}
		public int Row
		{
			get
			{
				return this.row;
			}
			private set
			{
				this.row = value;
			}
		}
		private int row;
		private int column;
		public int Column
		{
			get
			{
				return this.column;
			}
			private set
			{
				this.column = value;
			}
		}
	}
	internal sealed class CellLayout
	{
		public CellLayout(MusicCell cell, double width)
		{
			this.Cell = cell;
			this.Width = width;
		}
		public MusicCell Cell;
		public double Width;
	}
}
