namespace Neocognitron
{
	/// <summary>
	/// Test data of the program.
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// 29 x 29 test input: an X, both diagonals 1 on a ground of 0.
		/// </summary>
		public static readonly double[,] test_U0_patternX = CreatePatternX(29);

		static double[,] CreatePatternX(int aSize)
		{
			double[,] res = new double[aSize, aSize];
			for (int i = 0; i < aSize; i++)
			{
				res[i, i] = 1;
				res[i, aSize - 1 - i] = 1;
			}
			return res;
		}
	}
}
