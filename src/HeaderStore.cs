/*
 * Serializable container for everything DataStore writes to one file: layer structure,
 * output-coupled cell numbers, patterns and weights. BinaryFormatter walks all four fields, so
 * their element types must be serializable too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace Neocognitron
{
    /// <summary>
    /// Collection of all parameters of the Neocognitron
    /// </summary>
    [Serializable()]
    public class HeaderStore
    {
        List<LayerSruct> m_struct = new List<LayerSruct>(); // Setings of Nn Structure
        List<int> m_OutCoupled = new List<int>(); // Output Coupled cells 
        List<Pattern> m_patterns = new List<Pattern>(); // Patterns 
        /// <summary>
        /// 27 is only the initial capacity; the table grows as entries are added.
        /// </summary>
        Hashtable m_weights = new Hashtable(27); // Weights
        
        public List<LayerSruct> NeoStructure
        {
            get
            {
                return m_struct;
            }
            set
            {
                m_struct = value;
            }
        }

        public List<int> OutCoupled
        {
            get
            {
                return m_OutCoupled;
            }
            set
            {
                m_OutCoupled = value;
            }
        }

        public List<Pattern> Patterns
        {
            get
            {
                return m_patterns;
            }
            set
            {
                m_patterns = value;
            }
        }

        public Hashtable Weights
        {
            get
            {
                return m_weights;
            }
            set
            {
                m_weights = value;
            }
        }

        /// <summary>
        /// Stores the caller's references, not copies, so later changes to those collections show
        /// up in the store and in the next save.
        /// </summary>
        public HeaderStore(List<LayerSruct> aStructure, List<int> anOutCoupled, 
                         List<Pattern> aPatterns, Hashtable aWeights)
        {
            m_struct = aStructure;
            m_OutCoupled = anOutCoupled;
            m_patterns = aPatterns;
            m_weights = aWeights;
        }
        
        /// <summary>
        /// Leaves the four empty collections from the field initializers; DataStore uses this for a
        /// missing file.
        /// </summary>
        public HeaderStore()
        {
        }
    }
}
