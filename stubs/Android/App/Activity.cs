// Stand-in for Android's Activity on the desktop: starting an activity only records its intent.
using Android.Content;

namespace Android.App
{
	public class Activity
	{
		public Intent StartedIntent { get; private set; }

		public void StartActivity(Intent intent)
		{
			StartedIntent = intent;
		}
	}
}
