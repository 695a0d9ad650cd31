/*
 * Loads translation tables from a file in streaming assets at startup, keeps one static instance
 * and resolves text keys to strings for the current locale through static helpers. The selectable
 * locales are the translation keys of the entry named "key"; the chosen one is stored in
 * PlayerPrefs and each change broadcasts a LocaleChangedEvent. Other static helpers derive
 * font-scale multipliers from the locale and accessibility preferences.
 */
using UnityEngine;
using System.Collections.Generic;

using System.IO;
using Newtonsoft.Json;

public class LocalizationManager : MonoBehaviour {
	public const string DataFileName = "localization";
	public const string UnlocalizedFileName = "unlocalized";
	public const string DefaultLocale = "en";
	public const string LocalePlayerPrefKey = "locale";
	public const string GUARANTEED_ENTRY = "key";

	private const float BIG_DIALOG_MULT = 1.33f;
	private const int MAX_ERRORS = 25;

	public GuaranteeSingleSpawn SingleSpawnScript;
	public LocaleFontVariantCollection MenuFontVariants;
	public LocaleFontVariantCollection GameplayFontVariants;

	private static LocalizationManager _instance;
	/// <summary>
	/// Static and never reset, so at most MAX_ERRORS translation errors are logged in total, across
	/// all keys.
	/// </summary>
	private static int _errorCounter = 0;

	private LocalizationData _data;
	private List<string> _allLocales;
	/// <summary>
	/// Index into _allLocales; stays 0 when the saved locale is not among them.
	/// </summary>
	private int _currentLocale;
	public string Locale { get { return _allLocales[_currentLocale]; } }

	public static string GetLocale() {
		return _instance.Locale;
	}

	public static LocaleFontVariantCollection GetMenuFontVariants() {
		return _instance.MenuFontVariants;
	}

	public static LocaleFontVariantCollection GetGameplayFontVariants() {
		return _instance.GameplayFontVariants;
	}
	
	private void Awake () {
		// A duplicate marked for destruction neither claims the static instance nor loads data.
		if (SingleSpawnScript.MarkedForDestruction) { return; }
		
		_instance = this;
		gatherLocalizationData();
	}

	public static void DefaultToPlatformLanguage()
	{
	}

	public static float GetScaleMultForCurrentLocale() {
		if (_instance == null) {
			Debug.LogWarning("LocalizationManager.GetScaleMultForCurrentLocale(): No instance");
			return 1;
		}
		
		float localeMult;
		// E.g. locale "cn" with BIG_DIALOG on gives 0.25 × 1.33 = 0.3325; unlisted locales give 1,
		// or 0.25 when DYSLEX_FONT is 1.
		switch (_instance.Locale)
		{
			case "jp":
			case "ko":
			case "ru":
			case "tw":
			{
				localeMult = 0.5f;
			} break;
			case "cn":
			{
				localeMult = 0.25f;
			} break;
			default:
			{
				localeMult = PlayerPrefs.GetInt("DYSLEX_FONT", 0) == 1 ? 0.25f : 1;
			} break;
		}

		if (PlayerPrefs.GetInt("BIG_DIALOG", 0) == 1)
		{
			return localeMult * BIG_DIALOG_MULT;
		}

		return localeMult;
	}

	public static float GetDialogFontMult()
	{
		if (PlayerPrefs.GetInt("BIG_DIALOG", 0) == 1)
		{
			return BIG_DIALOG_MULT;
		}

		return 1;
	}

	public static bool ShouldUseDyslexicFont(LocaleFontVariantData fontData)
	{
		// True only when the font data offers the variant and the player enabled it.
		return fontData.SupportsDyslexicVariant && PlayerPrefs.GetInt("DYSLEX_FONT", 0) == 1;
	}

	public static void ChangedDylsexicFont()
	{
		// HACK: This will update the scale on any UI objects that do this
		if (_instance != null)
		{
			GlobalEvents.SendEvent(new LocaleChangedEvent(_instance.Locale));
		}
	}
	
	public static string GetLocalizedText(string key, string source) {
		// Empty keys return before the instance check, so they never log.
		if (key.IsEmpty()) { return string.Empty; }

		if (_instance == null) {
			Debug.LogWarning("LocalizationManager.GetLocalizedText(): No instance");
			return key;
		}
		
		// Lookup order is current locale, then the default locale if the current one differs, then
		// the key itself; an empty translation counts as missing.
		if (_instance._data.Entries.ContainsKey(key)) {
			LocalizationEntry entry = _instance._data.Entries[key];
			string val = null;

			if (entry.Translations.ContainsKey(_instance.Locale))
			{
				val = entry.Translations[_instance.Locale];
				if (!val.IsEmpty())
				{
					return val;
				}
			}

			// In the default locale a missing or empty translation returns the key without
			// logging.
			if (_instance.Locale != DefaultLocale)
			{
				if (_errorCounter < MAX_ERRORS)
				{
					Debug.LogError("No translation found for key [" + key + "] in locale [" + _instance.Locale + "].");
					_errorCounter++;
				}

				// backup default to english
				if (entry.Translations.ContainsKey(DefaultLocale))
				{
					val = entry.Translations[DefaultLocale];
					if (!val.IsEmpty())
					{
						return val;
					}
				}
			}

			return key;
		} else {
			if (_errorCounter < MAX_ERRORS)
			{
				Debug.LogError("No localization entry found for key [" + key + "] on source [" + source + "].");
				_errorCounter++;
			}
			return key;
		}
	}

