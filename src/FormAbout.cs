/*
 * Fixed-size About dialog that shows the program's name and a one-line description; OK is its
 * accept button and closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Neocognitron
{
	/// <summary>
	/// About box.
	/// </summary>
	public class FormAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelText;
		private System.Windows.Forms.Button btnOk;

		public FormAbout()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.labelText = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.labelName.Location = new System.Drawing.Point(12, 12);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(288, 20);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "Neocognitron v1.0.0 Beta";
			// 
			// labelText
			// 
			this.labelText.Location = new System.Drawing.Point(12, 40);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(288, 32);
			this.labelText.TabIndex = 1;
			this.labelText.Text = "Simulation of a neocognitron, a layered network for shift-tolerant pattern recognition.";
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(228, 80);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(72, 24);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "&OK";
			// 
			// FormAbout
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 112);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.labelName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAbout";
			this.Text = "About";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
