namespace Neocognitron
{
	/// <summary>
	/// Kinds of weights: A (into Us), B (Uv into Us), C (into Uv) and D (into Uc).
	/// </summary>
	public enum WeightType
	{
		wA, wB, wC, wD
	};
}
