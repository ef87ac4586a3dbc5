/*
 * Trains the network's stages from a dialog on a background thread. Each run first copies the
 * weights store, collects the training patterns with their class indices, and clears the A and B
 * weights. Then, for every stage from index 1 on, each pattern is split into seed cells (kept
 * whole at the last stage). Each cell is pushed through the two UG layers and the earlier stages,
 * and A weights plus one B weight are computed for its panel and stored in Layer.WeightsStore. The
 * worker changes controls only through BeginInvoke, and the Train button's text doubles as the run
 * state for Pause and Continue. OK publishes the class indices, and Cancel aborts the thread and
 * puts back the copied weights.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;

namespace Neocognitron
{
    /// <summary>
    /// Training task for neural network.
    /// </summary>
    public class FormTrain : Form
    {
        /// <summary>
        /// Null until the first Train click; the Cancel and Train handlers test it.
        /// </summary>
        Thread trd;
        /// <summary>
        /// Started, paused and resumed together with the thread; StopTimer returns the text shown
        /// in tbTime.
        /// </summary>
        Utils.Tester m_learnTimer = new Utils.Tester();
        /// <summary>
        /// Filled on the first run only; while it is null, Cancel leaves the store untouched.
        /// </summary>
        private Hashtable m_weightsTemp = null;
        /// <summary>
        /// Class index of each training pattern, in pattern order; OK publishes it, and
        /// CreateUsAndUcPanel reads it by panel index.
        /// </summary>
        private List<int> m_OutputCoupledStore;
        private LayerUG m_UG0, m_UG1;
        private int m_currentStageIdx;
        /// <summary>
        /// Panel counter for the current stage: reset to -1 per stage and raised once per seed cell
        /// over all patterns.
        /// </summary>
        private int m_currentPanelIdx;
        private Stage m_currentStage;
        /// <summary>
        /// C weights of the stage being trained, fed to both WeightsA and WeightsB.
        /// </summary>
        private double[,] m_currentCWeights;
        /// <summary>
        /// Output of the stage before the one being trained, set by InputChanged and read by
        /// CalcAWeights.
        /// </summary>
        private ArrayList m_PrevOutput;
        /// <summary>
        /// Filled by GetWeightsName for the current panel; only element 0 of the B ids is used, and
        /// there must be one A id per computed A weight.
        /// </summary>
        private FullWeightId[] m_fullIdWB, m_fullIdsWA;

        List< Stage > myStages;
        public List< Stage > TrainedStages
        {
            get
            {
                return myStages;
            }
        }

        List<Pattern> m_patternsList;
        private Button btnTrain;
        private Button btnCancel;
        private ProgressBar progressBar1;
        private Label label3;
        private Button btnOK;
        private TextBox tbTime;
        private Label labelTime;
        private PictureBox pbTimeIcon;
        private System.ComponentModel.Container components = null;
        
        /// <summary>
        /// The list is copied, but the Stage objects are shared with the caller; a null list leaves
        /// myStages null.
        /// </summary>
        public FormTrain( LayerUG anUG0, LayerUG anUG1, List< Stage > aStages )
        {
            InitializeComponent();
            if( aStages != null )
            {
                myStages = new List< Stage >();
                Stage[ ] tmpArray = new Stage[ aStages.Count ];
                aStages.CopyTo( tmpArray );
                for( int i = 0; i < tmpArray.Length; ++i )
                {
                    myStages.Add( tmpArray[ i ] );
                }
            }
            
            // Stops at the first non-null stage whose C or D weights are all zero, shows its index
            // and closes the form.
            CheckCWeights();

            m_UG0 = anUG0;
            m_UG1 = anUG1;
        }
        void CheckCWeights()
        {
            if( myStages == null )
                return;
            
            for( int i = 0; i < myStages.Count; ++i )
            {
                Stage curStage = myStages[ i ];
                if( curStage == null )
                    continue;
                double[,] cWeights = curStage.GetCWeights();
                if( IsEmptyArray( cWeights ) )
                {
                    string msgStr = "You don't set C-weights for all Uv panels! Missing C-weights for stage: " + i;
                    MessageBox.Show( msgStr, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
                    Close();
                    return; 
                }

                double[,] dWeights = curStage.GetDWeights();
                if( IsEmptyArray( dWeights ) )
                {
                    string msgStr = "You don't set D-weights for all Uc panels! Missing D-weights for stage: " + i;
                    MessageBox.Show( msgStr, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
                    Close();
                    return; 
                }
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTrain));
            this.btnTrain = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label3 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.tbTime = new System.Windows.Forms.TextBox();
            this.labelTime = new System.Windows.Forms.Label();
            this.pbTimeIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbTimeIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // btnTrain
            // 
            this.btnTrain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTrain.Image = ((System.Drawing.Image)(resources.GetObject("btnTrain.Image")));
            this.btnTrain.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnTrain.Location = new System.Drawing.Point(266, 8);
            this.btnTrain.Name = "btnTrain";
            this.btnTrain.Size = new System.Drawing.Size(63, 24);
            this.btnTrain.TabIndex = 0;
            this.btnTrain.Text = "&Train";
            this.btnTrain.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnTrain.Click += new System.EventHandler(this.btnTrain_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(157, 108);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(65, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(16, 40);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(313, 16);
            this.progressBar1.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(13, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 23);
            this.label3.TabIndex = 7;
            this.label3.Text = "Total progress:";
            // 
            // btnOK
            // 
            this.btnOK.Enabled = false;
            this.btnOK.Image = ((System.Drawing.Image)(resources.GetObject("btnOK.Image")));
            this.btnOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnOK.Location = new System.Drawing.Point(61, 108);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tbTime
            // 
            this.tbTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTime.Location = new System.Drawing.Point(96, 73);
            this.tbTime.Name = "tbTime";
            this.tbTime.ReadOnly = true;
            this.tbTime.Size = new System.Drawing.Size(164, 20);
            this.tbTime.TabIndex = 9;
            // 
            // labelTime
            // 
            this.labelTime.AutoSize = true;
            this.labelTime.Location = new System.Drawing.Point(13, 76);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(77, 13);
            this.labelTime.TabIndex = 10;
            this.labelTime.Text = "Learning Time:";
            // 
            // pbTimeIcon
            // 
            this.pbTimeIcon.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.pbTimeIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbTimeIcon.BackColor = System.Drawing.SystemColors.Control;
            this.pbTimeIcon.Image = ((System.Drawing.Image)(resources.GetObject("pbTimeIcon.Image")));
            this.pbTimeIcon.Location = new System.Drawing.Point(266, 62);
            this.pbTimeIcon.Name = "pbTimeIcon";
            this.pbTimeIcon.Size = new System.Drawing.Size(63, 63);
            this.pbTimeIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbTimeIcon.TabIndex = 11;
            this.pbTimeIcon.TabStop = false;
            // 
            // FormTrain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(333, 140);
            this.Controls.Add(this.pbTimeIcon);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.tbTime);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnTrain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormTrain";
            this.Text = "Train";
            ((System.ComponentModel.ISupportInitialize)(this.pbTimeIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The designer sets the text "&Train" and the worker sets "Train" only when a run
            // ends, so OK proceeds only after a finished run.
            if( btnTrain.Text != "Train" )
                return;

            // The stored class list is replaced only when the run found at least one training
            // pattern.
            if( m_OutputCoupledStore.Count > 0 )
                Layer.OutCoupledStore.Data = m_OutputCoupledStore;
            
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
		{
			if(trd != null && trd.IsAlive)
			{
				// A paused thread is resumed first: a suspended thread cannot be aborted.
				if( btnTrain.Text == "Continue" )
					trd.Resume();
				trd.Abort();
			}

            // Restores the copy taken before the first run, which also discards weights from runs
            // that have finished.
            if( m_weightsTemp != null )
                Layer.WeightsStore.Weights = m_weightsTemp;
            DialogResult = DialogResult.Cancel;
			Close();
		}

        private void btnTrain_Click(object sender, System.EventArgs e)
        {
            btnOK.Enabled = false;
            // The first click starts a background thread and the timer. Later clicks toggle
            // suspend and resume based on the button text. After training has finished they start
            // a new run with a restarted timer.
            if (trd == null)	// New training task
            {
                trd = new Thread( new ThreadStart( ThreadTask ) );
                trd.IsBackground = true;
                trd.Start( );
                btnTrain.Text = "Pause";
                m_learnTimer.StartTimer();
            }
            else
                if (btnTrain.Text == "Continue")
                {
                    trd.Resume();
                    btnTrain.Text = "Pause";
                    m_learnTimer.ResumeTimer();
                }
                else
                    if (btnTrain.Text == "Pause")
                    {
                        trd.Suspend();
                        btnTrain.Text = "Continue";
                        m_learnTimer.PauseTimer();
                    }
                    else // If train network starts
                    {
                        // Reached when the text is "Train" after a finished run; InitLearn keeps
                        // the original weights copy because m_weightsTemp is already set.
                        trd = new Thread( new ThreadStart( ThreadTask ) );
                        trd.IsBackground = true;
                        trd.Start( );
                        btnTrain.Text = "Pause";
                        m_learnTimer.StartTimer();
                    }
        }

        /// <summary>
        /// Runs on the worker thread and hands every change of the controls to the UI thread.
        /// </summary>
        void ThreadTask()
        {
            BeginInvoke( ( MethodInvoker )delegate
            {
                progressBar1.Minimum = 0;	// for report
                progressBar1.Value = 1;
                progressBar1.Step = 1;

                btnTrain.Text = "Pause";
            } );
            // InitLearn must come first: it builds the pattern list and class list, sets the
            // progress maximum and clears A and B weights before any stage learns.
            InitLearn();
            LearnStages();
            FinishLearning();
            // The time string is taken on the worker and passed to the UI thread through the
            // closure.
            string time = m_learnTimer.StopTimer();
            BeginInvoke( ( MethodInvoker )delegate
            {
                tbTime.Text = time;
                btnTrain.Text = "Train";
                btnOK.Enabled = true;

                progressBar1.Value = 0;
            } );
        }

        void InitLearn()
        {
            // Each entry is copied, since training updates and clears the stored entries in place.
            // The copy is taken on the first run only, so Cancel restores the table the dialog found.
            if( m_weightsTemp == null )
            {
                m_weightsTemp = new Hashtable();
                foreach( DictionaryEntry entry in Layer.WeightsStore.Weights )
                    m_weightsTemp.Add( entry.Key, ( ( WeightData )entry.Value ).Clone() );
            }
            m_OutputCoupledStore = new List< int >();

            CreatePatternsList();
            // For example, 10 patterns and 3 stages give a maximum of 30.
            int maximum = m_patternsList.Count * myStages.Count;
            BeginInvoke( ( MethodInvoker )delegate { progressBar1.Maximum = maximum; } );

            ClearABWeights();
        }
        /// <summary>
        /// Stage 0 is cleared with the argument false and the other stages with the default
        /// argument.
        /// </summary>
        void ClearABWeights()
        {
            if( myStages == null )
                return;

            for( int i = 0; i < myStages.Count; ++i )
            {
                Stage curStage = myStages[ i ];
                if( curStage != null )
                    if( i == 0 )
                        curStage.ClearABWeights( false );
                    else
                        curStage.ClearABWeights();
            }
        }
        /// <summary>
        /// Skips null patterns and keeps those marked TrainingSet, adding each class index in the
        /// same order, so entry k of both lists refers to the same pattern. m_OutputCoupledStore
        /// must be created before this call.
        /// </summary>
        void CreatePatternsList()
        {
            if( m_patternsList != null )
                m_patternsList.Clear();
            else m_patternsList = new List< Pattern >();

            for( int i = 0, count = Layer.PatternStore.Data.Count; i < count; ++i )
            {
                Pattern curPattern = Layer.PatternStore.Data[ i ];
                if( curPattern == null )
                    continue;
                if( curPattern.TrainingSet )
                {
                    m_patternsList.Add( curPattern );
                    m_OutputCoupledStore.Add( curPattern.ClassIndex );
                }
            }
        }

        /// <summary>
        /// Starts at stage 1, so stage 0 is only evaluated, never trained. A null stage throws, and
        /// the network structure is refreshed after each stage.
        /// </summary>
        void LearnStages()
        {
            if( myStages == null )
                throw new NullReferenceException();

            for( int i = 1, count = myStages.Count; i < count; ++i )
            {
                m_currentStageIdx = i;
                m_currentStage = myStages[ m_currentStageIdx ];
                if( m_currentStage == null )
                    throw new NullReferenceException();

                // Starts at -1 so the first increment in LearnPattern yields panel 0.
                m_currentPanelIdx = -1;
                m_currentCWeights = m_currentStage.GetCWeights();

                LearnPanels();
                Structure.ActualizeStruct( myStages );
            }
        }

        void LearnPanels()
        {
            for( int i = 0, count = m_patternsList.Count; i < count; ++i )
            {
                LearnPattern( i );
                // One progress step per pattern, posted to the UI thread.
                BeginInvoke( new MethodInvoker( progressBar1.PerformStep ) );
            }
        }

        void LearnPattern( int aPatternIndex )
        {
            Pattern curPattern = m_patternsList[ aPatternIndex ];
            if( curPattern == null )
                return;
            ArrayList splittedPatterns = CreateSplittedPatterns( curPattern.Data );
                    
            for( int j = 0, count = splittedPatterns.Count; j < count; ++j )
            {
                double[,] curU0 = splittedPatterns[ j ] as double[,];
                if( curU0 == null )
                    continue;
                        
                // Each seed cell gets its own panel index; an existing Us panel first has its
                // weight id list refreshed.
                m_currentPanelIdx++;
                if( m_currentStage.ExistPanelUs( m_currentPanelIdx ) )
                    m_currentStage.UpdateLayersFullWeightIdList( m_currentPanelIdx );
                        
                // Panel 0 is not created here and must already exist in the stage.
                if( m_currentPanelIdx != 0 )
                    CreateUsAndUcPanel();
                        
                if( InputChanged( curU0 ) == true )
                {
                    m_currentStage.GetWeightsName( m_currentPanelIdx, WeightType.wB, out m_fullIdWB );
                    m_currentStage.GetWeightsName( m_currentPanelIdx, WeightType.wA, out m_fullIdsWA );
                    CalcABWeights();
                }
            }
        }

        /// <summary>
        /// Pads the input to the U0 size, LayerSize + kernel side - 1, so LayerSize 16 with a
        /// 9-element aG gives 18. It runs both UG layers, then chains stages from 0 until stage
        /// m_currentStageIdx - 1. Null stages after 0 pass the previous output on, and every path
        /// returns true.
        /// </summary>
        bool InputChanged( double[ ,] anU0 )
        {
            int clcSigmaSize = ( int )Math.Sqrt( m_UG0.aG.Length );
            int neededU0Size = m_UG0.LayerSize + clcSigmaSize - 1;

            int prevU0Size = ( int )Math.Sqrt( anU0.Length );
                    
            double[ , ] curU0;
            if( prevU0Size != neededU0Size )
                curU0 = ExpandPattern( anU0, neededU0Size );
            else
                curU0 = anU0;
                    
            m_UG0.SetIValue( curU0 );
            m_UG0.ComputeLayer();

            m_UG1.SetIValue( curU0 );
            m_UG1.ComputeLayer();

            ArrayList ugsOutput = new ArrayList( 2 );
            ugsOutput.Add( m_UG0.GetOArray() );
            ugsOutput.Add( m_UG1.GetOArray() );

            if( myStages == null )
                throw new NullReferenceException();

            m_PrevOutput = ugsOutput;
            for( int i = 0, count = myStages.Count; i < count; ++i )
            {
                Stage curStage = myStages[ i ];
                if( i == 0 && curStage == null)
                    throw new FormatException( "Fatal Error!" );

                if( curStage != null )
                {
                    curStage.SetInputArrays( m_PrevOutput );
                    m_PrevOutput = curStage.GetOutputArrays();

                    if( i + 1 == m_currentStageIdx ) // Last calculating stage
                        return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Centres the pattern: 14 in 18 gives offset 2, using rows 2 to 15. With an odd gap such
        /// as 15 in 18, the offset is 1 and the spare row falls at the end.
        /// </summary>
        double[ , ] ExpandPattern( double[ ,] aPattern, int aNeededU0Size )
        {
            int patternSize = ( int )Math.Sqrt( aPattern.Length );
            int offs = ( aNeededU0Size - patternSize ) / 2;
            double[ ,] netPattern = new double[ aNeededU0Size, aNeededU0Size ];
            for( int x = 0; x < patternSize; ++x )
                for( int y = 0; y < patternSize; ++y )
                    netPattern[ x + offs, y + offs ] = aPattern[ x, y ];
            return netPattern;
        }

        /// <summary>
        /// Each A weight is updated under its id, or added if the update fails, and a count
        /// mismatch with the ids throws. The B weight is computed from these A weights and stored
        /// under the first B id.
        /// </summary>
        void CalcABWeights()
        {
            ArrayList aWeights = CalcAWeights();
            if( aWeights.Count != m_fullIdsWA.Length )
                throw new IndexOutOfRangeException();
            for( int i = 0; i < aWeights.Count; ++i )
            {
                double[ ,] aWeight = aWeights[ i ] as double[ ,];
                if( aWeight == null )
                    throw new NullReferenceException();
                if( Layer.WeightsStore.UpdateItem( m_fullIdsWA[ i ], aWeight ) == false )
                    Layer.WeightsStore.AddItem( m_fullIdsWA[ i ], aWeight );
            }
            
            double bWeight = CalcBWeight( aWeights );
            if( Layer.WeightsStore.UpdateItemWeightB( m_fullIdWB[ 0 ], bWeight ) == false )
                Layer.WeightsStore.AddItemWeightB( m_fullIdWB[ 0 ], bWeight );
        }

        ArrayList CalcAWeights()
        {
            WeightsA wA = new WeightsA();
            wA.setIValue( m_PrevOutput, m_currentCWeights );
            wA.calcOValue();

            return wA.AllAWeights;
        }
        double CalcBWeight( ArrayList aWeightsA )
        {
            WeightsB wB = new WeightsB();
            wB.setIValue( aWeightsA, m_currentCWeights );
            wB.calcOValue();

            return wB.B;
        }

        /// <summary>
        /// At the last stage patterns are not split, so the panel index equals the pattern index
        /// and picks that pattern's class for the Uc panel. Earlier stages add a Us and Uc pair
        /// together.
        /// </summary>
        void CreateUsAndUcPanel()
        {
            if( m_currentStageIdx == myStages.Count - 1 )
            {
                if( !m_currentStage.ExistPanelUs( m_currentPanelIdx ) )
                    m_currentStage.AddUs();
                if( !m_currentStage.ExistPanelUc( m_OutputCoupledStore[ m_currentPanelIdx ] ) )
                    m_currentStage.AddUc();
            }
            else
                if( !m_currentStage.ExistPanelUs( m_currentPanelIdx ) )
                    m_currentStage.AddUsAndUc();
        }

        void AddWeightB()
        {
            FullWeightId weightIdB = new FullWeightId();
            weightIdB.stageIndex = m_currentStageIdx;
            weightIdB.fromLayer = Layer.LayerType.Uv;
            weightIdB.toLayer = Layer.LayerType.Us;
            weightIdB.fromIndex = 0;
            weightIdB.toIndex = m_currentPanelIdx;
            weightIdB.weightsType = WeightType.wB;
        }

        void AddWeightsA(ArrayList anAWeights)
        {
            FullWeightId weightIdA = new FullWeightId();
            weightIdA.stageIndex = m_currentStageIdx;
            weightIdA.fromLayer = Layer.LayerType.Uv;
            weightIdA.toLayer = Layer.LayerType.Us;
            weightIdA.fromIndex = 0;
            weightIdA.toIndex = m_currentPanelIdx;
            weightIdA.weightsType = WeightType.wB;
        }

        /// <summary>
        /// The last stage gets the whole pattern; other stages get the centre cell and then a grid
        /// of tiles, with all-zero tiles dropped. With U0 size 18 and seed 7, cellCount is 3 and
        /// the x positions are 0, 7 and 11, the last tile being moved back to fit. Tiles come from
        /// the unpadded pattern.
        /// </summary>
        ArrayList CreateSplittedPatterns(double[ ,] aPattern)
        {
            int seedCellSize = GetSeedCellSizeOnU0();
            ArrayList retArray = new ArrayList();
            if( m_currentStageIdx == myStages.Count - 1 ) // Last stage 
            {
                retArray.Add( aPattern );
                return retArray;
            }

            double[ ,] firstCell = GetCenterSeedCell( aPattern, seedCellSize );
            retArray.Add( firstCell );

            int clcSigmaSize = ( int )Math.Sqrt( m_UG0.aG.Length );
            int neededU0Size = m_UG0.LayerSize + clcSigmaSize - 1;

            int cellCount = neededU0Size / seedCellSize + 1;
            int curX, curY;
            double[ ,] curArr;
            for( int j = 0; j < cellCount; ++j )
            {
                curY = seedCellSize * j;
                if( curY + seedCellSize > neededU0Size )
                    curY = neededU0Size - seedCellSize;

                for( int i = 0; i < cellCount; ++i )
                {
                    curX = seedCellSize * i;
                    if( curX + seedCellSize > neededU0Size )
                        curX = neededU0Size - seedCellSize;
                    curArr = GetSeedCell( aPattern, curX, curY, seedCellSize );
                    if( IsEmptyArray( curArr ) == false )
                        retArray.Add( curArr );
                }
            }

            return retArray;
        }

        /// <summary>
        /// Sums StructStore receptive fields from entry 2 * stage + 2 down to entry 1: the first
        /// counts in full and each later one adds r - 1. Stage 1 with four fields of 3 gives 3 + 2
        /// + 2 + 2 = 9.
        /// </summary>
        int GetSeedCellSizeOnU0()
        {
            int retCellSize = 0;
            LayerSruct currentLS;
            int neededStructEnd = ( m_currentStageIdx * 2 ) + 2;
            for( int i = neededStructEnd; i > 0; --i )
            {
                currentLS = Layer.StructStore.Data[ i ];
                if( currentLS == null )
                    throw new NullReferenceException();
                if( retCellSize == 0 )
                    retCellSize = currentLS.receptiveFields;
                else retCellSize += ( currentLS.receptiveFields - 1 );
            }

            return retCellSize;
        }

        /// <summary>
        /// The offset is computed before the size check, but a pattern smaller than the cell throws
        /// first; an 18-wide pattern with a 9-wide cell gives offset 4.
        /// </summary>
        double[ ,] GetCenterSeedCell( double[ ,] aSource, int aDestSize )
        {
            int patternSize = ( int )Math.Sqrt( aSource.Length );
            int offs = ( patternSize - aDestSize ) / 2;
            if( patternSize < aDestSize )
                throw new ArgumentOutOfRangeException();
            return GetSeedCell( aSource, offs, offs, aDestSize );
        }
        double[ ,] GetSeedCell( double[ ,] aSource, int offsetX, int offsetY, int aDestSize )
        {
            // Cells beyond the pattern count as zero, as they do for a UG kernel reaching past U0.
            double[ ,] newArr = new double[ aDestSize, aDestSize ];
            for( int i = 0; i < aDestSize && i + offsetX < aSource.GetLength( 0 ); ++i )
                for( int j = 0; j < aDestSize && j + offsetY < aSource.GetLength( 1 ); ++j )
                    newArr[ i, j ] = aSource[ i + offsetX, j + offsetY ];
            return newArr;
        }

        /// <summary>
        /// Tests a sqrt(Length) square and is true only if every value is 0.0; it is used both for
        /// the C and D weight check and for dropping blank tiles.
        /// </summary>
        bool IsEmptyArray( double[ ,] anArray )
        {
            int size = ( int )Math.Sqrt( anArray.Length );
            for( int i = 0; i < size; ++i )
                for( int j = 0; j < size; ++j )
                    if( anArray[ i, j ] != 0.0 )
                        return false;
            return true;
        }

        /// <summary>
        /// Called between LearnStages and stopping the timer; its body is empty.
        /// </summary>
        void FinishLearning()
        {
        }
    }
}
