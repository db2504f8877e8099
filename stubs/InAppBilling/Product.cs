// Stand-in for the Xamarin in-app billing product on the desktop.
namespace Xamarin.InAppBilling
{
	public class Product
	{
		public string ProductId { get; set; }
	}
}
