/*
 * Builds single planes directly from small arrays and checks their outputs, and checks the weight
 * titles that FormInfoValues shows. Each test first calls Net.Reset, so no weights, patterns or
 * structure left in the static stores by an earlier test carry over. Answer computes a Uv plane
 * and then a Us plane on the same input, handing the Uv output to the Us plane, so the Uv plane
 * must be computed first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Neocognitron;
using Xunit;

namespace Neocognitron.Tests
{
    /// <summary>
    /// The rules of the planes that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void KChoosesOnCentreOrOffCentreContrast()
        {
            Net.Reset();
            double[,] dot = new double[7, 7];
            dot[3, 3] = 1;
            // The two planes differ only in their fourth constructor argument (0 and 1) and in K.
            LayerUG on = new LayerUG(new Point(0, 0), 3, 0, 0, 5);
            LayerUG off = new LayerUG(new Point(0, 0), 3, 0, 1, 5);
            on.K = 2;
            off.K = 1;
            on.SetIValue(dot);
            off.SetIValue(dot);
            on.ComputeLayer();
            off.ComputeLayer();

            // The first plane answers at [1, 1] but not at [0, 1], and the second does the
            // reverse; its aG weights must also sum to zero to nine decimals.
            Assert.True(on.GetOArray()[1, 1] > 0);
            Assert.Equal(0, off.GetOArray()[1, 1]);
            Assert.Equal(0, on.GetOArray()[0, 1]);
            Assert.True(off.GetOArray()[0, 1] > 0);
            Assert.Equal(0, Net.Sum(on.aG), 9);
        }

        /// <summary>
        /// Stage-1 plane 2 of one cell, whose preset A weights pick out a line at 45 degrees.
        /// </summary>
        static double Answer(double[,] anUG0, double aSelectivity)
        {
            // Both planes read the same list: the tested 5 x 5 plane, followed by an all-zero
            // second plane.
            ArrayList input = new ArrayList { anUG0, new double[5, 5] };
            LayerUv uv = new LayerUv(new Point(0, 0), 1, 1, 0);
            uv.WeightSize = 5;
            uv.setUc();
            uv.SetIValue(input);
            uv.ComputeLayer();
            LayerUs us = new LayerUs(new Point(0, 0), 1, 1, 2);
            us.WeightSize = 5;
            us.setUc();
            us.Selectivity = aSelectivity;
            us.SetIValue(input);
            // The Us plane needs the Uv output before it computes, so this comes after
            // uv.ComputeLayer.
            us.Uv = uv.GetOArray();
            us.ComputeLayer();
            return us.GetOArray()[0, 0];
        }

        [Fact]
        public void SPlaneAnswersItsFeatureAndSelectivityNarrowsIt()
        {
            Net.Reset();
            double[,] line = new double[5, 5], across = new double[5, 5], partial = new double[5, 5];
            for (int i = 0; i < 5; i++)
            {
                line[i, i] = 1;
                across[i, 4 - i] = 1;
                partial[i, i] = 1;
                partial[i, (i + 1) % 5] = 1;
            }

            // The diagonal line scores above 0.5 and the crossing line scores 0. A line with extra
            // cells scores more at selectivity 0.5 than at 2, and an empty input scores 0.
            Assert.True(Answer(line, 2) > 0.5);
            Assert.Equal(0, Answer(across, 2));
            Assert.True(Answer(partial, 0.5) > Answer(partial, 2));
            Assert.Equal(0, Answer(new double[5, 5], 2));
        }

        [Fact]
        public void CPlaneSumsItsPlanesAndSaturatesAndMissingWeightsGiveZero()
        {
            Net.Reset();
            double[,] us = new double[3, 3];
            us[1, 1] = 5;
            LayerUc uc = new LayerUc(new Point(0, 0), 1, 1, 0);
            uc.WeightSize = 3;
            uc.SetIValue(new ArrayList { us });
            uc.ComputeLayer();
            // No weights have been set yet, so the output is 0 even for an input of 5.
            Assert.Equal(0, uc.GetOArray()[0, 0]);

            uc.setUs();
            uc.ComputeLayer();
            double one = uc.GetOArray()[0, 0];
            uc.SetIValue(new ArrayList { us, us });
            uc.ComputeLayer();
            double two = uc.GetOArray()[0, 0];
            // Adding a second identical plane must raise the output by at least 0.01, yet both
            // outputs stay at or below 1.
            Assert.InRange(one, 0.01, 1);
            Assert.InRange(two, one + 0.01, 1);
        }

        [Fact]
        public void WeightTitlesNameTheirLayersAndStages()
        {
            Net.Reset();
            LayerUG ug = new LayerUG(new Point(0, 0), 25, 0, 1, 5);
            LayerUs us = new LayerUs(new Point(0, 0), 15, 2, 3);
            // This plane lists ten A weight IDs.
            Assert.Equal(10, us.LayersFullWeightIdList.Length);
            using (FormInfoValues info = new FormInfoValues(new double[1, 1], Layer.CustomColors.blue))
            {
                info.CurrentWeightID = ug.LayersFullWeightId;
                Assert.Equal("Weights A  Uc00[0] --> UG0[0]", info.Text);
                info.CurrentWeightID = us.LayersFullWeightId;
                Assert.Equal("Weights B  Uv2[0] --> Us2[3]", info.Text);
                // The tenth ID gives a title that names the source plane Uc1[9].
                info.CurrentWeightID = us.LayersFullWeightIdList[9];
                Assert.Equal("Weights A  Uc1[9] --> Us2[3]", info.Text);
            }

            // A list whose first entry is no table paints an empty form.
            using (FormInfoValues list = new FormInfoValues(new ArrayList { 1.0 }, new List<string> { "b" }, Layer.CustomColors.blue))
            using (Bitmap bmp = new Bitmap(50, 50))
            using (Graphics g = Graphics.FromImage(bmp))
                Net.Call(list, "OnPaint", new System.Windows.Forms.PaintEventArgs(g, new Rectangle(0, 0, 50, 50)));
        }
    }
}