	public static void ChangeLocale(int dir) {
		if (_instance == null) {
			Debug.LogWarning("LocalizationManager.ChangeLocale(int): No instance");
			return;
		}
		_instance.changeLocale(dir);
	}
	
	public static void ChangeLocale(string locale) {
		if (_instance == null) {
			Debug.LogWarning("LocalizationManager.ChangeLocale(string): No instance");
			return;
		}
		_instance.changeLocale(locale);
	}
	
	private void gatherLocalizationData() {
		string path = Application.streamingAssetsPath + "/" + DataFileName + ".dat";
		bool loaded = false;
		// A missing file is not logged; it falls through to the empty dictionary below.
		if (File.Exists(path)) {
			FileStream file = File.Open(path, FileMode.Open);
			object o = readSerializedString(file);
			
			// Fails only when readSerializedString's header checks returned null.
			if (o is string) {
				string json = DataGatherer.GatherData(o as string);
				try
				{
					_data = JsonConvert.DeserializeObject<LocalizationData>(json);
					loaded = _data != null;
				}
				catch (System.Exception e)
				{
					Debug.LogError("Exception occurred when attempting to deserialize Localization data at '" + path + "':\n" + e.Message);
				}
			} else {
				Debug.LogError("Localization data not seralized as string");
			}
			
			file.Close();
		}
		
		// Ensures _data.Entries is non-null for GetLocalizedText whether the file was missing,
		// malformed or deserialized to null.
		if (!loaded) {
			_data = new LocalizationData();
			_data.Entries = new Dictionary<string, LocalizationEntry>();
		}
		
		if (_data.Entries.ContainsKey(GUARANTEED_ENTRY)) {
			LocalizationEntry guaranteeEntry = _data.Entries[GUARANTEED_ENTRY];
			// Locale order follows the dictionary's key enumeration, which ChangeLocale(int) steps
			// through.
			_allLocales = new List<string>(guaranteeEntry.Translations.Count);
			foreach (string s in guaranteeEntry.Translations.Keys) {
				_allLocales.Add(s);
			}
			// Reads back what updateLocale saved, so the last chosen locale survives a restart.
			string currentLocale = PlayerPrefs.GetString(LocalePlayerPrefKey, DefaultLocale);
			for (int i = 0; i < _allLocales.Count; i++) {
				if (_allLocales[i] == currentLocale) {
					_currentLocale = i;
				}
			}
		} else {
			// With a single locale, ChangeLocale(int) always lands back on index 0.
			_allLocales = new List<string>(1);
			_allLocales.Add(DefaultLocale);
			Debug.LogError("Guaranteed localization entry not found, will be unable to switch locales.");
		}
	}

	// Reads a single string stored in the binary serialization format without
	// instantiating arbitrary types from the file.
	private static string readSerializedString(Stream stream) {
		BinaryReader reader = new BinaryReader(stream, System.Text.Encoding.UTF8);
		// stream header record: record type followed by four 32-bit values
		if (reader.ReadByte() != 0) { return null; }
		reader.ReadBytes(16);
		// string object record: record type, object id, length-prefixed string
		if (reader.ReadByte() != 6) { return null; }
		reader.ReadInt32();
		// BinaryReader.ReadString reads a 7-bit-encoded length, then that many UTF-8 bytes.
		return reader.ReadString();
	}
	
	private void changeLocale(int dir) {
		_currentLocale += dir;
		// Wraps once rather than by modulo: with three locales, 2 + 1 becomes 0 and 0 − 1 becomes
		// 2, but 2 + 5 also lands on 0.
		if (_currentLocale >= _allLocales.Count) {
			_currentLocale = 0;
		} else if (_currentLocale < 0) {
			_currentLocale = _allLocales.Count - 1;
		}
		updateLocale();
	}
	
	private void changeLocale(string locale) {
		for (int i = 0; i < _allLocales.Count; i++) {
			if (_allLocales[i] == locale) {
				_currentLocale = i;
				break;
			}
		}
		// An unknown locale leaves the index unchanged yet still saves and broadcasts the current
		// one.
		updateLocale();
	}
	
	private void updateLocale() {
		PlayerPrefs.SetString(LocalePlayerPrefKey, Locale);
		PlayerPrefs.Save();
		GlobalEvents.SendEvent(new LocaleChangedEvent(Locale));
	}
}

public class LocaleChangedEvent : EventNotifier.Event {
	public const string NAME = "locale_change";
	
	public string NewLocale;
	
	public LocaleChangedEvent(string newLocale) {
		Name = NAME;
		NewLocale = newLocale;
	}
}
