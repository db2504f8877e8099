// Stand-in for Android's Bundle on the desktop: the billing stand-in never fills one.
namespace Android.OS
{
	/// <summary>
	/// This class has no members, unlike Android's Bundle, which stores keyed values.
	/// </summary>
	public class Bundle
	{
	}
}
