using System;
using System.Windows.Forms;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// A grid table style whose columns share the grid's width, each keeping its proportion,
	/// whenever the grid is resized.
	/// </summary>
	public class AutoResizeDataGridTableStyle : DataGridTableStyle
	{
		public void OnDataGridResize(object sender, EventArgs e)
		{
			DataGrid grid = sender as DataGrid;
			int total = 0;
			foreach(DataGridColumnStyle column in GridColumnStyles)
				total += column.Width;
			int width = grid.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 4;
			if(RowHeadersVisible)
				width -= RowHeaderWidth;
			if(total <= 0 || width <= 0)
				return;
			// The last column takes what the rounding leaves over.
			int left = width;
			for(int i = 0; i < GridColumnStyles.Count; i++)
			{
				DataGridColumnStyle column = GridColumnStyles[i];
				int columnWidth = (i == GridColumnStyles.Count - 1) ? left : column.Width * width / total;
				left -= columnWidth;
				column.Width = columnWidth;
			}
		}
	}
}
