using System.Collections.Generic;
using System.Globalization;

namespace Vellalia.Core.Localization
{
	public class AppCulture
	{
		private Dictionary<string, string> strings = new Dictionary<string, string>();
		private CultureInfo cultureInfo;

		public string Name { get; private set; }

		public CultureInfo CultureInfo
		{
			get { return cultureInfo; }
		}

		public AppCulture(string culture)
		{
			Name = culture;
			cultureInfo = new CultureInfo(culture);
		}

		public void AddLocalizedString(string name, string value)
		{
			strings[name] = value;
		}

		/// <summary>
		/// Returns the text registered under the name, or the name itself where none is.
		/// </summary>
		public string GetLocalizedString(string name)
		{
			string result;
			if (strings.TryGetValue(name, out result))
				return result;
			return name;
		}
	}
}
