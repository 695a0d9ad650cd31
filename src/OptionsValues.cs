using UnityEngine;

/// <summary>
/// Changes the player's settings. Each setting is stored in PlayerPrefs under the key its readers
/// use (the settings screens, OptionsInitializer, playercontroller, LocalizationManager...), with
/// the same defaults, is applied, and is announced with an OptionsValueChangedEvent named after
/// the key. Music volume, brightness, lock-res and camera shake are applied by their listeners.
/// </summary>
public static class OptionsValues
{
	private const int REFRESH_RATE = 60;

	#region Volume and brightness

	/// <summary>
	/// save is false when OptionsInitializer applies the stored value at startup.
	/// </summary>
	public static void ChangeMasterVolume(int volume, bool save = true)
	{
		volume = Mathf.Clamp(volume, 0, OptionsInitializer.MAX_VOLUME);
		AudioListener.volume = volume / (float)OptionsInitializer.MAX_VOLUME;
		changeSetting("VOLUME_MASTER", volume, save);
	}

	public static void ChangeMusicVolume(int volume, bool save = true)
	{
		changeSetting("VOLUME_MUSIC", Mathf.Clamp(volume, 0, OptionsInitializer.MAX_VOLUME), save);
	}

	public static void ChangeSfxVolume(int volume, bool save = true)
	{
		changeSetting("VOLUME_SFX", Mathf.Clamp(volume, 0, OptionsInitializer.MAX_VOLUME), save);
	}

	public static void ChangeDialogVolume(int volume, bool save = true)
	{
		changeSetting("VOLUME_DIALOG", Mathf.Clamp(volume, 0, OptionsInitializer.MAX_VOLUME), save);
	}

	public static void ChangeBrightness(int brightness, bool save = true)
	{
		changeSetting("BRIGHT", Mathf.Clamp(brightness, 0, OptionsInitializer.MAX_BRIGHTNESS), save);
	}

	#endregion

	#region Video

	/// <summary>
	/// Steps FULLSCREEN, RESOLUTION, VSYNC, FPS, LOCK_RES or CAM_SHAKE by dir, wrapping around.
	/// </summary>
	public static void ChangeValue(string key, int dir)
	{
		if (key == "RESOLUTION")
		{
			changeResolution(dir);
		}
		else
		{
			int value = cycle(key, dir, 2);
			if (key == "FULLSCREEN")
			{
				// Same modes as OptionsInitializer: windowed, or fullscreen window. The resolution
				// changes to the default for the new mode.
				Screen.fullScreen = value == 1;
				if (value == 1)
					Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
				setResolution(GetDefaultResolution(value == 1));
			}
			else if (key == "VSYNC")
			{
				QualitySettings.vSyncCount = value;
			}
			else if (key == "FPS")
			{
				// Same caps as OptionsInitializer: 0 is 60 fps, 1 is 30 fps.
				Time.maximumDeltaTime = value == 0 ? 0.016667f : 0.033333f;
			}
		}
		notify(key);
	}

	/// <summary>
	/// The resolution reads as "1920x1080"; the others are localization keys.
	/// </summary>
	public static string GetDisplaySuffix(string key)
	{
		switch (key)
		{
			case "RESOLUTION":
				return PlayerPrefs.GetInt("RES_W", Screen.width) + "x" + PlayerPrefs.GetInt("RES_H", Screen.height);
			case "FULLSCREEN":
				return get(key) == 1 ? "Fullscreen" : "Windowed";
			case "FPS":
				return get(key) == 0 ? "60 FPS" : "30 FPS";
			default:
				return get(key) == 0 ? "Off" : "On";
		}
	}

	/// <summary>
	/// Fullscreen uses the display's own resolution; windowed, the largest listed resolution that
	/// fits inside the display, or the display's if none does.
	/// </summary>
	public static Resolution GetDefaultResolution(bool fullscreen)
	{
		Resolution display = Screen.currentResolution;
		if (fullscreen)
			return display;
		Resolution best = display;
		int bestWidth = 0;
		foreach (Resolution r in Screen.resolutions)
		{
			if (r.width < display.width && r.height < display.height && r.width > bestWidth)
			{
				best = r;
				bestWidth = r.width;
			}
		}
		return best;
	}

	/// <summary>
	/// Steps through the listed resolutions, skipping entries of the current size (the list repeats
	/// sizes for each refresh rate).
	/// </summary>
	private static void changeResolution(int dir)
	{
		Resolution[] all = Screen.resolutions;
		int width = PlayerPrefs.GetInt("RES_W", Screen.width);
		int height = PlayerPrefs.GetInt("RES_H", Screen.height);
		int index = System.Array.FindIndex(all, r => r.width == width && r.height == height);
		for (int i = 1; i <= all.Length; i++)
		{
			Resolution r = all[((index + dir * i) % all.Length + all.Length) % all.Length];
			if (r.width != width || r.height != height)
			{
				setResolution(r);
				return;
			}
		}
	}

