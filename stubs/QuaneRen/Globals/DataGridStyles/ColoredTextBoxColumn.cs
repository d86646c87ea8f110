// Stand-in for the host platform's grid column (QuaneRen.Globals.DataGridStyles.ColoredTextBoxColumn):
// a text column that, with ShowSelect, paints the current row in the selection colours.
using System.Drawing;
using System.Windows.Forms;

namespace QuaneRen.Globals.DataGridStyles
{
	public class ColoredTextBoxColumn : DataGridTextBoxColumn
	{
		private bool _showSelect;

		public bool ShowSelect
		{
			set { _showSelect = value; }
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum,
			Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			if (_showSelect && source != null && rowNum == source.Position)
			{
				backBrush = SystemBrushes.Highlight;
				foreBrush = SystemBrushes.HighlightText;
			}
			base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
		}
	}
}
