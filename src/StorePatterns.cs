/*
 * Serializable wrapper around a list of patterns; the constructor always starts it with an empty
 * list, which the Data setter may replace.
 */
using System;
using System.Collections.Generic;

namespace Neocognitron
{
    [Serializable()]
    public class StorePatterns
    {
        List<Pattern> m_data;

        public List<Pattern> Data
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
        
        public StorePatterns()
        {
            if (m_data == null)
            {
                m_data = new List<Pattern>();
            }
        }
    }
}
