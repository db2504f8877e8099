// Stand-in for the Xamarin in-app billing component on the desktop: the connection is made at once.
using System;
using Android.App;

namespace Xamarin.InAppBilling
{
	public class InAppBillingServiceConnection
	{
		public event Action OnConnected;

		public InAppBillingHandler BillingHandler { get; private set; }

		public InAppBillingServiceConnection(Activity activity, string publicKey)
		{
		}

		public void Connect()
		{
			BillingHandler = new InAppBillingHandler();
			if (OnConnected != null)
				OnConnected();
		}
	}
}
