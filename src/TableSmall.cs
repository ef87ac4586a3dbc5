/*
 * Paints one square plane of layer output values as shaded cells scaled by the plane's largest
 * value. DrawTable fills every cell background first, then draws the optional white grid, then the
 * optional orange border, all shifted by the scroll offset. A cell's brightness in one colour
 * channel is its share of that maximum. The data list is read row by row, so it must hold at least
 * rows × columns values.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// A representation of a single table of data
	/// The data is from one output of a single cell layer
	/// since this is (n)x(n), where n=5, n=7, n=13, n=19 for
	/// Uc0, UG, Usx, Ucx respectively, it must be small
	/// hence TableSmall
	/// </summary>
	public class TableSmall
	{
		private int m_rows;
		private int m_columns;
		private List<double> m_data;
		private bool m_grid;
		private bool m_border;

		private float m_maxValue;

		/// <summary>
		/// The first count sets the columns and the second the rows; Layer passes its size for
		/// both.
		/// </summary>
		public TableSmall(int m, int n, List<double> data, bool grid, bool border)
		{
			m_columns = m;
			m_rows = n;
			m_data = data;
			m_grid = grid;
			m_border = border;
		}

		public void DrawTable(Graphics gr, Size scrollOffset, Layer.CustomColors aColor, int x, int y, int pixelSize)
		{
			// Cell size times cell count gives the table size in pixels; for example, 3-pixel
			// cells on a 19-wide plane give 57.
			DrawTable(gr, scrollOffset, aColor, x, y, pixelSize * m_columns, pixelSize * m_rows);
		}
		public void DrawTable(Graphics gr, Size scrollOffset, Layer.CustomColors aColor, int x, int y, int width, int height)
		{
			DrawBackGrounds(gr, scrollOffset, aColor, x, y, width, height);
			DrawGrid(gr, scrollOffset, x, y, width, height);
			DrawBorder(gr, scrollOffset, x, y, width, height);
		}
		private void DrawBackGrounds(Graphics gr, Size scrollOffset, Layer.CustomColors aColor, int x, int y, int width, int height)
		{
			CalcMaxValue();
			// Integer division happens before the float conversion, so width 58 over 19 columns
			// gives cells of 3 pixels.
			float dx = width / m_columns;
			float dy = height / m_rows;
			float d;

			for(int i=0; i<m_rows; i++)
			{
				for(int j=0; j<m_columns; j++)
				{
					d=0;
					// Row-major index: cell (i, j) is element i*columns + j.
					d = (float) m_data[i*m_columns +j];
					DrawCellBackGrnd(gr, scrollOffset, aColor, d, x+ j*dx, y + i*dy, dx, dy);
				}
			}
		}
		private void DrawCellBackGrnd(Graphics gr, Size scrollOffset, Layer.CustomColors aColor, float cellValue, 
			float x, float y, float width, float height)
		{
			//if aColor == none the cell background is not drawn
			if(aColor == Layer.CustomColors.none )
			{
				return;
			}

			int r=0, g=0, b=0;

			// A negative value is drawn by its magnitude in red, whatever colour was requested.
			if(cellValue < 0)
			{
				cellValue =  Math.Abs(cellValue);
				aColor = Layer.CustomColors.red;
			}

			int i; 
			// A zero maximum, when no value is positive, gives black instead of dividing by zero.
			if(m_maxValue == 0)
				i = 0;
			else
				i=(int) ((cellValue / m_maxValue) * 255);

			// A negative value can be larger in magnitude than the positive maximum, and
			// Color.FromArgb rejects channels above 255; for example, -8 against a maximum of 4
			// gives 510, which is clamped to 255.
			if(i > 255)
				i=255;

			switch(aColor)
			{
				case Layer.CustomColors.red:
					r = i;
					break;
				case Layer.CustomColors.green:
					g = i;
					break;
				case Layer.CustomColors.blue:
					b = i;
					break;
			}
			using(SolidBrush brsh = new SolidBrush(Color.FromArgb(r, g, b)))
			{
				RectangleF rect = new RectangleF(x + scrollOffset.Width, 
					                             y + scrollOffset.Height, 
					                             width, 
					                             height);
				gr.FillRectangle(brsh, rect);
			}
		}
		
		
		private void DrawGrid(Graphics gr, Size scrollOffset, int x, int y, int width, int height)
		{
			//draw white grids
			if(!m_grid)
				return;

			Point pt1; Point pt2;
			int lineSpace;
			using(Pen pen = new Pen(Color.White, 1))
			{
				// Lines fall at multiples of the truncated cell width, so they line up with the
				// cell positions.
				lineSpace = width / m_columns;
				for(int i=1; i<m_columns; ++i)
				{
					pt1 = new Point(x + (lineSpace * i) , y) + scrollOffset;
					pt2 = new Point(x + (lineSpace * i) , y + height) + scrollOffset;
					gr.DrawLine(pen, pt1, pt2);
				}
				lineSpace = height / m_rows;
				for(int i=1; i< m_rows; ++i)
				{
					pt1 = new Point(x, y+(lineSpace * i)) + scrollOffset;
					pt2 = new Point(x + width, y+(lineSpace * i)) + scrollOffset;
					gr.DrawLine(pen, pt1, pt2);
				}
			}
		}
		private void DrawBorder(Graphics gr, Size scrollOffset, int x, int y, int width, int height)
		{
			if(m_border)
				gr.DrawRectangle(Pens.DarkOrange, x + scrollOffset.Width, y + scrollOffset.Height, width, height);
		}

		private void CalcMaxValue()
		{
			// The maximum starts at zero, so only positive values can raise it.
			m_maxValue = 0;

			for(int i=0; i<m_rows; i++)
			{
				for(int j=0; j<m_columns; j++)
				{
					float d = (float) m_data[i*m_columns +j];
					if (d > m_maxValue)
						m_maxValue = d;
				}
			}
		}
	}
}
