namespace Vellalia.Objects
{
	// row of featuretext
	public enum FeatureDlgType
	{
		Win,
		End,
		Retrigger
	}
}
