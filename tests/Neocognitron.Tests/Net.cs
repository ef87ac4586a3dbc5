using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Neocognitron;
using Xunit;

// The program keeps its stores in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Neocognitron.Tests
{
    /// <summary>
    /// Drives the program's forms as their menus and buttons do.
    /// </summary>
    static class Net
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static object Call(object anObject, string aMethod, params object[] anArgs)
        {
            return anObject.GetType().GetMethod(aMethod, All).Invoke(anObject, anArgs);
        }

        public static void Click(object aForm, string aHandler)
        {
            Call(aForm, aHandler, null, EventArgs.Empty);
        }

        public static T Field<T>(object anObject, string aField)
        {
            return (T)anObject.GetType().GetField(aField, All).GetValue(anObject);
        }

        public static void SetField(object anObject, string aField, object aValue)
        {
            anObject.GetType().GetField(aField, All).SetValue(anObject, aValue);
        }

        /// <summary>
        /// Empties the stores as a new start of the program leaves them.
        /// </summary>
        public static void Reset()
        {
            Layer.WeightsStore.Weights = new Hashtable();
            Layer.PatternStore = new StorePatterns();
            Layer.OutCoupledStore = new StoreOutputCoupled();
            Layer.StructStore = new StoreStructure();
        }

        /// <summary>
        /// Opens a dialog by aHandler of aForm and runs anAction on it once it shows.
        /// </summary>
        public static void WithDialog<T>(object aForm, string aHandler, Action<T> anAction) where T : System.Windows.Forms.Form
        {
            bool done = false;
            EventHandler drive = delegate
            {
                foreach (System.Windows.Forms.Form f in new ArrayList(System.Windows.Forms.Application.OpenForms))
                {
                    if (f is T && f.Visible && !done)
                    {
                        done = true;
                        anAction((T)f);
                    }
                }
            };
            System.Windows.Forms.Application.Idle += drive;
            try
            {
                Click(aForm, aHandler);
            }
            finally
            {
                System.Windows.Forms.Application.Idle -= drive;
            }
        }

        /// <summary>
        /// Runs anAction and answers aResult to each message box titled aTitle that it shows;
        /// gives how many there were.
        /// </summary>
        public static int Answer(string aTitle, System.Windows.Forms.DialogResult aResult, Action anAction)
        {
            int count = 0;
            EventHandler answer = delegate
            {
                foreach (System.Windows.Forms.Form f in new ArrayList(System.Windows.Forms.Application.OpenForms))
                {
                    if (f.Text == aTitle && f.Visible && f.DialogResult == System.Windows.Forms.DialogResult.None)
                    {
                        count++;
                        f.DialogResult = aResult;
                    }
                }
            };
            System.Windows.Forms.Application.Idle += answer;
            try
            {
                anAction();
            }
            finally
            {
                System.Windows.Forms.Application.Idle -= answer;
            }
            return count;
        }

        /// <summary>
        /// Train > Structure: sets each given row, column and value of the table, then OK.
        /// </summary>
        public static void SetStructure(FormMain aForm, params object[] aRowColumnValues)
        {
            WithDialog<Structure>(aForm, "mnuStructure_Click", delegate(Structure dlg)
            {
                for (int i = 0; i < aRowColumnValues.Length; i += 3)
                    Field<System.Data.DataSet>(dlg, "ds").Tables[0].Rows[(int)aRowColumnValues[i]][(string)aRowColumnValues[i + 1]] = aRowColumnValues[i + 2];
                Click(dlg, "btnOk_Click");
            });
        }

        /// <summary>
        /// The main form with a network built by Train > Structure, whose last stage starts
        /// with one Us and one Uc plane.
        /// </summary>
        public static FormMain Build()
        {
            Reset();
            FormMain form = new FormMain();
            SetStructure(form, 6, "Planes:", 1, 7, "Planes:", 1);
            return form;
        }

        public static List<Stage> Stages(FormMain aForm)
        {
            return Field<List<Stage>>(aForm, "m_Stages");
        }

        /// <summary>
        /// An X (kind 0) or a cross (kind 1) of half size aHalf around (aRow, aCol) on 29 x 29.
        /// </summary>
        public static double[,] Shape(int aKind, int aHalf, int aRow, int aCol)
        {
            double[,] res = new double[29, 29];
            for (int t = -aHalf; t <= aHalf; t++)
            {
                if (aKind == 0)
                {
                    res[aRow + t, aCol + t] = 1;
                    res[aRow + t, aCol - t] = 1;
                }
                else
                {
                    res[aRow, aCol + t] = 1;
                    res[aRow + t, aCol] = 1;
                }
            }
            return res;
        }

        /// <summary>
        /// Two training patterns of each class: X (class 0) and cross (class 1).
        /// </summary>
        public static void AddPatterns()
        {
            for (int i = 0; i < 4; i++)
            {
                Pattern p = new Pattern("pattern " + i, i, i / 2, true);
                p.Data = Shape(i / 2, i % 2 == 0 ? 9 : 6, 14, 14);
                Layer.PatternStore.Data.Add(p);
            }
        }

        /// <summary>
        /// Train > Train: the Train button aRuns times, each after the training thread has ended,
        /// then OK or Cancel. Gives the learning time that the dialog showed last. The dialog's
        /// controls must change on the UI thread only.
        /// </summary>
        public static string Train(FormMain aForm, bool anOk, int aRuns = 1)
        {
            string time = null;
            WithDialog<FormTrain>(aForm, "mnuTrain_Click", delegate(FormTrain f)
            {
                Thread ui = Thread.CurrentThread;
                bool offThread = false;
                EventHandler watch = delegate { offThread |= Thread.CurrentThread != ui; };
                Field<System.Windows.Forms.Button>(f, "btnTrain").TextChanged += watch;
                Field<System.Windows.Forms.TextBox>(f, "tbTime").TextChanged += watch;
                for (int i = 0; i < aRuns; i++)
                {
                    Click(f, "btnTrain_Click");
                    Assert.True(Field<Thread>(f, "trd").Join(60000));
                    System.Windows.Forms.Application.DoEvents();
                }
                Assert.False(offThread);
                time = Field<System.Windows.Forms.TextBox>(f, "tbTime").Text;
                Click(f, anOk ? "btnOK_Click" : "btnCancel_Click");
            });
            return time;
        }

        /// <summary>
        /// Chooses a stored pattern in the toolbar's "Choose input" box.
        /// </summary>
        public static void ChooseInput(FormMain aForm, int anIndex)
        {
            Call(aForm, "RefreshChooseInputComboBox");
            Field<System.Windows.Forms.ToolStripComboBox>(aForm, "toolStripComboBox1").SelectedIndex = anIndex;
            Click(aForm, "toolStripComboBox1_DropDownClosed");
        }

        /// <summary>
        /// The outputs of the last stage, as View > Result reads them.
        /// </summary>
        public static ArrayList Outputs(FormMain aForm)
        {
            List<Stage> stages = Stages(aForm);
            return stages[stages.Count - 1].GetOutputArrays();
        }

        public static double Sum(double[,] anArray)
        {
            double sum = 0;
            foreach (double d in anArray)
                sum += d;
            return sum;
        }
    }
}
