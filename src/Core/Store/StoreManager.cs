/*
 * Wraps Google Play in-app billing for one full-version product behind static state shared by
 * every caller. Initialize stores the activity and starts the service connection. When the service
 * reports it is connected, the handlers are attached, the product is queried asynchronously, and
 * then owned purchases are read, which sets the player's Trial flag and marks the manager
 * initialized. Available, ProductPurchased and BuyProduct use only those cached lists, so until
 * that load finishes they report false or do nothing. A successful purchase refreshes ownership,
 * raises OnPurchased with a receipt and logs it to the server, while buy errors raise
 * OnPurchaseError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

using Xamarin.InAppBilling;
using Xamarin.InAppBilling.Utilities;

using Vellalia.Core.Logic;
using Vellalia.Core.Net;
using Vellalia.Core.Info;

namespace Vellalia.Core.Store
{
	/// <summary>
	/// Result of a completed purchase for OnPurchased subscribers; Receipt is the product's and the
	/// purchase's string forms joined together.
	/// </summary>
	public class PurchasedEventArgs : EventArgs
	{
		public bool Purchased;
		public string ProductId;
		public string Receipt;
		public PurchasedEventArgs(bool purchased, string productId, string receipt)
		{
			Purchased = purchased;
			ProductId = productId;
			Receipt = receipt;
		}
	}

	/// <summary>
	/// ErrorCode is the response code the billing handler reported when a buy failed.
	/// </summary>
	public class PurchaseErrorEventArgs : EventArgs
	{
		public int ErrorCode;

		public PurchaseErrorEventArgs(int errorCode)
		{
			ErrorCode = errorCode;
		}
	}

	public class StoreManager
	{
		/// <summary>
		/// The only SKU requested from the store, and the one whose ownership decides the player's
		/// Trial flag.
		/// </summary>
		private static string productIdent = "mzu.fullversion";
		/// <summary>
		/// Filled by LoadProducts after the connection is up; while it is empty, Available is false
		/// and BuyProduct does nothing.
		/// </summary>
		private static List<Product> _products = new List<Product>();
		/// <summary>
		/// Product ids of owned purchases, rebuilt from scratch on each CheckPurchased call.
		/// </summary>
		private static List<string> _purchasedList = new List<string>();

		private static Activity _activity = null;
		private static InAppBillingServiceConnection _connection = null;
		private static bool _initialized = false;

		public static bool Available { get { return _products.Count > 0; } }
		public static bool Initialized { get { return _initialized; } }

		public static event EventHandler<PurchasedEventArgs> OnPurchased;
		public static event EventHandler<PurchaseErrorEventArgs> OnPurchaseError;


		/// <summary>
		/// Returns the connection as soon as Connect starts it; its handler events are attached
		/// later, when OnConnected fires.
		/// </summary>
		public static InAppBillingServiceConnection Initialize(Activity activity)
		{
			_activity = activity;
			Connect(activity);

			return _connection;
		}

		/// <summary>
		/// Detaches the same seven handlers Connect attached, so the old billing handler stops
		/// calling into this class.
		/// </summary>
		public static void UnInitialize()
		{
			if (_connection != null && _connection.BillingHandler != null)
			{
				// unregister connection handlers
				_connection.BillingHandler.OnGetProductsError -= BillingHandler_OnGetProductsError;
				_connection.BillingHandler.OnPurchaseConsumedError -= BillingHandler_OnPurchaseConsumedError;
				_connection.BillingHandler.OnProductPurchasedError -= BillingHandler_OnProductPurchasedError;
				_connection.BillingHandler.InAppBillingProcesingError -= BillingHandler_InAppBillingProcesingError;
				_connection.BillingHandler.OnPurchaseConsumed -= BillingHandler_OnPurchaseConsumed;
				_connection.BillingHandler.OnProductPurchased -= BillingHandler_OnProductPurchased;
				_connection.BillingHandler.BuyProductError -= BillingHandler_BuyProductError;
			}

			_connection = null;
		}

		/// <summary>
		/// Does nothing when the id is not in _products, for example before the product list has
		/// loaded.
		/// </summary>
		public static void BuyProduct(String productId)
		{
			Product product = FindProduct(productId);

			if (product != null)
			{
				_connection.BillingHandler.BuyProduct(product);
			}
		}

		public static bool ProductPurchased(string productId)
		{
			int index = _purchasedList.IndexOf(productId);
			return index >= 0;
		}

		public static Product ProductById(String productId)
		{
			return FindProduct(productId);
		}

		/// <summary>
		/// Starts a purchase only if the cached purchase list does not already contain the
		/// full-version id.
		/// </summary>
		public static void PurchaseFullversion()
		{
			if (!ProductPurchased(productIdent))
			{
				BuyProduct(productIdent);
			}
		}



		/// <summary>
		/// Linear search using exact string equality; returns null when no cached product matches.
		/// </summary>
		protected static Product FindProduct(string productId)
		{
			foreach (Product prod in _products)
			{
				if (prod.ProductId == productId)
				{
					return prod;
				}
			}
			return null;
		}

		protected static void Connect(Activity activity)
		{
			string b = "LICENSE_KEY_PART_1_PLACEHOLDER";
			string c = "LICENSE_KEY_PART_2_PLACEHOLDER";
			string s1 = "LICENSE_KEY_PART_3_PLACEHOLDER";
			string s2 = "LICENSE_KEY_PART_4_PLACEHOLDER";
			string s3 = "LICENSE_KEY_PART_5_PLACEHOLDER";
			string s4 = "LICENSE_KEY_PART_6_PLACEHOLDER";
			string[] stringParts = { b, c, s1, s2, s3, s4 };
			int[] indexes = { 2, 5, 0, 3, 4, 1 };
			string[] trash = { "X0X0-1", "9V4XD", "+123+", "R9eGv", "//w/2", "MIIBI", "+/ID43", "9alu4" };

			// Security.Unify builds the connection key from the parts, the index order and the
			// trash list, and the billing connection receives the result.
			string ident = Security.Unify(stringParts, indexes, trash);

			_connection = new InAppBillingServiceConnection(activity, ident);
			// The handlers are attached and products are loaded only once the service reports that
			// it is connected.
			_connection.OnConnected += () => {
				// hook into all possible events from the InAppBilling class
				_connection.BillingHandler.OnGetProductsError += BillingHandler_OnGetProductsError;
				_connection.BillingHandler.OnPurchaseConsumedError += BillingHandler_OnPurchaseConsumedError;
				_connection.BillingHandler.OnProductPurchasedError += BillingHandler_OnProductPurchasedError;
				_connection.BillingHandler.InAppBillingProcesingError += BillingHandler_InAppBillingProcesingError;
				_connection.BillingHandler.OnPurchaseConsumed += BillingHandler_OnPurchaseConsumed;
				_connection.BillingHandler.OnProductPurchased += BillingHandler_OnProductPurchased;
				_connection.BillingHandler.BuyProductError += BillingHandler_BuyProductError;

				AsyncLoadProducts();
			};

			// connect to InApp Billing service
			_connection.Connect();
		}

		/// <summary>
		/// Clears the list first so that ids the store no longer returns stop counting as owned; a
		/// null purchase list leaves it empty, which sets Trial to true.
		/// </summary>
		protected static void CheckPurchased()
		{
			_purchasedList.Clear();

			IList<Purchase> purchaseList = _connection.BillingHandler.GetPurchases(ItemType.Product);
			if (purchaseList != null)
			{
				foreach (Purchase item in purchaseList)
				{
					_purchasedList.Add(item.ProductId);
				}
			}


			PlayerAccount.Instance.Trial = (!ProductPurchased(productIdent));
			// This is the only place _initialized is set, after both products and purchases have
			// been read.
			_initialized = true;
		}

		/// <summary>
		/// Fire-and-forget wrapper, so the synchronous OnConnected lambda can start the
		/// asynchronous load.
		/// </summary>
		protected static async void AsyncLoadProducts()
		{
			await LoadProducts();
		}

		protected static async Task LoadProducts()
		{
			// query google play for the product information
			IList<Product> prodList = await _connection.BillingHandler.QueryInventoryAsync(new List<string> {
				productIdent
			}, ItemType.Product);
			
			// A null query result leaves _products empty, so Available reports false and buying
			// does nothing.
			IList<Product> products = prodList;
			_products.Clear();
			if (products != null)
			{
				foreach (Product item in products)
				{
					_products.Add(item);
				}
			}

			CheckPurchased();
		}

		/// <summary>
		/// Purchases of ids that are not in _products are ignored completely, with no event and no
		/// server log.
		/// </summary>
		private static void BillingHandler_OnProductPurchased(int response, Purchase purchase, string purchaseData, string purchaseSignature)
		{
			Product product = FindProduct(purchase.ProductId);
			if (product != null)
			{
				// Ownership is refreshed first, so ProductPurchased and Trial are already up to
				// date when the OnPurchased subscribers run.
				CheckPurchased();

				string receipt = "";
				if (product != null)
				{
					receipt += product.ToString();
				}
				receipt += purchase.ToString();
				if (OnPurchased != null)
				{
					// The sender is null because the event is static.
					OnPurchased(null, new PurchasedEventArgs(true, purchase.ProductId, receipt));
				}

				// Reports the purchase to the server with the device id, product id, app id and
				// the same receipt string.
				CasinoClient.Client.ApiLogPurchase2(DeviceInfo.ANID, purchase.ProductId, PlayerAccount.AppID, receipt, null);
			}
		}

		/// <summary>
		/// These handlers are subscribed but take no action; among the error events, only buy
		/// errors reach callers.
		/// </summary>
		private static void BillingHandler_OnPurchaseConsumed(string token)
		{
			
		}

		private static void BillingHandler_InAppBillingProcesingError(string message)
		{
			
		}

		private static void BillingHandler_OnInvalidOwnedItemsBundleReturned(Bundle ownedItems)
		{
			
		}

		private static void BillingHandler_OnProductPurchasedError(int responseCode, string sku)
		{
			
		}

		private static void BillingHandler_OnPurchaseConsumedError(int responseCode, string token)
		{
			
		}

		private static void BillingHandler_OnGetProductsError(int responseCode, Bundle ownedItems)
		{
			
		}

		/// <summary>
		/// Forwards only the response code; the sku is not passed on.
		/// </summary>
		private static void BillingHandler_BuyProductError(int responseCode, string sku)
		{
			if (OnPurchaseError != null)
			{
				OnPurchaseError(null, new PurchaseErrorEventArgs(responseCode));
			}
		}
	}
}
