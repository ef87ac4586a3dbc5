/*
 * Shows a network's outputs in a read-only grid and draws the stored pattern matching the winning
 * output. The constructor stores the list of outputs, fills a one-table DataSet from the [0,0]
 * entry of each output, sizes the grid columns, and selects the row with the largest value. That
 * winner's index drives the Previous/Next buttons, which search Layer.PatternStore for patterns
 * whose ClassIndex equals it. OnPaint then draws the chosen pattern's data as a square table below
 * the "Winner Pattern" label.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace Neocognitron
{
	public class Result : System.Windows.Forms.Form
	{
		#region Visual elements
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Button btnDone;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Other minor member variables
		/// <summary>
		/// Holds the single "Result" table that the grid is bound to; rebuilt by each
		/// UpdateDataGrid call.
		/// </summary>
		private DataSet ds; 
		private ArrayList m_outputs;
		/// <summary>
		/// Data of the pattern currently drawn; stays null until SetNextWPattern finds a match, and
		/// DrawWinnerPattern draws nothing while it is null.
		/// </summary>
		private double[,] m_winnerData;
		private CurrencyManager myCurrencyManager;
		/// <summary>
		/// Position in Layer.PatternStore.Data of the pattern shown; -1 makes the first forward
		/// search start at index 0.
		/// </summary>
		private int m_currentWinnerIdx = -1;
		private double m_max;
		/// <summary>
		/// Output index of the largest value, or -1 when no output is above zero; compared with
		/// each pattern's ClassIndex.
		/// </summary>
		private int m_maxIdx;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbWinner;
		private System.Windows.Forms.Label labelWPattern;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnPrevious;
		private System.Windows.Forms.ImageList imageListIcons;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox tbValue;
		#endregion


		public Result(ArrayList anOutput)
		{
			InitializeComponent();

			m_outputs = anOutput;

			// The grid must be filled first, because SelectRowWidthMax writes tbWinner, and
			// SetNextWPattern does nothing while tbWinner is empty.
			UpdateDataGrid();
			SetNextWPattern(1);
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Result));
            this.dataGrid1 = new System.Windows.Forms.DataGrid();
            this.btnDone = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbWinner = new System.Windows.Forms.TextBox();
            this.tbValue = new System.Windows.Forms.TextBox();
            this.labelWPattern = new System.Windows.Forms.Label();
            this.btnNext = new System.Windows.Forms.Button();
            this.imageListIcons = new System.Windows.Forms.ImageList(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGrid1
            // 
            this.dataGrid1.DataMember = "";
            this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.Location = new System.Drawing.Point(6, 19);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.ReadOnly = true;
            this.dataGrid1.Size = new System.Drawing.Size(213, 224);
            this.dataGrid1.TabIndex = 0;
            // 
            // btnDone
            // 
            this.btnDone.Image = ((System.Drawing.Image)(resources.GetObject("btnDone.Image")));
            this.btnDone.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDone.Location = new System.Drawing.Point(489, 20);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(58, 24);
            this.btnDone.TabIndex = 1;
            this.btnDone.Text = "Done";
            this.btnDone.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // label1
            // 
            this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
            this.label1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.Location = new System.Drawing.Point(6, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "Winner output: ";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(139, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Value: ";
            // 
            // tbWinner
            // 
            this.tbWinner.Location = new System.Drawing.Point(109, 13);
            this.tbWinner.Name = "tbWinner";
            this.tbWinner.Size = new System.Drawing.Size(24, 20);
            this.tbWinner.TabIndex = 4;
            // 
            // tbValue
            // 
            this.tbValue.Location = new System.Drawing.Point(185, 13);
            this.tbValue.Name = "tbValue";
            this.tbValue.Size = new System.Drawing.Size(129, 20);
            this.tbValue.TabIndex = 5;
            // 
            // labelWPattern
            // 
            this.labelWPattern.Location = new System.Drawing.Point(241, 62);
            this.labelWPattern.Name = "labelWPattern";
            this.labelWPattern.Size = new System.Drawing.Size(100, 16);
            this.labelWPattern.TabIndex = 7;
            this.labelWPattern.Text = "Winner Pattern:";
            // 
            // btnNext
            // 
            this.btnNext.Image = ((System.Drawing.Image)(resources.GetObject("btnNext.Image")));
            this.btnNext.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnNext.Location = new System.Drawing.Point(83, 15);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(55, 23);
            this.btnNext.TabIndex = 8;
            this.btnNext.Text = "Next";
            this.btnNext.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // imageListIcons
            // 
            this.imageListIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListIcons.ImageStream")));
            this.imageListIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListIcons.Images.SetKeyName(0, "Arrow Back.ico");
            this.imageListIcons.Images.SetKeyName(1, "Arrow Forward.ico");
            this.imageListIcons.Images.SetKeyName(2, "0123.ico");
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnPrevious);
            this.groupBox1.Controls.Add(this.btnNext);
            this.groupBox1.Location = new System.Drawing.Point(334, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(147, 41);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Navigation";
            // 
            // btnPrevious
            // 
            this.btnPrevious.Image = ((System.Drawing.Image)(resources.GetObject("btnPrevious.Image")));
            this.btnPrevious.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPrevious.Location = new System.Drawing.Point(6, 15);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(71, 23);
            this.btnPrevious.TabIndex = 9;
            this.btnPrevious.Text = "Previous";
            this.btnPrevious.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.dataGrid1);
            this.groupBox2.Location = new System.Drawing.Point(8, 53);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(227, 249);
            this.groupBox2.TabIndex = 10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Outputs";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tbValue);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.tbWinner);
            this.groupBox3.Location = new System.Drawing.Point(8, 5);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(320, 42);
            this.groupBox3.TabIndex = 11;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Winner";
            // 
            // Result
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(559, 325);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelWPattern);
            this.Controls.Add(this.btnDone);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Result";
            this.Text = "Result";
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		#region Event handlers implementation
		private void btnDone_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region Misc
		private void UpdateDataGrid()
		{
			ds = new DataSet(); 
			ManufactureDataTable(ds);
			SetDefaultValues();
			dataGrid1.DataSource = ds; 
			dataGrid1.DataMember = "Result";

			// Passing -1 makes the column sizing measure every row.
			SizeColumnsToContent(dataGrid1, -1);
			SelectRowWidthMax();
		}

		public static void ManufactureDataTable(DataSet ds)
		{
			DataTable dataTable =  new DataTable("Result");
			dataTable.Columns.Add(new DataColumn("Output ID:", typeof(int)));
			dataTable.Columns.Add(new DataColumn("Output value:", typeof(double)));
			ManufacturePrimaryKey(dataTable); 

			ds.Tables.Add(dataTable); 
		}

		public static void ManufacturePrimaryKey(DataTable dt)
		{
			DataColumn[] pk = new DataColumn[1];
			pk[0] = dt.Columns["Output ID:"];
			dt.Constraints.Add(new UniqueConstraint("PK_Result", pk[0]));
			dt.PrimaryKey = pk;
		}

		private void SetDefaultValues()
		{
			if (m_outputs == null)
			{
				return;
			}
			// Starting at 0 with a strict comparison means only positive outputs can win; among
			// equal maxima the highest index wins, since it is met first.
			m_max = 0;
			m_maxIdx = -1;
			int rowsNum = m_outputs.Count;
			// Rows are added from the last output to the first, so grid row r holds output Count -
			// 1 - r.
			for (int idx = rowsNum - 1; idx >= 0; idx--)
			{
				double[,] val = m_outputs[idx] as double[,];
				if (m_max < val[0, 0])
				{
					m_max = val[0, 0];
					m_maxIdx = idx;
				}
				DataRow newRow = ds.Tables["Result"].NewRow();  
				newRow["Output ID:"] = idx; 
				newRow["Output value:"] = val[0, 0];

				ds.Tables["Result"].Rows.Add(newRow);
			}
		}

		/// <summary>
		/// For each column of the "Result" table, takes the widest of the header text and the first
		/// nRowsToScan cell texts in the grid font and sets that plus 4 as the width; -1 scans all
		/// rows, other counts are capped at the row count.
		/// </summary>
		public void SizeColumnsToContent(DataGrid dataGrid, int nRowsToScan)
		{
			// This routine measures column content to determine its width in the datagrid

			// Create a graphics object to use for string-width measuremens
			Graphics g = dataGrid.CreateGraphics();

			// Create a new tablestyle object
			DataGridTableStyle ts = new DataGridTableStyle();

			try
			{
				// Get the dataSet associated with the datagrid
				DataSet ds = (DataSet) dataGrid.DataSource;
				DataTable dt = ds.Tables["Result"];

				// Determine if request is to scan all records for column widths, 
				// (maybe very slow with large datasets)
				if (-1 == nRowsToScan) 
				{
					nRowsToScan = dt.Rows.Count;
				}
				else 
				{
					// or only a certain number if we dont want to waste time
					nRowsToScan = Math.Min(nRowsToScan, dt.Rows.Count);
				}
				// clear existing tablestyles
				dataGrid.TableStyles.Clear();

				// tablestyle must be associated with correct table, using mappingname to achieve this
				ts.MappingName = dt.TableName;

				// Add each column of the table, using computed width and header for maximum width
				DataGridColumnStyle cs;
				foreach (DataColumn col in dt.Columns) 
				{
					// Create a new TextBoxColumn
					cs = new DataGridTextBoxColumn();
				
					// set the mappingname so it draws the right table data
					cs.HeaderText = col.ColumnName;
					cs.MappingName = col.ColumnName;

					// Init the maximum size with the current headertext measurement
					int wid = (int) (g.MeasureString(cs.HeaderText, dataGrid.Font).Width);
				
					// Now check every row for a wider measurement
					int i;
					for(i = 0; i < nRowsToScan; ++i) 
					{
						DataRow row = dt.Rows[i];
						if(row[col.ColumnName] != null)
						{
							int w = (int) (g.MeasureString(row.ItemArray[col.Ordinal].ToString(),
								dataGrid.Font).Width);
							wid = Math.Max(wid, w);
						}
					}
					cs.Width = wid + 4;

					// and Add to the tablestyle
					ts.GridColumnStyles.Add(cs);
				}
				// put the styles back into the grid...
				dataGrid.TableStyles.Add(ts);
			}
			catch (Exception e)
			{
				// Any failure, such as a data source that is not a DataSet, is shown to the user;
				// the graphics object is still released in the finally block.
				MessageBox.Show(e.Message);
			}
			finally
			{
				g.Dispose();
			}
		}

		private void SelectRowWidthMax()
		{
			if (m_maxIdx <= -1)
			{
				return;
			}

			// Converts the output index back to its reversed grid row: with 10 outputs and a
			// winner at 3, row 6 is selected.
			dataGrid1.CurrentRowIndex = m_outputs.Count - 1 - m_maxIdx;
			tbWinner.Text = m_maxIdx.ToString();
			tbValue.Text = m_max.ToString();
		}

		private void BindControl(DataTable myTable)
		{
			myCurrencyManager = (CurrencyManager)BindingContext[myTable];
			myCurrencyManager.Position = 1;
		}

		//////////////////////////////////////////////////////////////////////////
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Drawn after the base paint so the pattern stays on top of the form background.
			DrawWinnerPattern(e.Graphics);
		}

		//////////////////////////////////////////////////////////////////////////
		private void DrawWinnerPattern(Graphics gr)
		{
			if (tbWinner.Text == "")
			{
				return;
			}
			if(m_winnerData == null)
			{
				return;
			}
			
			System.Collections.Generic.List<double> 
                data;
			Layer.NewListFrom2DArray(out data, m_winnerData);
			// The pattern is taken as square: a 19×19 array has Length 361, giving 19 cells per
			// side.
			int layerSize = (int)Math.Sqrt(m_winnerData.Length);
			Size scrollOffset = new Size(0, 0);
			Layer.CustomColors color = Layer.CustomColors.green;
			TableSmall tbl = new TableSmall(layerSize, 
											layerSize, 
											data, 
											false,
											true);
			// dataGrid1.Bottom is measured inside groupBox2, so adding groupBox2.Top gives form
			// coordinates; with the designer values (53 + 243 - 62 - 20) / 19 gives 11 pixels per
			// cell.
			int pixSize = 
                (groupBox2.Top + dataGrid1.Bottom - labelWPattern.Location.Y - 20) / layerSize;
			tbl.DrawTable(gr, 
				scrollOffset, 
				color,
				labelWPattern.Location.X, 
				labelWPattern.Location.Y + labelWPattern.Size.Height + 5,
				pixSize);
		}
		#endregion

		#region Navigation
		private void btnNext_Click(object sender, EventArgs e)
		{
			SetNextWPattern(1);
		}

		private void btnPrevious_Click(object sender, EventArgs e)
		{
			SetNextWPattern(-1);
		}
		#endregion

		/// <summary>
		/// Walks Layer.PatternStore.Data circularly in steps of drift (+1 or -1) from the current
		/// pattern, skipping null entries, until it finds a pattern whose ClassIndex equals the
		/// winner. For example, with 5 patterns, current index 3 and the only match at 1, it visits
		/// 4, then wraps to 0, then stops at 1.
		/// </summary>
		private void SetNextWPattern(int drift)
		{
			if (tbWinner.Text == "")
			{
				return;
			}

			if (Layer.PatternStore.Data.Count == 0)
			{
				return;
			}
			int idx = m_currentWinnerIdx + drift;
			int pos = -1;
			// Reaching the current index again ends the search, so when the current pattern is the
			// only match, the display stays the same.
			while (idx != m_currentWinnerIdx)
			{
				if (idx < 0)
				{
					idx = Layer.PatternStore.Data.Count - 1;
				}
				if (idx >= Layer.PatternStore.Data.Count)
				{
					idx = 0;
				}
				// pos records the first index visited; seeing it again means a full cycle with no
				// match, which also stops the loop when the current index is -1 and can never be
				// reached.
				if (pos == -1)
				{
					pos = idx;
				}
				else if (pos == idx)
				{
					return;
				}
				Pattern pat = 
                    Layer.PatternStore.Data[idx];
				if (pat == null)
				{
					idx += drift;
					continue;
				}
				if (m_maxIdx == pat.ClassIndex)
				{
					m_winnerData = pat.Data;
					m_currentWinnerIdx = idx;
					break;
				}
				else
				{
					idx += drift;
					continue;
				}
			}
			// Repaints so OnPaint draws the newly chosen pattern.
			Invalidate();
		}
	}
}
