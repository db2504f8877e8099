// Stand-in for the Xamarin in-app billing purchase on the desktop.
namespace Xamarin.InAppBilling
{
	public class Purchase
	{
		public string ProductId { get; set; }
	}
}
