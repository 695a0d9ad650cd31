/*
 * Drives the main menu scene from first launch into gameplay. Awake picks the locale picker, the
 * splash sequence or the menu, based on a static first-load flag and stored prefs. The splash ends
 * in OnSplashComplete and the picker ends in LocaleSwitcherDismissed, and both lead to startMenu.
 * Its timer shows the options after a delay and then asks for analytics permission. Update blocks
 * input for a short lock period, then lets Confirm skip splash animations and move videos ahead.
 * Buttons open settings pages, links or the demo flow, which loads the loading screen additively
 * and unloads this scene.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;


public class MainMenuScreen : ScreenState
{
    public CanvasGroup MenuCanvasGroup;
    public Camera ThisSceneCamera;
    public GameObject MenuRoot;
    public GameObject SplashRoot;
    public GameObject OptionsRoot;
    public GameObject LocaleSwitcherRoot;
    public UISimpleAnim GamepadSplashFirstAnim;
    public UISimpleAnim GamepadSplashEndAnim;

    public GameObject LinksParent;
    public GameObject[] SteamWishlistLinks;
    public string SteamUrl;
    public string DiscordUrl;
    public UISimpleAnim[] SplashAnims;
    public UISimpleAnim[] SplashAnimsForVideos;
    public VideoPlayer[] SplashVideoPlayers;

    public float OptionsAppearDelay = 2.8f;

    public UnityEvent OnLoad;

    /// <summary>
    /// Static, so it keeps its value after this scene unloads; Awake sets it true each time the
    /// menu loads.
    /// </summary>
    public static bool LoadedFromMainMenu;

    public const string LOADING_SCREEN_SCENE = "LoadingScreen";

    private const float INITIAL_INPUT_LOCK = 0.4f;

    private Timer _optionsAppearTimer;
    private Timer _initialInputLockTimer;
    /// <summary>
    /// Static so it survives scene reloads: once startSplash has run, later visits to the menu skip
    /// the splash and go straight to startMenu.
    /// </summary>
    private static bool _firstLoadDone;
    /// <summary>
    /// PlayerPrefs key that OnSplashComplete sets to 1; a nonzero value makes startSplash shorten
    /// the gamepad splash on later launches.
    /// </summary>
    private const string HAS_SHOWN_CONTR_SPLASH_KEY = "shown_contr_splash";

    protected override void Awake()
    {
        Cursor.visible = false;
        Application.targetFrameRate = 60;
        LoadedFromMainMenu = true;

        // The options timer fires onAppearFinished only after startMenu starts it and Update
        // advances it.
        _optionsAppearTimer = new Timer(OptionsAppearDelay, false, false, onAppearFinished);
        _initialInputLockTimer = new Timer(INITIAL_INPUT_LOCK, false, true);

        base.Awake();

        if (SteamWishlistLinks != null)
        {
            for (int i = 0; i < SteamWishlistLinks.Length; ++i)
            {
                if (SteamWishlistLinks[i] != null)
                    SteamWishlistLinks[i].SetActive(false);
            }
        }

        PauseController.WipeAllPauseStatus();

        // On the first load OnLoad always fires, and without a stored locale the picker is shown
        // and the splash waits for LocaleSwitcherDismissed. On later loads OnLoad fires only when
        // the locale is still missing.
        if (!_firstLoadDone)
        {
            if (OnLoad != null)
                OnLoad.Invoke();

            if (!PlayerPrefs.HasKey("locale"))
            {
                LocalizationManager.DefaultToPlatformLanguage();
                LocaleSwitcherRoot.gameObject.SetActive(true);
                return;
            }
            startSplash();
        }
        else
        {
            if (!PlayerPrefs.HasKey("locale"))
            {
                if (OnLoad != null)
                    OnLoad.Invoke();

                LocalizationManager.DefaultToPlatformLanguage();
                LocaleSwitcherRoot.gameObject.SetActive(true);
            }
            else
            {
                startMenu();
            }
        }
    }

    private void Update()
    {
        // Until the lock timer completes, only that timer advances, so Confirm cannot skip the
        // splash and the options timer does not count.
        if (!_initialInputLockTimer.Completed)
        {
            _initialInputLockTimer.updateUnfixed();
        }
        else
        {
            _optionsAppearTimer.updateUnfixed();

            if (SplashRoot.activeInHierarchy && InputHelper.Confirm)
            {
                for (int i = 0; i < SplashAnims.Length; ++i)
                {
                    if (SplashAnims[i].IsRunning)
                    {
                        SplashAnims[i].SetProgress(1);
                    }
                }

                // Each playing video still below its skip point jumps to it. Example: with 200
                // frames at frame 40, progress is 0.2, under the default 0.75, so the frame
                // becomes 150. A video already past the point is left alone, so further presses
                // change nothing.
                for (int i = 0; i < SplashVideoPlayers.Length; ++i)
                {
                    if (SplashVideoPlayers[i].isPlaying)
                    {
                        int currentFrame = (int)SplashVideoPlayers[i].frame;
                        float totalFrames = SplashVideoPlayers[i].frameCount;
                        float curProgress = currentFrame / totalFrames;

                        float skipPoint = 0.75f;
                        // A VideoSkipSetting on the player's object replaces the 0.75 default.
                        VideoSkipSetting skipSetting = SplashVideoPlayers[i].GetComponent<VideoSkipSetting>();
                        if(skipSetting != null)
                        {
                            skipPoint = skipSetting.SkipPoint;
                        }

                        if (curProgress < skipPoint)
                        {
                            // The clamp keeps the target frame between 0 and frameCount minus 1.
                            SplashVideoPlayers[i].frame = (int)Mathf.Clamp(skipPoint * totalFrames, 0, totalFrames - 1);

                            // The animation paired with this video by index moves to the same
                            // fraction; videos past the end of SplashAnimsForVideos have no paired
                            // animation.
                            if (i < SplashAnimsForVideos.Length && SplashAnimsForVideos[i].IsRunning)
                            {
                                SplashAnimsForVideos[i].SetProgress(skipPoint);
                            }
                        }
                    }
                }
            }
        }
    }

    public void PlayDemo()
    {
        // On the path where a hero is chosen this stays off; only the cancel callback turns it
        // back on.
        MenuCanvasGroup.interactable = false;

        // The demo slot is erased here and again in startDemo before loading, so each demo starts
        // from an empty slot.
        SaveData.WipeLoadedData();
        SaveData.EraseSaveSlot("demo");

        ChooseHeroScreen screen = PushScreen("Choose Hero", null) as ChooseHeroScreen;
        screen.HeroVersionDecisionCallback = startDemo;
        screen.CancelCallback = () => MenuCanvasGroup.interactable = true;

        MenuAudioSfxHelper.PlaySettingsMenuOpened();
    }

    public void TestDemoEndScene()
    {
        SceneManager.LoadScene("DemoEnd");
    }

    private void startDemo(string heroVersion)
    {
        SaveData.EraseSaveSlot("demo");
        SaveData.LoadFromDisk("demo", false, heroVersion);
        AsyncOperation loadingOp = SceneManager.LoadSceneAsync(LOADING_SCREEN_SCENE, LoadSceneMode.Additive);
        // Once the loading screen is in, this scene's camera is disabled and the menu scene is
        // unloaded, leaving the loading screen scene.
        loadingOp.completed += (op) =>
        {
            ThisSceneCamera.enabled = false;
            SceneManager.UnloadSceneAsync(gameObject.scene);
        };
    }

    public void PlayGame()
    {
        SettingsScreen.OpenSettingsScreen(this, "Load Game");
    }

    public void OpenSettings()
    {
        SettingsScreen.OpenSettingsScreen(this, "Settings");
    }

    public void OpenAchievements()
    {
        SettingsScreen.OpenSettingsScreen(this, "Achievements");
    }

    public void OpenCredits()
    {
        SettingsScreen.OpenSettingsScreen(this, "Credits MainMenu");
    }

    public void SteamWishlist()
    {
        Application.OpenURL(SteamUrl);
    }

    public void JoinDiscord()
    {
        Application.OpenURL(DiscordUrl);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// _firstLoadDone is still false only when the picker came up before any splash, so the splash
    /// runs then; otherwise the menu opens.
    /// </summary>
    public void LocaleSwitcherDismissed()
    {
        if (!_firstLoadDone)
        {
            startSplash();
        }
        else
        {
            startMenu();
        }
    }

    private void onAppearFinished()
    {
        showOptions();
    }

    private void showOptions()
    {
        OptionsRoot.SetActive(true);
        GamepadNav.Current = GamepadNav.Current;

        checkForAnalyticsPermission();
    }

    private void checkForAnalyticsPermission()
    {
        // Permission is asked only while no ANALYTICS pref exists, so once one is stored the
        // prompt does not come back.
        if (!PlayerPrefs.HasKey("ANALYTICS"))
        {
            OptionsValues.CheckForAnalyticsPermission(this);
        }
    }

    private void startMenu()
    {
        SplashRoot.SetActive(false);
        MenuRoot.SetActive(true);
        _optionsAppearTimer.start();
    }

    private void startSplash()
    {
        // Set first, so LocaleSwitcherDismissed and later Awake calls treat the splash as done.
        _firstLoadDone = true;

        MenuRoot.SetActive(false);
        SplashRoot.SetActive(true);

        // When the controller splash was shown before, the first gamepad animation gets zero
        // duration and the end animation's completion handler, so it finishes at once and runs
        // that handler.
        if (PlayerPrefs.GetInt(HAS_SHOWN_CONTR_SPLASH_KEY) != 0)
        {
            GamepadSplashFirstAnim.OnComplete = GamepadSplashEndAnim.OnComplete;
            GamepadSplashFirstAnim.Duration = 0;
        }
    }

    /// <summary>
    /// Stores the shown flag before opening the menu, so the next launch uses the shortened gamepad
    /// splash.
    /// </summary>
    public void OnSplashComplete()
    {
        PlayerPrefs.SetInt(HAS_SHOWN_CONTR_SPLASH_KEY, 1);
        startMenu();
    }
}
