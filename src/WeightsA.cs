using System;
using System.Collections;

namespace Neocognitron
{
	/// <summary>
	/// Class for Weights Matrix A.
	/// Introduction with theory of the weight A may be find in the wikipedia -> en.wikipedia.org/wiki/Neocognitron.
	/// </summary>
    public class WeightsA
    {
        double[,] m_valueA; // Output cell for this weight
        /// <summary>
        /// Scales every entry of A. The default is 1000.
        /// </summary>
        double m_q = 1000; // Coefficient for evaluation

        // Store all weights of matrix С
        double[,] m_weightsC;

        // Analized cell, e.g.: Usl)
        double[,] m_Uc;

        // length and width of matrix С
        int m_size;

        // to evaluation need a values saved in an array; any time this array may be get by 
        // indexator, but to avoid confusions with implicit interface - make it as private in <Set>
        ArrayList m_InputData;

        // All evaluated sublayers A in one array
        ArrayList m_OutputData;

        public WeightsA()
        {

        }

        #region Properties and Set values methods

        public double[,] A
        {
            get { return m_valueA; }
        }

        public ArrayList AllAWeights
        {
            get { return m_OutputData; }
        }

        public double q
        {
            get
            {
                return m_q;
            }
            set
            {
                m_q = value;
            }
        }

        /// <summary>
        /// Setting values of weights matrix C;
        /// </summary>
        /// <param name="anUcList">List of values Uc for evaluation</param>
        /// <param name="aWeightsC">Weights Matrix C</param>
        public void setIValue(ArrayList anUcList, double[,] aWeightsC)
        {
            // Only the first entry is checked. An empty list throws ArgumentOutOfRangeException
            // from the indexer.
            if (!(anUcList[0] is double[,]))
            {
                throw new ArgumentException();
            }

            m_weightsC = aWeightsC;
            // C is taken as square: 5 x 5 has Length 25, which gives 5.
            m_size = (int)Math.Sqrt(m_weightsC.Length);
            m_InputData = anUcList;
        }

        public void setIValue(double[,] anUc, double[,] aWeightsC)
        {
            m_weightsC = aWeightsC;
            m_size = (int)Math.Sqrt(m_weightsC.Length);
            m_Uc = anUc;

            ArrayList array = new ArrayList(1);
            array.Add(anUc);
            m_InputData = array;
        }
        #endregion

        #region Main Operator

        /// <summary>
        /// Evaluation of values for weights matrix A
        /// </summary>
        public void calcOValue()
        {
            // Rebuilt on each call. Entries that are not double[,] are skipped, so there can be
            // fewer outputs than inputs.
            m_OutputData = new ArrayList();

            double[,] uc;
            for (int i = 0; i < m_InputData.Count; ++i)
            {
                if (m_InputData[i] is double[,])
                {
                    // A fresh array for each input keeps the stored results distinct. The A
                    // property returns the last one.
                    m_valueA = new double[m_size, m_size];
                    m_Uc = m_InputData[i] as double[,]; // get next Uc cell
                    uc = GetSeedCell(); // define the central part to evaluation of value weight A 
                    for (int k = 0; k < m_size; ++k)
                    {
                        for (int m = 0; m < m_size; ++m)
                        {
                            // A(k,m) = q * C(k,m) * Uc(k,m), with Uc taken from the centre window.
                            m_valueA[k, m] = m_q * m_weightsC[k, m] * uc[k, m];
                        }
                    }
                    m_OutputData.Add(m_valueA);
                }
            }
        }
        #endregion

        private double[,] GetSeedCell()
        {
            double[,] result = new double[m_size, m_size];
            int sizeCol = (int)Math.Sqrt(m_Uc.Length); // length and width of matrix Uc
            // Uc must be at least as large as C. Uc 7 x 7 with C 3 x 3 gives delta 2, rows 2..4.
            // For an odd difference the extra row and column fall on the far side: 6 and 3 give
            // rows 1..3.
            int delta = (sizeCol - m_size)/2; // ofset of central part

            for (int i = 0; i < m_size; ++i)
            {
                for (int j = 0; j < m_size; ++j)
                {
                    result[i, j] = m_Uc[i + delta, j + delta]; // Selection of central part of Uc
                }
            }
            return result;
        }

    }
}
