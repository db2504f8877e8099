// Stand-in for the Xamarin in-app billing item types on the desktop.
namespace Xamarin.InAppBilling
{
	public static class ItemType
	{
		public const string Product = "inapp";
	}
}
