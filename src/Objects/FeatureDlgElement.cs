namespace Vellalia.Objects
{
	// row of the dialogbox texture
	public enum FeatureDlgElement
	{
		Dialog = 0,
		Light = 1
	}
}
