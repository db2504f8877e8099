// Stand-in for Android's Intent on the desktop: it holds the action and the address.
namespace Android.Content
{
	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";

		public string Action { get; private set; }
		public Android.Net.Uri Data { get; private set; }

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}
	}
}
