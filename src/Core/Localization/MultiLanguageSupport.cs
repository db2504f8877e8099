/*
 * Keeps a static table of AppCulture objects keyed by culture name, fills it with the game's
 * English and German UI strings, and resolves text and texture paths for the device's current
 * language. Initialize has to run before any lookup, because it clears the table, registers the
 * cultures and only then adds strings; AddLocalizedString drops strings for a culture that is not
 * registered. The current language is the two-letter name from CultureInfo.CurrentCulture,
 * replaced by the registered default when the table lacks it. The helpers at the end split
 * multi-line strings and fit text to the glyphs a SpriteFont can draw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework.Graphics;

namespace Vellalia.Core.Localization
{
	public class MultiLanguageSupport
	{
		/// <summary>
		/// Shared by every caller. Registering the same key again replaces its AppCulture, and the
		/// strings added to the old one are lost.
		/// </summary>
		private static Dictionary<string, AppCulture> cultures = new Dictionary<string, AppCulture>();
		/// <summary>
		/// Set only by RegisterCultureSupport with isDefault true. Until then, CurrentCultureName
		/// falls back to this initial value, and CurrentCulture finds no entry for it.
		/// </summary>
		private static string defaultCulture = "";
		
		protected static bool SupportsCulture(string culture)
		{
			return cultures.ContainsKey(culture);
		}
		
		/// <summary>
		/// Example: on a French device the name is "fr", which is not registered, so "en" (the
		/// default) is returned. On a German device "de" is returned unchanged. The "en" start
		/// value is used only when CultureInfo.CurrentCulture is null.
		/// </summary>
		public static string CurrentCultureName
		{
			get
			{
				string currentCulture = "en";
				if (CultureInfo.CurrentCulture != null)
				{
					currentCulture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
				}
				if (!SupportsCulture(currentCulture))
				{
					return defaultCulture;
				}
				return currentCulture;
			}
		}
		
		/// <summary>
		/// Null when CurrentCultureName has no entry, as before Initialize or after UnInitialize.
		/// FormatNumber reads CultureInfo from this, so it needs Initialize to have run.
		/// </summary>
		public static AppCulture CurrentCulture
		{
			get
			{
				AppCulture result = null;
				cultures.TryGetValue(CurrentCultureName, out result);
				return result;
			}
		}
		
		public static void RegisterCultureSupport(string culture, bool isDefault)
		{
			cultures[culture] = new AppCulture(culture);
			if (isDefault)
				defaultCulture = culture;
		}
		
		/// <summary>
		/// Clearing first means a repeat call rebuilds the table instead of adding to it.
		/// </summary>
		public static void Initialize()
		{
			UnInitialize();
			
			RegisterCultureSupport("en", true);
			RegisterCultureSupport("de", false);
			
			AddLocalizedString("de", "dialog_buttonYes", "Ja");
			AddLocalizedString("en", "dialog_buttonYes", "Yes");

			AddLocalizedString("de", "dialog_buttonNo", "Nein");
			AddLocalizedString("en", "dialog_buttonNo", "No");

			AddLocalizedString("de", "dialog_titel", "Musik unterbrechen");
			AddLocalizedString("en", "dialog_titel", "Can play game music?");
			AddLocalizedString("de", "dialog_query", "Möchtest du die Musik unterbrechen, um die Hintergrundmusik des Spiels zu hören?");
			AddLocalizedString("en", "dialog_query", "Is it ok to stop currently playing music and play the game music?");

			AddLocalizedString("de", "menu_newgame", "Neues Spiel");
			AddLocalizedString("en", "menu_newgame", "New game");
			AddLocalizedString("de", "menu_sound_on", "Sound an");
			AddLocalizedString("en", "menu_sound_on", "Sound on");
			AddLocalizedString("de", "menu_sound_off", "Sound aus");
			AddLocalizedString("en", "menu_sound_off", "Sound off");
			AddLocalizedString("de", "menu_music_on", "Musik an");
			AddLocalizedString("en", "menu_music_on", "Music on");
			AddLocalizedString("de", "menu_music_off", "Musik aus");
			AddLocalizedString("en", "menu_music_off", "Music off");
			AddLocalizedString("de", "menu_back", "Zurück");
			AddLocalizedString("en", "menu_back", "Back");
			AddLocalizedString("de", "menu_fullversion", "Vollversion");
			AddLocalizedString("en", "menu_fullversion", "Full version");
			AddLocalizedString("de", "menu_purchase", "Kaufen");
			AddLocalizedString("en", "menu_purchase", "Purchase");
			AddLocalizedString("de", "menu_on", "An");
			AddLocalizedString("en", "menu_on", "On");
			AddLocalizedString("de", "menu_off", "Aus");
			AddLocalizedString("en", "menu_off", "Off");
			AddLocalizedString("de", "menu_purchase_complete", "Vielen Dank!\nDie Vollversion ist\nfreigeschaltet.");
			AddLocalizedString("en", "menu_purchase_complete", "Thank you!\nThe full version\nis unlocked.");
			AddLocalizedString("de", "menu_expired", "Die Testphase\nist abgelaufen.\nKaufe die Vollversion.");
			AddLocalizedString("en", "menu_expired", "The trial period\nhas expired.\nPurchase the full version.");
			AddLocalizedString("de", "menu_offline", "Die Testversion braucht\neine Internetverbindung.\nOder kaufe die Vollversion.");
			AddLocalizedString("en", "menu_offline", "The trial version needs\nan internet connection.\nOr purchase the full version.");

			AddLocalizedString("de", "unlock_lines10", "10 Gewinnlinien");
			AddLocalizedString("en", "unlock_lines10", "10 win lines");
			AddLocalizedString("de", "notify_unlocked", "10 Gewinnlinien freigeschaltet!");
			AddLocalizedString("en", "notify_unlocked", "10 win lines unlocked!");
			AddLocalizedString("de", "notify_nocredits", "Nicht genug Punkte.");
			AddLocalizedString("en", "notify_nocredits", "Not enough credits.");
			AddLocalizedString("de", "notify_refill_wait", "Keine Punkte mehr./nNeue Punkte gibt es in Kürze.");
			AddLocalizedString("en", "notify_refill_wait", "No credits left./nNew credits will come shortly.");
			AddLocalizedString("de", "notify_refill", "Neue Punkte sind da!");
			AddLocalizedString("en", "notify_refill", "Your credits have been refilled!");
			AddLocalizedString("de", "notify_purchase_error", "Der Kauf wurde nicht abgeschlossen.");
			AddLocalizedString("en", "notify_purchase_error", "The purchase was not completed.");
		}
			
		public static void UnInitialize()
		{
			cultures.Clear();
		}
		
		/// <summary>
		/// Puts the culture folder between root and name. Example: root "Textures" and name "logo"
		/// on a German device give "Textures/de/logo". An empty root leaves out the leading
		/// segment, giving "de/logo".
		/// </summary>
		public static string FormatLocalizedTexture(string root, string name)
		{
			if (root == "")
			{
				return (CurrentCultureName + "/" + name);
			}
			else
			{
				return (root + "/" + CurrentCultureName + "/" + name);
			}
		}
		
		public static void AddLocalizedString(string culture, string name, string value)
		{
			AppCulture ac;
			if(cultures.TryGetValue(culture, out ac))
			{
				ac.AddLocalizedString(name, value);
			}
		}
		
		public static string GetLocalizedString(string culture, string name)
		{
			AppCulture ac;
			if(cultures.TryGetValue(culture, out ac))
			{
				return ac.GetLocalizedString(name);
			}
			// An unregistered culture yields an empty string. What happens for an unknown name
			// within a registered culture is decided by AppCulture.
			return "";
		}
		
		public static string GetLocalizedString(string name)
		{
            return GetLocalizedString(CurrentCultureName, name);
        }

        public static string[] GetLocalizedStringList(string name)
        {
            string str = GetLocalizedString(name);
            // Example: "Thank you!\nThe full version\nis unlocked." becomes three entries.
            // StringSplitOptions.None keeps the empty entries that consecutive newlines produce.
            return str.Split(new string[] { "\n" }, StringSplitOptions.None);
        }

        public static string[] GetLocalizedStringList(string name, string[] args)
        {
            string str = GetLocalizedString(name);
            // Placeholders such as {0} are filled before splitting, so a newline inside an
            // argument also splits the result. A placeholder index beyond args throws
            // FormatException.
            str = String.Format(str, args);
            return str.Split(new string[] { "\n" }, StringSplitOptions.None);
        }


        /// <summary>
        /// Formats a number according to current locale.
        /// </summary>
        /// <param name="font">The number is checked in this font. Not found letter of string are replaced by a '.'</param>
        public static string FormatNumber(float number, SpriteFont font, string format)
        {
            // The length never changes: each character the font lacks, and each whitespace
            // character, is replaced in place by '.', and i then moves past it. For example, a
            // formatted number containing a space comes back with '.' in that position.
            string s = number.ToString(format, CurrentCulture.CultureInfo);
            int i = 0;
            while (i < s.Length)
            {
                if (!font.Characters.Contains(s[i]) || (Convert.ToString(s[i]).Trim() == ""))
                {
                    s = s.Remove(i, 1);
                    s = s.Insert(i, ".");
                    i++;
                }
                else
                {
                    i++;
                }
            }
            return s;
        }

        /// <summary>
        /// Checks if string can be rendered by font and deletes not existing characters.
        /// </summary>
        public static string CheckString(string s, SpriteFont font)
        {
            int i = 0;
            while (i < s.Length)
            {
                // Removed characters shift the rest left, so i advances only when the character
                // stays. Spaces count as whitespace and are removed as well: "Sound on" becomes
                // "Soundon".
                if (!font.Characters.Contains(s[i]) || (Convert.ToString(s[i]).Trim() == ""))
                {
                    s = s.Remove(i, 1);
                }
                else
                {
                    i++;
                }
            }
            return s;
        }
		
	}
}
