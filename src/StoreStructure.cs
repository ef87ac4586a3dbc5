using System;
using System.Collections.Generic;

namespace Neocognitron
{
	/// <summary>
	/// Summary description for StoreStructure.
	/// </summary>
	[Serializable]
	public class StoreStructure
	{
		private List<LayerSruct>	m_data;
		public List<LayerSruct> Data
		{
			get
			{
				return m_data;
			}
			set
			{
				m_data = value;
			}
		}

		public List<LayerSruct> Clone()
		{
			// A new list holding the same elements, so adding or removing items leaves the store's
			// list unchanged.
			List<LayerSruct> res = 
                new List<LayerSruct>(m_data.Count);
			for (int idx = 0; idx < m_data.Count; idx++)
			{
				res.Add(m_data[idx]);
			}
			return res;
		}

		public StoreStructure()
		{
			if (m_data == null)
			{
				m_data = new List<LayerSruct>();
				m_data.Add(Structure.k_defU0.Clone());
				m_data.Add(Structure.k_defUG.Clone());
				m_data.Add(Structure.k_defUs1.Clone());
				m_data.Add(Structure.k_defUc1.Clone());
				m_data.Add(Structure.k_defUs2.Clone());
				m_data.Add(Structure.k_defUc2.Clone());
				m_data.Add(Structure.k_defUs3.Clone());
				m_data.Add(Structure.k_defUc3.Clone());
			}
		}

	}
}
