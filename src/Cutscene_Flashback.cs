/*
 * A cutscene step that either begins a flashback or ends one. Beginning swaps the main camera's
 * post-processing profile. Ending shows the saved text, fades the screen out and starts a one-shot
 * Timer. That Timer is advanced in FixedUpdate, and after SceneLoadDelay seconds it saves and
 * loads the room to return to. The static origin scene and world are used only when
 * useOriginRoomName is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.PostProcessing;

public class Cutscene_Flashback : CutsceneBehavior, IPausable
{
    public static string FlashbackOriginScene;
    public static string FlashbackOriginWorld;

    public bool isBeginningFlashback = true;

    public PostProcessingProfile cameraLook;

    public bool useOriginRoomName = false;

    public float SceneLoadDelay = 1.6f;
    Timer _sceneLoadTimer;

    SaveGameText _gameSavedText;

    protected override void Awake()
    {
        base.Awake();
        _gameSavedText = GetComponent<SaveGameText>();
        // SceneLoadDelay is read only here, so changing it after Awake does not change the wait.
        // The timer does not run until RunEndingSetup starts it.
        _sceneLoadTimer = new Timer(SceneLoadDelay, loops: false, startsImmediately: false, callback: onSceneLoad);
    }

    public override void RunStep()
    {
        if (isBeginningFlashback == true)
        {
            RunBeginningSetup();
        }
        else
        {
            RunEndingSetup();
        }
    }

    void FixedUpdate()
    {
        _sceneLoadTimer.update();
    }

    void RunBeginningSetup()
    {
        // Without a profile, the camera keeps its current post-processing look.
        if (cameraLook != null)
        {
            //turn on the post processing of the camera!
            Camera.main.GetComponent<PostProcessingBehaviour>().profile = cameraLook;
        }
    }

    void RunEndingSetup()
    {
        //show saved text!
        _gameSavedText.ShowText();

        //fade out screen
        GlobalEvents.SendEvent(new EventNotifier.Event() { Name = "FADE_SCREEN_OUT" });

        //wait a few seconds, then load new scene
        _sceneLoadTimer.resetAndStart();
    }

    void onSceneLoad()
    {
        // These default to the saved current room and world. The static origin values replace them
        // only when they are non-empty.
        string loadLevel = SaveData.CurrentRoomName;
        string loadTile = SaveData.CurrentWorldName;

        if(useOriginRoomName == true)
        {
            if (!StringExtensions.IsEmpty(FlashbackOriginScene)) loadLevel = FlashbackOriginScene;
            if (!StringExtensions.IsEmpty(FlashbackOriginWorld)) loadTile = FlashbackOriginWorld;
        }

        //save scenes
        GlobalEvents.SendEvent(new SaveGameEvent());

        //move pip back
        SaveData.CurrentRoomName = loadLevel;

        // The return room is queued as a FlashbackEnd load without a spawn tag, and then the save
        // is written to disk. Only after that does the shared room-switch scene load to carry it
        // out.
        ScenePersistentLoading.BeginLoading(loadLevel, useSpawnTag: false, loadType: ScenePersistentLoading.PersistentLoadType.FlashbackEnd, loadTile, updateIfFalse: false);

        SaveData.SaveToDisk();

        SceneManager.LoadScene("RoomSwitchShared");
    }
}
