/*
 * Shows a grid of double values, drawn by a Table, in a topmost window. The grid can come from a
 * single value, a list, a square 2D array, or a list of 2D arrays that the user steps through with
 * the Previous and Next menu items or the arrow keys. Each constructor that builds a table calls
 * InitializeComponent first and DefaultConstructor last, and DefaultConstructor needs m_Table
 * already set. A right-click menu saves the values as text. When EnableEdit is set, that menu also
 * opens a panel editor, and its result is written to the weights store under CurrentWeightID and
 * redrawn.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// Display InfoValues.
	/// </summary>
	public class FormInfoValues : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Flat list of the shown values; SaveDataToFile reads it as index j + i * size, where i is
		/// the output line.
		/// </summary>
		List<double> m_data;
		/// <summary>
		/// Set only after an accepted edit, so Data returns null until the Edit dialog has been
		/// confirmed once.
		/// </summary>
		double[,] m_DataTable;
		Table m_Table;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem mnuItemSave;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.MainMenu mainMenu1;
		/// <summary>
		/// Passed to Table.DrawTable on every paint.
		/// </summary>
		public Layer.CustomColors m_bckgrndColor = Layer.CustomColors.none;
		public double[,] Data
		{
			get 
			{
				return m_DataTable;
			}
		}
		FullWeightId m_weightID;
		public FullWeightId CurrentWeightID
		{
			get
			{
				return m_weightID;
			}
			set
			{
				m_weightID = value;
				// The title goes through the Text override below, so an id with at least five
				// underscore-separated parts is reformatted.
				Text = "Info Values - " + WeightID.CreateId( m_weightID );
			}
		}
		/// <summary>
		/// Entries to browse; m_CurrentAWeight indexes it and starts at 0, the entry the
		/// constructor shows.
		/// </summary>
		ArrayList m_AWeights;
		int m_CurrentAWeight = 0;
		private System.Windows.Forms.MenuItem mnuPrevious;
		private System.Windows.Forms.MenuItem mnuNext;
		/// <summary>
		/// Title names, matched to m_AWeights by index.
		/// </summary>
		List< string > m_AWeightsNames;
		private System.Windows.Forms.MenuItem mnuEdit;

		public FormInfoValues( ArrayList aListOfData, List< string > aListOfNames, Layer.CustomColors aColor )
		{
			InitializeComponent();

			m_AWeights = aListOfData;
			m_AWeightsNames = aListOfNames;
			// If the first entry is not a 2D double array the form returns early with no table, and
			// painting leaves it empty.
			if( m_AWeights[ 0 ] is double[ , ] == false )
				return;

			double[ ,] data = ( double[ , ] )m_AWeights[ 0 ];
			Layer.NewListFrom2DArray( out m_data, data );

			// Side length from element count with truncation: 9 elements give 3, and 10 also give
			// 3.
			int size = ( int )Math.Sqrt( data.Length );
			m_bckgrndColor = aColor;
			m_Table = new Table( size, size, m_data );
			
			DefaultConstructor();
		}

		public FormInfoValues( double data, Layer.CustomColors aColor )
		{
			InitializeComponent();
			// Without a menu there is no Previous or Next, and OnKeyDown passes keys straight to
			// the base class.
			Menu = null;

			List< double > listData = new List< double >( 1 );
			listData.Add( data );

			m_data = listData;
			m_bckgrndColor = aColor;
			m_Table = new Table( 1, 1, m_data );

			DefaultConstructor();
		}

		public FormInfoValues( double[ ,] data, Layer.CustomColors aColor )
		{
			InitializeComponent();
			Menu = null;

			int size = ( int )Math.Sqrt( data.Length );
			Layer.NewListFrom2DArray( out m_data, data );
			m_bckgrndColor = aColor;
			m_Table = new Table( size, size, m_data );

			DefaultConstructor();
		}

		public FormInfoValues( double[ ,] data, Layer.CustomColors aColor, int aSize )
		{
			InitializeComponent();
			Menu = null;

			Layer.NewListFrom2DArray( out m_data, data );
			m_bckgrndColor = aColor;
			m_Table = new Table( aSize, aSize, m_data );

			DefaultConstructor();
		}

		public FormInfoValues( List< double > aData, Layer.CustomColors aColor )
		{
			InitializeComponent();
			Menu = null;

			m_data = aData;
			m_bckgrndColor = aColor;
			// The side is fixed at 3 whatever the list length.
			m_Table = new Table( 3, 3, m_data );

			DefaultConstructor();
		}

		public FormInfoValues( List< double > aData, Layer.CustomColors aColor, int aSize )
		{
			InitializeComponent();
			Menu = null;

			m_data = aData;
			m_bckgrndColor = aColor;
			m_Table = new Table( aSize, aSize, m_data );

			DefaultConstructor();
		}

		/// <summary>
		/// Hides Edit until EnableEdit is set and sizes the client area at 50 by 20 pixels per
		/// cell, so a 3 by 3 table gives 150 by 60.
		/// </summary>
		void DefaultConstructor()
		{
			mnuEdit.Visible = false;
			ClientSize = new Size( m_Table.CountColumns * 50, m_Table.CountRows * 20 );
		}

		public override string Text
		{
			get 
			{ 
				return base.Text;
			}
			set 
			{
				// Titles with fewer than five '_' parts are kept as given. For "xwA_Us_2_Uv_0" the
				// result is "Weights A  Us[2] --> Uv[0]". Parts after the fifth are ignored, and
				// if no suffix matches only "Weights " is prefixed.
				string[] splits = value.Split( new char[] { '_' } );
				if( splits.Length < 5 )
				{
					base.Text = value;
					return;
				}

				string text = "Weights ";
				if( splits[0].EndsWith( "wA" ) )
					text += "A  ";
				if( splits[0].EndsWith( "wB" ) )
					text += "B  ";
				if( splits[0].EndsWith( "wC" ) )
					text += "C  ";
				if( splits[0].EndsWith( "wD" ) )
					text += "D  ";

				text += splits[1] + "[" + splits[2] + "] --> " + splits[3] + "[" + splits[4] + "]";
				base.Text = text;
			}
		}

		public bool EnableEdit
		{
			get
			{
				return mnuEdit.Visible;
			}
			set
			{
				mnuEdit.Visible = value;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormInfoValues));
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.mnuItemSave = new System.Windows.Forms.MenuItem();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuPrevious = new System.Windows.Forms.MenuItem();
			this.mnuNext = new System.Windows.Forms.MenuItem();
			this.mnuEdit = new System.Windows.Forms.MenuItem();
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mnuItemSave,
																						 this.mnuEdit});
			// 
			// mnuItemSave
			// 
			this.mnuItemSave.Index = 0;
			this.mnuItemSave.Text = "Save table";
			this.mnuItemSave.Click += new System.EventHandler(this.mnuItemSave_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuPrevious,
																					  this.mnuNext});
			// 
			// mnuPrevious
			// 
			this.mnuPrevious.Index = 0;
			this.mnuPrevious.Text = "<< Previous";
			this.mnuPrevious.Click += new System.EventHandler(this.mnuPrevious_Click);
			// 
			// mnuNext
			// 
			this.mnuNext.Index = 1;
			this.mnuNext.Text = "Next >>";
			this.mnuNext.Click += new System.EventHandler(this.mnuNext_Click);
			// 
			// mnuEdit
			// 
			this.mnuEdit.Index = 1;
			this.mnuEdit.Text = "Edit table";
			this.mnuEdit.Click += new System.EventHandler(this.mnuEdit_Click);
			// 
			// FormInfoValues
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(198, 69);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(100, 100);
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(80, 100);
			this.Name = "InfoValues";
			this.Text = "Info Values";
			this.TopMost = true;

		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			// The background is filled black first, so a form without a table stays black.
			SetStyle( ControlStyles.AllPaintingInWmPaint, true);
			e.Graphics.FillRectangle( Brushes.Black, ClientRectangle );
			if( m_Table != null )
				m_Table.DrawTable( e.Graphics, m_bckgrndColor, 0, 0, ClientSize.Width, ClientSize.Height );
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// OnPaint scales the table to ClientSize, so each resize needs a full repaint.
			Invalidate();
		}

        protected override void OnMouseDown( MouseEventArgs e )
		{
			if((e.Button & MouseButtons.Right) == MouseButtons.Right)
			{
				contextMenu1.Show(this, new Point( e.X, e.Y ) );
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Forms built from a single value, array or list have no menu and so no key
			// navigation.
			if( Menu == null )
			{
				base.OnKeyDown (e);
				return;
			}

			switch( e.KeyCode )
			{
				case Keys.Up:
				case Keys.Right:
					NextAWeight( 1 );
					break;
				case Keys.Left:
				case Keys.Down:
					NextAWeight( -1 );
					break;
			}
		}
		/// <summary>
		/// Wraps around: with 4 entries, 3 + 1 gives 0 and 0 - 1 gives 3. An entry that is not a 2D
		/// array still moves the index but leaves the display as it was.
		/// </summary>
		void NextAWeight( int drift )
		{
			m_CurrentAWeight += drift;
			if( m_CurrentAWeight >= m_AWeights.Count )
				m_CurrentAWeight = 0;
			if( m_CurrentAWeight < 0 )
				m_CurrentAWeight = m_AWeights.Count - 1;
			if( m_AWeights[ m_CurrentAWeight ] is double[ , ] == false )
				return;
			
			double[ ,] data = ( double[ , ] )m_AWeights[ m_CurrentAWeight ];
			Layer.NewListFrom2DArray( out m_data, data );
			int size = ( int )Math.Sqrt( data.Length );

			m_Table = new Table( size, size, m_data );
			// This title also passes through the Text override, so a name with five or more '_'
			// parts is reformatted.
			Text = "Info Value - " + m_AWeightsNames[ m_CurrentAWeight ];
			Invalidate();
		}
		
		private void mnuNext_Click(object sender, EventArgs e)
		{
			NextAWeight( 1 );
		}

		private void mnuPrevious_Click(object sender, EventArgs e)
		{
			NextAWeight( -1 );
		}

		private void mnuItemSave_Click(object sender, EventArgs e)
		{
			saveFileDialog1.Title = "Specify Destination Filename";
			saveFileDialog1.Filter = "Text Files|*.txt";
			saveFileDialog1.FilterIndex = 1;
			saveFileDialog1.OverwritePrompt = true;
			if(saveFileDialog1.ShowDialog() != DialogResult.Cancel)
			{
				SaveDataToFile( saveFileDialog1.FileName );
				MessageBox.Show("Table saved successfully.");
			}
		}

		/// <summary>
		/// Writes the side length, then one "{v, v, }," line per row. Zero is written as "0.0" and
		/// other values use double's default string form, so a 2 by 2 [1,0;0,2] gives "2", "{1,
		/// 0.0, },", "{0.0, 2, },".
		/// </summary>
		void SaveDataToFile( string aFileName )
		{
			System.IO.StreamWriter streamOut;
			streamOut = new System.IO.StreamWriter(aFileName);
			// Truncated root, so a count that is not a perfect square writes only the leading
			// square block.
			int size = ( int )Math.Sqrt( m_data.Count );
			streamOut.WriteLine(size);
			for (int i = 0; i < size; i++)
			{
				streamOut.Write("{");
				for (int j = 0; j < size; j++)
				{
					double val = m_data[j + i * size];
					if (val == 0)
					{
						streamOut.Write("0.0, ");
					}
					else
					{
						streamOut.Write(val + ", ");
					}
				} // end j
				streamOut.WriteLine("},");
			} // end i
			streamOut.Close();
		}

		private void mnuEdit_Click(object sender, EventArgs e)
		{
			using( FormPanelEditor formPanelEditor = new FormPanelEditor() )
			{
				double[,] data;
				Layer.New2DArrayFromList( out data, m_data );
				formPanelEditor.Data = data;
				if( formPanelEditor.ShowDialog() == DialogResult.OK )
				{
					m_DataTable = formPanelEditor.Data;
					// Without a weight id the edited array is kept in Data, but the drawn table is
					// left as it was.
					if( m_weightID != null )
					{
						// If the store rejects the update, a message is shown and the display
						// keeps the old values.
						if( !Layer.WeightsStore.UpdateItem( m_weightID, formPanelEditor.Data ) )
							MessageBox.Show( "Error: New weights can't save to weights store!", "Error" );
						else
						{
							m_DataTable = formPanelEditor.Data;
							Layer.NewListFrom2DArray( out m_data, m_DataTable );
							int size = ( int )Math.Sqrt( m_DataTable.Length );

							m_Table = new Table( size, size, m_data );
							Invalidate();
						}
					}
				}
			}
		}
	}
}
