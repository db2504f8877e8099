// Stand-in for Android's Activity on the desktop: starting an activity records its intent and writes its action and
// address on the console.
using System;
using Android.Content;

namespace Android.App
{
	public class Activity
	{
		public Intent StartedIntent { get; private set; }

		public void StartActivity(Intent intent)
		{
			StartedIntent = intent;
			Console.WriteLine("StartActivity " + intent.Action + " " + intent.Data);
		}
	}
}
