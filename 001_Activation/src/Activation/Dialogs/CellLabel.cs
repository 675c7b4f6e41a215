/*
 * Builds a WPF label that shows one music cell, copying the cell's text, alignment, colour,
 * boldness and underline flags into label properties in the constructor. The cell is kept in a
 * private field and returned by GetCell, so callers can map the label back to its cell.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Activation.Dialogs
{
	internal sealed partial class CellLabel : Label, ICellView
	{
		/// <summary>
		/// Registering with AffectsArrange and AffectsRender makes WPF re-arrange and redraw the
		/// label whenever this flag changes; it defaults to false.
		/// </summary>
		public static readonly DependencyProperty UnderlineProperty = DependencyProperty.Register(StringTable.Get(-2074878735), typeof(bool), typeof(CellLabel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty DoubleUnderlineProperty = DependencyProperty.Register(StringTable.Get(-2074878751), typeof(bool), typeof(CellLabel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

		public CellLabel(RenneTo.MusicEditor.Core.MusicCell cell)
		{
			this.InitializeComponent();
			// A null cell leaves every default in place, and GetCell then returns null.
			if (cell == null)
			{
				return;
			}
			this.SetCell(cell);
			// Blank and page-break cells leave the label empty; every other cell type shows its
			// Text.
			if (cell.CellType != RenneTo.MusicEditor.Core.MusicCellType.Blank && cell.CellType != RenneTo.MusicEditor.Core.MusicCellType.PageBreak)
			{
				base.Content = cell.Text;
			}
			// Label has no wrapping property of its own, so the choice is kept in the textWrapping
			// field.
			if (cell.AllowMultiline)
			{
				this.SetTextWrapping(TextWrapping.Wrap);
			}
			this.HorizontalContentAlignment = cell.Alignment;
			this.Margin = new Thickness(0.0);
			base.Padding = SectionGridBuilder.CellPadding;
			this.Foreground = new SolidColorBrush(cell.FontColor);
			if (cell.Bold)
			{
				this.FontWeight = FontWeights.Bold;
			}
			this.Underline = cell.Underline;
			this.DoubleUnderline = cell.DoubleUnderline;
		}

		public bool Underline
		{
			get
			{
				return (bool)base.GetValue(UnderlineProperty);
			}
			set
			{
				base.SetValue(UnderlineProperty, value);
			}
		}

		public bool DoubleUnderline
		{
			get
			{
				return (bool)base.GetValue(DoubleUnderlineProperty);
			}
			set
			{
				base.SetValue(DoubleUnderlineProperty, value);
			}
		}

		private TextWrapping GetTextWrapping()
		{
			return this.textWrapping;
		}

		private void SetTextWrapping(TextWrapping value)
		{
			this.textWrapping = value;
		}

		public RenneTo.MusicEditor.Core.MusicCell GetCell()
		{
			return this.cell;
		}

		private void SetCell(RenneTo.MusicEditor.Core.MusicCell value)
		{
			this.cell = value;
		}

		private TextWrapping textWrapping;

		private RenneTo.MusicEditor.Core.MusicCell cell;
	}
}
