/*
 * Editor dialog for a square layer of numbers, shown as a grid of text boxes up to 25 by 25. The
 * size comes from the read-only size box, which the Data setter or a loaded file sets, and
 * GeneratePanel rebuilds the grid from it and from m_DataTable. The boxes are the working copy:
 * Save writes them to a text file and Open fills them. OK parses them back into m_DataTable, so
 * Data holds the edited values only after OK.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;

namespace Neocognitron
{
    public partial class FormPanelEditor : Form
    {
    	
        const int KMaxLayerSize = 25;
        
    	/// <summary>
    	/// Row-major: the box for row i, column j sits at index i * m_LayerSize + j.
    	/// </summary>
    	List<TextBox> m_textboxes;
    	
    	private int m_LayerSize;
    	/// <summary>
    	/// Size of the grid currently on the form, used by GeneratePanel to remove exactly the
    	/// boxes it created last time.
    	/// </summary>
    	private int m_LayerSizeOld;
    	private double[,] m_DataTable;
    	
    	public double[,] Data
    	{
    		get
    		{
    			return m_DataTable;
    		}
    		set
    		{
    			m_DataTable = value;
    			// The array is taken as square: a 5 by 5 array has Length 25, giving size 5.
    			m_LayerSize = (int)Math.Sqrt(m_DataTable.Length);
    			txtLayerSize.Text = Convert.ToString(m_LayerSize);
    			// GeneratePanel reads the size back from the text box, so the text must be set
    			// first.
    			GeneratePanel();
    		}
    	}
    	
    	private Color m_defaultBackGrnd = Color.Yellow;
    	private Color m_modifiedBackGrnd = Color.YellowGreen;
    	
        public FormPanelEditor()
        {
            InitializeComponent();
        }

        void btnGenerate_Click(object sender, EventArgs e)
        {
        	// A fresh array is all zeros, so every box shows "0" with the default colour.
        	m_DataTable = new double[m_LayerSize, m_LayerSize];
            GeneratePanel();
        }
        
        private void GeneratePanel()
        {
        	m_LayerSizeOld = m_LayerSize;
        	// The text box is the source of the size; anything above KMaxLayerSize is clamped
        	// below.
        	m_LayerSize = Convert.ToInt32(txtLayerSize.Text);
        	
        	if (m_LayerSize > KMaxLayerSize)
            {
                MessageBox.Show("Max. size of a Layer = " + KMaxLayerSize.ToString(), "Warrning");
                txtLayerSize.Text = Convert.ToString(KMaxLayerSize);
                m_LayerSize = KMaxLayerSize;
            }
        	
        	// Layout stays suspended while up to 625 boxes are removed and added, and resumes at
        	// the end.
        	SuspendLayout();
        	
        	// remove all old text boxes from the form
        	if (m_textboxes != null)
        	{
        		for (int i = 0; i < m_LayerSizeOld; ++i)
        		{
        			for (int j = 0; j < m_LayerSizeOld; ++j)
        			{
        				TextBox txt = m_textboxes[i * m_LayerSizeOld + j];
        				Controls.Remove(txt);
        				txt.Dispose();
        			}
        		}
        		m_textboxes.Clear();
        	}
        	
        	// create a new collection for Text Box 's
        	m_textboxes = new List<TextBox>();
        	
        	// Create new text boxes
            for (int i = 0; i < m_LayerSize; ++i)
            {
                for (int j = 0; j < m_LayerSize; ++j)
                {
                    TextBox txt = new TextBox();
                    // Boxes are 40 by 20 pixels from (15, 50), matching the offsets DrawLabels
                    // uses for the column and row numbers.
                    txt.Location = new Point(15 + j * 40, 50 + i * 20);
                    // Row times 100 plus column stays unique because j is below 100; row 2, column
                    // 3 gives 203.
                    int index = i*100 + j;
                    txt.Name = "txt" + index.ToString();
                    txt.Size = new Size(40, 20);
                    txt.TabIndex = index;
                    
                    if (m_DataTable == null)
                    {
                    	txt.Text = "0.0";
                    	txt.BackColor = m_defaultBackGrnd;
                    }
                    else
                    { 
                    	txt.Text = m_DataTable[i, j].ToString();
                    	// Only the exact texts "0" and "0.0" count as zero for colouring; "0.00"
                    	// gets the modified colour.
                    	if (txt.Text == "0" || txt.Text == "0.0")
                    	{
                    		txt.BackColor = m_defaultBackGrnd;
                    	}
                    	else
                    	{
                    		txt.BackColor = m_modifiedBackGrnd;
                    	}
                    }
                    txt.TextChanged += new EventHandler(txt1TextBox_TextChanged);
					Controls.Add(txt);
					
					m_textboxes.Add(txt);
                }
            }

            // Изменяем размер формы панели
            TextBox lastTxtBox;
            Size sizePanel;
            int totalH;
            int totalW;
            // The form grows to fit the last box but never shrinks: for size 25 the last box is at
            // (975, 530), so the panel needs 1025 by 550.
            if (m_LayerSize > 0 && m_textboxes.Count >0)
            {
            	lastTxtBox = m_textboxes[m_textboxes.Count - 1];
            	if (lastTxtBox != null)
            	{
            		Point p = lastTxtBox.Location;
            		sizePanel = new Size(p.X + lastTxtBox.Size.Width + 10, lastTxtBox.Location.Y + lastTxtBox.Size.Height);
            		totalH = Math.Max(sizePanel.Height, Size.Height);
            		totalW = Math.Max(sizePanel.Width, Size.Width);
            		Size = new Size(totalW, totalH);
            	}
            }
            this.Text = "Panel Editor";
            
            ResumeLayout();
        }
        
        /// <summary>
        /// Recolours a box on every edit, including text set later by SetLine.
        /// </summary>
        void txt1TextBox_TextChanged(object sender, EventArgs e)
        {
        	TextBox txt = sender as TextBox;
        	if (txt != null)
        	{
        		if (txt.Text == "0" || txt.Text == "0.0")
        		{
        			txt.BackColor = m_defaultBackGrnd;
        		}
        		else
        		{
        			txt.BackColor = m_modifiedBackGrnd;
        		}
        	}
        	
        }
        
        #region On Paint Area

        
        /// <summary>
        /// Column numbers go above the grid at y 35 and row numbers at x 1, each offset to line up
        /// with the text boxes.
        /// </summary>
        private void DrawLabels(Graphics gr)
        {
        	// Маркируем колонки
        	for (int i = 0; i < m_LayerSize; ++i)
        	{
        		string num = i.ToString();
				gr.DrawString(num, this.Font, Brushes.Black, new PointF(23 + i * 40, 35));
			}
        	// Маркируем строки
        	for (int i = 0; i < m_LayerSize; ++i)
        	{
        		string num = i.ToString();
				gr.DrawString(num, this.Font, Brushes.Black, new PointF(1, 53 + i * 20));
			}
    	}
		#endregion
		

		protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawLabels(e.Graphics);
		}

		void btnOpen_Click(object sender, EventArgs e)
		{
			string path = Directory.GetCurrentDirectory();
				
			openFileDialog1.InitialDirectory = path;
			openFileDialog1.Title = "Select a File";
			openFileDialog1.Filter = "Text Files|*.txt";
				
			if (openFileDialog1.ShowDialog() != DialogResult.Cancel)
			{
				OpenDataFile(openFileDialog1.FileName);
				Text = "Panel Editor - " + openFileDialog1.FileName;
			}
			else
			{
				Text = "Panel Editor";	
			}
		}

		void btnSave_Click(object sender, EventArgs e)
		{
			saveFileDialog1.Title = "Specify Destination Filename";
			saveFileDialog1.Filter = "Text Files|*.txt";
			saveFileDialog1.FilterIndex = 1;
			saveFileDialog1.OverwritePrompt = true;
			
			if (saveFileDialog1.ShowDialog() != DialogResult.Cancel)
			{
				SaveDataToFile(saveFileDialog1.FileName);
				Text = "Panel Editor - " + saveFileDialog1.FileName;
			}
		}
		
		private void SaveDataToFile(string aFileName)
		{
			if ( m_textboxes == null )
			{
				MessageBox.Show("Data missing! Please, enter data.", "Error");
				return;
			}
			
			// The save dialog has already asked whether an existing file may be replaced.
			if (File.Exists(aFileName) && !saveFileDialog1.OverwritePrompt)
			{
				MessageBox.Show("File exists! Please, enter another name of data file.", "Error");
				return;
			}
			
		    StreamWriter writer = new StreamWriter(aFileName);
		    // File format: the size on the first line, then one line per row as "{v, v, }," with a
		    // separator after each value; SetLine relies on exactly this layout.
		    writer.WriteLine(txtLayerSize.Text); // for first save a size of table
		    
            for (int i = 0; i < m_LayerSize; ++i)
            {
            	writer.Write("{");
                for (int j = 0; j < m_LayerSize; ++j)
                {
                    TextBox txt = m_textboxes[i * m_LayerSize + j];
                    writer.Write(txt.Text + ", ");
                }
                writer.WriteLine("},");
            }
            
		    writer.Close();
		}
		
		/// <summary>
		/// The file's size must equal the current grid size; a different size aborts with a warning
		/// before any box changes.
		/// </summary>
		private void OpenDataFile(string aFileName)
		{
			StreamReader reader = new StreamReader(aFileName);
			try
			{
				string line;
				int strConunt = 0;
				int lineIndex = 0;
				while((line = reader.ReadLine()) != null)
				{
					if (strConunt == 0)
					{
						strConunt = Convert.ToInt32(line); // Set size of Layer
						if (strConunt != m_LayerSize)
						{
							reader.Close();
							string msg = "Don't equal the current size and the size of input array! File contains array with size: " + strConunt.ToString() + "x" + strConunt.ToString();
	                        MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
	                        return;
						}
						txtLayerSize.Text = line;
						// Rebuilds an all-zero grid so rows missing from the file stay zero.
						btnGenerate_Click(this, new EventArgs()); // create an empty new layer
					}
					else
					{
						SetLine(lineIndex, line);
						++lineIndex;
					}
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentOutOfRangeException)
			{
				// A first line that is no size, or more rows or values than the panel holds.
				MessageBox.Show("Bad file format!", "Error");
			}
			finally
			{
				reader.Close();
			}
		}
		
		/// <summary>
		/// Splits a row on ", ": the first value starts after the opening brace at index 1, each
		/// later one two characters after the previous match. For "{1, 0.5, }," the matches are at
		/// 2 and 7, giving "1" and "0.5".
		/// </summary>
		private void SetLine(int aLineIndex, string aLine)
		{
			MatchCollection matchies;
			int[] startIndex = new int[KMaxLayerSize];
        	Regex regEx = new Regex(", ",RegexOptions.IgnoreCase);
        	matchies = regEx.Matches(aLine);
        	
        	int s = 0;
        	foreach (Match match in matchies)
			{
				startIndex[s] = match.Index;

				TextBox txt = m_textboxes[aLineIndex * m_LayerSize + s];
				int substrFirst;
				if (s == 0)
				{
					substrFirst = 1;
				}
				else
				{
					substrFirst = matchies[s-1].Index + 2;
				}
				string value = aLine.Substring(substrFirst, match.Index - substrFirst);
				txt.Text = value;
				
				if (value != "0" && value != "0.0")
				{
					txt.BackColor = m_modifiedBackGrnd;
				}
				
				++s;
			}

		}

		void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
		
		void btnOK_Click(object sender, EventArgs e)
		{
			UpdateDataTable();
			// The table is rebuilt before setting DialogResult, since that closes the modal dialog
			// and the caller then reads Data.
			DialogResult = DialogResult.OK;
		}
		
		/// <summary>
		/// Parses every box into a new table of the current size; commas become dots and the format
		/// fixes the dot as decimal separator, so "0,5" and "0.5" both give 0.5 under any system
		/// culture.
		/// </summary>
		public void UpdateDataTable()
		{
			m_DataTable = new double[m_LayerSize, m_LayerSize];
			for (int i = 0; i < m_LayerSize; ++i)
		    {
                for (int j = 0; j < m_LayerSize; ++j)
                {
                    TextBox txt = m_textboxes[i * m_LayerSize + j];
                    
                    // для того, чтобы избежать проблемы с запятой и точкой в разных системах
                    string s = txt.Text.Replace(",", ".");
                    NumberFormatInfo numFormat = new NumberFormatInfo();
                    numFormat.NumberDecimalSeparator = ".";
                    numFormat.NumberGroupSeparator = " ";
                    
                    m_DataTable[i, j] = Convert.ToDouble(s, numFormat);
                }
    		}
		}
    }
}
