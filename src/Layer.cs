using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// A Typical template for a Layer
	/// </summary>
	public abstract class Layer
	{
		public enum LayerType 
		{
			Uc0, UG, Uv, Us, Uc
		};

		private int m_weightSize = 0;
		public int WeightSize
		{
			get {return m_weightSize;}
			set {m_weightSize = value;}
		}

		protected int m_size = 19;
		// the pixelSize is the width/height of the UI-Rect
		// of which each Layer element is drawn on screen
		private int m_pixelSize = 3;
		protected Rectangle m_rect;
		protected CustomColors m_color;
		//m_layerType is assigned to when we create an instance of a layer
		protected LayerType m_layerType;

		private static Font    m_font;
		private int m_IndexLayer;
		private int m_IndexPanel;

		protected ArrayList m_InputData;
		protected List<double> m_OutputData;

		public enum CustomColors : int
		{
			none = 0, red = 1, green = 2, blue = 3
		};

		public Layer(Point aPoint, int aSize, int anIndexLayer, int anIndexPanel, LayerType aLayerType)
		{
			m_color = CustomColors.green;
			InitLayer(aPoint, aSize, anIndexLayer, anIndexPanel, aLayerType);
		}
		public Layer(Point aPoint, int aSize, int anIndexLayer, int anIndexPanel, CustomColors aColor, LayerType aLayerType)
		{
			m_color = aColor;
			InitLayer(aPoint, aSize, anIndexLayer, anIndexPanel, aLayerType);
		}
		private void InitLayer(Point aPoint, int aSize, int anIndexLayer, int anIndexPanel, LayerType aLayerType)
		{
			m_size = aSize;
			m_rect = new Rectangle(aPoint, new Size(m_pixelSize*m_size, m_pixelSize*m_size));

			m_IndexLayer = anIndexLayer;
			m_IndexPanel = anIndexPanel;
			
			// The font is static: the first layer makes the one shared by all layers.
			if (m_font == null)
				m_font = new Font("Microsoft Sans Serif", 7);
			m_layerType = aLayerType;
			// Label such as "Us2[3]": layer type, stage index, then panel index in brackets.
			m_text = m_layerType.ToString() + m_IndexLayer + "[" + m_IndexPanel + "]";

			// Both ids are built once here from type, stage and panel; only the list can be
			// rebuilt later, through UpdateLayersFullWeightIdList.
			m_FullWeightId = CreateFullWeightId();
			// For Us layers this reads StructStore, so the structure store must be filled before a
			// Us layer is constructed or GetPrevStageSize throws.
			m_ListOfFullWeightIds = CreateFullWeightIdList();
		}

		public LayerType TypeOfLayer
		{
			//m_layerType is assigned to when we create an instance of a layer
			//can only be accessed, can NOT be asssigned
			get {return m_layerType;}
		}	

		public int LayerSize
		{
			get {return m_size;}
			set {m_size=value;}
		}
	
		public int IndexLayer {get{return m_IndexLayer;}}
		public int IndexPanel {get{return m_IndexPanel;}}

		public Rectangle ClientRect
		{
			get{return m_rect;}
			set{m_rect=value;}
		}
		public int PixelSize
		{
			get{return m_pixelSize;}
			set 
			{
				m_pixelSize = value;
				//recalculate the UI-Rect for being drawn on Windows Form
				m_rect = new Rectangle(m_rect.Location, 
					new Size(m_pixelSize*m_size, m_pixelSize*m_size));
			}
		}

		// clear outpt data
		public abstract void ClearOValue();
		//calcOValue handles reading the data from async delegate call
		public abstract void calcOValue();
		//ComputeLayer handles computing or reading the data from file store
		public abstract void ComputeLayer();

		public abstract void SetIValue(double[,] anInput);
		public abstract void SetIValue(double[,] anInput1, double[,] anInput2);
		public abstract void SetIValue(ArrayList anInput);
		public abstract void SetIValue(List<double> anInput);
		public abstract void SetIValue(ArrayList anInput1, List<double> anInput2);

		#region Output values
		public abstract double[,] GetOArray();
		public abstract List<double> GetOValue();


		#endregion

		public static StoreWeight WeightsStore
		{
			get {return m_weightStore;}
			set {m_weightStore = value;}
		}
		public static StoreStructure StructStore
		{
			get {return m_structStore;}
			set {m_structStore = value;}
		}
		public static StoreOutputCoupled OutCoupledStore
		{
			get {return m_OutputCoupledStore;}
			set {m_OutputCoupledStore = value;}
		}
		public static StorePatterns PatternStore
		{
			get {return m_patternStore;}
			set {m_patternStore = value;}
		}

		protected static StoreWeight m_weightStore = new StoreWeight();
		protected static StoreStructure m_structStore = new StoreStructure();
		protected static StoreOutputCoupled m_OutputCoupledStore	= new StoreOutputCoupled();
		protected static StorePatterns m_patternStore = new StorePatterns();

		/// <summary>
		/// Painter function
		/// for Drawing the Current Layer to the screen
		/// </summary>
		/// <param name="gr"></param>
		public void Draw(Graphics gr, Size scrollOffset)
		{
			// Output is computed lazily on the first draw; ComputeLayer must set m_OutputData or
			// TableSmall fails on a null list.
			if (m_OutputData == null)
				ComputeLayer();

			TableSmall t1 = new TableSmall(m_size, m_size, m_OutputData, false, true);
			t1.DrawTable(gr, scrollOffset, m_color, m_rect.X, m_rect.Y, m_pixelSize);
			
			//Draw name of each layer
			SizeF size = gr.MeasureString(m_text, m_font);
			gr.DrawString(m_text, 
						  m_font, 
				Brushes.Black, 
			    new PointF(m_rect.X, m_rect.Y-size.Height) + scrollOffset);
		}
		
		public void ShowData(int x, int y)
		{
			// Passes the current output list; if the layer was never drawn or computed it may
			// still be null.
			FormInfoValues frm = new FormInfoValues(m_OutputData, m_color, m_size);
			frm.DesktopLocation = new Point(x, y);
			frm.Text = frm.Text + " - " + m_text + " ( " + m_size + "x" + m_size + " ) ";
			frm.Show();
		}
		public bool Contains(Point pt)
		{
			return m_rect.Contains(pt);
		}
		public bool Contains(int x, int y)
		{
			return m_rect.Contains(x, y);
		}

		public static void NewListFrom2DArray(out List<double> aList, double[,] anArray)
		{
			if (anArray == null)
			{
				aList = null;
				return;
			}
			aList = new List<double>();
			// Assumes a square array; Length is rows*columns, so a 19x19 array gives 19. A
			// non-square array reads only a square part or goes out of range.
			int aLenght = (int) Math.Sqrt(anArray.Length);
			for (int i=0; i< aLenght; i++)
			{
				for (int j=0; j< aLenght; j++)
				{
					aList.Add(anArray[i,j]);
				}
			}
		}
		
		public static void New2DArrayFromList(out double[,] anArray, List<double> aList)
		{
			// Count must be a perfect square; for 361 values n is 19 and the list is read row by
			// row. Any extra values beyond n*n are dropped.
			int n = (int) Math.Sqrt(aList.Count);
			anArray = new double[n,n];
			for (int j=0; j<n; j++)
				for (int i=0; i<n; i++)
					anArray[j,i] = aList[j*n+i];
		}

		//the following set of functions creates a data sequence
		//that is throught to be used in store functions
		#region Storing Existing Weight Matrices
		public static void SaveDataToFile(string aFileName, ArrayList aData)
		{
			StreamWriter fw = new StreamWriter(aFileName);
			//write size of data = 19 (for example)
			int n = (int) Math.Sqrt(aData.Count);
			fw.WriteLine(n);
			double value;
			for (int k = 0; k < n; ++k)
			{
				fw.Write("{");
				for(int j=0; j < n; ++j)
				{
					// Items are unboxed as double, so the list must hold boxed doubles, not ints
					// or floats.
					value = (double) aData[j + k*n];
					// Zero is written as "0.0" so it reads as a floating-point literal.
					if (value == 0)
						fw.Write("0.0" + ", ");
					else
						fw.Write(value.ToString() + ", ");
				}
				fw.WriteLine("},");
			}
			fw.Close();
		}
		public static void SaveDataToFile(string aFileName, double[,] aData)
		{
			StreamWriter fw = new StreamWriter(aFileName);
			//write size of data = 19 (for example)
			int n = (int) Math.Sqrt(aData.Length);
			fw.WriteLine(n);
			for (int i = 0; i < n; ++i)
			{
				fw.Write("{");
				for(int j=0; j < n; ++j)
				{
					fw.Write(aData[i,j].ToString() + ", ");
				}
				fw.WriteLine("},");
			}
			fw.Close();
		}
		#endregion
		
		#region Weight ids
		public FullWeightId[] LayersFullWeightIdList
		{
			get {return m_ListOfFullWeightIds;}
		}
		public FullWeightId LayersFullWeightId
		{
			get {return m_FullWeightId;}
		}


		public void UpdateLayersFullWeightIdList()
		{
			m_ListOfFullWeightIds = CreateFullWeightIdList();
		}
		private FullWeightId[] CreateFullWeightIdList()
		{
			// Only Us layers have a list of input weight ids; all other types return null here.
			if (m_layerType != LayerType.Us)
				return null;

			FullWeightId aMainFullWeightId = new FullWeightId();
			aMainFullWeightId.stageIndex = m_IndexLayer;
			// The main Us id takes input from UG at stage 2, but the per-input ids below switch to
			// UG at stage 1; the two tests use different stages.
			if (m_IndexLayer == 2)
				aMainFullWeightId.fromLayer = LayerType.UG;
			else
				aMainFullWeightId.fromLayer = LayerType.Uc;
			aMainFullWeightId.toLayer = LayerType.Us;
			aMainFullWeightId.fromIndex = 0;
			aMainFullWeightId.toIndex = m_IndexPanel;
			aMainFullWeightId.weightsType = WeightType.wA;

			int aSize = 0;

			// only for Us layers
			// then get for each previous layer [Uc(LayerIndex -1 )]
			aSize = GetPrevStageSize();

			// One id per plane of the previous stage: fromIndex runs 0..aSize-1, toIndex is this
			// panel.
			FullWeightId[] idList = new FullWeightId[aSize];
			for (int i = 0 ; i < aSize ; i++)
			{
				FullWeightId aFullWeightId = new FullWeightId();
				if (m_IndexLayer == 1)
					aFullWeightId.fromLayer = LayerType.UG;
				else
					aFullWeightId.fromLayer = LayerType.Uc;
				aFullWeightId.toLayer = LayerType.Us;
				aFullWeightId.stageIndex = m_IndexLayer;
				aFullWeightId.weightsType = WeightType.wA;
				aFullWeightId.fromIndex = i; 
				aFullWeightId.toIndex = m_IndexPanel;

				idList[i] = aFullWeightId;
			}
			return idList;
		}
		
		private int GetPrevStageSize()
		{			
			// Looks up entry 2*stage-1 in the structure data; stage 2 reads entry 3. Stage 0 gives
			// -1 and fails in the indexer.
			int index = (m_IndexLayer*2) - 1;	
			if (index >= Layer.StructStore.Data.Count)
			{
				throw new ArgumentOutOfRangeException("Error in Layer.GetPrevStageSize()");
			}
			if (Layer.StructStore.Data[index] == null)
			{
				throw new ArgumentException("Error in Layer.GetPrevStageSize()");
			}
			LayerSruct aSruct = Layer.StructStore.Data[index];
			// initNumber of that entry sets how many input planes feed this Us panel.
			return aSruct.initNumber;
		}

		private FullWeightId CreateFullWeightId()
		{
			FullWeightId aMainFullWeightId = new FullWeightId();
			aMainFullWeightId.stageIndex = m_IndexLayer;
			// Uc0 has no case and keeps only stageIndex, the other fields staying at their
			// defaults.
			switch(m_layerType)
			{
				case LayerType.UG:
					aMainFullWeightId.fromLayer = LayerType.Uc0;
					aMainFullWeightId.toLayer = LayerType.UG;
					aMainFullWeightId.fromIndex = 0;
					aMainFullWeightId.toIndex = 0;
					aMainFullWeightId.weightsType = WeightType.wA;
					break;
				case LayerType.Uv:				
					aMainFullWeightId.fromLayer = LayerType.Uc;
					// At stage 1 the Uv input is UG instead of Uc.
					if (m_IndexLayer == 1)
						aMainFullWeightId.fromLayer = LayerType.UG;
					aMainFullWeightId.toLayer = LayerType.Uv;
					aMainFullWeightId.fromIndex = 0;
					aMainFullWeightId.toIndex = 0;
					aMainFullWeightId.weightsType = WeightType.wC;
					break;
				case LayerType.Us:				
					aMainFullWeightId.fromLayer = LayerType.Uv;
					aMainFullWeightId.toLayer = LayerType.Us;
					aMainFullWeightId.fromIndex = 0;
					aMainFullWeightId.toIndex = m_IndexPanel;
					aMainFullWeightId.weightsType = WeightType.wB;
					break;
				case LayerType.Uc:
					aMainFullWeightId.fromLayer = LayerType.Us;
					aMainFullWeightId.toLayer = LayerType.Uc;
					aMainFullWeightId.fromIndex = 0;
					aMainFullWeightId.toIndex = 0;
					aMainFullWeightId.weightsType = WeightType.wD;
					break;
			}
			return aMainFullWeightId;
		}
		#endregion

		#region computing helpers of the planes
		protected void SetInputs(params double[][,] anInputs)
		{
			m_InputData = new ArrayList(anInputs);
		}

		protected static double[,] ToArray(List<double> aList)
		{
			double[,] res;
			New2DArrayFromList(out res, aList);
			return res;
		}

		/// <summary>
		/// The output as a square array; a layer that was never computed is computed first.
		/// </summary>
		protected double[,] OutputArray()
		{
			return ToArray(OutputList());
		}

		protected List<double> OutputList()
		{
			if (m_OutputData == null)
				ComputeLayer();
			return m_OutputData;
		}

		/// <summary>
		/// Sets the output to aCell(row, col) for every cell of the plane.
		/// </summary>
		protected void SetOutput(Func<int, int, double> aCell)
		{
			double[,] res = new double[m_size, m_size];
			for (int i = 0; i < m_size; i++)
				for (int j = 0; j < m_size; j++)
					res[i, j] = aCell(i, j);
			NewListFrom2DArray(out m_OutputData, res);
		}

		/// <summary>
		/// WindowSum over every input plane with the same weights.
		/// </summary>
		protected double InputsSum(double[,] aWeight, int aRow, int aCol, bool aSquare)
		{
			double sum = 0;
			if (m_InputData != null)
				foreach (object input in m_InputData)
					sum += WindowSum(input as double[,], aWeight, aRow, aCol, aSquare);
			return sum;
		}

		/// <summary>
		/// Sum of aWeight(v) * anInput(aRow+v) over the weight window, with the input values squared
		/// when aSquare is set; cells beyond the input count as zero.
		/// </summary>
		protected static double WindowSum(double[,] anInput, double[,] aWeight, int aRow, int aCol, bool aSquare)
		{
			double sum = 0;
			if (anInput == null || aWeight == null)
				return sum;
			int rows = Math.Min(aWeight.GetLength(0), anInput.GetLength(0) - aRow);
			int cols = Math.Min(aWeight.GetLength(1), anInput.GetLength(1) - aCol);
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < cols; j++)
				{
					double u = anInput[aRow + i, aCol + j];
					sum += aWeight[i, j] * (aSquare ? u * u : u);
				}
			}
			return sum;
		}

		/// <summary>
		/// Default C and D weights: positive, largest at the centre, falling outward, summing to 1.
		/// </summary>
		protected static double[,] DefaultWindow(int aSide)
		{
			double[,] res = new double[aSide, aSide];
			double c = (aSide - 1) / 2.0, sum = 0;
			for (int i = 0; i < aSide; i++)
				for (int j = 0; j < aSide; j++)
					sum += res[i, j] = Math.Pow(0.7, Math.Sqrt((i - c) * (i - c) + (j - c) * (j - c)));
			for (int i = 0; i < aSide; i++)
				for (int j = 0; j < aSide; j++)
					res[i, j] /= sum;
			return res;
		}
		#endregion

		private void SetEmptyWeight()
		{
			// stor an empty array 
			FullWeightId fid = this.LayersFullWeightId;
			// A zero-filled WeightSize square; WeightSize defaults to 0, giving an empty array
			// unless set first.
			double [,] aWeight = new double[WeightSize, WeightSize];

			WeightsStore.AddItem(fid, aWeight);
		}

		private string m_text;
		
		private FullWeightId m_FullWeightId;
		private FullWeightId[] m_ListOfFullWeightIds;
	}
}
