/*
 * Dialog that edits the network's layer structure as a grid of plane count, plane side and
 * receptive field, one row per entry of Layer.StructStore. The constructor clones every entry and
 * fills a DataTable from the clones. btnOk_Click copies the grid back onto the clones and hands
 * that list to the store, while Cancel drops them. ActualizeStruct goes the other way and writes
 * the plane counts of live stages into the store.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// Dialog for the network structure: one row per layer, U0, UG, then Us and Uc of each stage.
	/// </summary>
	public class Structure : System.Windows.Forms.Form
	{
		// Defaults of the start-up network: planes, side of a plane, receptive field.
		public static readonly LayerSruct k_defU0 = new LayerSruct(1, 29, 0);
		/// <summary>
		/// Each side is the side below minus the receptive field plus one: UG 29 - 5 + 1 = 25, Us1
		/// 25 - 5 + 1 = 21, and so on down to Uc3 5 - 5 + 1 = 1.
		/// </summary>
		public static readonly LayerSruct k_defUG = new LayerSruct(2, 25, 5);
		public static readonly LayerSruct k_defUs1 = new LayerSruct(10, 21, 5);
		public static readonly LayerSruct k_defUc1 = new LayerSruct(10, 19, 3);
		public static readonly LayerSruct k_defUs2 = new LayerSruct(21, 15, 5);
		public static readonly LayerSruct k_defUc2 = new LayerSruct(21, 13, 3);
		public static readonly LayerSruct k_defUs3 = new LayerSruct(9, 5, 9);
		public static readonly LayerSruct k_defUc3 = new LayerSruct(2, 1, 5);

		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private DataSet ds;
		private List<LayerSruct> m_data;

		/// <summary>
		/// The edited structure, set by OK.
		/// </summary>
		public List<LayerSruct> Data
		{
			get
			{
				return m_data;
			}
		}

		public Structure()
		{
			InitializeComponent();

			// The rows are edited on copies, so Cancel leaves the store as it was.
			m_data = new List<LayerSruct>();
			for (int i = 0; i < Layer.StructStore.Data.Count; i++)
			{
				m_data.Add(Layer.StructStore.Data[i].Clone());
			}

			ds = new DataSet();
			DataTable table = new DataTable("Structure");
			table.Columns.Add(new DataColumn("Layer:", typeof(string)));
			table.Columns.Add(new DataColumn("Planes:", typeof(int)));
			table.Columns.Add(new DataColumn("Plane size:", typeof(int)));
			table.Columns.Add(new DataColumn("Receptive field:", typeof(int)));
			table.Columns[0].ReadOnly = true;
			for (int i = 0; i < m_data.Count; i++)
			{
				// Row names follow the entry order: 0 is U0, 1 is UG, then even rows are Us and
				// odd rows Uc of stage i / 2, so row 4 is Us2 and row 5 is Uc2.
				string name = "U0";
				if (i == 1)
					name = "UG";
				else if (i > 1)
					name = ((i % 2 == 0) ? "Us" : "Uc") + (i / 2);
				table.Rows.Add(name, m_data[i].initNumber, m_data[i].sizeOfPlane, m_data[i].receptiveFields);
			}
			// The grid can neither add nor delete rows, so table row i keeps matching m_data[i]
			// when OK reads the rows back by index.
			table.DefaultView.AllowNew = false;
			table.DefaultView.AllowDelete = false;
			ds.Tables.Add(table);

			dataGrid1.DataSource = ds;
			dataGrid1.DataMember = "Structure";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(8, 8);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.PreferredColumnWidth = 90;
			this.dataGrid1.Size = new System.Drawing.Size(400, 232);
			this.dataGrid1.TabIndex = 0;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(256, 248);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(72, 24);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "&OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(336, 248);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			// 
			// Structure
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(416, 280);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.dataGrid1);
			this.Name = "Structure";
			this.Text = "Structure";
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Ends an edit still open in the grid before the rows are read.
			BindingContext[ds, "Structure"].EndCurrentEdit();
			DataTable table = ds.Tables["Structure"];
			for (int i = 0; i < m_data.Count; i++)
			{
				m_data[i].initNumber = Convert.ToInt32(table.Rows[i]["Planes:"]);
				m_data[i].sizeOfPlane = Convert.ToInt32(table.Rows[i]["Plane size:"]);
				m_data[i].receptiveFields = Convert.ToInt32(table.Rows[i]["Receptive field:"]);
			}
			// The store takes the cloned list itself in place of its previous list.
			Layer.StructStore.Data = m_data;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Writes each stage's Us and Uc counts back into its two entries of the structure store.
		/// </summary>
		public static void ActualizeStruct(List<Stage> aStages)
		{
			if (aStages == null)
				return;
			for (int i = 0; i < aStages.Count; i++)
			{
				if (aStages[i] == null)
					continue;
				// Stage i owns entries 2i + 2 (Us) and 2i + 3 (Uc), so stage 0 writes entries 2
				// and 3; null stages leave their entries unchanged.
				Layer.StructStore.Data[2 * i + 2].initNumber = aStages[i].UsCount;
				Layer.StructStore.Data[2 * i + 3].initNumber = aStages[i].UcCount;
			}
		}
	}
}
