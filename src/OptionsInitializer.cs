using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;
using ZenveTro.Debugger;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

// create Options singleton and initialize from prefs as we go to new scene
public class OptionsInitializer : MonoBehaviour
{
	public static string GAME_INTERRUPTED_EVENT = "SYS_INTRUPT";

	// default values
	public const int MAX_VOLUME = 100;
	public const int DEFAULT_MASTER_VOLUME = 100;
	public const int DEFAULT_MUSIC_VOLUME = 100;
	public const int DEFAULT_SFX_VOLUME = 100;
	public const int DEFAULT_DIALOG_VOLUME = 100;
	public const int DEFAULT_BRIGHTNESS = 10;

	public const float BRIGHTNESS_DIVISOR = 10;
	public const int MAX_BRIGHTNESS = 20;

	// cut off the length of the callstack that we send as email
	private const int MAX_EMAIL_CHAR_COUNT = 25000;

	// debug messages that we don't want to send as a crash report email
	private const string IGNORED_MESSAGE = "Releasing render texture that is set as Camera.targetTexture!";
	private const string IGNORED_PREFIX = "Rewired:";
	private const string IGNORED_PREFIX2 = "FMOD";
	private const string IGNORED_PREFIX3 = "<RI";

	private void Awake()
	{
		// Written before the duplicate check, so even a duplicate instance records the running
		// version.
		PlayerPrefs.SetString("MOST_RECENT_VERSION", Application.version);

		var gss = GetComponent<GuaranteeSingleSpawn>();
		// A duplicate about to be destroyed skips all setup, so settings and the controller
		// subscription are applied only once.
		if(gss != null && gss.MarkedForDestruction)
		{
			return;
		}

		// fullscreen
		var fullscreenSetting = PlayerPrefs.GetInt("FULLSCREEN", (Screen.fullScreen) ? 1 : 0);
		bool isFullScreen;
		switch(fullscreenSetting)
		{
			// windowed
			case 0:
				Screen.fullScreen = false;
				isFullScreen = false;
				break;

			// fullscreen - exclusive fullscreen is very slow to minimize/maximize on mac, since it has to resize the screen height/width, so force it to windowed full screen, which is basically the same as exclusive but faster
			default:
			// Any unrecognised stored value is treated as 1.
			case 1:
				Screen.fullScreen = true;
				isFullScreen = true;
				if(Screen.fullScreenMode != FullScreenMode.FullScreenWindow)
				{
					Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
				}
				break;

			// windowed fullscreen
			case 2:
				Screen.fullScreen = true;
				isFullScreen = true;
				if(Screen.fullScreenMode != FullScreenMode.FullScreenWindow)
				{
					Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
				}
				// Value 2 is rewritten as 1, since both now use the same windowed-fullscreen mode.
				PlayerPrefs.SetInt("FULLSCREEN", 1);
				PlayerPrefs.Save();
				break;
		}

		// lock res on machines with low graphics memory
		if(!PlayerPrefs.HasKey("LOCK_RES") && SystemInfo.graphicsMemorySize < 3500)
		{
			PlayerPrefs.SetInt("LOCK_RES", 1);
		}

		// resolution
		if(PlayerPrefs.HasKey("RES_W") && PlayerPrefs.HasKey("RES_H"))
		{
			var width = PlayerPrefs.GetInt("RES_W");
			var height = PlayerPrefs.GetInt("RES_H");
			Screen.SetResolution(width, height, isFullScreen, 60);
		}
		else
		{
			// The first run saves the default, so later launches take the saved-resolution branch.
			var res = OptionsValues.GetDefaultResolution(isFullScreen);
			Screen.SetResolution(res.width, res.height, isFullScreen, 60);
			PlayerPrefs.SetInt("RES_W", res.width);
			PlayerPrefs.SetInt("RES_H", res.height);
			PlayerPrefs.Save();
		}

		// vsync
		if(PlayerPrefs.HasKey("VSYNC"))
		{
			// Without a saved value, the quality settings' own vsync is left in place.
			QualitySettings.vSyncCount = PlayerPrefs.GetInt("VSYNC");
		}

		// fps - note this game has no DeltaTime purposeful updates
		var targetFPS = PlayerPrefs.GetInt("FPS", 0);
		// 0 caps a frame's deltaTime at 1/60 s. Any other value caps it at 1/30 s.
		if(targetFPS == 0)
		{
			Time.maximumDeltaTime = 0.016667f; // 60 fps
		}
		else
		{
			Time.maximumDeltaTime = 0.033333f; // 30 fps
		}

		// send controller disconnected events through the global ref
		ReInput.ControllerDisconnectedEvent += onControllerDisconnected;
	}

