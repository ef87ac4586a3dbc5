/*
 * Serializable record of one pattern: name, ID, class index, training-set flag and a 2-D data
 * array that the constructor leaves null.
 */
using System;

namespace Neocognitron
{
	/// <summary>
	/// One training pattern.
	/// </summary>
	[Serializable]
	public class Pattern
	{
		public string Name;
		public int ID;
		public int ClassIndex;
		public bool TrainingSet;
		public double[,] Data;

		public Pattern(string name, int id, int classIndex, bool trainingSet)
		{
			Name = name;
			ID = id;
			ClassIndex = classIndex;
			TrainingSet = trainingSet;
		}
	}
}
