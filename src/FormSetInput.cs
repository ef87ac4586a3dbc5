/*
 * Lets the user paint a square grid of 0/1 cells, handed in and read back as a flat row-major list
 * of side x side values. The constructor sizes the cells, grid and buttons from the side.
 * SetGridData copies the caller's list into m_data, mouse presses and drags write single cells
 * into it, and OnPaint redraws it through TableSmall. GetGridData returns m_data itself, so the
 * edits are read after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// Editor of a square input plane: the left mouse button sets cells, the right one clears them.
	/// </summary>
	public class FormSetInput : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private List<double> m_data;
		private int m_side;
		private int m_cellSize;
		private Rectangle m_gridRect;

		public FormSetInput(int aSide)
		{
			InitializeComponent();

			m_side = aSide;
			// Cells fill about 360 pixels but are never smaller than 3; side 5 gives 72-pixel
			// cells and a 360 x 360 grid at (8, 8), and Max(1, …) keeps side 0 from dividing by
			// zero.
			m_cellSize = Math.Max(3, 360 / Math.Max(1, aSide));
			m_gridRect = new Rectangle(8, 8, m_side * m_cellSize, m_side * m_cellSize);
			m_data = new List<double>(new double[aSide * aSide]);
			ClientSize = new Size(Math.Max(m_gridRect.Right, 160) + 8, m_gridRect.Bottom + 40);
			btnOk.Location = new Point(ClientSize.Width - 160, m_gridRect.Bottom + 8);
			btnCancel.Location = new Point(ClientSize.Width - 80, m_gridRect.Bottom + 8);
		}

		/// <summary>
		/// The plane to edit, as a flat list of side x side values; the list itself is not changed.
		/// </summary>
		public void SetGridData(List<double> aData)
		{
			m_data = new List<double>(aData);
			Invalidate();
		}

		public List<double> GetGridData()
		{
			return m_data;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(72, 24);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "&OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "&Cancel";
			// 
			// FormSetInput
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.DoubleBuffered = true;
			this.Name = "FormSetInput";
			this.Text = "Set input";
			this.ResumeLayout(false);
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// A cleared pattern list leaves nothing to draw.
			if (m_side == 0)
				return;
			TableSmall table = new TableSmall(m_side, m_side, m_data, true, true);
			table.DrawTable(e.Graphics, new Size(0, 0), Layer.CustomColors.green, m_gridRect.X, m_gridRect.Y, m_cellSize);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			SetCell(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			SetCell(e);
		}

		private void SetCell(MouseEventArgs e)
		{
			if (!m_gridRect.Contains(e.X, e.Y) || e.Button == MouseButtons.None)
				return;
			// Row-major index: with side 5 and 72-pixel cells, a press at (225, 153) gives column
			// 217 / 72 = 3 and row 145 / 72 = 2, so index 2 * 5 + 3 = 13.
			int idx = (e.Y - m_gridRect.Y) / m_cellSize * m_side + (e.X - m_gridRect.X) / m_cellSize;
			m_data[idx] = ((e.Button & MouseButtons.Left) == MouseButtons.Left) ? 1 : 0;
			Invalidate(m_gridRect);
		}
	}
}
