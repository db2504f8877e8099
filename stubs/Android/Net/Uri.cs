// Stand-in for Android's Uri on the desktop: it keeps the address as given.
namespace Android.Net
{
	public class Uri
	{
		private string uriString;

		public static Uri Parse(string uriString)
		{
			return new Uri { uriString = uriString };
		}

		public override string ToString()
		{
			return uriString;
		}
	}
}
