/*
 * Builds and runs one stage of the network: a single Uv panel at the bottom, a column of Us panels
 * stacked upward above it, and a column of Uc panels to their right. SetInputArrays pushes inputs
 * through Uv, then every Us panel, then the Uc panels, either one-to-one or grouped by
 * Layer.OutCoupledStore when the two counts differ. GetOutputArrays collects the Uc outputs for
 * the next stage. The class also lays the panels out on screen, routes mouse clicks to them, grows
 * by one Us/Uc pair at a time, and looks up panel weights in the shared Layer.WeightsStore.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace Neocognitron
{
	//////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Summary description for Stage.
	/// </summary>
	public class Stage
	{
		#region Variable Definitions

		/// <summary>
		/// The only constructor shown overwrites each of these defaults.
		/// </summary>
		private System.Drawing.Rectangle m_ClientRect = 
            new Rectangle(new Point(600, 15), new Size(100, 650));
		private int	m_UsCount = 10;
		private int m_UcCount = 10;
		private int m_UvUsSize = 21;
		private int m_UcSize  = 19;

		private int m_UvUsWSize = 5;
		private int m_UcWSize   = 3;

		private LayerUv m_panelUv;
		private System.Collections.ArrayList m_InputArrays;
		private System.Collections.ArrayList m_OutputArrays;

		private LayerUs m_lastUs;
		private LayerUc m_lastUc;

		private int m_IndexLayer = 1;
		private int m_pixelSizeOfPanels = 2;

		private IContextMenuHandler m_contaxtHandler;

		/// <summary>
		/// Index i in each list is panel number i; the initial capacity of 5 grows as panels are
		/// added.
		/// </summary>
		private System.Collections.Generic.List<LayerUs> m_listUsPanels = 
            new System.Collections.Generic.List<LayerUs>(5);
		private System.Collections.Generic.List<LayerUc> m_listUcPanels = 
            new System.Collections.Generic.List<LayerUc>(5);

		#endregion

		//////////////////////////////////////////////////////////////////////////
		public Stage(Rectangle aClientRect, 
			int anIndexLayer, 
			int anUsCount, 
			int anUcCount,
			int anUsSize,
			int anUcSize,
			int anUsWSize,
			int anUcWSize,
			int aPixelSize)
		{
			m_ClientRect	= aClientRect;
			m_IndexLayer	= anIndexLayer;
			m_UsCount		= anUsCount;
			m_UcCount		= anUcCount;
			m_UvUsSize		= anUsSize;
			m_UcSize		= anUcSize;
			m_UvUsWSize		= anUsWSize;
			m_UcWSize		= anUcWSize;
			m_pixelSizeOfPanels = aPixelSize;
			
			InitStage();
		}

		/// <summary>
		/// The getter reads only the first Us panel, while the setter writes the value to every Us
		/// panel, so the two agree after any set.
		/// </summary>
		public double Selectivity
        {
            get
            {
                if (m_listUsPanels != null)
                {
                    LayerUs aLayerUs = m_listUsPanels[0];
                    if (aLayerUs != null)
                    {
                        return aLayerUs.Selectivity;
                    }
                }
                return 0.0;
            }
            set
            {
                if (m_listUsPanels != null)
                {
                    for (int idx = 0; idx < this.m_listUsPanels.Count; idx++)
                    {
                        LayerUs aLayerUs = m_listUsPanels[idx];
                        aLayerUs.Selectivity = value;
                    }
                }
            }
        }

		public int	UsCount
		{
			get
			{
				return( m_UsCount );
			}
		}

		public int	UcCount
		{
			get
			{
				return( m_UcCount );
			}
		}

		/// <summary>
		/// Layer.WeightsStore is reached through the type name, so every Stage reads and replaces
		/// the same store.
		/// </summary>
		public StoreWeight WeightsStore
		{
			get
			{
				return Layer.WeightsStore;
			}
			set
			{
				Layer.WeightsStore = value;
			}
		}

		public IContextMenuHandler ContaxtMenuHandler
		{
			set
			{
				m_contaxtHandler = value;
			}
			get
			{
				return m_contaxtHandler;
			}
		}

		public System.Drawing.Rectangle ClientRect
        {
            get
            {
                return m_ClientRect;
            }
        }

		//////////////////////////////////////////////////////////////////////////
		private void InitStage()
		{
			// Uv must exist first, because each Us panel reads its output array and position, and
			// all Us panels come before any Uc panel, which reads m_lastUs.
			InitLayerUv();

			for (int panelIdx = 0; panelIdx < m_UsCount; panelIdx++)
			{
				InitLayersUs(panelIdx);
			}

			for (int panelIdx = 0; panelIdx < m_UcCount; panelIdx++)
			{
				InitLayersUc(panelIdx);
			}
		}

		//////////////////////////////////////////////////////////////////////////
		private void InitLayerUv()
		{
			Point loc;
			// Places Uv flush with the bottom of the stage: with size 21 and 2-pixel cells, its
			// top is 42 pixels above ClientRect.Bottom.
			loc = new Point(ClientRect.Location.X, 
							ClientRect.Bottom - m_UvUsSize * m_pixelSizeOfPanels);

			m_panelUv = new LayerUv(loc, 
									m_UvUsSize,
									m_IndexLayer, 0);
			m_panelUv.PixelSize = m_pixelSizeOfPanels;
			m_panelUv.WeightSize = m_UvUsWSize;

			m_panelUv.setUc();
		}

		//////////////////////////////////////////////////////////////////////////
		private void InitLayersUs(int aPanelIndex)
		{
			Point loc;
			// Each panel row takes h = 15 + Uv height; Us panel i sits at Bottom - h*(i + 2) + 10,
			// so panel 0 is one row above Uv and higher indices stack upward.
			loc = new Point(ClientRect.Location.X, 
							(ClientRect.Bottom - 
							(15 + m_panelUv.ClientRect.Height) * (aPanelIndex + 2)) + 10);

			// m_lastUs is left pointing at the last Us panel built, which InitLayersUc reads.
			m_lastUs = new LayerUs(loc, 
									m_UvUsSize, 
									m_IndexLayer, aPanelIndex);
			m_lastUs.PixelSize = m_pixelSizeOfPanels;
			m_lastUs.WeightSize = m_UvUsWSize;

			m_lastUs.Uv = m_panelUv.GetOArray();
			m_lastUs.setUc();
			m_listUsPanels.Add(m_lastUs);
		}

		//////////////////////////////////////////////////////////////////////////
		private void InitLayersUc(int aPanelIndex)
		{
			Point loc;
			// Uc panel i is on the same row as Us panel i, 38 pixels to the right of the Us panel
			// width.
			loc = new Point(ClientRect.Location.X + m_lastUs.ClientRect.Width + 38, 
							(ClientRect.Bottom - 
							(15 + m_panelUv.ClientRect.Height) * (aPanelIndex + 2)) + 10);

			m_lastUc = new LayerUc(loc, 
									m_UcSize, 
									m_IndexLayer, aPanelIndex);
			m_lastUc.PixelSize = m_pixelSizeOfPanels;
			m_lastUc.WeightSize = m_UcWSize;

			// Starts each new Uc panel with the last built Us panel's output as its one input;
			// SetInputArrays replaces this input on every run.
			ArrayList aArrayList = new ArrayList();
			aArrayList.Add(m_lastUs.GetOArray());
			m_lastUc.SetIValue(aArrayList);
			m_lastUc.setUs();
			m_listUcPanels.Add(m_lastUc);
		}
		
		//////////////////////////////////////////////////////////////////////////
		private void ClearInput()
		{
			// m_InputArrays refers to the list passed to SetInputArrays, so this empties the
			// caller's list, and it needs SetInputArrays to have been called first.
			m_InputArrays.Clear();
		}

		//////////////////////////////////////////////////////////////////////////
		private void ClearOutput()
		{
			m_OutputArrays.Clear();
		}

		//////////////////////////////////////////////////////////////////////////
		public System.Collections.ArrayList GetOutputArrays()
		{
			// Replaces the stored list on each call and returns the Uc output arrays in panel
			// order.
			m_OutputArrays = new ArrayList();
			for (int idx = 0; idx < m_listUcPanels.Count; idx++)
			{
				LayerUc aLayerUc = m_listUcPanels[idx];
				m_OutputArrays.Add(aLayerUc.GetOArray());
			}
			return m_OutputArrays;
		}

		//////////////////////////////////////////////////////////////////////////
		public void SetInputArrays(System.Collections.ArrayList aListOfArrays)
		{
			m_InputArrays = aListOfArrays;

			//
			// 1. Std-layer
			//
			m_panelUv.SetIValue(m_InputArrays);
			// Uv is computed before the Us loop because each Us panel takes Uv's output array as
			// its own Uv input.
			m_panelUv.ComputeLayer();

			for (int panelIdx = 0; panelIdx < m_listUsPanels.Count; panelIdx++)
			{
				LayerUs aLayerUs = m_listUsPanels[panelIdx];
				aLayerUs.SetIValue(m_InputArrays);
				aLayerUs.Uv = m_panelUv.GetOArray();
				aLayerUs.ComputeLayer();
			}

			// With unequal counts, the Uc inputs come from the Layer.OutCoupledStore mapping
			// instead of the one-to-one pairing below.
			if (m_UcCount != m_UsCount)
			{
				//
				// 3. Last layer
				//
				LastStage();
				return;
			}

			for (int panelIdx = 0; panelIdx < m_listUcPanels.Count; panelIdx++)
			{
				LayerUc aLayerUc = m_listUcPanels[panelIdx];
				LayerUs aLayerUs = m_listUsPanels[panelIdx];
				
				if (aLayerUc != null && aLayerUs != null)
				{
					System.Collections.ArrayList aArrayList = new ArrayList();
					aArrayList.Add(aLayerUs.GetOArray());
					aLayerUc.SetIValue(aArrayList);
					aLayerUc.ComputeLayer();
				}
			}
		}

		/// <summary>
		/// Gives each Uc panel the list of Us outputs mapped to it by Layer.OutCoupledStore.Data,
		/// where entry i is the Uc index for Us panel i; with 4 Us, 2 Uc and the mapping [0,0,1,1],
		/// Uc 0 gets Us 0 and 1, and Uc 1 gets Us 2 and 3. A Uc panel with no Us mapped to it is
		/// computed from an empty list.
		/// </summary>
		private void LastStage()
		{
			// The mapping needs exactly one entry per Us panel; otherwise an
			// IndexOutOfRangeException is thrown before any Uc panel is computed.
			if (m_listUsPanels.Count != Layer.OutCoupledStore.Data.Count)
			{
				throw new IndexOutOfRangeException();
			}
			ArrayList ucInputs = new ArrayList();
			for (int idx = 0; idx < m_listUcPanels.Count; idx++)
			{
				ArrayList inputs = new ArrayList();
				ucInputs.Add(inputs);
			}
			for (int panelIdx = 0; panelIdx < m_listUsPanels.Count; panelIdx++)
			{
				LayerUs aLayerUs = m_listUsPanels[panelIdx];
				if (aLayerUs != null)
				{
					int panelNum = Layer.OutCoupledStore.Data[panelIdx];
					ArrayList inputs = ucInputs[panelNum] as ArrayList;
					inputs.Add(aLayerUs.GetOArray());
				}
			}
			for (int panelIdx = 0; panelIdx < m_listUcPanels.Count; panelIdx++)
			{
				ArrayList inputs = ucInputs[panelIdx] as ArrayList;
				LayerUc aLayerUc = m_listUcPanels[panelIdx];
				aLayerUc.SetIValue(inputs);
				aLayerUc.ComputeLayer();
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public void DrawNeocognitronLayers(Graphics gr, System.Drawing.Size scrollOffset)
		{
			// Panel rectangles are in content coordinates, so each is shifted by the scroll offset
			// when it is drawn.
			gr.DrawRectangle(Pens.Red, 
				new Rectangle(
					new Point(ClientRect.Left, ClientRect.Top) + scrollOffset,
					ClientRect.Size
					)
				);
			m_panelUv.Draw(gr, scrollOffset);
			
			for (int panelIdx = 0; panelIdx < m_listUsPanels.Count; panelIdx++)
			{
				LayerUs aLayerUs = m_listUsPanels[panelIdx];
				aLayerUs.Draw(gr, scrollOffset);
			}

			for (int panelIdx = 0; panelIdx < m_listUcPanels.Count; panelIdx++)
			{
				LayerUc aLayerUc = m_listUcPanels[panelIdx];
				aLayerUc.Draw(gr, scrollOffset);
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public void OnMouseDown(MouseEventArgs e,
								System.Drawing.Size aScrollOffset)
		{		
			// Hit tests use content coordinates with the scroll offset removed, while ShowData and
			// the context menu get the raw click position.
			int x = e.X - aScrollOffset.Width;
			int y = e.Y - aScrollOffset.Height;
			bool	r = ((e.Button & MouseButtons.Right) == MouseButtons.Right);

			if (m_panelUv.Contains(x, y))
			{
				if (r)
				{
					if (m_contaxtHandler != null)
					{
						// show context menu
						m_contaxtHandler.ShowContextMenu(m_panelUv, 
							new Point(e.X, e.Y));
					}
					return;
				}
				// A left click does not return, so the Us and Uc panels are still tested after Uv.
				m_panelUv.ShowData(e.X, e.Y);
			}
			
			for (int panelIdx = 0; panelIdx < m_listUsPanels.Count; panelIdx++)
			{
				LayerUs aLayerUs = m_listUsPanels[panelIdx];
				if (aLayerUs.Contains(x, y))
				{
					if (r)
					{
						if (m_contaxtHandler != null)
						{
							// show context menu
							m_contaxtHandler.ShowContextMenu(aLayerUs, 
								new Point(e.X, e.Y));
						}
						return;
					}
					aLayerUs.ShowData(e.X, e.Y);
				}
			}

			for (int panelIdx = 0; panelIdx < m_listUcPanels.Count; panelIdx++)
			{
				LayerUc aLayerUc = m_listUcPanels[panelIdx];
				if (aLayerUc.Contains(x, y))
				{
					if (r)
					{
						if (m_contaxtHandler != null)
						{
							// show context menu
							m_contaxtHandler.ShowContextMenu(aLayerUc, 
								new Point(e.X, e.Y));
						}
						return;
					}
					aLayerUc.ShowData(e.X, e.Y);
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Clears weights for each Us cell that are not supported by self-organization.
		/// </summary>
		public void ClearABWeights()
		{
			for (int panelIdx = 0; panelIdx < m_listUsPanels.Count; panelIdx++)
			{
				LayerUs aLayerUs = m_listUsPanels[panelIdx];
				aLayerUs.ClearABWeights();
			}
		}
		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Clears weights for each Us cell which is not supported by self-organization.
		/// </summary>
		public void ClearABWeights(bool really)
		{
			// Clears only when the flag is true; false does nothing.
			if (really)
			{
				ClearABWeights();
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public void AddUsAndUc()
		{
			AddUs();
			AddUc();
		}

		public void AddUs()
		{
			// One panel row is the same h used for placement; the whole stage moves down by h so
			// the new Us panel fits at the top.
			int panelHeight = 15 + m_panelUv.ClientRect.Height;
			Rectangle newRect = m_panelUv.ClientRect;
			newRect.Y += panelHeight;
			// Rectangle is a struct, so each rectangle is copied, changed and assigned back;
			// changing the copy alone would not move the panel.
			m_panelUv.ClientRect = newRect;

			for (int panelIdx = 0; panelIdx < m_UsCount; panelIdx++)
			{
				LayerUs aLayerUsPanel = m_listUsPanels[panelIdx];
				if (aLayerUsPanel != null)
				{
					newRect = aLayerUsPanel.ClientRect;
					newRect.Y += panelHeight;
					aLayerUsPanel.ClientRect = newRect;
				}
			}
			for (int panelIdx = 0; panelIdx < m_UcCount; panelIdx++)
			{
				LayerUc aLayerUcPanel = m_listUcPanels[panelIdx];
				if (aLayerUcPanel != null)
				{
					newRect = aLayerUcPanel.ClientRect;
					newRect.Y += panelHeight;
					aLayerUcPanel.ClientRect = newRect;
				}
			}

			// m_ClientRect is a field, so its Height changes in place and the stage's bottom moves
			// down by h, matching the shifted panels.
			m_ClientRect.Height += panelHeight;

			// The new panel gets index m_UsCount; with the bottom moved down by h, the formula
			// puts it one row above the previous top panel. The count is raised afterward so the
			// shift loops cover only the existing panels.
			InitLayersUs(m_UsCount);
			m_UsCount++;
		}

		public void AddUc()
		{
			// A Uc panel needs a matching Us panel, so the Uc count may never exceed the Us count.
			if (m_UcCount + 1 > m_UsCount) 
			{
				throw new IndexOutOfRangeException();
			}
			InitLayersUc(m_UcCount);
			m_UcCount++;
		}

		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// return true if panel of such number exists
		/// </summary>
		public bool ExistPanelUs(int aPanelIdx)
		{
			// Returns true only for an index within the list that holds a non-null panel.
			if (aPanelIdx >= m_listUsPanels.Count)
				return false;

			LayerUs aLayerUsPanel = m_listUsPanels[aPanelIdx];
			if (aLayerUsPanel == null)
			{
				return false;
			}
			return true;
		}

		public bool ExistPanelUc(int aPanelIdx)
		{
			if (aPanelIdx >= m_listUcPanels.Count)
				return false;

			LayerUc aLayerUcPanel = m_listUcPanels[aPanelIdx];
			if (aLayerUcPanel == null)
			{
				return false;
			}
			return true;
		}

		//////////////////////////////////////////////////////////////////////////
		public void UpdateLayersFullWeightIdList(int aPanelIdx)
		{
			if (aPanelIdx >= m_listUsPanels.Count)
				return;

			LayerUs aLayerUsPanel = m_listUsPanels[aPanelIdx];
			if (aLayerUsPanel == null)
			{
				return;
			}
			aLayerUsPanel.UpdateLayersFullWeightIdList();
		}

		public double[,] GetCWeights()
		{
			// C-weights are stored under the Uv panel's id; if none are stored, the user is warned
			// and a zero-filled square of the Uv size is returned so the caller can go on.
			double[,] C = WeightsStore.GetDataOfItem(m_panelUv.LayersFullWeightId);
			if (C == null)
			{
				String mess = "You don't set C-weights for all Uv panels!";
                MessageBox.Show(mess, "Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation, 
                    MessageBoxDefaultButton.Button1);
				C = new double[m_panelUv.LayerSize, m_panelUv.LayerSize];
			}
			return C;
		}

		public double[,] GetDWeights()
		{
			// D-weights are read only under the id of the last Uc panel built, and the fallback is
			// a zero-filled square sized from the Uv panel.
			double[,] D = WeightsStore.GetDataOfItem(m_lastUc.LayersFullWeightId);
			if (D == null)
			{
				String mess = "You don't set D-weights for all Uc panels!";
                MessageBox.Show(mess, "Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation, 
                    MessageBoxDefaultButton.Button1);
				D = new double[m_panelUv.LayerSize, m_panelUv.LayerSize];
			}
			return D;
		}

		public void GetWeightsName(int aPanelIndex, 
								   WeightType aWeightType,
								   out FullWeightId[] anIdList)
		{
			// The out list always has at least one element; for weight types other than wA or wB,
			// or a missing panel, it is this one-element array with a default entry.
			anIdList = new FullWeightId[1];
			if (WeightType.wA != aWeightType && WeightType.wB != aWeightType)
			{
				return;
			}
			if (aPanelIndex >= m_listUsPanels.Count)
				return;

			LayerUs aLayerUsPanel = m_listUsPanels[aPanelIndex];
			if (aLayerUsPanel == null)
			{
				return;
			}
			if (aWeightType == WeightType.wB)
			{
				anIdList[0] = aLayerUsPanel.LayersFullWeightId;
				return;
			}
			if (aWeightType == WeightType.wA)
			{
				// wA replaces the array with the panel's full id list, while wB (above) fills the
				// single slot with the panel's own id.
				anIdList = aLayerUsPanel.LayersFullWeightIdList;
				return;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public System.Drawing.Rectangle GetPanelRect(Layer.LayerType aType,
										int panelIdx)
		{
			switch (aType)
			{
				// Uv has only one panel, so panelIdx is ignored; Us and Uc index their lists, and
				// any other type throws ArgumentException.
				case Layer.LayerType.Uv:
					return m_panelUv.ClientRect;
				case Layer.LayerType.Us:
				{
					LayerUs aLayerUs = m_listUsPanels[panelIdx];
					return aLayerUs.ClientRect;
				}
				case Layer.LayerType.Uc:
				{
					LayerUc aLayerUc = m_listUcPanels[panelIdx];
					return aLayerUc.ClientRect;
				}
				default:
					throw new System.ArgumentException();
			}
		}
	}
}
