using System;
using System.Collections.Generic;

namespace Neocognitron
{
    /// <summary>
    /// Entry i names the Uc plane of the last stage that Us plane i feeds.
    /// </summary>
    [Serializable()]
    public class StoreOutputCoupled
    {
        List<int> m_data;

        public List<int> Data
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

        public StoreOutputCoupled()
        {
            // The default fits the default last stage: 9 Us planes feeding 2 Uc planes.
            if (m_data == null)
            {
                m_data = new List<int>();
                for (int i = 0; i < 9; i++)
                {
                    m_data.Add(i * 2 / 9);
                }
            }
        }
    }
}
