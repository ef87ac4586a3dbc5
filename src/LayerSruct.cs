using System;

namespace Neocognitron
{
	/// <summary>
	/// One entry of the network structure.
	/// </summary>
	[Serializable]
	public class LayerSruct
	{
		public int initNumber;      // number of planes in the layer
		public int sizeOfPlane;     // side of each plane
		public int receptiveFields; // side of the weight window that reads the layer below

		public LayerSruct(int anInitNumber, int aSizeOfPlane, int aReceptiveFields)
		{
			initNumber = anInitNumber;
			sizeOfPlane = aSizeOfPlane;
			receptiveFields = aReceptiveFields;
		}

		public LayerSruct Clone()
		{
			return (LayerSruct)MemberwiseClone();
		}
	}
}
