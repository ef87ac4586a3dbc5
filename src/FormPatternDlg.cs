/*
 * Lets the user view, edit, create, load and save a list of Pattern objects, and hands the result
 * to Layer.PatternStore.Data. The list m_data and the one-table DataSet shown in the grid are kept
 * in step by position. UpdateDataGrid copies the list into rows, and UpdatePatternsList copies row
 * values back into the list and publishes it to the store; OK and Save both do that first.
 * Selecting a row flattens that pattern's matrix into m_CurrentPattern, which OnPaint draws left
 * of the grid. Clicking the drawing opens FormSetInput and writes the edited cells back into the
 * selected Pattern. Files hold the whole list as one BinaryFormatter graph and are read through
 * PatternBinder, which admits only a fixed set of types.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Neocognitron
{
	/// <summary>
	/// Dialog for setting patterns.
	/// </summary>
	public class FormPatternDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label labelPattern;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnOpen;
		private System.ComponentModel.Container components;
		private System.Data.DataSet ds;
		private System.Windows.Forms.Button btnNew;
		/// <summary>
		/// Cells of the selected pattern as one flat list, made from its square matrix by
		/// Layer.NewListFrom2DArray; DrawPattern and the edit dialog take the side as the square
		/// root of the count.
		/// </summary>
		private System.Collections.Generic.List<double> m_CurrentPattern;
    /// <summary>
    /// Screen area of the last drawn pattern; a mouse-up inside it opens the editor, and while it
    /// is still the empty default rectangle no click can hit it.
    /// </summary>
    private System.Drawing.Rectangle m_patternRegion;
    private System.Windows.Forms.CurrencyManager myCurrencyManager;
    private System.Windows.Forms.GroupBox gbTrainingPatterns;
    private System.Windows.Forms.Button btnClearList;

    /// <summary>
    /// Patterns shown in the grid, one per row in the same order. After construction with a
    /// non-empty store, or after a load, this is the very list held by Layer.PatternStore.Data, so
    /// changes made to it in place reach the store even when the dialog is cancelled.
    /// </summary>
    System.Collections.Generic.List<Pattern> m_data;

    /// <summary>
    /// Stays null until the store supplies a non-empty list or New, Open, Save or OK sets it.
    /// </summary>
    public System.Collections.Generic.List<Pattern> Data
    {
      get
      {
        return m_data;
      }
    }


    /// <summary>
    /// Creates a new dialog for seting pattern.
    /// </summary>
    public FormPatternDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The table must exist before SetDefaultPatterns fills it, and DataSource must be set
			// before SizeColumnsToContent, which reads the DataSet back from the grid.
			ds = new DataSet();
			InitDataTable(ds);
			SetDefaultPatterns();

			dataGrid1.DataSource = ds;
			dataGrid1.DataMember = "Patterns";
			SizeColumnsToContent(dataGrid1,-1);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPatternDlg));
        this.dataGrid1 = new System.Windows.Forms.DataGrid();
        this.btnOk = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.labelPattern = new System.Windows.Forms.Label();
        this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
        this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
        this.btnSave = new System.Windows.Forms.Button();
        this.btnOpen = new System.Windows.Forms.Button();
        this.btnNew = new System.Windows.Forms.Button();
        this.gbTrainingPatterns = new System.Windows.Forms.GroupBox();
        this.btnClearList = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
        this.gbTrainingPatterns.SuspendLayout();
        this.SuspendLayout();
        // 
        // dataGrid1
        // 
        this.dataGrid1.DataMember = "";
        this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
        this.dataGrid1.Location = new System.Drawing.Point(10, 19);
        this.dataGrid1.Name = "dataGrid1";
        this.dataGrid1.Size = new System.Drawing.Size(340, 176);
        this.dataGrid1.TabIndex = 0;
        this.dataGrid1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGrid1_MouseUp);
        this.dataGrid1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dataGrid1_KeyPress);
        this.dataGrid1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGrid1_KeyUp);
        // 
        // btnOk
        // 
        this.btnOk.Image = ((System.Drawing.Image)(resources.GetObject("btnOk.Image")));
        this.btnOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnOk.Location = new System.Drawing.Point(312, 236);
        this.btnOk.Name = "btnOk";
        this.btnOk.Size = new System.Drawing.Size(48, 24);
        this.btnOk.TabIndex = 1;
        this.btnOk.Text = "&OK";
        this.btnOk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
        this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnCancel.Location = new System.Drawing.Point(384, 236);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(65, 24);
        this.btnCancel.TabIndex = 2;
        this.btnCancel.Text = "&Cancel";
        this.btnCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // labelPattern
        // 
        this.labelPattern.Location = new System.Drawing.Point(6, 6);
        this.labelPattern.Name = "labelPattern";
        this.labelPattern.Size = new System.Drawing.Size(100, 16);
        this.labelPattern.TabIndex = 4;
        this.labelPattern.Text = "Pattern:";
        // 
        // btnSave
        // 
        this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
        this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnSave.Location = new System.Drawing.Point(292, 0);
        this.btnSave.Name = "btnSave";
        this.btnSave.Size = new System.Drawing.Size(104, 24);
        this.btnSave.TabIndex = 6;
        this.btnSave.Text = "&Save Patterns";
        this.btnSave.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        // 
        // btnOpen
        // 
        this.btnOpen.Image = ((System.Drawing.Image)(resources.GetObject("btnOpen.Image")));
        this.btnOpen.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnOpen.Location = new System.Drawing.Point(188, 0);
        this.btnOpen.Name = "btnOpen";
        this.btnOpen.Size = new System.Drawing.Size(104, 24);
        this.btnOpen.TabIndex = 5;
        this.btnOpen.Text = "&Open Patterns";
        this.btnOpen.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
        // 
        // btnNew
        // 
        this.btnNew.Image = ((System.Drawing.Image)(resources.GetObject("btnNew.Image")));
        this.btnNew.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnNew.Location = new System.Drawing.Point(488, 0);
        this.btnNew.Name = "btnNew";
        this.btnNew.Size = new System.Drawing.Size(56, 24);
        this.btnNew.TabIndex = 7;
        this.btnNew.Text = "&New";
        this.btnNew.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
        // 
        // gbTrainingPatterns
        // 
        this.gbTrainingPatterns.Controls.Add(this.dataGrid1);
        this.gbTrainingPatterns.Location = new System.Drawing.Point(186, 30);
        this.gbTrainingPatterns.Name = "gbTrainingPatterns";
        this.gbTrainingPatterns.Size = new System.Drawing.Size(358, 200);
        this.gbTrainingPatterns.TabIndex = 8;
        this.gbTrainingPatterns.TabStop = false;
        this.gbTrainingPatterns.Text = "Training Patterns";
        // 
        // btnClearList
        // 
        this.btnClearList.Image = ((System.Drawing.Image)(resources.GetObject("btnClearList.Image")));
        this.btnClearList.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnClearList.Location = new System.Drawing.Point(404, 0);
        this.btnClearList.Name = "btnClearList";
        this.btnClearList.Size = new System.Drawing.Size(78, 24);
        this.btnClearList.TabIndex = 9;
        this.btnClearList.Text = "&Clear list";
        this.btnClearList.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.btnClearList.Click += new System.EventHandler(this.btnClearList_Click);
        // 
        // FormPatternDlg
        // 
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.ClientSize = new System.Drawing.Size(552, 269);
        this.Controls.Add(this.btnClearList);
        this.Controls.Add(this.btnOk);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.gbTrainingPatterns);
        this.Controls.Add(this.btnNew);
        this.Controls.Add(this.btnSave);
        this.Controls.Add(this.btnOpen);
        this.Controls.Add(this.labelPattern);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "FormPatternDlg";
        this.Text = "Training Patterns";
        this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PatternDlg_MouseUp);
        this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PatternDlg_KeyUp);
        ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
        this.gbTrainingPatterns.ResumeLayout(false);
        this.ResumeLayout(false);

    }
		#endregion

    #region Event_handlers

    private void btnOpen_Click(object sender, System.EventArgs e)
		{
			// Displays an OpenFileDialog so the user can select a pattern file.  
			String dir = Directory.GetCurrentDirectory();
			openFileDialog1.InitialDirectory = dir;
			openFileDialog1.Title = "Select a File";
			openFileDialog1.Filter = "Pattern Files|*.pat";
			// Show the Dialog.  
			if (openFileDialog1.ShowDialog() != DialogResult.Cancel)
			{
        try
        {
          // LoadPatterns replaces the store's list and rebuilds the grid; a missing file yields an
          // empty list rather than an error.
          LoadPatterns(openFileDialog1.FileName);
        }
        catch (Exception ex) when (ex is System.Runtime.Serialization.SerializationException || ex is InvalidCastException)
        {
          // A file that holds no pattern list leaves the list as it was.
          MessageBox.Show("Bad file format!", "Error");
          return;
        }
        this.Text = "Training Patterns - " + openFileDialog1.FileName;
			}
			else
      {
        // Cancelling the dialog drops any file name from the title but leaves the patterns as they
        // are.
        this.Text = "Training Patterns";
      }
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// Displays an SaveFileDialog so the user can save the patterns.  
			saveFileDialog1.Title = "Specify Destination Filename";
			saveFileDialog1.Filter = "Pattern Files|*.pat";
			saveFileDialog1.FilterIndex = 1;
			saveFileDialog1.OverwritePrompt = true;
			// Show the Dialog.  
			if (saveFileDialog1.ShowDialog() != DialogResult.Cancel)
			{
				// SavePatterns first copies the grid into the list, so edits not yet confirmed
				// with OK are also published to Layer.PatternStore.Data; exceptions from opening
				// or writing the file propagate from here.
				SavePatterns(saveFileDialog1.FileName);
        this.Text = "Training Patterns - " + saveFileDialog1.FileName;
      }
		}

		/// <summary>
		/// Appends one pattern with an all-zero matrix of the input-plane size to m_data, and a
		/// matching row to the grid. The IDs are first renumbered to 0..n-1, so the row count is a
		/// free ID: with three rows, the new one gets ID 3 and the name "pattern 3".
		/// </summary>
		private void btnNew_Click(object sender, System.EventArgs e)
		{
      UpdatePrimaryKeys(dataGrid1);
			int index = ds.Tables["Patterns"].Rows.Count;
      string defName = "pattern " + index.ToString();
      //-----------------------------------------------------
      // save new pattern.
      Pattern newPattern = new Pattern(defName,index,0,true);
      newPattern.Data = GenerateEmptyU0();

      if (m_data == null)
      {
        m_data = new System.Collections.Generic.List<Pattern>();
      }
      // The pattern goes into the list before its row goes into the table, so both end up at the
      // same last position.
      m_data.Add(newPattern);
      //------------------------------------------------------
      bool isException = false;
      // Add a new pattern to list.
      do
      {
				DataRow row = ds.Tables["Patterns"].NewRow();
				row["ID:"] = index;
        row["Name:"] = "pattern "+ds.Tables["Patterns"].Rows.Count.ToString();
				row["Class Index:"] = 0;
				row["Training set:"] = true;
        try
        {
          ds.Tables["Patterns"].Rows.Add(row);
        }
        catch (System.Data.ConstraintException ex)
        {
          // A duplicate ID raises ConstraintException, which moves the candidate ID up by one and
          // tries the row again; the name still uses the row count.
          isException = true;
          index++;
        }
        catch (System.ArgumentException ex)
        {
          MessageBox.Show("Can not create new pattern. Pattern with ID = "+index.ToString()+" exist.","Error"); 
          return;
        }
      }while(isException);

      SizeColumnsToContent(dataGrid1,-1);
		}

    /// <summary>
    /// Renumbers every row's ID to its position, e.g. IDs 5, 2, 9 become 0, 1, 2. The grid's data
    /// source must be the DataSet holding the Patterns table.
    /// </summary>
    private void UpdatePrimaryKeys(DataGrid dataGrid)
    {
      System.Data.DataSet dataSet = (System.Data.DataSet) dataGrid.DataSource;
      System.Data.DataTable table = dataSet.Tables["Patterns"];
      // The unique ID is checked once all rows have their new IDs.
      table.BeginLoadData();
      for(int i=0;i<table.Rows.Count;++i)
      {
        System.Data.DataRow row = table.Rows[i];
        if (row["ID:"] != null)
          row["ID:"] = i;
      }
      table.EndLoadData();
    }
    #endregion


    #region tools

    /// <summary>
    /// Builds a zero-filled square matrix whose side is sizeOfPlane of the first entry in
    /// Layer.StructStore.Data; throws NullReferenceException when that store or its first entry is
    /// null.
    /// </summary>
    double [,] GenerateEmptyU0()
    {
      if (Layer.StructStore.Data == null)
        throw new System.NullReferenceException();
      LayerSruct u0Struct = Layer.StructStore.Data[0];
      if (u0Struct == null)
        throw new System.NullReferenceException();

      int size = u0Struct.sizeOfPlane;
      double [,] result = new double [size,size];
      return result;
    }
    private void btnOk_Click(object sender, System.EventArgs e)
    {
      // Grid values reach the list and the store only through this call, before the dialog closes
      // with OK.
      UpdatePatternsList();
      DialogResult = DialogResult.OK;
      Close();
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    /// <summary>
    /// Shares the store's list, not a copy of it, when the list holds at least one pattern, then
    /// fills the grid and shows the first pattern; otherwise the dialog starts empty with m_data
    /// null.
    /// </summary>
    private void SetDefaultPatterns()
    {
      
     if(Layer.PatternStore.Data == null)
     {
       return;
     }
      if (Layer.PatternStore.Data.Count <= 0)
      {
        return;
      }
      m_data = Layer.PatternStore.Data;
      UpdateDataGrid();
      SelectRow(0);
    }
    /// <summary>
    /// Adds the Patterns table with columns ID (int, auto-increment, primary key), Name, Class
    /// Index and Training set. The rest of the dialog finds columns by these exact names, colon
    /// included, and SizeColumnsToContent treats the last one as the check-box column.
    /// </summary>
    public static void   InitDataTable(System.Data.DataSet ds)
    {
      System.Data.DataTable table = new System.Data.DataTable("Patterns");
      table.Columns.Add(new System.Data.DataColumn("ID:", typeof(int)));
      table.Columns.Add(new System.Data.DataColumn("Name:", typeof(string)));
      table.Columns.Add(new System.Data.DataColumn("Class Index:", typeof(int)));
      table.Columns.Add(new System.Data.DataColumn("Training set:", typeof(bool)));

      table.Columns[0].AutoIncrement = true;
      // A row added in the grid itself starts as New starts a pattern.
      table.Columns[2].DefaultValue = 0;
      table.Columns[3].DefaultValue = true;

      InitPrimaryKey(table);

      ds.Tables.Add(table);
    }
    /// <summary>
    /// Adds a unique constraint on ID and makes it the primary key, so adding a row with a taken ID
    /// raises ConstraintException; btnNew and UpdateDataGrid rely on this.
    /// </summary>
    public static void InitPrimaryKey(System.Data.DataTable dt)
    {
      System.Data.DataColumn[] pk = new System.Data.DataColumn[1];
      pk[0] = dt.Columns["ID:"];
      dt.Constraints.Add(new System.Data.UniqueConstraint("PK_Pattern",pk[0]));
      dt.PrimaryKey = pk;
    }
    /// <summary>
    /// Writes Layer.PatternStore.Data, freshly synced from the grid, as one BinaryFormatter graph.
    /// FileMode.Create overwrites an existing file, and the stream is closed even when serializing
    /// throws.
    /// </summary>
    public void SavePatterns(String aFileName)
    {
      UpdatePatternsList();
      Stream fs = null;
      try
      {
	      fs = File.Open(aFileName, FileMode.Create,FileAccess.ReadWrite);
	      BinaryFormatter bf = new BinaryFormatter();
	      bf.Serialize(fs, Neocognitron.Layer.PatternStore.Data);
      }
      finally
      {
      	if (fs != null)
      	{
      		fs.Close();
      	}
      }
    }

    /// <summary>
    /// Reads one object through PatternBinder and casts it to List&lt;Pattern&gt;. A disallowed
    /// type throws SerializationException and any other object throws InvalidCastException, both
    /// before the store is assigned. Only a missing file is absorbed, as an empty list. On success
    /// the list becomes m_data, the grid is rebuilt and row 0 is shown.
    /// </summary>
    public void LoadPatterns(String aFileName)
    {
      Stream fs = null;
      try
      {
        fs = File.Open(aFileName, FileMode.Open,FileAccess.Read);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new PatternBinder();
        Layer.PatternStore.Data = (System.Collections.Generic.List<Pattern>)bf.Deserialize(fs);
      }
      catch(System.IO.FileNotFoundException)
      {
        Layer.PatternStore.Data = new System.Collections.Generic.List<Pattern>();
      }
      finally
      {
      	if (fs != null)
      	{
      		fs.Close();
      	}
      }
      m_data = Layer.PatternStore.Data;

      UpdateDataGrid();
      SelectRow(0);
    }

    /// <summary>
    /// Restricts the types that may be read from a pattern file or a project file.
    /// </summary>
    internal sealed class PatternBinder : System.Runtime.Serialization.SerializationBinder
    {
      public override Type BindToType(string assemblyName, string typeName)
      {
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (type == null || !IsAllowed(type))
        {
          throw new System.Runtime.Serialization.SerializationException("Unexpected type in pattern file: " + typeName);
        }
        return type;
      }

      /// <summary>
      /// Arrays and List&lt;T&gt; are judged by their element type, so double[,] and
      /// List&lt;Pattern&gt; pass. Besides primitives, string, decimal, DateTime and Hashtable,
      /// only types from the assembly that defines Pattern are admitted.
      /// </summary>
      private static bool IsAllowed(Type type)
      {
        if (type.IsArray)
          return IsAllowed(type.GetElementType());
        if (type.Assembly == typeof(Pattern).Assembly)
          return true;
        if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(System.Collections.Hashtable))
          return true;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
          return IsAllowed(type.GetGenericArguments()[0]);
        return false;
      }
    }


    private void dataGrid1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      SelectRow(dataGrid1.CurrentRowIndex);
    }

    /// <summary>
    /// Loads pattern aRowIndex, a position in m_data matched to the grid row, into m_CurrentPattern
    /// and repaints. An index out of range, or a pattern without a matrix, returns before the copy,
    /// so the previous picture stays.
    /// </summary>
    private void SelectRow(int aRowIndex)
    {
      if (m_data ==  null)
      {
        return;
      }
      if (aRowIndex < 0 || aRowIndex >= m_data.Count)
      {
        return;
      }

      BindControl(ds.Tables["Patterns"]);
      Pattern p = m_data[aRowIndex];
      if(p.Data == null)
      {
        return;
      }
      Neocognitron.Layer.NewListFrom2DArray(out m_CurrentPattern,p.Data);
      this.Invalidate(); 
    }

		private void BindControl(DataTable myTable)
    {
      myCurrencyManager = (System.Windows.Forms.CurrencyManager)(this.BindingContext[myTable]);
      myCurrencyManager.Position = 0;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // Draw the shape:
      base.OnPaint(e);
      DrawPattern(e.Graphics);

    }
    /// <summary>
    /// Draws m_CurrentPattern as a square of cells in the space left of the group box and records
    /// that square for hit testing. With 841 cells the side is 29, and with the box at x 186 the
    /// cell is (186-10)/29 = 6 pixels, giving a 174-pixel square at y 30.
    /// </summary>
    private void DrawPattern(System.Drawing.Graphics gr)
    {
      if (m_CurrentPattern == null)
      {
        return;
      }
      if (m_CurrentPattern.Count <= 0)
      {
        return;
      }

      int size = (int) Math.Sqrt(m_CurrentPattern.Count);

      Size scrollOffset = new Size(0,0);
      Neocognitron.Layer.CustomColors color = Neocognitron.Layer.CustomColors.green;
      TableSmall table = new TableSmall(size,size,m_CurrentPattern,false,true);
      int aCellSize;
      aCellSize = (gbTrainingPatterns.Location.X-10)/size;

      table.DrawTable(gr,scrollOffset,color, 0, gbTrainingPatterns.Location.Y, aCellSize);

      m_patternRegion = new Rectangle(0,gbTrainingPatterns.Location.Y,aCellSize*size,aCellSize*size);
    }

    /// <summary>
    /// Opens FormSetInput on the drawn pattern, sized to its side, or on a 29-by-29 grid when none
    /// is loaded. On OK the edited cells replace m_CurrentPattern and are written into the selected
    /// pattern.
    /// </summary>
    private void PatternDlg_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (!m_patternRegion.Contains(e.X,e.Y))
      {
        return;
      }
      FormSetInput inputDlg;
      if (m_CurrentPattern != null)
      {
        int size = (int) Math.Sqrt(m_CurrentPattern.Count);
        inputDlg = new FormSetInput(size);
        inputDlg.SetGridData(m_CurrentPattern);
      }
      else
      {
        inputDlg = new FormSetInput(29);
      }
      if (inputDlg.ShowDialog() == DialogResult.OK)
      {
        m_CurrentPattern = inputDlg.GetGridData();
        UpdateCurrentPattern();
        this.Invalidate();
      }
      inputDlg.Dispose();
    }

    /// <summary>
    /// Writes m_CurrentPattern back as a matrix into the pattern at the grid's current row; rows
    /// outside m_data are ignored.
    /// </summary>
    private void UpdateCurrentPattern()
    {
      int rowIndex = dataGrid1.CurrentRowIndex;
      if (rowIndex < 0 || rowIndex >= m_data.Count)
      {
        return;
      }
      Pattern p = m_data[rowIndex];
      double [,] data;
      Neocognitron.Layer.New2DArrayFromList(out data,m_CurrentPattern);
      p.Data = data;
    }
    #endregion

    #region DataGrid
    /// <summary>
    /// Copies each row's four values into the pattern at the same position, appends a new pattern
    /// with an empty matrix for each row past the list's end, then publishes m_data to the store. A
    /// table with no rows replaces m_data with a fresh empty list, so the store ends up empty while
    /// the old list is left as it was. List entries past the last row are kept.
    /// </summary>
    private void UpdatePatternsList()
    {
      Int32 id;
      string name;
      int classIndex;
      bool trainingSet;
      

      int rows = ds.Tables["Patterns"].Rows.Count;

      if (rows == 0 || m_data == null)
      {
        m_data = new System.Collections.Generic.List<Pattern>();
      }

      for (int i=0;i<rows;++i)
      {
        DataRow row = ds.Tables["Patterns"].Rows[i];
        // Convert throws on an empty (DBNull) cell, so each row needs all four values.
        id = Convert.ToInt32(row["ID:"]);
        name = Convert.ToString(row["Name:"]);
        classIndex = Convert.ToInt32(row["Class Index:"]);
        trainingSet = Convert.ToBoolean(row["Training set:"]);
        // Rows and m_data are matched by position; a row added in the grid itself gets a new
        // empty pattern.
        if (i >= m_data.Count)
        {
          m_data.Add(new Pattern(name, id, classIndex, trainingSet));
          m_data[i].Data = GenerateEmptyU0();
        }
        Pattern p = m_data[i];
        if (p != null)
        {
          p.ID = id;
          p.Name = name;
          p.ClassIndex = classIndex;
          p.TrainingSet = trainingSet;
        }
      }

      Layer.PatternStore.Data = m_data;
    }
    /// <summary>
    /// Rebuilds the table from m_data. A pattern whose ID an earlier row already holds fails the
    /// primary key and is removed from m_data itself. i and size then step back, so the pattern
    /// that moved into slot i is still visited. With IDs 0, 1, 1, 2, the third pattern is dropped
    /// and three rows remain. A null entry gets no row.
    /// </summary>
    public void UpdateDataGrid()
    {
       ds.Tables["Patterns"].Clear();
       int size = m_data.Count;
       for (int i=0;i<size;++i)
       {
         Pattern p = m_data[i];
         if (p != null)
         {
           DataRow row = ds.Tables["Patterns"].NewRow();
           row["ID:"] = p.ID;
           row["Name:"] = p.Name;
           row["Class Index:"] = p.ClassIndex;
           row["Training set:"] = p.TrainingSet;
           try
           {
             ds.Tables["Patterns"].Rows.Add(row);
           }
           catch (System.Data.ConstraintException ex)
           {
             m_data.RemoveAt(i);
             size--;
             i--;
           }
         }
       }
    }

    /// <summary>
    /// Arrow keys move the grid's current row without a click, so the picture is reloaded here just
    /// as it is on mouse-up.
    /// </summary>
    private void dataGrid1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
          case System.Windows.Forms.Keys.Up : 
          case System.Windows.Forms.Keys.Down : 
          SelectRow(dataGrid1.CurrentRowIndex);
              break;

      }
    }

    private void dataGrid1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      
    }
    #region size_of_cell

    private void PatternDlg_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
    {
    }

    /// <summary>
    /// Replaces the grid's table styles with one style for the Patterns table, making each column
    /// as wide as its header or its widest cell text, plus 4 pixels. nRowsToScan limits how many
    /// rows are measured, and -1 means all of them. Any error, such as a data source that is not a
    /// DataSet, is only shown in a message box.
    /// </summary>
    public void SizeColumnsToContent(System.Windows.Forms.DataGrid dataGrid, int nRowsToScan)
    {
      System.Drawing.Graphics g = dataGrid.CreateGraphics();
      System.Windows.Forms.DataGridTableStyle ts = new System.Windows.Forms.DataGridTableStyle();
      try 
      {
        // Get the DataTable referenced by the DataGrid.
        System.Data.DataSet ds;
        ds = (System.Data.DataSet) dataGrid.DataSource;
        System.Data.DataTable dataTable;
        dataTable = ds.Tables["Patterns"];

        // Scan either the specified maximum number of rows, or all rows
        // in the DataTable, whichever is less.
        if (-1 == nRowsToScan)
          nRowsToScan = dataTable.Rows.Count;
        else
          nRowsToScan = System.Math.Min(nRowsToScan, 
            dataTable.Rows.Count);

        // Clear the DataGrid table styles.
        dataGrid.TableStyles.Clear();

        // Set the DataGrid table style name to the DataTable name.
        ts.MappingName = dataTable.TableName;

        // Create a new DataGrid column style for each DataTable column.
        System.Windows.Forms.DataGridColumnStyle cs;
        for (int i = 0; i < dataTable.Columns.Count; i++)
        {
          System.Data.DataColumn dataColumn;
          dataColumn = dataTable.Columns[i];

          // Create a new DataGrid column style for this DataTable column.
          // The training flag is either set or not: a null state would fail in UpdatePatternsList.
          if (i == dataTable.Columns.Count-1)
            cs = new System.Windows.Forms.DataGridBoolColumn() { AllowNull = false };
          else
            cs = new System.Windows.Forms.DataGridTextBoxColumn();


          // Set the DataGrid column style mapping name to the 
          // corresponding DataTable column name.
          cs.HeaderText = dataColumn.ColumnName;
          cs.MappingName = dataColumn.ColumnName;

          // Get the length of the DataTable column name.
          int colWidth = (int)g.MeasureString(cs.HeaderText, 
            dataGrid.Font).Width;

          // Scan the specified number of DataTable rows to see whether 
          //any exceed the length of the column name. If so, then store 
          // that data length as the new column width.
          for (int j = 0; j < nRowsToScan; j++)
          {
            System.Data.DataRow row;
            row = dataTable.Rows[j];
            if (row[dataColumn.ColumnName] != null) 
            {
              // Get the length of the column data.
              int dataWidth = (int)g.MeasureString(
                row.ItemArray[i].ToString(), 
                dataGrid.Font).Width;
              // If the length of the column data exceeds the length of the header
              // text, then store the data length.
              colWidth = System.Math.Max(colWidth, dataWidth);
            }
          }

          // Set the column style width property to the maximum byte length. 
          cs.Width = colWidth + 4; // plus a little extra
          ts.GridColumnStyles.Add(cs);
        }
        // Add the completed DataGrid style to the Collections.
        dataGrid.TableStyles.Add(ts);
      }
      catch (System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(ex.Message);
      }
      finally 
      {
        g.Dispose();
      }
    }
    
    private void btnResize_Click(object sender, System.EventArgs e)
    {
      SizeColumnsToContent(dataGrid1,-1);
    }

    #endregion
    #endregion

    /// <summary>
    /// After a Yes, empties the table and the current picture along with the list; Refresh then
    /// draws no pattern, since DrawPattern returns on an empty list.
    /// </summary>
    private void btnClearList_Click(object sender, System.EventArgs e)
    {
      string message =  "Do you will clear the list of patterns?";
      MessageBoxButtons buttons = MessageBoxButtons.YesNo;
      DialogResult result;
      result = MessageBox.Show(message,"Warning",buttons,MessageBoxIcon.Question,MessageBoxDefaultButton.Button3);
      if (result == DialogResult.Yes)
      {
        // This empties the dialog's list in place, which is also the shared list when the dialog
        // shows it.
        if (m_data != null)
          m_data.Clear();
        ds.Tables["Patterns"].Clear();
        if (m_CurrentPattern != null)
        {
          m_CurrentPattern.Clear();
        }
        Refresh();
      }
    }

  }
}
