using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// Contrast extracting plane: u_G(n) = phi((-1)^K * sum_v aG(v) * u_0(n+v)).
	/// </summary>
	public class LayerUG : Layer
	{
		private int m_K = 2;
		private double[,] m_aG;

		public LayerUG(Point aPoint, int aSize, int anIndexLayer, int anIndexPanel, int aWeightSize)
			: base(aPoint, aSize, anIndexLayer, anIndexPanel, LayerType.UG)
		{
			WeightSize = aWeightSize;
			// A side set by the structure puts the kernel in at once, as the other planes do.
			if (aWeightSize > 0)
				AddKernel(aWeightSize);
		}

		/// <summary>
		/// 2 gives the on-centre plane, 1 the off-centre plane.
		/// </summary>
		public int K
		{
			get {return m_K;}
			set {m_K = value;}
		}

		/// <summary>
		/// The kernel from the store; a missing one is put there first: positive centre, negative
		/// surround, summing to zero, of side WeightSize, or with WeightSize 0 of the side that maps
		/// the input onto this plane.
		/// </summary>
		public double[,] aG
		{
			get
			{
				double[,] res = WeightsStore.GetDataOfItem(LayersFullWeightId);
				if (res == null)
					res = AddKernel(WeightSize > 0 ? WeightSize
						: ((double[,])m_InputData[0]).GetLength(0) - LayerSize + 1);
				return res;
			}
		}

		private double[,] AddKernel(int aSide)
		{
			double[,] res = new double[aSide, aSide];
			for (int i = 0; i < aSide; i++)
				for (int j = 0; j < aSide; j++)
					res[i, j] = -1.0 / (aSide * aSide - 1);
			res[aSide / 2, aSide / 2] = 1;
			WeightsStore.AddItem(LayersFullWeightId, res);
			return res;
		}

		public override void ClearOValue() { SetOutput((i, j) => 0); }

		public override void calcOValue()
		{
			double sign = (m_K % 2 == 0) ? 1 : -1;
			SetOutput((i, j) => Math.Max(0, sign * InputsSum(m_aG, i, j, false)));
		}

		public override void ComputeLayer()
		{
			m_aG = (m_InputData == null) ? null : aG;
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
