using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// C plane: u_C(n) = psi(sum_j sum_v d(v) * u_Sj(n+v)), psi(x) = phi(x) / (1 + phi(x)), over
	/// every Us plane of its input list.
	/// </summary>
	public class LayerUc : Layer
	{
		private double[,] m_D;

		public LayerUc(Point aPoint, int aSize, int anIndexLayer, int anIndexPanel)
			: base(aPoint, aSize, anIndexLayer, anIndexPanel, LayerType.Uc)
		{
		}

		/// <summary>
		/// Puts the stage's default D weights in the store when they are missing; all Uc planes of
		/// a stage share them.
		/// </summary>
		public void setUs()
		{
			WeightsStore.AddItem(LayersFullWeightId, DefaultWindow(WeightSize));
		}

		public override void ClearOValue() { SetOutput((i, j) => 0); }

		public override void calcOValue()
		{
			SetOutput((i, j) =>
			{
				double x = Math.Max(0, InputsSum(m_D, i, j, false));
				return x / (1 + x);
			});
		}

		public override void ComputeLayer()
		{
			m_D = WeightsStore.GetDataOfItem(LayersFullWeightId);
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
