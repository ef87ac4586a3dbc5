/*
 * Saves and loads the complete network setup, held in one HeaderStore, as a binary-serialized
 * file. The constructor or the AllSettings setter fills the store before SaveSettings writes it.
 * LoadSettings replaces the store from disk, so callers read AllSettings after loading.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;

namespace Neocognitron
{
    /// <summary>
    /// class for save-load Files
    /// </summary>
    public class DataStore
    {
        HeaderStore m_settings;

        public HeaderStore AllSettings
        {
            get
            {
                return m_settings;
            }
            set
            {
                m_settings = value;
            }
        }
        
        public DataStore(List<LayerSruct> aStructure, List<int> anOutCoupled, List<Pattern> aPatterns, Hashtable aWeights)
        {
            m_settings = new HeaderStore(aStructure, anOutCoupled, aPatterns, aWeights);
        }
        
        public void SaveSettings(string aFileName)
        {
            Stream writer = null;

            try
            {
                // FileMode.Create replaces an existing file, so each save writes the whole store
                // from scratch.
                writer = File.Open(aFileName, FileMode.Create, FileAccess.ReadWrite);
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(writer, m_settings);
            }
            finally
            {
               if (writer != null)
               {
                   // Closing in finally releases the file handle even when serialization throws.
                   writer.Close();
               }
            }
        }

        /// <summary>
        /// Load settings
        /// </summary>
        public void LoadSettings(string aFileName)
        {
            Stream reader = null;
            try
            {
                reader = File.Open(aFileName, FileMode.Open, FileAccess.Read);
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new FormPatternDlg.PatternBinder(); // only the types a project holds
                // The cast fails with InvalidCastException when the file holds some other
                // serialized root object.
                m_settings = (HeaderStore)bf.Deserialize(reader); // Deserialize an HeaderStore
            }
            catch (System.Exception e) when (e is SerializationException || e is System.InvalidCastException)
            {
                // if the file does not contain (or contain wrong format) of the HeaderStore, information
                string msg = "Bad file format!";
                // The assignment above did not run, so the previously held settings stay in place.
                MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, 
                                MessageBoxDefaultButton.Button1);
            }
            catch (FileNotFoundException) // if try to open un-exist file
            {
                // A missing file yields an empty store rather than an error; other I/O failures,
                // such as a missing directory, still reach the caller.
                m_settings = new HeaderStore();
            }
            finally
            {
               if (reader != null)
               {
                   reader.Close();
               }
            }
        }

    }
}
