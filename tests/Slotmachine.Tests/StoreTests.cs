/*
 * Checks the in-app purchase of the full version against the local casino server from WithServer.
 * Before login, a purchase raises error code 1 and the trial stays on. After login, marking the
 * product as bought ends the trial, raises OnPurchased with the product id, and the server records
 * the id. The finally block removes both handlers and initializes the store again, so later tests
 * see no leftover handlers.
 */
using System;
using Android.App;
using Vellalia.Core.Info;
using Vellalia.Core.Logic;
using Vellalia.Core.Store;
using Xamarin.InAppBilling;
using Xunit;

namespace Slotmachine.Tests
{
	public class StoreTests : WithServer
	{
		[Fact]
		public void PurchaseAnswersUnpaidUntilPaidThenUnlocksAndLogs()
		{
			InAppBillingServiceConnection connection = StoreManager.Initialize(new Activity());
			Assert.True(StoreManager.Available);
			Assert.True(PlayerAccount.Instance.Trial);

			int error = 0;
			PurchasedEventArgs purchased = null;
			EventHandler<PurchaseErrorEventArgs> onError = (s, e) => error = e.ErrorCode;
			EventHandler<PurchasedEventArgs> onPurchased = (s, e) => purchased = e;
			StoreManager.OnPurchaseError += onError;
			StoreManager.OnPurchased += onPurchased;
			try
			{
				StoreManager.PurchaseFullversion();
				// The error arrives at once, during the purchase call.
				Assert.Equal(1, error);
				Assert.True(PlayerAccount.Instance.Trial);

				PlayerAccount.Instance.Login();
				WaitFor(() => PlayerAccount.Instance.LoginDone);
				connection.BillingHandler.MarkPurchased("mzu.fullversion");
				Assert.False(PlayerAccount.Instance.Trial);
				Assert.Equal("mzu.fullversion", purchased.ProductId);
				// The server stores each purchased id followed by a comma; the test polls because
				// the upload arrives later.
				WaitFor(() => server.Accounts[DeviceInfo.ANID].Purchases == "mzu.fullversion,");
			}
			finally
			{
				StoreManager.OnPurchaseError -= onError;
				StoreManager.OnPurchased -= onPurchased;
				StoreManager.Initialize(new Activity());
			}
		}
	}
}
