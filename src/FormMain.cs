/*
 * Shows a layered network in a scrollable window and keeps its outputs current. The chain runs
 * from an input grid U0, through two UG panels computed from it, to a series of stages drawn as
 * columns of Us and Uc panels. Every input change goes through InputChanged: it recomputes UG0 and
 * UG1, feeds their two outputs to the first stage, and passes each stage's outputs to the next
 * stage. The form runs in one of two modes. While m_Stages is null, the three fixed stages built
 * in InitializeLayers are used. After opening a project, defining a structure, or cancelling
 * training, m_Stages holds the stages built by GenerateNewNeocognitron, and most handlers branch
 * on which mode is active. Structure, patterns, weights and output routing live in static stores
 * on Layer, which open and save copy to and from a DataStore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Neocognitron
{
  /// <summary>
  /// Stages receive this form as their ContaxtMenuHandler, so a right-click they handle comes back
  /// through ShowContextMenu.
  /// </summary>
  public class FormMain : System.Windows.Forms.Form, IContextMenuHandler
  {
    #region designe_vars_and_funcs
    private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.MenuItem mnuSeparator1;
    private System.Windows.Forms.MenuItem mnuFile;
    private System.Windows.Forms.MenuItem mnuOpen;
    private System.Windows.Forms.MenuItem mnuSave;
    private System.Windows.Forms.MenuItem mnuExit;
    private System.Windows.Forms.MenuItem mnuHelp;
    private System.Windows.Forms.MenuItem mnuAbout;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    private System.Windows.Forms.Button btnTest;
    /// <summary>
    /// Replaced by a new DataStore on every open and save, built each time from the current Layer
    /// stores.
    /// </summary>
    private DataStore m_DataStore;   // ein Datenspeicherobjekt
    /// <summary>
    /// Square input grid stored row by row in a flat list; its side is recovered as the square root
    /// of Count, e.g. 841 values give a 29 by 29 grid.
    /// </summary>
    private List<double> m_LayerU0;  // Panel: Inputbild

    /// <summary>
    /// Set by DrawLayerU0 on every paint, in unscrolled content coordinates, so OnMouseDown can
    /// compare it with its converted click position.
    /// </summary>
    private Rectangle m_U0ClientRect; // rectangle von layer 0
    
    /// <summary>
    /// The three fixed stages; they are used only while m_Stages is null.
    /// </summary>
    private Stage myStage1;
    private Stage myStage2;
    private Stage myStage3;
    /// <summary>
    /// Null until GenerateNewNeocognitron runs; every loop over it still checks each entry for
    /// null.
    /// </summary>
    private List<Stage> m_Stages;
    //--- Panels
    private LayerUG myUG0;
    private LayerUG myUG1;
    private LayerUv myUv1;
    private LayerUs myUs1;
    private LayerUc myUc1;

    private MenuItem mnuSettings;
    private MenuItem mnuSetInput;
    private ContextMenu contextMenu1;
    /// <summary>
    /// The panel last passed to ShowContextMenu; the four weight handlers read it to decide what to
    /// show.
    /// </summary>
    private Layer contextTempPanel;
    private MenuItem mnuItemWeightsA;
    private MenuItem mnuItemWeightsB;
    private MenuItem mnuItemWeightsC;
    private MenuItem mnuItemWeightsD;
    /// <summary>
    /// AutoScrollPosition captured at the last paint; its values are zero or negative, and mouse
    /// handling subtracts them to undo scrolling.
    /// </summary>
    private Size m_scrollOffset;
    private MenuItem mnuClearABWeights;
    private Button btnRefresh;
    private MenuItem mnuTrainGroup;
    private MenuItem mnuStructure;
    private MenuItem mnuTrain;
    private MenuItem mnuImageSet;
    private Button btnTestA;
    private MenuItem mnuTest;
    private MenuItem mnuLearnTest;
    private TextBox tbSel2;
    private Label labelSel2;
    private GroupBox groupBox1;
    private TextBox tbSel1;
    private Label labelSel1;
    private TextBox tbSel3;
    private Label labelSel3;
    private MenuItem mnuResult;
    private MenuItem mnuViewGroup;
    private MenuItem mnuViewResult;
    private MenuItem mnuShowRouting;
    private ToolStrip tsMainToolbar;
    private ToolStripButton tsbOpen;
    private ToolStripButton tsbSave;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton tsbSetU0;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripComboBox toolStripComboBox1;
    private ToolStripLabel toolStripLabel1;
    private ToolStripButton tsbResult;
    private ImageList imageList1;
    private ToolStripButton tsbTrain;
    private ToolStripButton tsbStructure;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripButton tsbPatterns;
    private ToolStripButton tsbAbout;
    private ToolStripSeparator toolStripSeparator4;
    /// <summary>
    /// Base window title; opening a project appends the file name to it.
    /// </summary>
    private readonly string KAppTitleText = "Neocognitron v1.0.0 Beta";
        private TextBox[] m_SelectivityPanel = new TextBox[3];
    private IContainer components;

    #endregion

    /// <summary>
    /// Panels the form itself draws and hit-tests, separate from the stages; ReInitUG0andUG1
    /// empties it and adds only the two UG panels.
    /// </summary>
    private List<Layer> m_ListOfPanels = new List<Layer>();

    public FormMain()
		{
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // Starting scroll area. InitializeLayers raises the height only when a stage is taller; its
      // stages are 628, 661 and 301 px tall, none above 700, so the height stays 700.
      AutoScrollMinSize = new Size(1024, 700);

      InitializeLayers();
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

    #region Windows-Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
      this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
      this.mnuFile = new System.Windows.Forms.MenuItem();
      this.mnuOpen = new System.Windows.Forms.MenuItem();
      this.mnuSave = new System.Windows.Forms.MenuItem();
      this.mnuSeparator1 = new System.Windows.Forms.MenuItem();
      this.mnuExit = new System.Windows.Forms.MenuItem();
      this.mnuSettings = new System.Windows.Forms.MenuItem();
      this.mnuSetInput = new System.Windows.Forms.MenuItem();
      this.mnuClearABWeights = new System.Windows.Forms.MenuItem();
      this.mnuTrainGroup = new System.Windows.Forms.MenuItem();
      this.mnuStructure = new System.Windows.Forms.MenuItem();
      this.mnuImageSet = new System.Windows.Forms.MenuItem();
      this.mnuTrain = new System.Windows.Forms.MenuItem();
      this.mnuViewGroup = new System.Windows.Forms.MenuItem();
      this.mnuShowRouting = new System.Windows.Forms.MenuItem();
      this.mnuViewResult = new System.Windows.Forms.MenuItem();
      this.mnuResult = new System.Windows.Forms.MenuItem();
      this.mnuHelp = new System.Windows.Forms.MenuItem();
      this.mnuAbout = new System.Windows.Forms.MenuItem();
      this.mnuTest = new System.Windows.Forms.MenuItem();
      this.mnuLearnTest = new System.Windows.Forms.MenuItem();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
      this.btnTest = new System.Windows.Forms.Button();
      this.contextMenu1 = new System.Windows.Forms.ContextMenu();
      this.mnuItemWeightsA = new System.Windows.Forms.MenuItem();
      this.mnuItemWeightsB = new System.Windows.Forms.MenuItem();
      this.mnuItemWeightsC = new System.Windows.Forms.MenuItem();
      this.mnuItemWeightsD = new System.Windows.Forms.MenuItem();
      this.btnRefresh = new System.Windows.Forms.Button();
      this.btnTestA = new System.Windows.Forms.Button();
      this.tbSel2 = new System.Windows.Forms.TextBox();
      this.labelSel2 = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.tbSel3 = new System.Windows.Forms.TextBox();
      this.labelSel3 = new System.Windows.Forms.Label();
      this.tbSel1 = new System.Windows.Forms.TextBox();
      this.labelSel1 = new System.Windows.Forms.Label();
      this.tsMainToolbar = new System.Windows.Forms.ToolStrip();
      this.tsbOpen = new System.Windows.Forms.ToolStripButton();
      this.tsbSave = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbSetU0 = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbStructure = new System.Windows.Forms.ToolStripButton();
      this.tsbPatterns = new System.Windows.Forms.ToolStripButton();
      this.tsbTrain = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
      this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
      this.tsbResult = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbAbout = new System.Windows.Forms.ToolStripButton();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.groupBox1.SuspendLayout();
      this.tsMainToolbar.SuspendLayout();
      this.SuspendLayout();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.AddRange(new MenuItem[] {
            this.mnuFile,
            this.mnuSettings,
            this.mnuTrainGroup,
            this.mnuViewGroup,
            this.mnuResult,
            this.mnuHelp,
            this.mnuTest,
            this.mnuLearnTest});
      // 
      // mnuFile
      // 
      this.mnuFile.Index = 0;
      this.mnuFile.MenuItems.AddRange(new MenuItem[] {
            this.mnuOpen,
            this.mnuSave,
            this.mnuSeparator1,
            this.mnuExit});
      this.mnuFile.Text = "&File";
      // 
      // mnuOpen
      // 
      this.mnuOpen.Index = 0;
      this.mnuOpen.Text = "&Open Project";
      this.mnuOpen.Click += new EventHandler(this.mnuOpen_Click);
      // 
      // mnuSave
      // 
      this.mnuSave.Index = 1;
      this.mnuSave.Text = "&Save Project";
      this.mnuSave.Click += new EventHandler(this.mnuSave_Click);
      // 
      // mnuSeparator1
      // 
      this.mnuSeparator1.Index = 2;
      this.mnuSeparator1.Text = "-";
      // 
      // mnuExit
      // 
      this.mnuExit.Index = 3;
      this.mnuExit.Text = "E&xit";
      this.mnuExit.Click += new EventHandler(this.mnuExit_Click);
      // 
      // mnuSettings
      // 
      this.mnuSettings.Index = 1;
      this.mnuSettings.MenuItems.AddRange(new MenuItem[] {
            this.mnuSetInput,
            this.mnuClearABWeights});
      this.mnuSettings.Text = "&Settings";
      // 
      // mnuSetInput
      // 
      this.mnuSetInput.Index = 0;
      this.mnuSetInput.Text = "Set &input panel (U0)";
      this.mnuSetInput.Click += new EventHandler(this.mnuSetInput_Click);
      // 
      // mnuClearABWeights
      // 
      this.mnuClearABWeights.Index = 1;
      this.mnuClearABWeights.Text = "Clear A- and B-Weights";
      this.mnuClearABWeights.Click += new EventHandler(this.mnuClearABWeights_Click);
      // 
      // mnuTrainGroup
      // 
      this.mnuTrainGroup.Index = 2;
      this.mnuTrainGroup.MenuItems.AddRange(new MenuItem[] {
            this.mnuStructure,
            this.mnuImageSet,
            this.mnuTrain});
      this.mnuTrainGroup.Text = "&Train";
      // 
      // mnuStructure
      // 
      this.mnuStructure.Index = 0;
      this.mnuStructure.Text = "&Structure...";
      this.mnuStructure.Click += new EventHandler(this.mnuStructure_Click);
      // 
      // mnuImageSet
      // 
      this.mnuImageSet.Index = 1;
      this.mnuImageSet.Text = "&Patterns...";
      this.mnuImageSet.Click += new EventHandler(this.mnuPatterns_Click);
      // 
      // mnuTrain
      // 
      this.mnuTrain.Index = 2;
      this.mnuTrain.Text = "&Train...";
      this.mnuTrain.Click += new EventHandler(this.mnuTrain_Click);
      // 
      // mnuViewGroup
      // 
      this.mnuViewGroup.Index = 3;
      this.mnuViewGroup.MenuItems.AddRange(new MenuItem[] {
            this.mnuShowRouting,
            this.mnuViewResult});
      this.mnuViewGroup.Text = "&View";
      // 
      // mnuShowRouting
      // 
      this.mnuShowRouting.Checked = true;
      this.mnuShowRouting.Index = 0;
      this.mnuShowRouting.Text = "&Show output routing";
      this.mnuShowRouting.Click += new EventHandler(this.mnuShowRouting_Click);
      // 
      // mnuViewResult
      // 
      this.mnuViewResult.Index = 1;
      this.mnuViewResult.Text = "&Result...";
      this.mnuViewResult.Click += new EventHandler(this.mnuResult_Click);
      // 
      // mnuResult
      // 
      this.mnuResult.Index = 4;
      this.mnuResult.Text = "&Result...";
      this.mnuResult.Visible = false;
      this.mnuResult.Click += new EventHandler(this.mnuResult_Click);
      // 
      // mnuHelp
      // 
      this.mnuHelp.Index = 5;
      this.mnuHelp.MenuItems.AddRange(new MenuItem[] {
            this.mnuAbout});
      this.mnuHelp.Text = "&Help";
      // 
      // mnuAbout
      // 
      this.mnuAbout.Index = 0;
      this.mnuAbout.Text = "&About";
      this.mnuAbout.Click += new EventHandler(this.mnuAbout_Click);
      // 
      // mnuTest
      // 
      this.mnuTest.Index = 6;
      this.mnuTest.Text = "Test";
      this.mnuTest.Visible = false;
      this.mnuTest.Click += new EventHandler(this.mnuTest_Click);
      // 
      // mnuLearnTest
      // 
      this.mnuLearnTest.Index = 7;
      this.mnuLearnTest.Text = "Learn Test";
      this.mnuLearnTest.Visible = false;
      this.mnuLearnTest.Click += new EventHandler(this.mnuTrain_Click);
      // 
      // btnTest
      // 
      this.btnTest.Location = new Point(8, 52);
      this.btnTest.Name = "btnTest";
      this.btnTest.Size = new Size(68, 23);
      this.btnTest.TabIndex = 0;
      this.btnTest.Text = "Test B";
      this.btnTest.Visible = false;
      this.btnTest.Click += new EventHandler(this.btnTest_Click);
      // 
      // contextMenu1
      // 
      this.contextMenu1.MenuItems.AddRange(new MenuItem[] {
            this.mnuItemWeightsA,
            this.mnuItemWeightsB,
            this.mnuItemWeightsC,
            this.mnuItemWeightsD});
      // 
      // mnuItemWeightsA
      // 
      this.mnuItemWeightsA.Enabled = false;
      this.mnuItemWeightsA.Index = 0;
      this.mnuItemWeightsA.Text = "Show A() plane's weights";
      this.mnuItemWeightsA.Click += new EventHandler(this.mnuItemWeightsA_Click);
      // 
      // mnuItemWeightsB
      // 
      this.mnuItemWeightsB.Enabled = false;
      this.mnuItemWeightsB.Index = 1;
      this.mnuItemWeightsB.Text = "Show B() layer's weights";
      this.mnuItemWeightsB.Click += new EventHandler(this.mnuItemWeightsB_Click);
      // 
      // mnuItemWeightsC
      // 
      this.mnuItemWeightsC.Enabled = false;
      this.mnuItemWeightsC.Index = 2;
      this.mnuItemWeightsC.Text = "Show C() layer's weights";
      this.mnuItemWeightsC.Click += new EventHandler(this.mnuItemWeightsC_Click);
      // 
      // mnuItemWeightsD
      // 
      this.mnuItemWeightsD.Enabled = false;
      this.mnuItemWeightsD.Index = 3;
      this.mnuItemWeightsD.Text = "Show D() layer's weights";
      this.mnuItemWeightsD.Click += new EventHandler(this.mnuItemWeightsD_Click);
      // 
      // btnRefresh
      // 
      this.btnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btnRefresh.Image")));
      this.btnRefresh.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnRefresh.Location = new Point(8, 28);
      this.btnRefresh.Name = "btnRefresh";
      this.btnRefresh.Size = new Size(68, 23);
      this.btnRefresh.TabIndex = 1;
      this.btnRefresh.Text = "Refresh";
      this.btnRefresh.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.btnRefresh.UseVisualStyleBackColor = true;
      this.btnRefresh.Click += new EventHandler(this.btnRefresh_Click);
      // 
      // btnTestA
      // 
      this.btnTestA.Location = new Point(8, 76);
      this.btnTestA.Name = "btnTestA";
      this.btnTestA.Size = new Size(68, 23);
      this.btnTestA.TabIndex = 2;
      this.btnTestA.Text = "Test A";
      this.btnTestA.Visible = false;
      this.btnTestA.Click += new EventHandler(this.btnTestA_Click);
      // 
      // tbSel2
      // 
      this.tbSel2.Location = new Point(16, 104);
      this.tbSel2.Name = "tbSel2";
      this.tbSel2.Size = new Size(96, 20);
      this.tbSel2.TabIndex = 3;
      // 
      // labelSel2
      // 
      this.labelSel2.Location = new Point(16, 80);
      this.labelSel2.Name = "labelSel2";
      this.labelSel2.Size = new Size(88, 16);
      this.labelSel2.TabIndex = 4;
      this.labelSel2.Text = "Stage 2";
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.tbSel3);
      this.groupBox1.Controls.Add(this.labelSel3);
      this.groupBox1.Controls.Add(this.tbSel1);
      this.groupBox1.Controls.Add(this.labelSel1);
      this.groupBox1.Controls.Add(this.tbSel2);
      this.groupBox1.Controls.Add(this.labelSel2);
      this.groupBox1.Location = new Point(8, 224);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new Size(144, 200);
      this.groupBox1.TabIndex = 5;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Selectivity";
      // 
      // tbSel3
      // 
      this.tbSel3.Location = new Point(16, 160);
      this.tbSel3.Name = "tbSel3";
      this.tbSel3.Size = new Size(96, 20);
      this.tbSel3.TabIndex = 7;
      // 
      // labelSel3
      // 
      this.labelSel3.Location = new Point(16, 136);
      this.labelSel3.Name = "labelSel3";
      this.labelSel3.Size = new Size(88, 16);
      this.labelSel3.TabIndex = 8;
      this.labelSel3.Text = "Stage 3";
      // 
      // tbSel1
      // 
      this.tbSel1.Location = new Point(16, 48);
      this.tbSel1.Name = "tbSel1";
      this.tbSel1.Size = new Size(96, 20);
      this.tbSel1.TabIndex = 5;
      // 
      // labelSel1
      // 
      this.labelSel1.Location = new Point(16, 24);
      this.labelSel1.Name = "labelSel1";
      this.labelSel1.Size = new Size(88, 16);
      this.labelSel1.TabIndex = 6;
      this.labelSel1.Text = "Stage 1";
      // 
      // tsMainToolbar
      // 
      this.tsMainToolbar.BackColor = System.Drawing.SystemColors.Control;
      this.tsMainToolbar.Items.AddRange(new ToolStripItem[] {
            this.tsbOpen,
            this.tsbSave,
            this.toolStripSeparator1,
            this.tsbSetU0,
            this.toolStripSeparator2,
            this.tsbStructure,
            this.tsbPatterns,
            this.tsbTrain,
            this.toolStripSeparator3,
            this.toolStripLabel1,
            this.toolStripComboBox1,
            this.tsbResult,
            this.toolStripSeparator4,
            this.tsbAbout});
      this.tsMainToolbar.Location = new Point(0, 0);
      this.tsMainToolbar.Name = "tsMainToolbar";
      this.tsMainToolbar.Size = new Size(1016, 25);
      this.tsMainToolbar.TabIndex = 6;
      // 
      // tsbOpen
      // 
      this.tsbOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbOpen.Image = ((System.Drawing.Image)(resources.GetObject("tsbOpen.Image")));
      this.tsbOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbOpen.Name = "tsbOpen";
      this.tsbOpen.Size = new Size(23, 22);
      this.tsbOpen.Text = "Open Project";
      this.tsbOpen.Click += new EventHandler(this.mnuOpen_Click);
      // 
      // tsbSave
      // 
      this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbSave.Image = ((System.Drawing.Image)(resources.GetObject("tsbSave.Image")));
      this.tsbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbSave.Name = "tsbSave";
      this.tsbSave.Size = new Size(23, 22);
      this.tsbSave.Text = "Save Project";
      this.tsbSave.Click += new EventHandler(this.mnuSave_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new Size(6, 25);
      // 
      // tsbSetU0
      // 
      this.tsbSetU0.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbSetU0.Image = ((System.Drawing.Image)(resources.GetObject("tsbSetU0.Image")));
      this.tsbSetU0.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbSetU0.Name = "tsbSetU0";
      this.tsbSetU0.Size = new Size(23, 22);
      this.tsbSetU0.Text = "Set U0";
      this.tsbSetU0.Click += new EventHandler(this.mnuSetInput_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new Size(6, 25);
      // 
      // tsbStructure
      // 
      this.tsbStructure.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbStructure.Image = ((System.Drawing.Image)(resources.GetObject("tsbStructure.Image")));
      this.tsbStructure.ImageTransparentColor = System.Drawing.Color.Lime;
      this.tsbStructure.Name = "tsbStructure";
      this.tsbStructure.Size = new Size(23, 22);
      this.tsbStructure.Text = "Structure";
      this.tsbStructure.ToolTipText = "Structure";
      this.tsbStructure.Click += new EventHandler(this.mnuStructure_Click);
      // 
      // tsbPatterns
      // 
      this.tsbPatterns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbPatterns.Image = ((System.Drawing.Image)(resources.GetObject("tsbPatterns.Image")));
      this.tsbPatterns.ImageTransparentColor = System.Drawing.Color.Lime;
      this.tsbPatterns.Name = "tsbPatterns";
      this.tsbPatterns.Size = new Size(23, 22);
      this.tsbPatterns.Text = "Patterns";
      this.tsbPatterns.Click += new EventHandler(this.mnuPatterns_Click);
      // 
      // tsbTrain
      // 
      this.tsbTrain.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbTrain.Image = ((System.Drawing.Image)(resources.GetObject("tsbTrain.Image")));
      this.tsbTrain.ImageTransparentColor = System.Drawing.Color.Lime;
      this.tsbTrain.Name = "tsbTrain";
      this.tsbTrain.Size = new Size(23, 22);
      this.tsbTrain.Text = "Train";
      this.tsbTrain.Click += new EventHandler(this.mnuTrain_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new Size(6, 25);
      // 
      // toolStripLabel1
      // 
      this.toolStripLabel1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripLabel1.Image")));
      this.toolStripLabel1.Name = "toolStripLabel1";
      this.toolStripLabel1.Size = new Size(90, 22);
      this.toolStripLabel1.Text = "Choose input:";
      // 
      // toolStripComboBox1
      // 
      this.toolStripComboBox1.Name = "toolStripComboBox1";
      this.toolStripComboBox1.Size = new Size(121, 25);
      this.toolStripComboBox1.DropDownClosed += new EventHandler(this.toolStripComboBox1_DropDownClosed);
      // 
      // tsbResult
      // 
      this.tsbResult.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbResult.Image = ((System.Drawing.Image)(resources.GetObject("tsbResult.Image")));
      this.tsbResult.ImageTransparentColor = System.Drawing.Color.Lime;
      this.tsbResult.Name = "tsbResult";
      this.tsbResult.Size = new Size(23, 22);
      this.tsbResult.Text = "Result";
      this.tsbResult.Click += new EventHandler(this.mnuResult_Click);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      this.toolStripSeparator4.Size = new Size(6, 25);
      // 
      // tsbAbout
      // 
      this.tsbAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbAbout.Image = ((System.Drawing.Image)(resources.GetObject("tsbAbout.Image")));
      this.tsbAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbAbout.Name = "tsbAbout";
      this.tsbAbout.Size = new Size(23, 22);
      this.tsbAbout.Text = "tsbAbout";
      this.tsbAbout.ToolTipText = "About";
      this.tsbAbout.Click += new EventHandler(this.mnuAbout_Click);
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "0117.ico");
      this.imageList1.Images.SetKeyName(1, "0062.ico");
      this.imageList1.Images.SetKeyName(2, "0087.ico");
      this.imageList1.Images.SetKeyName(3, "0120.ico");
      this.imageList1.Images.SetKeyName(4, "0029.ico");
      // 
      // FormMain
      // 
      this.AutoScaleBaseSize = new Size(5, 13);
      this.ClientSize = new Size(1016, 668);
      this.Controls.Add(this.tsMainToolbar);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.btnTestA);
      this.Controls.Add(this.btnRefresh);
      this.Controls.Add(this.btnTest);
      this.DoubleBuffered = true;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Menu = this.mainMenu1;
      this.Name = "FormMain";
      this.Text = "Neocognitron v1.0.0 Beta";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.tsMainToolbar.ResumeLayout(false);
      this.tsMainToolbar.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    #region события_менюшек

    /// <summary>
    /// The using block disposes the modal About dialog once it closes.
    /// </summary>
    private void mnuAbout_Click(object sender, EventArgs e)
    {
      using (FormAbout dlg = new FormAbout())
      {
        dlg.ShowDialog();
      }
    }

    private void mnuExit_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Loads a .bin project, replaces all four Layer stores with its contents, rebuilds the network
    /// from the loaded structure and lists the loaded patterns. Cancelling only resets the title.
    /// </summary>
    private void mnuOpen_Click(object sender, EventArgs e)
    {
      // Initial directory will be set to the Current Directory of this Project.
      string dir = Directory.GetCurrentDirectory();
      openFileDialog1.InitialDirectory = dir;
      openFileDialog1.Title = "Select a File";
      openFileDialog1.Filter = "Binary Files|*.bin";

      if (openFileDialog1.ShowDialog() != DialogResult.Cancel)
      {
        Text = KAppTitleText + "      " + openFileDialog1.FileName;

        // The stores are passed in the same order as in mnuSave_Click: structure, out-coupling,
        // patterns, weights.
        m_DataStore = new DataStore(Layer.StructStore.Data, Layer.OutCoupledStore.Data,
          Layer.PatternStore.Data, Layer.WeightsStore.Weights);
        m_DataStore.LoadSettings(openFileDialog1.FileName);

        // All four stores are replaced before the rebuild, and the rebuild is given the freshly
        // loaded structure.
        Layer.StructStore.Data = m_DataStore.AllSettings.NeoStructure;
        Layer.PatternStore.Data = m_DataStore.AllSettings.Patterns;
        Layer.WeightsStore.Weights = m_DataStore.AllSettings.Weights;
        Layer.OutCoupledStore.Data = m_DataStore.AllSettings.OutCoupled;
        GenerateNewNeocognitron(Layer.StructStore.Data); //

        // The pattern names in the combo box follow PatternStore order, which the selection
        // handler depends on.
        RefreshChooseInputComboBox();
      }
      else
        Text = KAppTitleText;
    }

    /// <summary>
    /// Saves the current stores to a .bin file chosen by the user, with an overwrite prompt.
    /// </summary>
    private void mnuSave_Click(object sender, EventArgs e)
    {
      saveFileDialog1.Title = "Specify Destination Filename";
      saveFileDialog1.Filter = "Binary Files|*.bin";
      saveFileDialog1.FilterIndex = 1;
      saveFileDialog1.OverwritePrompt = true;

      if (saveFileDialog1.ShowDialog() != DialogResult.Cancel)
      {
        // Runs before the DataStore is built, so anything it updates from the live stages is in
        // place when the stores are captured.
        ActualizeStruct();

        m_DataStore = new DataStore(
          Layer.StructStore.Data, Layer.OutCoupledStore.Data,
          Layer.PatternStore.Data, Layer.WeightsStore.Weights);
        m_DataStore.SaveSettings(saveFileDialog1.FileName);
      }
    }
    #endregion

    private void ActualizeStruct()
    {
      // m_Stages may be null here while the fixed stages are in use.
      Structure.ActualizeStruct(m_Stages);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      #region наборочка_меня_целеустремленного_%)
      // Only the first three stages have selectivity boxes; a null stage shows 0. A box that the
      // user has edited keeps its text until Refresh.
      if (m_Stages != null)
      {
        double sel;
        // The count check covers networks with fewer than three stages; stages after the third
        // have no selectivity box.
        for (int i = 0; i < 3 && i < m_Stages.Count; i++)
        {
          Stage stage = m_Stages[i];
          if (stage == null)
            sel = 0.0;
          else
            sel = stage.Selectivity;

          switch (i)
          {
            case 0:
              if (!tbSel1.Modified)
                tbSel1.Text = sel.ToString();
              break;
            case 1:
              if (!tbSel2.Modified)
                tbSel2.Text = sel.ToString();
              break;
            case 2:
              if (!tbSel3.Modified)
                tbSel3.Text = sel.ToString();
              break;
          }
        }
      }
      #endregion

      // The offset is added to every drawing position. Scrolling 120 px down gives (0, -120),
      // which moves the content up.
      m_scrollOffset = new Size(AutoScrollPosition);

      // Routing lines are drawn before the panels, so the panels paint over the ends of the lines.
      if (mnuShowRouting.Checked)
        DrawCoupledOut(e.Graphics, m_scrollOffset);

      DrawNeocognitronLayers(e.Graphics, m_scrollOffset);

      // Passing true makes the runtime run a garbage collection before returning the memory total;
      // the total itself is discarded.
      GC.GetTotalMemory(true);
    }
    /// <summary>
    /// Converts the click into content coordinates, then checks hit targets in order. The U0 grid
    /// comes first, then the form's own panels, then the stages.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      // Removes scrolling. With an offset of (0, -120), a click at y = 50 becomes content y = 170.
      int x = e.X - m_scrollOffset.Width;
      int y = e.Y - m_scrollOffset.Height;
      MouseEventArgs scrolledEvArgs = new MouseEventArgs(e.Button, e.Clicks, x, y, e.Delta);

      // A click on the input grid opens the input editor and nothing else receives it.
      if (m_U0ClientRect.Contains(x, y))
      {
        mnuSetInput_Click(this, null);
        return;
      }

      // A left click calls ShowData on every panel that contains the point. A right click opens
      // the menu for the first such panel and stops.
      for (int i = 0; i < m_ListOfPanels.Count; i++)
      {
        Layer panel = m_ListOfPanels[i];
        if (panel.Contains(x, y))
        {
          if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
          {
            ShowContextMenu(panel, new Point(e.X, e.Y));
            return;
          }
          panel.ShowData(x, y);
        }
      }

      // Stages get the raw event plus the offset and do their own conversion.
      if (m_Stages == null)
      {
        myStage1.OnMouseDown(e, m_scrollOffset);
        myStage2.OnMouseDown(e, m_scrollOffset);
        myStage3.OnMouseDown(e, m_scrollOffset);
        return;
      }

      for (int i = 0; i < m_Stages.Count; i++)
      {
        Stage stage = m_Stages[i];
        if (stage != null)
          stage.OnMouseDown(e, m_scrollOffset);
      }
    }

    /// <summary>
    /// Enables only the menu items that fit the panel type, shows the menu, and then disables every
    /// item again. Item indices follow contextMenu1's order: 0 is A, 1 is B, 2 is C, 3 is D. A UG
    /// panel gets A, Us gets A and B, Uv gets C, Uc gets D, and Uc0 gets none.
    /// </summary>
    public void ShowContextMenu(Layer aPanel, Point aPoint)
    {
      switch (aPanel.TypeOfLayer)
      {
        case Layer.LayerType.UG:
          contextMenu1.MenuItems[0].Enabled = true;
          break;
        case Layer.LayerType.Uv:
          contextMenu1.MenuItems[2].Enabled = true;
          break;
        case Layer.LayerType.Us:
          contextMenu1.MenuItems[0].Enabled = true;
          contextMenu1.MenuItems[1].Enabled = true;
          break;
        case Layer.LayerType.Uc:
          contextMenu1.MenuItems[3].Enabled = true;
          break;
        case Layer.LayerType.Uc0:
          break;
        default:
          break;
      } // switch

      // Stored before the menu opens so the chosen item's click handler knows which panel was
      // clicked.
      contextTempPanel = aPanel;

      contextMenu1.Show(this, aPoint);

      // Restores the disabled state the designer sets, so the next call starts from all items off.
      for (int i = 0; i < contextMenu1.MenuItems.Count; i++)
      {
        contextMenu1.MenuItems[i].Enabled = false;
      }
    }

    /// <summary>
    /// Draws U0 first, then the form's UG panels, then each stage, all shifted by the scroll
    /// offset.
    /// </summary>
    private void DrawNeocognitronLayers(Graphics gr, Size scrollOffset)
    {
      DrawLayerU0(gr, scrollOffset);

      for (int i = 0; i < m_ListOfPanels.Count; i++)
      {
        Layer panel = m_ListOfPanels[i];
        panel.Draw(gr, scrollOffset);
      }

      if (m_Stages == null)
      {
        myStage1.DrawNeocognitronLayers(gr, scrollOffset);
        myStage2.DrawNeocognitronLayers(gr, scrollOffset);
        myStage3.DrawNeocognitronLayers(gr, scrollOffset);
        return;
      }
      
      for (int i = 0; i < m_Stages.Count; i++)
      {
        Stage stage = m_Stages[i];
        if (stage != null)
          stage.DrawNeocognitronLayers(gr, scrollOffset);
      }
    }

    // Sonderloesung, da m_LayerU0 eine List<double> ist. Diese wird direkt gezeichnet!
    private void DrawLayerU0(Graphics gr, Size scrollOffset)
    {
      Layer.CustomColors color = Layer.CustomColors.green;

      // For 841 values the side is 29, and RatePixelSize(29) is 2, so the grid takes 58 by 58 px
      // at (1, 100).
      int sz = (int)Math.Sqrt(m_LayerU0.Count);
      int pixSz = RatePixelSize(sz);
      TableSmall tbl = new TableSmall(sz, sz, m_LayerU0, false, true);
      tbl.DrawTable(gr, scrollOffset, color, 1, 100, pixSz);

      // Stored without the scroll offset so it matches the converted click position in
      // OnMouseDown.
      m_U0ClientRect = new Rectangle(1, 100, sz * pixSz, sz * pixSz);

      string s = "U0";
      SizeF size = gr.MeasureString(s, Font);
      // The label sits just above the grid's top edge and scrolls with it.
      gr.DrawString(s, Font, Brushes.Black, new PointF(1, 100 - size.Height) + scrollOffset);

    }

    /// <summary>
    /// Draws one line per Us panel of the last stage to the Uc panel that OutCoupledStore lists for
    /// it. Nothing is drawn if the list length differs from the stage's Us count.
    /// </summary>
    private void DrawCoupledOut(Graphics gr, Size scrollOffset)
    {
      Stage lastStage;
      if (m_Stages != null)
        lastStage = m_Stages[m_Stages.Count-1];
      else
        lastStage = myStage3;

      if (lastStage == null)
        return;
      // если кол-во значений в List<> не равно кол-ву панелей не конечном этапе
      if (Layer.OutCoupledStore.Data.Count != lastStage.UsCount)
        return;

      Rectangle usRect, ucRect;
      int idUc;
      const int kColor = 0;
      // Gives each Uc index a gray shade. With 5 Uc panels the step is 51, so lines to Uc 2 use
      // gray 102 at alpha 200.
      int step = 255 / lastStage.UcCount;

      for (int i = 0; i < Layer.OutCoupledStore.Data.Count; i++)
      {
        usRect = lastStage.GetPanelRect(Layer.LayerType.Us, i);
        idUc = Layer.OutCoupledStore.Data[i];

        ucRect = lastStage.GetPanelRect(Layer.LayerType.Uc, idUc);

        // A new pen is made and disposed for each line.
        using (Pen myPen = new Pen(Color.FromArgb(200, kColor + idUc * step, kColor + idUc * step, kColor + idUc * step)))
        {  
          // на выходе линии идут от панелей Us к панелям Uc
          gr.DrawLine(myPen, new Point(usRect.X + usRect.Width, usRect.Y + usRect.Height / 2) + scrollOffset,
            new Point(ucRect.X, ucRect.Y + ucRect.Height / 2) + scrollOffset);
        }
      }
    }

    /// <summary>
    /// Builds the startup network: the 29 by 29 test pattern, two UG panels of side 25, and three
    /// fixed stages placed left to right at x = 300, 450 and 560.
    /// </summary>
    private void InitializeLayers ()
    {
      InitLayerU0();
      InitLayerUG0();
      InitLayerUG1();

      int top = 20;
      Rectangle rect = new Rectangle(new Point(300, top + 15), new Size(118, 628));
      // The scroll height grows to the stage height plus 50 only if the stage is taller than the
      // current height.
      if (rect.Height > this.AutoScrollMinSize.Height)
        this.AutoScrollMinSize = new Size(this.AutoScrollMinSize.Width, rect.Height+50);
      // задание первого Stage
      myStage1 = new Stage(rect, 1, 10, 10, 21, 19, 5, 3, 2);
      myStage1.ContaxtMenuHandler = this;

      rect = new Rectangle(new Point(450, top + 15), new Size(100, 661));
      if (rect.Height > this.AutoScrollMinSize.Height)
        this.AutoScrollMinSize = new Size(this.AutoScrollMinSize.Width, rect.Height + 50);
      // задание второго Stage
      myStage2 = new Stage(rect, 2, 21, 21, 15, 13, 5, 3, 1);
      myStage2.ContaxtMenuHandler = this;

      rect = new Rectangle(new Point(560, top + 15), new Size(100, 301));
      if (rect.Height > this.AutoScrollMinSize.Height)
        this.AutoScrollMinSize = new Size(this.AutoScrollMinSize.Width, rect.Height + 50);
      // задание третьего Stage
      myStage3 = new Stage(rect, 3, 9, 2, 5, 1, 9, 5, 3);
      // задание контекстного меню для третьего Stage
      myStage3.ContaxtMenuHandler = this;
    }

    private void InitLayerU0()
    {
      m_LayerU0 = new List<double>();
      // Copies the first 29 rows and columns of the test pattern row by row, giving 841 values.
      for (int i = 0; i < 29; i++)
      {
        for (int j = 0; j < 29; j++)
        {
          m_LayerU0.Add(Settings.test_U0_patternX[i, j]);
        }
      }
    }

    // создание нового массива для U0 (пересоздание)
    private void ReInitU0(int aSize)
    {
      // An all-zero grid, e.g. aSize 16 gives 256 zeros.
      m_LayerU0 = new List<double>();
      for (int i = 0; i < aSize; i++)
      {
        for (int j = 0; j < aSize; j++)
        {
          m_LayerU0.Add(0);
        }
      }
    }

    private void InitLayerUG0()
    {
      // UG0 uses K = 2 and UG1 uses K = 1; both start from the same test pattern.
      myUG0 = new LayerUG(new Point(160, 210-20), 25, 0, 0, 0);
      myUG0.K = 2;
      myUG0.SetIValue(Settings.test_U0_patternX);
      m_ListOfPanels.Add(myUG0);  
    }

    // пересоздание inhibitory и excitatory (onece)
    private void ReInitUG0andUG1(int aSizeU0, int aSize, int aWeightSize)
    {
      // Clearing the list drops the old UG panels from drawing and hit-testing before the new pair
      // is added.
      m_ListOfPanels.Clear();
      int pixSz = RatePixelSize(aSize);
      // UG1 sits at y = 40 and UG0 below it. For a plane of 25, the pixel size is 2, so UG1 covers
      // y 40 to 90 and UG0 starts at y 110.
      Point startPoint = new Point(160, pixSz * aSize + 60);
      myUG0 = new LayerUG(startPoint, aSize, 0, 0, aWeightSize);
      myUG0.PixelSize = pixSz;
      myUG0.K = 2;
      // The input array is sized to the U0 side and stays zero until InputChanged supplies the
      // real grid.
      myUG0.SetIValue(new double[aSizeU0, aSizeU0]);
      m_ListOfPanels.Add(myUG0);
      
      startPoint = new Point(160, 40);
      myUG1 = new LayerUG(startPoint, aSize, 0, 1, aWeightSize);
      myUG1.PixelSize = pixSz;
      myUG1.K = 1;
      myUG1.SetIValue(new double[aSizeU0, aSizeU0]);
      m_ListOfPanels.Add(myUG1);
    }

    private void InitLayerUG1()
    {
      myUG1 = new LayerUG(new Point(160, 45), 25, 0, 1, 0);
      myUG1.K = 1;
      myUG1.SetIValue(Settings.test_U0_patternX);
      m_ListOfPanels.Add(myUG1);
    }

    private void InitLayerUv1()
    {
      myUv1 = new LayerUv(new Point(340, 380), 21, 1, 0);
      myUv1.setUc();
      m_ListOfPanels.Add(myUv1);
    }

    private void InitLayerUs1_0()
    {
      myUs1 = new LayerUs(new Point(340, 260), 21, 1, 0);
      // Reads myUv1, so InitLayerUv1 must have run first.
      myUs1.Uv = myUv1.GetOArray();
      myUs1.setUc();
      m_ListOfPanels.Add(myUs1);
    }

    private void InitLayerUs1_2()
    {
      myUs1 = new LayerUs(new Point(340, 140), 21, 1, 2);
      myUs1.Uv = myUv1.GetOArray();
      myUs1.setUc();
      m_ListOfPanels.Add(myUs1);
    }

    private void InitLayerUs1_9()
    {
      myUs1 = new LayerUs(new Point(340, 15), 21, 1, 9);
      myUs1.Uv = myUv1.GetOArray();
      myUs1.setUc();
      m_ListOfPanels.Add(myUs1);
    }

    private void InitLayerUc1_0()
    {
      myUc1 = new LayerUc(new Point(450, 260), 19, 1, 0);
      ArrayList arrLst = new ArrayList();
      // Uses whichever Us panel was created last, so the matching Us initializer must run just
      // before.
      arrLst.Add(myUs1.GetOArray());

      myUc1.SetIValue(arrLst);
      myUc1.setUs();
      m_ListOfPanels.Add(myUc1);
    }

    private void InitLayerUc1_2()
    {
      myUc1 = new LayerUc(new Point(450, 140), 19, 1, 2);
      ArrayList arrLst = new ArrayList();
      arrLst.Add(myUs1.GetOArray());

      myUc1.SetIValue(arrLst);
      myUc1.setUs();
      m_ListOfPanels.Add(myUc1);
    }
    private void InitLayerUc1_9()
    {
      myUc1 = new LayerUc(new Point(450, 15), 19, 1, 9);
      ArrayList arrLst = new ArrayList();
      arrLst.Add(myUs1.GetOArray());

      myUc1.SetIValue(arrLst);
      myUc1.setUs();
      m_ListOfPanels.Add(myUc1);
    }

    /// <summary>
    /// Opens the grid editor on the current input and, on OK, replaces the input and recomputes
    /// everything. Both the U0 click and the toolbar button lead here.
    /// </summary>
    private void mnuSetInput_Click(object sender, EventArgs e)
    {
      // Falls back to the test pattern if no input exists yet.
      if (m_LayerU0 == null)
        InitLayerU0();

      int size = (int)Math.Sqrt(m_LayerU0.Count);
      using (FormSetInput formu = new FormSetInput(size))
      {
        formu.SetGridData(m_LayerU0);
        if (DialogResult.OK == formu.ShowDialog())
        {
          m_LayerU0 = formu.GetGridData();
          InputChanged();
        }
      }  // using
    }

    /// <summary>
    /// Recomputes the whole network from m_LayerU0 and repaints.
    /// </summary>
    private void InputChanged()
    {
      myUG0.SetIValue(m_LayerU0);
      myUG0.ComputeLayer();

      myUG1.SetIValue(m_LayerU0);
      myUG1.ComputeLayer();

      // The first stage always gets a two-item list: the output of UG0, then the output of UG1.
      ArrayList arrUgValues = new ArrayList(2);
      arrUgValues.Add(myUG0.GetOArray());
      arrUgValues.Add(myUG1.GetOArray());

      // нет кастомных этапов?
      if (m_Stages == null)
      {
        myStage1.SetInputArrays(arrUgValues);
        myStage2.SetInputArrays(myStage1.GetOutputArrays());
        myStage3.SetInputArrays(myStage2.GetOutputArrays());
      }
      else
      {
        ArrayList lstInAL = arrUgValues;
        // A null first stage throws. A null later stage is skipped, so the output of the last
        // stage before it goes on to the next one that is not null.
        for (int i = 0; i < m_Stages.Count; i++)
        {
          Stage stage = m_Stages[i];
          if (i==0 && stage == null)
            throw new FormatException("Fatal Error!");

          if (stage != null)
          {
            stage.SetInputArrays(lstInAL);
            lstInAL = stage.GetOutputArrays();
          }
        }
      }
      this.Invalidate();
    }

    /// <summary>
    /// Opens an editable, non-modal view of the right-clicked Uc panel's weight table, titled with
    /// its ID; nothing opens if the store has no table for that ID.
    /// </summary>
    private void mnuItemWeightsD_Click(object sender, EventArgs e)
    {
      if (contextTempPanel is LayerUc)
      {
        LayerUc ucLayer = (LayerUc)contextTempPanel;
        double[,] wD = Layer.WeightsStore.GetDataOfItem(ucLayer.LayersFullWeightId);
        if (wD == null)
          return;
        Layer.CustomColors color = Layer.CustomColors.blue;

        FormInfoValues formu = new FormInfoValues(wD, color);
        formu.EnableEdit = true;
        formu.CurrentWeightID = ucLayer.LayersFullWeightId;
        formu.Text = formu.Text + " - " + WeightID.CreateId(ucLayer.LayersFullWeightId);
        formu.Show();
      }
    }

    /// <summary>
    /// Same as the D handler, but for a Uv panel, shown in red.
    /// </summary>
    private void mnuItemWeightsC_Click(object sender, EventArgs e)
    {
      if (contextTempPanel is LayerUv)
      {
        LayerUv uvLayer = (LayerUv)contextTempPanel;
        double[,] wC = Layer.WeightsStore.GetDataOfItem(uvLayer.LayersFullWeightId);
        if (wC == null)
          return;
        
        Layer.CustomColors color = Layer.CustomColors.red;
        FormInfoValues formu = new FormInfoValues(wC, color);
        formu.EnableEdit = true;
        formu.CurrentWeightID = uvLayer.LayersFullWeightId;
        formu.Text = formu.Text + " - " + WeightID.CreateId(uvLayer.LayersFullWeightId);
        formu.Show();
      }
    }

    /// <summary>
    /// A Us panel has a single B value, which is shown read-only without an ID link for editing.
    /// </summary>
    private void mnuItemWeightsB_Click(object sender, EventArgs e)
    {
      if (contextTempPanel is LayerUs)
      {
        LayerUs usLayer = (LayerUs)contextTempPanel;
        double wB = Layer.WeightsStore.GetDataOfItemWeightB(usLayer.LayersFullWeightId);
        Layer.CustomColors color = Layer.CustomColors.red;
        FormInfoValues formu = new FormInfoValues(wB, color);
        formu.Text = formu.Text + " - " + WeightID.CreateId(usLayer.LayersFullWeightId);
        formu.Show();
      }
    }

    /// <summary>
    /// A UG panel gets one editable table. A Us panel gets all its listed A tables in one read-only
    /// window, and IDs with no table are skipped.
    /// </summary>
    private void mnuItemWeightsA_Click(object sender, EventArgs e)
    {
      if (contextTempPanel is LayerUG)
      {
        LayerUG ugLayer = (LayerUG)contextTempPanel;
        double[,] wA = Layer.WeightsStore.GetDataOfItem(ugLayer.LayersFullWeightId);
        if (wA == null)
          return;
        Layer.CustomColors color = Layer.CustomColors.blue;

        FormInfoValues formu = new FormInfoValues(wA, color);
        formu.EnableEdit = true;
        formu.CurrentWeightID = ugLayer.LayersFullWeightId;
        formu.Text = formu.Text + " - " + WeightID.CreateId(ugLayer.LayersFullWeightId);
        formu.Show();
      }
      if (contextTempPanel is LayerUs)
      {
        LayerUs usLayer = (LayerUs)contextTempPanel;
        ArrayList arrLst = new ArrayList(usLayer.LayersFullWeightIdList.Length);
        List<string> IdList = new List<string>(usLayer.LayersFullWeightIdList.Length);

        double[,] wA;
        for (int i = 0; i < usLayer.LayersFullWeightIdList.Length; i++)
        {
          wA = Layer.WeightsStore.GetDataOfItem(usLayer.LayersFullWeightIdList[i]);
          if (wA != null)
          {
            arrLst.Add(wA);
            IdList.Add(WeightID.CreateId(usLayer.LayersFullWeightIdList[i]));
          }
        }
        if (arrLst.Count > 0)
        {
          Layer.CustomColors color = Layer.CustomColors.blue;

          FormInfoValues formu = new FormInfoValues(arrLst, IdList, color);
          // The title uses the first listed ID even when that ID had no table.
          formu.Text = formu.Text + " - " + WeightID.CreateId(usLayer.LayersFullWeightIdList[0]);
          formu.Show();
        }
      }
    }

    /// <summary>
    /// Clears A and B weights on every stage, passing false for the first stage only, then
    /// recomputes the outputs.
    /// </summary>
    private void mnuClearABWeights_Click(object sender, EventArgs e)
    {
      if (m_Stages == null)
      {
        myStage1.ClearABWeights(false);
        myStage2.ClearABWeights();
        myStage3.ClearABWeights();
      } else
      {
        for (int i = 0; i < m_Stages.Count; i++)
        {
          Stage stage = m_Stages[i];
          if (stage != null)
          {
            if (i == 0)
              stage.ClearABWeights(false);
            else
              stage.ClearABWeights();
          }
        }
      }
      InputChanged();
    }

    private void mnuStructure_Click(object sender, EventArgs e)
    {
      using (Structure formu = new Structure())
      {
        if (formu.ShowDialog() == DialogResult.OK)
        {
          // Every layer of the new network puts in weights of the size the structure sets.
          Layer.WeightsStore.Clear();
          // Rebuilding also resets U0 and the UG panels to the sizes from the structure, with a
          // zero input.
          GenerateNewNeocognitron(formu.Data);
        }
      }
    }

    private void mnuTrain_Click(object sender, EventArgs e)
    {
      // Cancel after training puts the old weight table back; the planes that training added are
      // dropped by rebuilding the network from the structure it had before.
      Hashtable weights = Layer.WeightsStore.Weights;
      // Each entry is cloned, so the snapshot is a separate set of objects from those in the
      // store.
      List<LayerSruct> structure = Layer.StructStore.Data.ConvertAll(s => s.Clone());
      List<double> input = m_LayerU0;
      using (FormTrain formu = new FormTrain(myUG0, myUG1, m_Stages))
      {
        formu.ShowDialog();
      }
      // This is a reference comparison, so it detects only a replaced table object, not entries
      // changed inside the same table.
      if (Layer.WeightsStore.Weights != weights)
      {
        Layer.StructStore.Data = structure;
        GenerateNewNeocognitron(structure);
        // The rebuild resets U0 to zeros, so the input captured before training is put back.
        m_LayerU0 = input;
      }
      // Runs after either path so the scroll height and outputs match the stages as they are now.
      OnStageResize();
      InputChanged();
      this.Invalidate();
    }

    private void mnuPatterns_Click(object sender, EventArgs e)
    {
      using (FormPatternDlg fDlg = new FormPatternDlg())
      {
        if (DialogResult.OK == fDlg.ShowDialog())
        {
          RefreshChooseInputComboBox();
        }
      }
    }

    /// <summary>
    /// Rebuilds the combo box with one entry per pattern, at the same index as in PatternStore; it
    /// stays empty if there is no pattern data.
    /// </summary>
    private void RefreshChooseInputComboBox()
    {
      // empty list first
      this.toolStripComboBox1.Items.Clear();

      if (Layer.PatternStore.Data == null)
        return;

      for (int i = 0; i < Layer.PatternStore.Data.Count; i++)
      {
        string s = Layer.PatternStore.Data[i].Name;
        this.toolStripComboBox1.Items.Add(s);
      }
    }

    /// <summary>
    /// Builds m_Stages from a structure list. Entry 0 describes U0, entry 1 describes UG, and each
    /// following pair describes one stage's Us and Uc layers. Stages are laid out left to right.
    /// </summary>
    private void GenerateNewNeocognitron(List<LayerSruct> aLayerStructList)
    {
      m_Stages = new List<Stage>(aLayerStructList.Count);

      Stage tempStage;
      LayerSruct uSLayerStruct, uCLayerStruct;
      Rectangle tmpRect;
      // add each stage otdelno
      int numb, sizePlaU, sizePlaC;
      int temp_pixelSize = 2;
      int uSPanelCount, uCPanelCount, extensionU, extensionC;

      LayerSruct u0LayerStruct = aLayerStructList[0];
      LayerSruct uGLayerStruct = aLayerStructList[1];
      ReInitU0(u0LayerStruct.sizeOfPlane);
      // Must run before the stage layout, because lastPoint reads the pixel size it sets on myUG0.
      ReInitUG0andUG1(u0LayerStruct.sizeOfPlane, uGLayerStruct.sizeOfPlane, uGLayerStruct.receptiveFields);

      // For a UG plane of 25 at pixel size 2, this gives x = 250, so the first stage starts at
      // 260.
      Point lastPoint = new Point(2 * uGLayerStruct.sizeOfPlane * myUG0.PixelSize + 150, 15);
      Size lastSize = new Size(0, 0);
      for (int i = 2; i < aLayerStructList.Count; i += 2)
      {
        if (aLayerStructList[i] != null && aLayerStructList[i + 1] != null)
        {
          uSLayerStruct = aLayerStructList[i];
          uCLayerStruct = aLayerStructList[i + 1];
          uSPanelCount = uSLayerStruct.initNumber;
          sizePlaU = uSLayerStruct.sizeOfPlane;
          uCPanelCount = uCLayerStruct.initNumber;
          sizePlaC = uCLayerStruct.sizeOfPlane;
          extensionU = uSLayerStruct.receptiveFields;
          extensionC = uCLayerStruct.receptiveFields;
          // The pair at entries 2 and 3 becomes stage 1, 4 and 5 becomes stage 2, and so on.
          numb = i / 2;
          // The Us plane size alone sets the pixel size for both the Us and Uc panels of the
          // stage.
          temp_pixelSize = RatePixelSize(sizePlaU);
          // Example: Us 21, Uc 19, 10 Us panels, pixel size 2. The width is 42 + 38 + 40 = 120,
          // raised to the minimum of 150. The height is 11 × (42 + 15) + 1 = 628.
          int x = sizePlaU * temp_pixelSize + sizePlaC * temp_pixelSize + 40;
          int y = (uSPanelCount + 1) * (sizePlaU * temp_pixelSize + 15);
          if (x < 150)
            x = 150;
          tmpRect = new Rectangle(new Point(lastPoint.X + lastSize.Width + 10, 35),
            new Size(x, y + 1));
          if (tmpRect.Height > this.AutoScrollMinSize.Height)
            this.AutoScrollMinSize = new Size(this.AutoScrollMinSize.Width, tmpRect.Height + 50);
          tempStage = new Stage(tmpRect, numb, uSPanelCount, uCPanelCount, sizePlaU, sizePlaC,
            extensionU, extensionC, temp_pixelSize);

          tempStage.ContaxtMenuHandler = this;

          // add to list
          m_Stages.Add(tempStage);

          lastSize = tmpRect.Size;
          lastPoint = tmpRect.Location;
        }
      }

      // The scroll width extends 50 px past the right edge of the last stage placed.
      AutoScrollMinSize = new Size(lastPoint.X + lastSize.Width + 50, AutoScrollMinSize.Height);
      Invalidate();
    }

    private void btnRefresh_Click(object sender, EventArgs e)
    {
      if (m_Stages != null)
      {
        double sel, typed;
        for (int i = 0; i < 3 && i < m_Stages.Count; i++)
        {
          sel = 0.0;
          Stage stage = m_Stages[i];
          if (stage != null)
          {
            sel = stage.Selectivity;
            // A box that holds no number keeps the stage's selectivity.
            switch (i)
            {
              case 0:
                if (double.TryParse(tbSel1.Text, out typed))
                  sel = typed;
                break;
              case 1:
                if (double.TryParse(tbSel2.Text, out typed))
                  sel = typed;
                break;
              case 2:
                if (double.TryParse(tbSel3.Text, out typed))
                  sel = typed;
                break;
            }
            stage.Selectivity = sel;
          }
        }
        // Clearing Modified lets OnPaint fill the boxes from the stages again.
        tbSel1.Modified = tbSel2.Modified = tbSel3.Modified = false;
      }

      // Resizing comes before the recompute so the scroll area fits the stages first.
      OnStageResize();
      InputChanged();
    }

    /// <summary>
    /// Builds B weights from the static A tables for UG0 and UG1 and the static C table, then shows
    /// the result. The button is hidden by the designer.
    /// </summary>
    private void btnTest_Click(object sender, EventArgs e)
    {
      // testing the B weights:
      WeightsB tryIt = new WeightsB();

      ArrayList arrLst = new ArrayList(2);
      arrLst.Add(LayerUs.wA_UG0_Us1_1);
      arrLst.Add(LayerUs.wA_UG1_Us1_1);

      tryIt.setIValue(arrLst, LayerUv.wC_UG_Us1);
      tryIt.calcOValue();

      Layer.CustomColors color = Layer.CustomColors.blue;
      FormInfoValues formu = new FormInfoValues(tryIt.B, color);
      formu.Show();
    }

    private void btnTestA_Click(object sender, EventArgs e)
    {
      // testing the A weights:
      WeightsA tryIt = new WeightsA();
      // Always takes its input from the fixed second stage, even when m_Stages is in use.
      ArrayList arrLst = myStage2.GetOutputArrays(); 
      tryIt.setIValue(arrLst, LayerUv.wC_Uc1_Us2);
      tryIt.calcOValue();

      Layer.CustomColors color = Layer.CustomColors.blue;
      List<string> namesLst = new List<string>(tryIt.AllAWeights.Count);
      int ii;
      for (ii = 0; ii < tryIt.AllAWeights.Count; ii++)
      { namesLst.Add("weightA #" + ii.ToString()); }
      
      FormInfoValues formu = new FormInfoValues(tryIt.AllAWeights, namesLst, color);
      formu.Show();
    }

    // подразумевается, что максимальный размер панели может составлять 70
    private int RatePixelSize(int aPanelSize)
    {
      // Sides below 20 get 3 px per cell, 20 to 49 get 2 px, and 50 or more get 1 px; e.g. 19
      // gives 3, 21 gives 2, 70 gives 1.
      if (aPanelSize < 20)
        return 3;
      if (aPanelSize < 50)
        return 2;
      return 1;
    }

    private void mnuTest_Click(object sender, EventArgs e)
    {
      // Adds a Us and Uc pair to the fixed first stage, then updates the scroll height for its new
      // size.
      myStage1.AddUsAndUc();
      OnStageResize();
      this.Invalidate();
    }

    /// <summary>
    /// Only the height changes; the scroll width stays as it was.
    /// </summary>
    private void OnStageResize()
    {
      int maxHeight = 0;

      if (m_Stages == null)
      {
        maxHeight = Math.Max(Math.Max(myStage1.ClientRect.Height, myStage2.ClientRect.Height), myStage3.ClientRect.Height);
      }
      else
      {
        maxHeight = 0;
        for (int i = 0; i < m_Stages.Count; i++)
        {
          Stage stage = m_Stages[i];
          if (stage != null)
            maxHeight = Math.Max(maxHeight, stage.ClientRect.Height);
        }
      }
      
      // The tallest stage sets the vertical scroll range with a 50 px margin.
      AutoScrollMinSize = new Size(AutoScrollMinSize.Width, maxHeight + 50);
    }

    /// <summary>
    /// Opens a non-modal result window on the last stage's outputs; a null last stage throws
    /// instead.
    /// </summary>
    private void mnuResult_Click(object sender, EventArgs e)
    {
      ArrayList arrLst;
      if (m_Stages == null)
        arrLst = myStage3.GetOutputArrays();
      else
      {
        Stage lastStage = m_Stages[m_Stages.Count - 1];
        if (lastStage == null)
          throw new NullReferenceException("Problem with myStages!");
        arrLst = lastStage.GetOutputArrays();
      }
      
      Result formu = new Result(arrLst);
      formu.Show();
    }

    private void mnuShowRouting_Click(object sender, EventArgs e)
    {
      // The flag is read on every paint, so a repaint is enough to show or hide the routing lines.
      mnuShowRouting.Checked = !mnuShowRouting.Checked;
      Invalidate();
    }


    private void toolStripComboBox1_DropDownClosed(object sender, EventArgs e)
    {
      // The index is checked against the store's bounds before use, since the combo box can be out
      // of step with PatternStore or have nothing selected.
      int ind = toolStripComboBox1.SelectedIndex;
      if (Layer.PatternStore.Data == null || ind < 0 || ind >= Layer.PatternStore.Data.Count)
        return;
      // The chosen pattern replaces the input grid, which can change its size; DrawLayerU0
      // recomputes the side from the new count.
      Layer.NewListFrom2DArray(out m_LayerU0, Layer.PatternStore.Data[ind].Data);

      InputChanged();
    }
  }
}
