/*
 * Moves to another room after a delay: the step starts a timer that is ticked in FixedUpdate, and
 * when it fires the game is saved and the shared room-switch scene is loaded with the target room
 * and world queued.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using NaughtyAttributes;

public class CutsceneLoadRoom : CutsceneBehavior, IPausable
{
    public string TargetRoomName;
    public bool DifferentWorld;
    [ShowIf("DifferentWorld")]
    public string TargetWorldName = "WorldNew";
    [ShowIf("DifferentWorld")]
    public bool KeepCompanion;

    public float SceneLoadDelay;
    private Timer _sceneLoadTimer;
    
    public override void RunStep()
    {
        if(_sceneLoadTimer == null)
        {
            // Later runs reuse the same timer through resetAndStart instead of building a new one.
            _sceneLoadTimer = new Timer(SceneLoadDelay, false, true, onSceneLoad);
        }
        else
        {
            _sceneLoadTimer.resetAndStart();
        }
    }

    void FixedUpdate()
    {
        if (_sceneLoadTimer != null)
        {
            _sceneLoadTimer.update();
        }
    }

    void onSceneLoad()
    {
        // Leaving for another world clears the companion unless KeepCompanion is set.
        if(DifferentWorld && !KeepCompanion)
        {
            GlobalStats.globstats.SetCompanionKey("");
        }
        GlobalEvents.SendEvent(new SaveGameEvent(false, false));
        SaveData.GatherMiscSaveData();
        SaveData.CurrentRoomName = TargetRoomName;
        ScenePersistentLoading.BeginLoading(TargetRoomName, false, ScenePersistentLoading.PersistentLoadType.FlashbackEnd, DifferentWorld?TargetWorldName: RoomLoadingManager.GetCurrentWorldName(), DifferentWorld);
        SceneManager.LoadScene("RoomSwitchShared", LoadSceneMode.Single);
    }
}
