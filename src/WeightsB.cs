using System;
using System.Collections;

namespace Neocognitron
{
	/// <summary>
	/// Class for Weights Matrix B.
	/// Introduction with theory of this weight may be find in the wikipedia -> en.wikipedia.org/wiki/Neocognitron.
	/// </summary>
	public class WeightsB
	{
		private double m_valueB; // this value of weight B to be find in any time
		
		// Store all weights of matrix С
		private double[,] m_weightsC;
		
		// length and width of matrix С
		private int m_size;
		
		// to evaluation need a values saved in an array; any time this array may be get by 
		// indexator, but to avoid confusions with implicit interface - make it as private in <Set>
		private ArrayList m_InputData;
		
		#region Properties and Set values methods
		
		public double B
		{
			get { return m_valueB; }
		}
		
		/// <summary>
		/// Setting values of weights matrix C;
		/// </summary>
		/// <param name="aWeightsA">List of values for evaluation</param>
		/// <param name="aWeightsC">Weights Matrix C</param>
		public void setIValue(ArrayList aWeightsA, double[,] aWeightsC)
		{
			if (!(aWeightsA[0] is double[,]))
			{
				throw new ArgumentException();
			}
			// Only the first entry is compared with C. Later entries are taken to be the same
			// size.
			double[,] temp = (double[,])aWeightsA[0];
			if (temp.Length != aWeightsC.Length)
			{
				throw new ArgumentException(); // size of Uc and weights matrix C have to equal;
			}
			
			m_weightsC = aWeightsC;
			m_size = (int)Math.Sqrt(m_weightsC.Length);
			m_InputData = aWeightsA;
		}
		
		#endregion
		
		public WeightsB()
		{
		}
		
		public void calcOValue()
		{
			// An empty list leaves B at its previous value.
			if (m_InputData.Count == 0)
			{
				return;
			}
			
			// Reset so that repeated calls do not accumulate.
			m_valueB = 0;
			
			for (int i = 0; i < m_InputData.Count; ++i)
			{
				if (m_InputData[i] is double[,])
				{
					double[,] Uc = m_InputData[i] as double[,];
					double Ax = 0;
					// Д - definition of suqare matrix, Н - hight and Ш - width the same truth
					// for suaqre matrix.
					for (int Д = 0; Д < m_size; ++Д)
					{
						for (int Ш = 0; Ш < m_size; ++Ш)
						{
							// Zero weights are skipped to avoid dividing by zero, so those cells
							// add nothing.
							if (m_weightsC[Д, Ш] != 0)
							{
								// Sum(square Uc(x + v)/C(v))
								Ax += Math.Pow(Uc[Д, Ш],2) / m_weightsC[Д, Ш];
							}
						}
					}
					// B = sqrt of the sum over all inputs of Uc^2 / C. Example: one 1 x 1 input of
					// 2 with C = 0.5 gives 4 / 0.5 = 8 and B ≈ 2.83.
					m_valueB += Ax;
				}
			}
			
			// Sqrt(Sum...)
			m_valueB = Math.Sqrt(m_valueB);
		}
	}
}
