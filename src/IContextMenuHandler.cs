using System.Drawing;

namespace Neocognitron
{
	/// <summary>
	/// Shows the weight menu of a panel that was right-clicked.
	/// </summary>
	public interface IContextMenuHandler
	{
		void ShowContextMenu(Layer aPanel, Point aPoint);
	}
}
