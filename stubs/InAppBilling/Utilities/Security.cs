// Stand-in for the Xamarin in-app billing security helper on the desktop.
namespace Xamarin.InAppBilling.Utilities
{
	public static class Security
	{
		/// <summary>
		/// Joins the parts in the order of the key and removes the strings of remove.
		/// </summary>
		public static string Unify(string[] element, int[] key, string[] remove)
		{
			string result = "";
			foreach (int i in key)
				result += element[i];
			foreach (string s in remove)
				result = result.Replace(s, "");
			return result;
		}
	}
}
