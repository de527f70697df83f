using System;
using System.Drawing;
using System.Windows.Forms;

namespace Communicator2.UI
{
	/// <summary>
	/// A table built from its Row children: each Row becomes a table row and the controls in it
	/// its cells, so that the cells line up in columns. Columns of labels, check boxes and radio
	/// buttons are as wide as their widest cell; the other columns share the rest of the width.
	/// Each row is as high as its highest cell, or with identical row heights as the highest row.
	/// </summary>
	public class TableLayoutPanel : System.Windows.Forms.TableLayoutPanel, IControlLayoutInformation
	{
		private bool identicalRowHeights_ = false;
		private Size preferredSize_ = new Size(0, 0);

		public TableLayoutPanel()
		{}

		public void setIdenticalRowHeights(bool identical)
		{
			identicalRowHeights_ = identical;
		}

		void IControlLayoutInformation.myInitLayout()
		{
			Control[] rows = new Control[Controls.Count];
			Controls.CopyTo(rows, 0);
			Controls.Clear();
			int columnN = 0;
			foreach (Control row in rows)
				columnN = Math.Max(columnN, row.Controls.Count);
			int[] widths = new int[columnN];
			int[] heights = new int[rows.Length];
			bool[] stretch = new bool[columnN];
			int stretchN = 0;
			ColumnCount = columnN;
			RowCount = rows.Length;
			for (int r = 0; r != rows.Length; r++)
			{
				Control[] cells = new Control[rows[r].Controls.Count];
				rows[r].Controls.CopyTo(cells, 0);
				for (int c = 0; c != cells.Length; c++)
				{
					Size size = ControlUtil.getControlPreferredSize(cells[c]);
					widths[c] = Math.Max(widths[c], size.Width + cells[c].Margin.Horizontal);
					heights[r] = Math.Max(heights[r], size.Height + cells[c].Margin.Vertical);
					if (!stretch[c] && !(cells[c] is Label || cells[c] is ButtonBase))
					{
						stretch[c] = true;
						stretchN++;
					}
					if (cells[c] is Label)
						((Label)cells[c]).TextAlign = ContentAlignment.MiddleLeft;
					cells[c].Dock = DockStyle.Fill;
					Controls.Add(cells[c], c, r);
				}
				rows[r].Dispose();
			}
			int maxHeight = 0;
			foreach (int height in heights)
				maxHeight = Math.Max(maxHeight, height);
			preferredSize_ = new Size(0, 0);
			ColumnStyles.Clear();
			for (int c = 0; c != columnN; c++)
			{
				ColumnStyles.Add(stretch[c] ? new ColumnStyle(SizeType.Percent, 100f / stretchN) : new ColumnStyle(SizeType.Absolute, widths[c]));
				preferredSize_.Width += widths[c];
			}
			RowStyles.Clear();
			for (int r = 0; r != rows.Length; r++)
			{
				int height = identicalRowHeights_ ? maxHeight : heights[r];
				RowStyles.Add(new RowStyle(SizeType.Absolute, height));
				preferredSize_.Height += height;
			}
		}

		Size IControlLayoutInformation.getPreferredSize()
		{
			return preferredSize_;
		}
	}
}