	private void Start()
    {
		LogTracker.AddSendEmailCallback(sendCrashReportEmail);

		OptionsValues.ChangeMasterVolume(PlayerPrefs.GetInt("VOLUME_MASTER", DEFAULT_MASTER_VOLUME), false);
		OptionsValues.ChangeMusicVolume(PlayerPrefs.GetInt("VOLUME_MUSIC", DEFAULT_MUSIC_VOLUME), false);
		OptionsValues.ChangeBrightness(PlayerPrefs.GetInt("BRIGHT", DEFAULT_BRIGHTNESS), false);
		OptionsValues.ApplyUnfocusSetting();
	}

	private void onControllerDisconnected(ControllerStatusChangedEventArgs args)
	{
		// Guards the case where GlobalEvents is not available to send through.
		if(GlobalEvents.Exists)
		{
			GlobalEvents.SendEvent(new EventNotifier.Event(GAME_INTERRUPTED_EVENT));
		}
	}

	private void sendCrashReportEmail(LogMessage logMessage, List<LogMessage> messages, LogType type)
	{
		// Reports are on by default. Only an explicit 0 opts out.
		if(PlayerPrefs.GetInt("ANALYTICS", 1) == 0)
		{
			return;
		}

		// Exact match for the known message, prefix match for noisy sources.
		if(logMessage.logMessage == IGNORED_MESSAGE ||
			logMessage.logMessage.StartsWith(IGNORED_PREFIX) ||
			logMessage.logMessage.StartsWith(IGNORED_PREFIX2) ||
			logMessage.logMessage.StartsWith(IGNORED_PREFIX3))
		{
			return;
		}

		// Despite its name, this holds the whole report body passed to SendEmail. The second
		// argument is just the "Error" or "Exception" label.
		var subject = "System info:";
		var spacer = " | ";

		subject += "\nOS: " + SystemInfo.operatingSystem + " | " + SystemInfo.operatingSystemFamily;
		subject += "\nDevice: " + SystemInfo.deviceType + spacer + SystemInfo.deviceModel;
		subject += "\nBattery: " + SystemInfo.batteryLevel + " | " + SystemInfo.batteryStatus;
		subject += "\nMemory Size: " + SystemInfo.systemMemorySize;
		subject += "\nProcessor: " + SystemInfo.processorType + spacer + SystemInfo.processorFrequency + " MHz " + spacer + "count: " + SystemInfo.processorCount;
		subject += "\nGraphics Device: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsDeviceVersion + spacer + "Vendor Id: " + SystemInfo.graphicsDeviceVendor + spacer + "Type: " + SystemInfo.graphicsDeviceType;
		subject += "\nGame Version: " + Application.version;
		subject += "\nFPS Setting: " + PlayerPrefs.GetInt("FPS", 0);
		subject += "\nPlatform: " + "Unspecified";

		subject += "\n\n";
		subject += "Loaded Scenes:\n";
		for(int i = 0; i < SceneManager.sceneCount; i += 1)
		{
			var scene = SceneManager.GetSceneAt(i);
			subject += scene.name + "\n";
		}

		var main = logMessage;
		subject += "\n\n";

		if(main != null)
		{
			subject += main.timestamp + spacer + main.logType + "\n";
			subject += main.logMessage + "\n";
			subject += main.stackTrace + "\n";
		}

		subject += "\n----- FULL LOG -----\n\n";
		// Walks the list from the last entry to the first.
		for(int i = messages.Count - 1; i >= 0; i -= 1)
		{
			var b = messages[i];
			if(b != null)
			{
				subject += b.timestamp + spacer + b.logType + "\n";
				subject += b.logMessage + "\n";
				subject += b.stackTrace + "\n";
			}

			// fail safe because I hate gmail's max attachment size
			if(subject.Length >= MAX_EMAIL_CHAR_COUNT)
			{
				break;
			}
		}

		// fail safe because I hate gmail's max attachment size
		if(subject.Length > MAX_EMAIL_CHAR_COUNT)
		{
			// Keeps the first 25000 characters, so system info and the main message survive and
			// the log tail is cut. A 31000-character report loses its last 6000.
			subject = subject.Remove(MAX_EMAIL_CHAR_COUNT, subject.Length - MAX_EMAIL_CHAR_COUNT);
		}

		// Every type other than Error is labelled "Exception".
		CrashReporter.SendEmail(subject, type == LogType.Error ? "Error" : "Exception");
	}
}
