/*
 * Edits a grid cell through one ComboBox, which stays hidden until it is laid over the cell being
 * edited. Edit places and shows it and selects the item matching the cell text. A committed user
 * selection sets isEditing and tells the grid that editing began; Commit then writes the combo
 * text to the row, and Abort drops it. Cells are painted as plain text without the combo box.
 * Callers fill the choices through the ComboBox property.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obbetec.Manager.Controls
{
	public class DataGridComboBoxColumn : DataGridColumnStyle
	{
		/// <summary>
		/// Becomes true only after the user commits a selection. While it is false, Commit writes
		/// nothing, and Edit resets the selection from the cell.
		/// </summary>
		private bool isEditing = false;

		private ComboBox comboBox = new ComboBox();
		public ComboBox ComboBox
		{
			get {return comboBox;}
		}

		public DataGridComboBoxColumn()
		{
			comboBox.Visible = false;
			comboBox.SelectedIndex = -1;
		}

		#region base-class operations
		protected override void Abort(int rowNum)
		{
			isEditing = false;
			// A new delegate for the same handler on this instance compares equal, so this removes
			// the subscription added in Edit.
			comboBox.SelectionChangeCommitted -= new System.EventHandler(
				this.ComboBoxSelectionChangeCommitted);
			Invalidate();
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			// Emptying the bounds keeps the combo from covering the cell once the edit ends.
			this.comboBox.Bounds = Rectangle.Empty;
			comboBox.SelectionChangeCommitted -= new System.EventHandler(
				ComboBoxSelectionChangeCommitted);

			if(!isEditing)
				return true;
			isEditing = false;
			try
			{
				// The combo's Text is written, not its SelectedItem. If the write fails, the edit
				// is aborted and false reports the failed commit to the grid.
				this.SetColumnValueAtRow(dataSource, rowNum, comboBox.Text);
			}
			catch(Exception)
			{
				Abort(rowNum);
				return false;
			}
			Invalidate();
			return true;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, 
			bool readOnly, string instantText, bool cellIsVisible)
		{
			string text = Convert.ToString(GetColumnValueAtRow(source, rowNum));

			if(cellIsVisible)
			{
				// Insets 2 pixels on each side, so a 100×20 cell at (10,40) gets a 96×16 combo at
				// (12,42).
				this.comboBox.Bounds = new Rectangle(
					bounds.X + 2, bounds.Y + 2,
					bounds.Width - 4, bounds.Height - 4);
				if(!isEditing)
					this.UpdateComboBoxIndex(text);
				this.comboBox.Visible = true;
				comboBox.SelectionChangeCommitted += new System.EventHandler(
					ComboBoxSelectionChangeCommitted);
			}
			else
			{
				if(!isEditing)
					this.UpdateComboBoxIndex(text);
				this.comboBox.Visible = false;
			}
			if(comboBox.Visible)
				this.DataGridTableStyle.DataGrid.Invalidate(bounds);
		}

		protected override int GetMinimumHeight()
		{
			// The extra 4 pixels make room for the 2-pixel inset on each side.
			return comboBox.PreferredHeight + 4;
		}

		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return comboBox.PreferredHeight + 4;
		}

		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(100, comboBox.PreferredHeight + 4);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, 
			int rowNum)
		{
			Paint(g, bounds, source, rowNum, false);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, 
			int rowNum, bool alignToRight)
		{
			// This overload paints with fixed red background and blue text brushes.
			Paint(g, bounds, source, rowNum, Brushes.Red, Brushes.Blue, false);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, 
			int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			string text = Convert.ToString(GetColumnValueAtRow(source, rowNum));

			Rectangle rect = bounds;
			g.FillRectangle(backBrush, rect);
			// The text is drawn 2 pixels below the cell top.
			rect.Offset(0, 2);
			rect.Height -= 2;
			g.DrawString(text, DataGridTableStyle.DataGrid.Font, foreBrush, rect);
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn(value);
			// The combo moves from its old parent to the new grid, so only one grid hosts it at a
			// time.
			if(comboBox.Parent != null)
			{
				comboBox.Parent.Controls.Remove(comboBox);
			}
			if(value != null)
			{
				value.Controls.Add(comboBox);
			}
		}
		#endregion

		#region event handlers
		private void ComboBoxSelectionChangeCommitted(object sender, EventArgs e)
		{
			isEditing = true;
			base.ColumnStartedEditing(comboBox); 
		}
		#endregion

		#region utility functions
		private void UpdateComboBoxIndex(string text)
		{
			try
			{
				// IndexOf gives -1 for text that is not among the items, which clears the
				// selection.
				comboBox.SelectedIndex = comboBox.Items.IndexOf(text);
			}
			catch(IndexOutOfRangeException)
			{
				comboBox.SelectedIndex = -1;
			}
		}
		#endregion
	}
}