	private static void setResolution(Resolution r)
	{
		Screen.SetResolution(r.width, r.height, Screen.fullScreen, REFRESH_RATE);
		PlayerPrefs.SetInt("RES_W", r.width);
		PlayerPrefs.SetInt("RES_H", r.height);
		PlayerPrefs.Save();
	}

	#endregion

	#region Game

	/// <summary>
	/// SPRINT: 0 sprints while held, 1 sprints unless held, 2 toggles.
	/// </summary>
	public static void CycleSprintMode(int dir)
	{
		cycle("SPRINT", dir, 3);
		notify("SPRINT");
	}

	public static string GetSprintModeSuffix()
	{
		switch (get("SPRINT"))
		{
			case 1:
				return "Auto";
			case 2:
				return "Toggle";
			default:
				return "Hold";
		}
	}

	/// <summary>
	/// UNFOCUS: 0 pauses when the game loses focus (SimplePauser), 1 keeps it running.
	/// </summary>
	public static void CycleUnfocusSetting(int dir)
	{
		cycle("UNFOCUS", dir, 2);
		ApplyUnfocusSetting();
		notify("UNFOCUS");
	}

	public static string GetGameUnfocusSuffix()
	{
		return get("UNFOCUS") == 0 ? "Pause" : "Keep Playing";
	}

	public static void ApplyUnfocusSetting()
	{
		Application.runInBackground = get("UNFOCUS") != 0;
	}

	/// <summary>
	/// THROW_KEYBOARD / THROW_CONTROLLER: 1 aims throws directly (playercontroller).
	/// </summary>
	public static void CycleKeyboardThrowStyleSetting(int dir)
	{
		cycle("THROW_KEYBOARD", dir, 2);
		notify("THROW_KEYBOARD");
	}

	public static string GetKeyboardThrowStyleSuffix()
	{
		return get("THROW_KEYBOARD") == 1 ? "Direct" : "Standard";
	}

	public static void CycleControllerThrowStyleSetting(int dir)
	{
		cycle("THROW_CONTROLLER", dir, 2);
		notify("THROW_CONTROLLER");
	}

	public static string GetControllerThrowStyleSuffix()
	{
		return get("THROW_CONTROLLER") == 1 ? "Direct" : "Standard";
	}

	public static void CycleSpeedrunTimerSetting(int dir)
	{
		cycle("SPEED_TIMER", dir, 2);
		notify("SPEED_TIMER");
	}

	public static void CycleSpeedrunDialogSetting(int dir)
	{
		cycle("SPEED_DIALOG", dir, 2);
		notify("SPEED_DIALOG");
	}

	/// <summary>
	/// Big dialog and the dyslexic font change text scales, so localized texts are refreshed.
	/// </summary>
	public static void CycleBigDialogSetting(int dir)
	{
		cycle("BIG_DIALOG", dir, 2);
		LocalizationManager.ChangedDylsexicFont();
		notify("BIG_DIALOG");
	}

	public static void CycleDyslexicFontSetting(int dir)
	{
		cycle("DYSLEX_FONT", dir, 2);
		LocalizationManager.ChangedDylsexicFont();
		notify("DYSLEX_FONT");
	}

	/// <summary>
	/// Asks on the confirmation screen whether crash reports may be sent, and stores the answer as
	/// "ANALYTICS" (1 yes, 0 no).
	/// </summary>
	public static void CheckForAnalyticsPermission(ScreenState caller)
	{
		ConfirmationPanelScreen.ConfirmSelection(caller, true, "Send anonymous crash reports to help improve the game?", "Yes", "No", allowed =>
		{
			PlayerPrefs.SetInt("ANALYTICS", allowed ? 1 : 0);
			PlayerPrefs.Save();
			notify("ANALYTICS");
		});
	}

	#endregion

	#region Private

	private static int get(string key)
	{
		switch (key)
		{
			case "FULLSCREEN":
				return PlayerPrefs.GetInt(key, Screen.fullScreen ? 1 : 0);
			case "VSYNC":
				return PlayerPrefs.GetInt(key, QualitySettings.vSyncCount);
			case "SPRINT":
			case "THROW_CONTROLLER":
			case "CAM_SHAKE":
				return PlayerPrefs.GetInt(key, 1);
			default:
				return PlayerPrefs.GetInt(key, 0);
		}
	}

	private static int cycle(string key, int dir, int count)
	{
		int value = ((get(key) + dir) % count + count) % count;
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
		return value;
	}

	private static void changeSetting(string key, int value, bool save)
	{
		if (save)
		{
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
		}
		notify(key);
	}

	/// <summary>
	/// Sent to inactive objects too, so hidden screens and cameras keep up with the settings.
	/// </summary>
	private static void notify(string key)
	{
		GlobalEvents.SendEvent(new OptionsValueChangedEvent(key), true);
	}

	#endregion
}
