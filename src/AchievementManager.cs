using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps unlocked achievements under one PlayerPrefs key, saved at each unlock, so they survive a
/// restart and a preferences wipe made through WipePlayerPrefsWhileKeepingAchs.
/// </summary>
public static class AchievementManager
{
	private const string PREFS_KEY = "ACHIEVEMENTS";
	private const char SEPARATOR = ';';

	private static HashSet<string> _unlocked;

	/// <summary>
	/// Reads the stored achievements; the other members call it on first use.
	/// </summary>
	public static void InitializeAchievements()
	{
		_unlocked = new HashSet<string>(PlayerPrefs.GetString(PREFS_KEY, "").Split(new[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries));
	}

	public static bool CheckAchievementUnlocked(string key)
	{
		if (_unlocked == null)
			InitializeAchievements();
		return _unlocked.Contains(key);
	}

	/// <summary>
	/// An empty key is ignored.
	/// </summary>
	public static void UnlockAchievement(string key)
	{
		if (string.IsNullOrEmpty(key) || CheckAchievementUnlocked(key))
			return;
		_unlocked.Add(key);
		store();
	}

	public static void WipePlayerPrefsWhileKeepingAchs()
	{
		if (_unlocked == null)
			InitializeAchievements();
		PlayerPrefs.DeleteAll();
		store();
	}

	private static void store()
	{
		PlayerPrefs.SetString(PREFS_KEY, string.Join(SEPARATOR.ToString(), _unlocked));
		PlayerPrefs.Save();
	}
}
