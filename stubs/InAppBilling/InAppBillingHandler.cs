// Stand-in for the Xamarin in-app billing handler on the desktop: the full version is listed,
// nothing is purchased and nothing can be paid; only a test marks a product purchased.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;

namespace Xamarin.InAppBilling
{
	public class InAppBillingHandler
	{
		private List<Purchase> purchases = new List<Purchase>();

		public event Action<int, Purchase, string, string> OnProductPurchased;
		public event Action<string> OnPurchaseConsumed;
		public event Action<string> InAppBillingProcesingError;
		public event Action<int, string> OnProductPurchasedError;
		public event Action<int, string> OnPurchaseConsumedError;
		public event Action<int, Bundle> OnGetProductsError;
		public event Action<int, string> BuyProductError;

		public Task<IList<Product>> QueryInventoryAsync(List<string> skuList, string itemType)
		{
			IList<Product> products = new List<Product>();
			if (skuList.Contains("mzu.fullversion"))
				products.Add(new Product { ProductId = "mzu.fullversion" });
			return Task.FromResult(products);
		}

		public IList<Purchase> GetPurchases(string itemType)
		{
			return purchases;
		}

		/// <summary>
		/// Answers unpaid: response code 1 (user cancelled).
		/// </summary>
		public void BuyProduct(Product product)
		{
			if (BuyProductError != null)
				BuyProductError(1, product.ProductId);
		}

		/// <summary>
		/// For tests only: the product is paid, as the billing service reports it.
		/// </summary>
		public void MarkPurchased(string productId)
		{
			Purchase purchase = new Purchase { ProductId = productId };
			purchases.Add(purchase);
			if (OnProductPurchased != null)
				OnProductPurchased(0, purchase, "", "");
		}
	}
}
