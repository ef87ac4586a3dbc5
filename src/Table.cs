/*
 * Draws a grid of numbers into a given rectangle. Values come from a flat row-major list.
 * DrawTable paints each cell's background shaded by its value relative to the largest value, then
 * the value in a small white box, then the grid lines on top. The maximum is recomputed on every
 * draw, so the list may change between draws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Neocognitron
{
    public class Table
    {
        int m_rows;
        int m_columns;
        List<double> m_data;
        /// <summary>
        /// Static, so one Arial 8 font is shared by every Table and created by the first
        /// constructor.
        /// </summary>
        static Font m_font;
        float m_maxValue;

        private int m_round = 3;

        /// <summary>
        /// Values above 5 are capped at 5; zero or below turns rounding off in DrawData.
        /// </summary>
        public int RoundTo
        {
            get { return m_round; }
            set 
            {
                if (value > 5)
                {
                    m_round = 5;
                }
                else
                {
                    m_round = value;
                }
            }
        }


        public int CountRows
        {
            get { return m_rows; }
        }

        public int CountColumns
        {
            get { return m_columns; }
        }

        /// <summary>
        /// m is the column count and n the row count; data must hold at least m times n values, row
        /// after row.
        /// </summary>
        public Table(int m, int n, List<double> data)
        {
            m_columns = m;
            m_rows = n;
            m_data = data;
            if (m_font == null)
                m_font = new Font("Arial", 8);
        }

        public void DrawTable(Graphics gr, Layer.CustomColors aColor, int x, int y, int width, int height)
        {
            // Order matters: the grid lines are drawn last so cell fills do not cover them.
            DrawBackGrounds(gr, x, y, width, height);
            DrawData(gr, aColor, x, y, width, height);
            DrawBorder(gr, x, y, width, height);
        }

        void DrawBackGrounds(Graphics gr, int x, int y, int width, int height)
        {

        }

        void DrawData(Graphics gr, Layer.CustomColors aColor, int x, int y, int width, int height)
        {
            CalcMaxValue();

            // Integer division truncates: width 100 over 3 columns gives 33-pixel cells.
            float cellW = width / m_columns;
            float cellH = height / m_rows;
            for (int i = 0; i < m_rows; ++i)
            {
                for (int j = 0; j < m_columns; ++j)
                {
                    float cellValue = (float)m_data[i * m_columns + j];
                    if (m_round > 0)
                    {
                        cellValue = Round(cellValue, m_round);
                    }
                    string strValue = cellValue.ToString();

                    DrawCellBackGrnd(gr, aColor, cellValue, x + j * cellW, y + i * cellH, cellW, cellH);

                    SizeF stringSize = gr.MeasureString(strValue, m_font);
                    float x_offset = (cellW - stringSize.Width) / 2;
                    float y_offset = (cellH - stringSize.Height) / 2;

                    RectangleF rect = new RectangleF(x + j * cellW + x_offset,
                                                     y + i * cellH + y_offset,
                                                     stringSize.Width, stringSize.Height);

                    gr.FillRectangle(Brushes.White, rect);
                    gr.DrawRectangle(Pens.Black, rect.X, rect.Y, stringSize.Width, stringSize.Height);

                    gr.DrawString(strValue, m_font, Brushes.Black, rect);
                }
            }
        }

        private void DrawCellBackGrnd(Graphics gr, Layer.CustomColors aColor, float cellValue, float x, float y, float width, float height)
        {
            if (aColor == Layer.CustomColors.none)
            {
                return;
            }

			int red = 0;
			int green = 0;
			int blue = 0;
			
			// Negative values are drawn in red by magnitude, whatever colour was asked for.
			if (cellValue < 0)
			{
				cellValue = Math.Abs(cellValue);
				aColor = Layer.CustomColors.red;
			}
			
			int cellValueColor;
			// m_maxValue starts at 0 and only grows with positive values, so an all-negative or
			// all-zero table lands here and paints black.
			if (m_maxValue == 0)
			{
				cellValueColor = 0; // To avoid the situation when all Int. value of Max Cell Size = 0
				// and we have a divider with zero.
			}
			else
			{
				// Scales to 0..255: with maximum 2, a value of 1 gives 127.
				cellValueColor = (int)((cellValue) / m_maxValue * 255d);
			}
			
			// The magnitude of a negative value can exceed the positive maximum, e.g. -4 with
			// maximum 2 gives 510, so it is clamped.
			if (cellValueColor > 255)
			{
				cellValueColor = 255;
			}
			
            // Only one channel is set, so cells range from black to a pure red, green or blue.
            switch (aColor) 
            { 
               case Layer.CustomColors.red : 
                  red = cellValueColor; 
                  break; 
               case Layer.CustomColors.green :  
                  green = cellValueColor; 
                  break; 
               case Layer.CustomColors.blue : 
                  blue = cellValueColor;
                  break; 
            } 
            
            using (SolidBrush backgroundBrush = new SolidBrush(Color.FromArgb(red, green, blue)))
            {
                RectangleF rect = new RectangleF(x, y, width, height);
                gr.FillRectangle(backgroundBrush, rect);
            }
		}

        void DrawBorder(Graphics gr, int x, int y, int width, int height)
        {
            using (Pen pen = new Pen(Color.Black, 1))
            {
                gr.DrawRectangle(pen, x, y, width, height);

                Point p1;
                Point p2;

                // Inner lines use the same truncated step as the cells; the outer rectangle uses
                // the full size, so the last column or row takes the remainder.
                int delta = width / m_columns;
                for (int j = 1; j <= m_columns - 1; ++j)
                {
                    p1 = new Point(x + delta * j, y);
                    p2 = new Point(x + delta * j, y + height);
                    gr.DrawLine(pen, p1, p2);
                }

                delta = height / m_rows;
                for (int i = 1; i <= m_rows - 1; ++i)
                {
                    p1 = new Point(x, y + delta * i);
                    p2 = new Point(x + width, y + delta * i);
                    gr.DrawLine(pen, p1, p2);
                }
            }
        }
        
        /// <summary>
        /// Scales, rounds and scales back: 0.12345 with 3 digits gives 123.45, rounded to 123, then
        /// 0.123.
        /// </summary>
        private float Round(float aValue, int numbers)
        {
        	// for improve speed may be use pre-constant array for such values.
			int multip =(int)Math.Pow(10, numbers);
			int intValue =(int)Math.Round(aValue*multip);
			return (float)intValue/ (float)multip;
		}
        
        /// <summary>
        /// Largest value in the table, but never below 0 because the search starts there.
        /// </summary>
        private void CalcMaxValue()
        {
        	m_maxValue = 0;
        	for (int i = 0; i < m_rows; ++i)
            {
                for (int j = 0; j < m_columns; ++j)
                {
                    float value = (float)m_data[i * m_columns + j];
                    if (value > m_maxValue)
                    {
                    	m_maxValue = value;
                    }
                }
            }
        }
    }
}
