// Stands in for the device's java.util.Locale, reached through the Android bridge: the machine's culture, English where it has none.
using System.Globalization;

namespace java.util
{
	public class Locale
	{
		readonly CultureInfo culture = CultureInfo.CurrentCulture.Name.Length == 0 ? new CultureInfo("en-US") : CultureInfo.CurrentCulture;

		public static Locale getDefault() { return new Locale(); }
		public string getLanguage() { return culture.TwoLetterISOLanguageName; }
		public string getCountry() { return culture.IsNeutralCulture ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName; }
	}
}
