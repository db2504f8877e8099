/*
 * Names the feature's three dialog boxes: start, retrigger and end.
 */
namespace Vellalia.Objects
{
	public enum DialogBoxType
	{
		FeatureStart,
		FeatureRetrigger,
		FeatureEnd
	}
}
