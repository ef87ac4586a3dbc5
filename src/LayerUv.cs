using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// Inhibitory plane of a stage: v(n) = sqrt(sum_k sum_v c(v) * u_k(n+v)^2).
	/// </summary>
	public class LayerUv : Layer
	{
		/// <summary>
		/// The default C weights of stages 1 and 2.
		/// </summary>
		public static readonly double[,] wC_UG_Us1 = DefaultWindow(5);
		public static readonly double[,] wC_Uc1_Us2 = DefaultWindow(5);

		private double[,] m_C;

		public LayerUv(Point aPoint, int aSize, int anIndexLayer, int anIndexPanel)
			: base(aPoint, aSize, anIndexLayer, anIndexPanel, LayerType.Uv)
		{
		}

		/// <summary>
		/// Puts the stage's default C weights in the store when they are missing.
		/// </summary>
		public void setUc()
		{
			WeightsStore.AddItem(LayersFullWeightId, DefaultWindow(WeightSize));
		}

		public override void ClearOValue() { SetOutput((i, j) => 0); }

		public override void calcOValue()
		{
			SetOutput((i, j) => Math.Sqrt(InputsSum(m_C, i, j, true)));
		}

		public override void ComputeLayer()
		{
			m_C = WeightsStore.GetDataOfItem(LayersFullWeightId);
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
