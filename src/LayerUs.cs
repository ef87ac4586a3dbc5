using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// S plane: u_S(n) = r * phi((1 + sum_k sum_v a_k(v) * u_k(n+v)) / (1 + r/(1+r) * b * v(n)) - 1),
	/// with r the selectivity, a_k the A weights from input plane k, b the B weight and v the
	/// stage's Uv plane.
	/// </summary>
	public class LayerUs : Layer
	{
		/// <summary>
		/// The preset A weights of stage 1, plane 1, from UG0 and from UG1.
		/// </summary>
		public static readonly double[,] wA_UG0_Us1_1 = (double[,])PresetAWeights(1, 5)[0];
		public static readonly double[,] wA_UG1_Us1_1 = (double[,])PresetAWeights(1, 5)[1];

		private double m_selectivity = 2.0;
		private double[,] m_Uv;
		private double[][,] m_A;
		private double m_B;

		public LayerUs(Point aPoint, int aSize, int anIndexLayer, int anIndexPanel)
			: base(aPoint, aSize, anIndexLayer, anIndexPanel, LayerType.Us)
		{
		}

		public double Selectivity
		{
			get {return m_selectivity;}
			set {m_selectivity = value;}
		}

		/// <summary>
		/// Output of the stage's inhibitory plane.
		/// </summary>
		public double[,] Uv
		{
			get {return m_Uv;}
			set {m_Uv = value;}
		}

		/// <summary>
		/// Puts missing weights in the store: stage 1 gets preset A weights that pick out a line
		/// of the plane's own orientation and the B weight that goes with them; later stages start
		/// with zero A weights and B = 0, which training replaces.
		/// </summary>
		public void setUc()
		{
			ArrayList aWeights = null;
			double bWeight = 0;
			if (IndexLayer == 1)
			{
				aWeights = PresetAWeights(IndexPanel, WeightSize);
				WeightsB wB = new WeightsB();
				wB.setIValue(aWeights, DefaultWindow(WeightSize));
				wB.calcOValue();
				bWeight = wB.B;
			}
			for (int i = 0; i < LayersFullWeightIdList.Length; i++)
			{
				double[,] a = new double[WeightSize, WeightSize];
				if (aWeights != null && i < aWeights.Count)
					a = (double[,])aWeights[i];
				WeightsStore.AddItem(LayersFullWeightIdList[i], a);
			}
			WeightsStore.AddItemWeightB(LayersFullWeightId, bWeight);
		}

		/// <summary>
		/// A weights of stage 1 from UG0 and UG1 for plane aPanel: a line at (aPanel mod 8) * 22.5
		/// degrees through the centre, seen by UG0 on the line and by UG1 beside it; from plane 8
		/// on the two roles swap, which picks out dark lines.
		/// </summary>
		static ArrayList PresetAWeights(int aPanel, int aSide)
		{
			double angle = (aPanel % 8) * Math.PI / 8;
			double c = (aSide - 1) / 2.0;
			double[,] line = new double[aSide, aSide];
			double[,] flank = new double[aSide, aSide];
			for (int i = 0; i < aSide; i++)
			{
				for (int j = 0; j < aSide; j++)
				{
					double d = Math.Abs((j - c) * Math.Sin(angle) - (i - c) * Math.Cos(angle));
					line[i, j] = Math.Max(0, 1 - d);
					flank[i, j] = 0.2 * Math.Max(0, 1 - Math.Abs(d - 1.5));
				}
			}
			ArrayList templates = new ArrayList();
			templates.Add((aPanel / 8) % 2 == 0 ? line : flank);
			templates.Add((aPanel / 8) % 2 == 0 ? flank : line);

			WeightsA wA = new WeightsA();
			wA.setIValue(templates, DefaultWindow(aSide));
			wA.calcOValue();
			return wA.AllAWeights;
		}

		/// <summary>
		/// Zeroes the plane's A and B weights in the store.
		/// </summary>
		public void ClearABWeights()
		{
			for (int i = 0; i < LayersFullWeightIdList.Length; i++)
				WeightsStore.ClearWeights(LayersFullWeightIdList[i]);
			WeightsStore.ClearWeights(LayersFullWeightId);
		}

		public override void ClearOValue() { SetOutput((i, j) => 0); }

		public override void calcOValue()
		{
			double r = m_selectivity;
			SetOutput((i, j) =>
			{
				double e = 0;
				for (int k = 0; m_InputData != null && k < m_InputData.Count && k < m_A.Length; k++)
					e += WindowSum(m_InputData[k] as double[,], m_A[k], i, j, false);
				double v = 0;
				if (m_Uv != null && i < m_Uv.GetLength(0) && j < m_Uv.GetLength(1))
					v = m_Uv[i, j];
				return r * Math.Max(0, (1 + e) / (1 + r / (1 + r) * m_B * v) - 1);
			});
		}

		public override void ComputeLayer()
		{
			m_A = new double[LayersFullWeightIdList.Length][,];
			for (int i = 0; i < m_A.Length; i++)
				m_A[i] = WeightsStore.GetDataOfItem(LayersFullWeightIdList[i]);
			m_B = WeightsStore.GetDataOfItemWeightB(LayersFullWeightId);
			calcOValue();
		}

		public override void SetIValue(double[,] anInput) { SetInputs(anInput); }
		public override void SetIValue(double[,] anInput1, double[,] anInput2) { SetInputs(anInput1, anInput2); }
		public override void SetIValue(ArrayList anInput) { m_InputData = anInput; }
		public override void SetIValue(List<double> anInput) { SetInputs(ToArray(anInput)); }
		public override void SetIValue(ArrayList anInput1, List<double> anInput2)
		{
			m_InputData = new ArrayList(anInput1);
			m_InputData.Add(ToArray(anInput2));
		}

		public override double[,] GetOArray() { return OutputArray(); }
		public override List<double> GetOValue() { return OutputList(); }
	}
}
