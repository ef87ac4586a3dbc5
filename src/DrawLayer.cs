using System.Windows.Forms;

namespace Neocognitron
{
    /// <summary>
    /// class for visualization Layer
    /// </summary>
    public class DrawLayer
    {

        /// <summary>
        /// Конструктор
        /// </summary>
        public DrawLayer()
        {
        }
    }
}
