/*
 * Drives the program's jobs end to end through its forms. Tests call private handlers, fields and
 * mouse events through the Net helper, then assert on the static stores under Layer (structure,
 * patterns, weights, output coupling) and on the stages' outputs. Because those stores are static
 * and outlive a form, most tests begin with Net.Reset or Net.Build. Tests that write files use
 * temporary names and delete them in finally blocks. Error or warning boxes raised inside a call
 * go through Net.Answer, which each such test expects to report 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Neocognitron;
using Xunit;

namespace Neocognitron.Tests
{
    /// <summary>
    /// One test a job that the menus, toolbar, buttons and mouse offer.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartShowsTheXAndRefreshComputesTheStages()
        {
            Net.Reset();
            using (FormMain form = new FormMain())
            {
                Net.Click(form, "btnRefresh_Click");

                double[,] ug0 = Net.Field<LayerUG>(form, "myUG0").GetOArray();
                // UG0's output must be positive at [2, 2] but exactly 0 at [2, 12], which the
                // rectifying Math.Max(0, …) in LayerUG.calcOValue makes possible for any
                // non-positive sum.
                Assert.True(ug0[2, 2] > 0);
                Assert.Equal(0, ug0[2, 12]);
                ArrayList uc1 = Net.Field<Stage>(form, "myStage1").GetOutputArrays();
                // Stage 1 gives one output plane per Uc1 plane, 10 in the default structure.
                Assert.Equal(10, uc1.Count);
                int answering = 0;
                foreach (double[,] plane in uc1)
                    if (Net.Sum(plane) > 0)
                        answering++;
                // At least one Uc1 plane must answer and at least one of the ten must stay silent,
                // so the planes do not all respond alike.
                Assert.InRange(answering, 1, 9);
                // The last stage ends in two planes, as k_defUc3 sets.
                Assert.Equal(2, Net.Field<Stage>(form, "myStage3").GetOutputArrays().Count);
            }
        }

        [Fact]
        public void StructureOkRebuildsTheNetworkAndCancelKeepsTheStore()
        {
            Net.Reset();
            using (FormMain form = new FormMain())
            {
                using (Structure dlg = new Structure())
                {
                    // This edit reaches only the dialog's own DataSet, and the dialog is disposed
                    // without OK, so the store keeps the default 10 Us1 planes.
                    Net.Field<DataSet>(dlg, "ds").Tables[0].Rows[2]["Planes:"] = 7;
                }
                Assert.Equal(10, Layer.StructStore.Data[2].initNumber);

                Net.SetStructure(form, 2, "Planes:", 4, 3, "Planes:", 4, 1, "Receptive field:", 7, 3, "Receptive field:", 5,
                    6, "Planes:", 1, 7, "Planes:", 1);
                Assert.Equal(4, Layer.StructStore.Data[2].initNumber);
                // A fresh StoreStructure still holds the defaults, so OK changed only the shared
                // store's list.
                Assert.Equal(10, new StoreStructure().Data[2].initNumber);
                List<Stage> stages = Net.Stages(form);
                Assert.Equal(3, stages.Count);
                Assert.Equal(4, stages[0].UsCount);
                LayerUG ug0 = Net.Field<LayerUG>(form, "myUG0");
                // UG's kernel side now follows UG's receptive field of 7, because LayerUG builds
                // its kernel from WeightSize when that is positive.
                Assert.Equal(7, Layer.WeightsStore.GetDataOfItem(ug0.LayersFullWeightId).GetLength(0));
                // The stage's D window likewise takes Uc1's receptive field of 5.
                Assert.Equal(5, stages[0].GetDWeights().GetLength(0));

                // The 7 x 7 kernel reaches past U0; training still takes its seed cells there.
                Net.AddPatterns();
                Net.Train(form, true);
                // Training grows the last stage's Us planes from the 1 set on row 6 to 4.
                Assert.Equal(4, stages[2].UsCount);

                stages[1].AddUsAndUc();
                Structure.ActualizeStruct(stages);
                // AddUsAndUc on stage 1 takes Us2 and Uc2 from 21 to 22 planes, and
                // ActualizeStruct writes them to entries 2 * 1 + 2 = 4 and 2 * 1 + 3 = 5.
                Assert.Equal(22, Layer.StructStore.Data[4].initNumber);
                Assert.Equal(22, Layer.StructStore.Data[5].initNumber);
            }
        }

        [Fact]
        public void SetInputReturnsTheDrawnCellsAndLeavesTheGivenListAlone()
        {
            List<double> given = new List<double>(new double[25]);
            using (FormSetInput dlg = new FormSetInput(5))
            {
                dlg.SetGridData(given);
                // With side 5 each cell is 360 / 5 = 72 pixels, so x = 8 + 3 * 72 + 1 hits column
                // 3 and y = 8 + 2 * 72 + 1 hits row 2, flat index 2 * 5 + 3 = 13.
                int cell = 360 / 5;
                Net.Call(dlg, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 8 + 3 * cell + 1, 8 + 2 * cell + 1, 0));
                // A move with no button pressed is ignored, so the corner cell stays 0 and the sum
                // stays 1.
                Net.Call(dlg, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 8 + 1, 8 + 1, 0));

                List<double> edited = dlg.GetGridData();
                Assert.Equal(1, edited[2 * 5 + 3]);
                Assert.Equal(1, System.Linq.Enumerable.Sum(edited));
                // SetGridData copied the list, so the caller's list still holds 0 in that cell.
                Assert.Equal(0, given[2 * 5 + 3]);

                // The right button writes 0 into the same cell.
                Net.Call(dlg, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 8 + 3 * cell + 1, 8 + 2 * cell + 1, 0));
                Assert.Equal(0, dlg.GetGridData()[2 * 5 + 3]);
            }
        }

        [Fact]
        public void PatternFileRoundTripAndForeignTypesAreRefused()
        {
            Net.Reset();
            Net.AddPatterns();
            // A fresh StorePatterns starts empty, so the four patterns checked below can only come
            // from the shared store and then the file.
            Assert.Empty(new StorePatterns().Data);
            string file = Path.GetTempFileName();
            try
            {
                using (FormPatternDlg dlg = new FormPatternDlg())
                {
                    dlg.SavePatterns(file);
                }
                // Emptying the store first means the count of 4 afterwards can only come from the
                // load.
                Layer.PatternStore.Data = new List<Pattern>();
                using (FormPatternDlg dlg = new FormPatternDlg())
                {
                    dlg.LoadPatterns(file);
                    // LoadPatterns fills the dialog; only OK writes the patterns into the store.
                    Net.Click(dlg, "btnOk_Click");
                }
                Assert.Equal(4, Layer.PatternStore.Data.Count);
                Assert.Equal("pattern 3", Layer.PatternStore.Data[3].Name);
                Assert.Equal(1, Layer.PatternStore.Data[3].ClassIndex);
                Assert.Equal(Net.Shape(1, 6, 14, 14), Layer.PatternStore.Data[3].Data);

                using (Stream fs = File.Create(file))
                {
                    // A file that deserializes to some other type, here a list of Version, must
                    // fail with SerializationException instead of loading.
                    new BinaryFormatter().Serialize(fs, new List<Version> { new Version(1, 0) });
                }
                using (FormPatternDlg dlg = new FormPatternDlg())
                {
                    Assert.Throws<SerializationException>(() => dlg.LoadPatterns(file));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void NewPatternsTakeTheirGridFieldsOnOk()
        {
            Net.Reset();
            using (FormMain form = new FormMain())
            using (FormPatternDlg dlg = new FormPatternDlg())
            {
                Net.Click(dlg, "btnNew_Click");
                Net.Click(dlg, "btnNew_Click");
                DataTable table = Net.Field<DataSet>(dlg, "ds").Tables["Patterns"];
                table.Rows[1]["Name:"] = "cross";
                // The class column is typed, so the string "1" is stored as the integer 1 that
                // ClassIndex shows after OK.
                table.Rows[1]["Class Index:"] = "1";
                // A click on the current row's flag clears it; a click elsewhere commits it.
                dlg.Show();
                DataGrid grid = Net.Field<DataGrid>(dlg, "dataGrid1");
                System.Drawing.Rectangle flag = grid.GetCellBounds(1, 3);
                System.Drawing.Rectangle name = grid.GetCellBounds(0, 1);
                // The first click makes row 1 current, the second clears its flag, and the click
                // on row 0's name commits the change.
                foreach (System.Drawing.Rectangle cell in new[] { flag, flag, name })
                {
                    Net.Call(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0));
                    Net.Call(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0));
                }
                Net.Click(dlg, "btnOk_Click");

                Assert.Equal(2, Layer.PatternStore.Data.Count);
                Assert.Equal("cross", Layer.PatternStore.Data[1].Name);
                Assert.Equal(1, Layer.PatternStore.Data[1].ClassIndex);
                Assert.True(Layer.PatternStore.Data[0].TrainingSet);
                Assert.False(Layer.PatternStore.Data[1].TrainingSet);
                // Patterns made by New carry a 29 x 29 plane, the side of U0.
                Assert.Equal(29, Layer.PatternStore.Data[0].Data.GetLength(0));
                Net.Call(form, "RefreshChooseInputComboBox");
                // The main form's input combo lists pattern names in store order, so the renamed
                // row shows at index 1.
                Assert.Equal("cross", Net.Field<ToolStripComboBox>(form, "toolStripComboBox1").Items[1]);
            }
        }

        [Fact]
        public void PatternRowsAndPatternsStayTogether()
        {
            Net.Reset();
            using (FormPatternDlg dlg = new FormPatternDlg())
            {
                // Clear list empties the patterns that New made.
                Net.Click(dlg, "btnNew_Click");
                // Clear list first asks with a Warning box; answering Yes empties rows and
                // patterns alike, so the next two New clicks give exactly 2.
                Assert.Equal(1, Net.Answer("Warning", DialogResult.Yes, () => Net.Click(dlg, "btnClearList_Click")));
                Net.Click(dlg, "btnNew_Click");
                Net.Click(dlg, "btnNew_Click");
                Assert.Equal(2, dlg.Data.Count);
                // A row added in the grid itself, and a class index that is no number.
                dlg.Show();
                DataGrid grid = Net.Field<DataGrid>(dlg, "dataGrid1");
                // Typing into row 2, the grid's empty new-row line, and then leaving it adds a
                // third row through the grid itself.
                grid.CurrentCell = new DataGridCell(2, 1);
                TextBox name = ((DataGridTextBoxColumn)grid.TableStyles[0].GridColumnStyles[1]).TextBox;
                name.Text = "x";
                grid.CurrentCell = new DataGridCell(0, 1);
                DataTable table = Net.Field<DataSet>(dlg, "ds").Tables["Patterns"];
                // The typed column rejects text that is no number with ArgumentException, leaving
                // row 0 as it was.
                Assert.Throws<ArgumentException>(() => table.Rows[0]["Class Index:"] = "a");
                Net.Click(dlg, "btnOk_Click");
            }
            Assert.Equal(3, Layer.PatternStore.Data.Count);
            Assert.Equal("x", Layer.PatternStore.Data[2].Name);
            Assert.True(Layer.PatternStore.Data[2].TrainingSet);
            // A row made in the grid gets the same defaults as New: in the training set, with an
            // all-zero 29 x 29 plane.
            Assert.Equal(new double[29, 29], Layer.PatternStore.Data[2].Data);

            // Patterns whose IDs are not in row order are numbered anew.
            Layer.PatternStore.Data.Reverse();
            using (FormPatternDlg dlg = new FormPatternDlg())
            {
                Net.Click(dlg, "btnNew_Click");
                Net.Click(dlg, "btnOk_Click");
            }
            // After Reverse the IDs no longer rise with position; with the row New adds, OK
            // numbers all four 0 to 3 by row.
            Assert.Equal(new[] { 0, 1, 2, 3 }, Layer.PatternStore.Data.ConvertAll(p => p.ID));
        }

        [Fact]
        public void TrainingOnTwoClassesRecognisesEach()
        {
            using (FormMain form = Net.Build())
            {
                Net.AddPatterns();
                // Net.Train returns the elapsed learning time in Tester.StopTimer's hh:mm:ss.fff
                // format.
                Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d\d$", Net.Train(form, true));
                // Us3 planes 0 and 1 feed Uc 0 and planes 2 and 3 feed Uc 1, one Us plane per
                // training pattern.
                Assert.Equal(new List<int> { 0, 0, 1, 1 }, Layer.OutCoupledStore.Data);
                Assert.Equal(4, Net.Stages(form)[2].UsCount);
                Assert.Equal(2, Net.Stages(form)[2].UcCount);
                for (int i = 0; i < 4; i++)
                {
                    Net.ChooseInput(form, i);
                    using (Result result = new Result(Net.Outputs(form)))
                    {
                        // Patterns 0 and 1 are expected to win class 0 and patterns 2 and 3 class
                        // 1, so pattern i must win i / 2; pattern 3 gives "1".
                        Assert.Equal((i / 2).ToString(), Net.Field<TextBox>(result, "tbWinner").Text);
                    }
                }
                // An input set straight into the form's U0 list and pushed through InputChanged,
                // instead of chosen from the combo, must still win class 0.
                Net.SetField(form, "m_LayerU0", Layer_List(Net.Shape(0, 8, 12, 15)));
                Net.Call(form, "InputChanged");
                using (Result result = new Result(Net.Outputs(form)))
                {
                    Assert.Equal("0", Net.Field<TextBox>(result, "tbWinner").Text);
                }
            }
        }

        static List<double> Layer_List(double[,] anArray)
        {
            List<double> res;
            // Flattens the array into the list form that FormMain keeps in m_LayerU0.
            Layer.NewListFrom2DArray(out res, anArray);
            return res;
        }

        [Fact]
        public void TrainCancelRestoresTheWeightsAndTheNetwork()
        {
            using (FormMain form = Net.Build())
            {
                Net.AddPatterns();
                Net.SetField(form, "m_LayerU0", Layer_List(Net.Shape(1, 6, 14, 14)));
                FullWeightId[] ids;
                Net.Stages(form)[1].GetWeightsName(0, WeightType.wB, out ids);
                // The B weight of stage 2's first Us plane is read before training so the run can
                // be checked against it.
                double before = Layer.WeightsStore.GetDataOfItemWeightB(ids[0]);
                int planes = Net.Stages(form)[1].UsCount;

                Net.Train(form, false, 2);

                // After the cancelled run, the B weight, the Us counts of stages 2 and 3, Us3's
                // structure entry 6 and the U0 input must all equal what they were before.
                Assert.Equal(before, Layer.WeightsStore.GetDataOfItemWeightB(ids[0]));
                Assert.Equal(planes, Net.Stages(form)[1].UsCount);
                Assert.Equal(1, Net.Stages(form)[2].UsCount);
                Assert.Equal(1, Layer.StructStore.Data[6].initNumber);
                Assert.Equal(Layer_List(Net.Shape(1, 6, 14, 14)), Net.Field<List<double>>(form, "m_LayerU0"));
            }
        }

        [Fact]
        public void ResultNamesTheWinnerAndStepsThroughItsPatterns()
        {
            Net.Reset();
            Net.AddPatterns();
            ArrayList outputs = new ArrayList { new double[,] { { 0.1 } }, new double[,] { { 0.3 } } };
            using (Result result = new Result(outputs))
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(result.ClientSize.Width, result.ClientSize.Height))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                    Net.Call(result, "OnPaint", new PaintEventArgs(g, result.ClientRectangle));
                Label label = Net.Field<Label>(result, "labelWPattern");
                // A new Bitmap starts fully transparent, so a pixel with non-zero alpha just below
                // the winner label shows that OnPaint drew there.
                Assert.NotEqual(0, bmp.GetPixel(label.Left + 1, label.Bottom + 6).A);
                // Of the outputs 0.1 and 0.3, plane 1 holds the larger value and wins.
                Assert.Equal("1", Net.Field<TextBox>(result, "tbWinner").Text);
                // The winner view starts at pattern 2, the first of class 1, and holds that
                // pattern's array itself.
                Assert.Same(Layer.PatternStore.Data[2].Data, Net.Field<double[,]>(result, "m_winnerData"));
                Net.Click(result, "btnNext_Click");
                Assert.Same(Layer.PatternStore.Data[3].Data, Net.Field<double[,]>(result, "m_winnerData"));
                Net.Click(result, "btnNext_Click");
                // Next from pattern 3 wraps back to pattern 2, and Previous from pattern 2 wraps
                // to pattern 3.
                Assert.Same(Layer.PatternStore.Data[2].Data, Net.Field<double[,]>(result, "m_winnerData"));
                Net.Click(result, "btnPrevious_Click");
                Assert.Same(Layer.PatternStore.Data[3].Data, Net.Field<double[,]>(result, "m_winnerData"));
            }
        }

        [Fact]
        public void ProjectRoundTripGivesTheSameResult()
        {
            string file = Path.GetTempFileName();
            try
            {
                double[] trained;
                using (FormMain form = Net.Build())
                {
                    Net.AddPatterns();
                    Net.Train(form, true);
                    Net.ChooseInput(form, 2);
                    // The trained outputs for pattern 2 are taken before the save so they can be
                    // compared after the reload.
                    trained = Values(Net.Outputs(form));
                    // File > Save Project
                    Net.Call(form, "ActualizeStruct");
                    // Writes the four shared stores as a project file, after ActualizeStruct has
                    // put the stages' plane counts into the structure.
                    new DataStore(Layer.StructStore.Data, Layer.OutCoupledStore.Data,
                        Layer.PatternStore.Data, Layer.WeightsStore.Weights).SaveSettings(file);
                }
                Net.Reset();
                using (FormMain form = new FormMain())
                {
                    // File > Open Project
                    DataStore store = new DataStore(Layer.StructStore.Data, Layer.OutCoupledStore.Data,
                        Layer.PatternStore.Data, Layer.WeightsStore.Weights);
                    store.LoadSettings(file);
                    Layer.StructStore.Data = store.AllSettings.NeoStructure;
                    Layer.PatternStore.Data = store.AllSettings.Patterns;
                    Layer.WeightsStore.Weights = store.AllSettings.Weights;
                    Layer.OutCoupledStore.Data = store.AllSettings.OutCoupled;
                    // The network is rebuilt from the loaded structure, so the loaded weights have
                    // planes to act on.
                    Net.Call(form, "GenerateNewNeocognitron", Layer.StructStore.Data);

                    Assert.Equal(4, Layer.PatternStore.Data.Count);
                    Net.ChooseInput(form, 2);
                    // The reloaded project must give exactly the same outputs, and pattern 2, of
                    // class 1, must still make output 1 the larger.
                    Assert.Equal(trained, Values(Net.Outputs(form)));
                    Assert.True(trained[1] > trained[0]);

                    // A file that holds other types is refused and the open project stays.
                    Hashtable foreign = new Hashtable { { "x", new Version(1, 0) } };
                    new DataStore(Layer.StructStore.Data, Layer.OutCoupledStore.Data, Layer.PatternStore.Data, foreign).SaveSettings(file);
                    // LoadSettings shows one Error box for the foreign file, and its AllSettings
                    // weights must still be the very table of the open project.
                    Assert.Equal(1, Net.Answer("Error", DialogResult.OK, () => store.LoadSettings(file)));
                    Assert.Same(Layer.WeightsStore.Weights, store.AllSettings.Weights);
                    // So is a pattern file.
                    using (FormPatternDlg dlg = new FormPatternDlg())
                        dlg.SavePatterns(file);
                    // A pattern file is not a project file either, and is refused the same way.
                    Assert.Equal(1, Net.Answer("Error", DialogResult.OK, () => store.LoadSettings(file)));
                    Assert.Same(Layer.WeightsStore.Weights, store.AllSettings.Weights);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        static double[] Values(ArrayList anOutputs)
        {
            double[] res = new double[anOutputs.Count];
            for (int i = 0; i < res.Length; i++)
                res[i] = ((double[,])anOutputs[i])[0, 0];
            return res;
        }

        [Fact]
        public void ClearABWeightsKeepsStageOneAndZeroesTheOthers()
        {
            using (FormMain form = Net.Build())
            {
                Net.AddPatterns();
                Net.Train(form, true);
                Net.Click(form, "mnuClearABWeights_Click");

                FullWeightId[] a1, b1, a3, b3;
                Net.Stages(form)[0].GetWeightsName(2, WeightType.wA, out a1);
                Net.Stages(form)[0].GetWeightsName(2, WeightType.wB, out b1);
                Net.Stages(form)[2].GetWeightsName(0, WeightType.wA, out a3);
                Net.Stages(form)[2].GetWeightsName(0, WeightType.wB, out b3);
                // Stage 1 keeps its preset A and B weights, which the clearing leaves alone.
                Assert.NotEqual(0, Net.Sum(Layer.WeightsStore.GetDataOfItem(a1[0])));
                Assert.NotEqual(0, Layer.WeightsStore.GetDataOfItemWeightB(b1[0]));
                foreach (FullWeightId id in a3)
                    Assert.Equal(0, Net.Sum(Layer.WeightsStore.GetDataOfItem(id)));
                Assert.Equal(0, Layer.WeightsStore.GetDataOfItemWeightB(b3[0]));
                // With all A weights and B at zero, LayerUs gives r * Math.Max(0, (1 + 0) / (1 +
                // 0) - 1) = 0 on every cell, and LayerUc turns 0 into 0 / (1 + 0) = 0, so both
                // last outputs read 0.
                Assert.Equal(new double[] { 0, 0 }, Values(Net.Outputs(form)));
            }
        }

        [Fact]
        public void EditedWeightsReachTheStoreAndTheOutput()
        {
            Net.Reset();
            using (FormMain form = new FormMain())
            {
                Net.Click(form, "btnRefresh_Click");
                LayerUG ug = Net.Field<LayerUG>(form, "myUG0");
                double before = Net.Sum(ug.GetOArray());

                // Right click > Show A() > right click > Edit table > OK
                Net.SetField(form, "contextTempPanel", ug);
                Net.Click(form, "mnuItemWeightsA_Click");
                FormInfoValues info = null;
                foreach (Form f in Application.OpenForms)
                    if (f is FormInfoValues)
                        info = (FormInfoValues)f;
                EventHandler edit = delegate
                {
                    foreach (Form f in new ArrayList(Application.OpenForms))
                    {
                        if (f is FormPanelEditor && f.Visible)
                        {
                            Net.Field<List<TextBox>>(f, "m_textboxes")[0].Text = "2.5";
                            Net.Click(f, "btnOK_Click");
                        }
                    }
                };
                // The editor opens modally inside mnuEdit_Click, so the Idle handler, run by the
                // editor's message loop, types 2.5 into the first box and presses OK from inside
                // that loop.
                Application.Idle += edit;
                try
                {
                    Net.Click(info, "mnuEdit_Click");
                }
                finally
                {
                    Application.Idle -= edit;
                    info.Close();
                }

                // The first cell of UG0's kernel, read through aG from the weights store, now
                // holds the edited 2.5.
                Assert.Equal(2.5, ug.aG[0, 0]);
                Net.Click(form, "btnRefresh_Click");
                Assert.NotEqual(before, Net.Sum(ug.GetOArray()));
            }

            // Open refuses a file whose first line is no size, or that has more rows than the panel.
            string file = Path.GetTempFileName();
            try
            {
                using (FormPanelEditor editor = new FormPanelEditor())
                {
                    editor.Data = new double[1, 1];
                    // The first file has no size line; the second gives size 1 but holds two rows,
                    // more than the 1 x 1 panel.
                    foreach (string text in new[] { "a\n", "1\n{2, },\n{3, },\n" })
                    {
                        File.WriteAllText(file, text);
                        Assert.Equal(1, Net.Answer("Error", DialogResult.OK, () => Net.Call(editor, "OpenDataFile", file)));
                    }
                    editor.UpdateDataTable();
                    Assert.Equal(2, editor.Data[0, 0]);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SelectivityBoxesReachTheStagesOnRefresh()
        {
            using (FormMain form = Net.Build())
            {
                // The input is the X test pattern from Settings.
                Net.SetField(form, "m_LayerU0", Layer_List(Settings.test_U0_patternX));
                // The boxes show the stages' selectivity once the form is painted.
                foreach (string box in new[] { "tbSel1", "tbSel2", "tbSel3" })
                    Net.Field<TextBox>(form, box).Text = "2";
                Net.Click(form, "btnRefresh_Click");
                double[,] before = Net.Stages(form)[0].GetOutputArrays()[2] as double[,];
                Net.Field<TextBox>(form, "tbSel1").Text = "0.5";
                Net.Click(form, "btnRefresh_Click");

                Assert.Equal(0.5, Net.Stages(form)[0].Selectivity);
                // Only stage 1 takes the new selectivity; stage 2 keeps the 2 from its own box.
                Assert.Equal(2, Net.Stages(form)[1].Selectivity);

                // A box that holds no number keeps the stage's selectivity.
                Net.Field<TextBox>(form, "tbSel1").Text = "a";
                Net.Click(form, "btnRefresh_Click");
                // The text "a" is no number, so stage 1 keeps 0.5, and its plane 2 output still
                // differs from the run at selectivity 2.
                Assert.Equal(0.5, Net.Stages(form)[0].Selectivity);
                Assert.NotEqual(Net.Sum(before), Net.Sum(Net.Stages(form)[0].GetOutputArrays()[2] as double[,]));
            }
        }

        [Fact]
        public void OutputRoutingDrawsALineFromEachUsToItsUcAndSwitchesOff()
        {
            using (FormMain form = Net.Build())
            {
                Net.AddPatterns();
                Net.Train(form, true);
                Stage last = Net.Stages(form)[2];
                // With coupling 0, 0, 1, 1, Us3 plane 3 feeds Uc 1, so these two planes are joined
                // by a line.
                System.Drawing.Rectangle us = last.GetPanelRect(Layer.LayerType.Us, 3);
                System.Drawing.Rectangle uc = last.GetPanelRect(Layer.LayerType.Uc, 1);
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(1200, 800))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                {
                    g.Clear(System.Drawing.Color.White);
                    Net.Call(form, "DrawCoupledOut", g, System.Drawing.Size.Empty);
                    // The pixel midway between the Us plane's right edge and the Uc plane's left
                    // edge, at the mean of their centre heights, must no longer be white.
                    System.Drawing.Color mid = bmp.GetPixel((us.Right + uc.X) / 2, (us.Y + us.Height / 2 + uc.Y + uc.Height / 2) / 2);
                    Assert.NotEqual(System.Drawing.Color.White.ToArgb(), mid.ToArgb());
                }
                Net.Click(form, "mnuShowRouting_Click");
                // One click on the routing menu item turns it off.
                Assert.False(Net.Field<MenuItem>(form, "mnuShowRouting").Checked);
            }
        }

        [Fact]
        public void LeftClickShowsThePanelValuesAndSaveTableWritesThem()
        {
            Net.Reset();
            string file = Path.GetTempFileName();
            File.Delete(file);
            using (FormMain form = new FormMain())
            {
                Net.Click(form, "btnRefresh_Click");
                Stage stage = Net.Field<Stage>(form, "myStage1");
                // Uc1 plane 2 of the default network is 19 x 19, as k_defUc1 sets.
                System.Drawing.Rectangle rect = stage.GetPanelRect(Layer.LayerType.Uc, 2);
                // A left click inside the plane opens a FormInfoValues window whose title names it
                // Uc1[2].
                stage.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, rect.X + 2, rect.Y + 2, 0), System.Drawing.Size.Empty);

                FormInfoValues info = null;
                foreach (Form f in Application.OpenForms)
                    if (f is FormInfoValues && f.Text.Contains("Uc1[2]"))
                        info = (FormInfoValues)f;
                Assert.NotNull(info);
                Net.Call(info, "SaveDataToFile", file);
                info.Close();
            }
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            // The file starts with the side 19 and then has one line per row, 20 lines in all.
            Assert.Equal("19", lines[0]);
            Assert.Equal(20, lines.Length);
            // Each row holds 19 values, each followed by ", ", so splitting gives 20 parts; a row
            // opens with "{" and the last one ends in ", },".
            Assert.Equal(19, lines[10].Split(new[] { ", " }, StringSplitOptions.None).Length - 1);
            Assert.StartsWith("{0.0, ", lines[10]);
            Assert.EndsWith(", },", lines[19]);
        }
    }
}
